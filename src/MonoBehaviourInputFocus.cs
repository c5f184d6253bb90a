/*
 * Base component for a focusable UI panel. SetFocus(bool) records the focus state, calls the
 * OnSetFocus hook, dims through a CanvasGroup and swaps a background sprite. InputAction first
 * offers the action to OnInputAction. If that is unhandled and the window is not modal, it moves
 * focus through TInput along the neighbour links or clicks the selected button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonoBehaviourInputFocus : MonoBehaviour
{
	/// <summary>
	/// Alpha given to the CanvasGroup on losing focus when DimWhenUnfocused is set.
	/// </summary>
	public const float DIM_ALPHA_VALUE = 0.6f;
	// BackgroundImage Created for MainMenu, LoadScreen, PauseMenu
	public Image BackgroundImage;	// Background Image
	public Sprite FocusedImage; 	// Focused Image
	
	[HideInInspector]
	private Sprite m_xDefaultBackgroundImage;

	public bool ModalWindow = false;
	public bool DimWhenUnfocused = false;

	public MonoBehaviourInputFocus InputLeft = null;
	public MonoBehaviourInputFocus InputRight = null;
	public MonoBehaviourInputFocus InputUp = null;
	public MonoBehaviourInputFocus InputDown = null;
	public MonoBehaviourInputFocus InputBack = null;

	[HideInInspector]
	public Button m_xActiveButton = null;

	[HideInInspector]
	private bool m_bFocus = false;

	private CanvasGroup focusCanvasGroup = null;

	public virtual bool OnCanSetFocus()
	{
		return true;
	}

	public void SetFocus(bool bFocus = true)
	{
		// The early return makes the sprite save and restore run once per real change.
		if (m_bFocus == bFocus)
		{
			return;
		}

		m_bFocus = bFocus;

		OnSetFocus(m_bFocus);

		if (focusCanvasGroup == null) {
			// Fetched lazily on the first focus change; until then OnInputAction sees it as null.
			focusCanvasGroup = this.GetComponent<CanvasGroup>();
		}

		#region BackgroundImage Sprite assignment
		if (bFocus) {
			if (DimWhenUnfocused && focusCanvasGroup != null) {
				focusCanvasGroup.alpha = 1.0f;
			}

			if (BackgroundImage != null && FocusedImage != null) {
				// The current sprite is saved so that losing focus can put it back.
				m_xDefaultBackgroundImage = BackgroundImage.sprite;
				BackgroundImage.sprite = FocusedImage;
			}
		} else {
			
			if (DimWhenUnfocused && focusCanvasGroup != null) {
				focusCanvasGroup.alpha = DIM_ALPHA_VALUE;
			}

			if (m_xDefaultBackgroundImage != null) {
				BackgroundImage.sprite = m_xDefaultBackgroundImage;
			}
		}
		#endregion
	}

	public virtual void OnSetFocus(bool bFocus)
	{
		
	}

	public bool HasInputFocus()
	{
		return m_bFocus;
	}

	#region Input action events
	public virtual void InputAction(EInputAction eAction)
	{
		// send it towards the form
		bool bExecuted = OnInputAction(eAction);
		
		// if the form didn't take the input then move focus
		if(!bExecuted && !ModalWindow)
		{
			switch (eAction)
			{
				// A null neighbour makes TInput fall back to FocusManager's positional search.
				// Back has no such fallback, because SetFocus ignores null.
				case EInputAction.Up:		TInput.SetFocus(InputUp, eAction);							break;
				case EInputAction.Down:		TInput.SetFocus(InputDown, eAction);						break;
				case EInputAction.Left: 	TInput.SetFocus(InputLeft, eAction);						break;
				case EInputAction.Right:	TInput.SetFocus(InputRight, eAction);						break;
				case EInputAction.Back:		TInput.SetFocus(InputBack);									break;
				case EInputAction.Accept:	
					if (ButtonSelected.Selected != null)
					{
						ButtonSelected.Selected.onClick.Invoke();
					}
				break;
			}
		}
	}
	
	/// <summary>
	/// Swallows input by returning true while the panel is transitioning or its CanvasGroup is not
	/// interactable; subclasses override it to handle actions themselves.
	/// </summary>
	public virtual bool OnInputAction(EInputAction eAction)
	{
		if (UITransitionManager.me.isInTransition(gameObject) || 
			(focusCanvasGroup != null && !focusCanvasGroup.interactable)) {
			return true;
		}
		return false;
	}
	#endregion
}

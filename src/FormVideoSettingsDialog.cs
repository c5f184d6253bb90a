/*
 * Asks the player whether to keep new video settings with a Yes/No dialog that counts down, and
 * reports the choice through an EventVideoSettingsResult callback: true for Yes, false for No,
 * Back or timeout. Show can be called before Unity has run Start. In that case it stores itself as
 * m_xStartAction and activates the object, and Start then looks up the child references and
 * replays the call. While shown, Update lowers the remaining time each frame and rewrites the
 * message. Input reaches OnInputAction once Show has taken input focus, and Hide releases that
 * focus.
 */
using System;
using UnityEngine;
using System.Collections;
using TMPro;

public class FormVideoSettingsDialog : MonoBehaviourInputFocus
{
	private bool m_bShown = false;
	private bool m_bInitialized = false;
	
	private TextMeshProUGUI m_xTextTitle = null;
	private TextMeshProUGUI m_xTextMessage = null;
	private TextMeshProUGUI m_xTextOK = null;
	private TextMeshProUGUI m_xTextCancel = null;
	
	private ButtonImageSwap m_xButtonOK = null;
	private ButtonImageSwap m_xButtonCancel = null;
	
	/// <summary>
	/// The highlighted choice: 0 is the OK button and 1 is Cancel. Accept acts on whichever is
	/// highlighted.
	/// </summary>
	private int m_iActionOption = 0;

	private EventVideoSettingsResult m_xQueryResult = null;
	private Action m_xStartAction = null;

	/// <summary>
	/// Seconds left before the dialog cancels itself. On the last frame it can dip slightly below
	/// zero.
	/// </summary>
	private float m_fTimeS = 0.0f;

	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	public override void OnSetFocus( bool bFocus )
	{
	}

	private void SetAction( int iAction, bool bForce = false )
	{
		// Without bForce, picking the option that is already current does nothing. PostShow forces
		// the call so the button states are applied even though Show has already set the index to
		// 0.
		if (!bForce && m_iActionOption == iAction)
		{
			return;
		}

		m_iActionOption = iAction;
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_iActionOption == 0 ? m_xButtonOK.gameObject : m_xButtonCancel.gameObject);
		m_xButtonOK.SetState(m_iActionOption == 1 ? EButtonState.Normal : EButtonState.Active, false, false);
		m_xButtonCancel.SetState(m_iActionOption == 0 ? EButtonState.Normal : EButtonState.Active, false, false);
	}

	public override bool OnInputAction( EInputAction eAction )
	{
		if (base.OnInputAction(eAction))
		{
			return true;
		}

		switch (eAction)
		{
			// Up and Down are consumed, so they have no effect while the dialog holds focus.
			case EInputAction.Up:
				return true;
			case EInputAction.Down:
				return true;
			case EInputAction.Left:
				SetAction(0);
				return true;
			case EInputAction.Right:
				SetAction(1);
				return true;
			case EInputAction.Accept:
				if (m_iActionOption == 0)
				{
					OnOKClick();
				}
				else
				{
					OnCancelClick();
				}
				return true;
			case EInputAction.Back:
				OnCancelClick();
				return true;
		}
		return false;
	}

	public bool isShown()
	{
		return m_bShown;
	}

	public void Show( float fTimeS, EventVideoSettingsResult xResult )
	{
		// Before Start has run, the child references are still null, so the call is replayed from
		// Start. Activating the object is what lets Unity run Start.
		if (!m_bInitialized)
		{
			m_xStartAction = (() =>
			{
				Show(fTimeS, xResult);
			});
			gameObject.SetActive(true);
			return;
		}

		m_xQueryResult = xResult;

		// Slides in only when the dialog is hidden, inactive or mid-transition. A repeated Show
		// while it is settled on screen just updates the texts and the timer.
		if (m_bShown == false || (gameObject.activeSelf == false) || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0.0f, 0.0f, 0.25f);
		}

		// Any exception from setting the button states is swallowed, so the texts, timer and focus
		// are still set.
		try
		{
			m_xButtonCancel.SetState(EButtonState.Normal, true, false);
			m_xButtonOK.SetState(EButtonState.Active, true, false);
		}
		catch
		{
		}

		m_xTextOK.transform.parent.gameObject.SetActive(true);
		m_xTextCancel.transform.parent.gameObject.SetActive(true);
		m_xTextOK.text = LocalizationManager.L("Yes");
		m_xTextCancel.text = LocalizationManager.L("No");
		m_xTextTitle.text = LocalizationManager.L("Apply video settings");

		// The index is set directly here. The visual selection follows one frame later in
		// PostShow.
		m_iActionOption = 0;
		
		m_fTimeS = fTimeS;
		SetCountdownText();
		
		TInput.SetFocus(this);
		StartCoroutine(PostShow());
	}
	
	
	public void Hide()
	{
		if (m_bShown)
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0.0f, 0.0f, 0.25f);
		}
		m_bShown = false;
		TInput.ReleaseFocus(this);

	}
	
	public void OnOKClick()
	{
		Hide();
		if (m_xQueryResult != null)
		{
			m_xQueryResult(true);
		}
	}

	public void OnCancelClick()
	{
		Hide();
		if (m_xQueryResult != null)
		{
			m_xQueryResult(false);
		}
	}
	
	private void Initialize()
	{
		if( m_bInitialized == true )
		{ 
			return;
		}
		m_bInitialized = true;
		
		m_xTextTitle = transform.FindDeepChild<TextMeshProUGUI>("textTitle");
		m_xTextMessage = transform.FindDeepChild<TextMeshProUGUI>("textMessage");
		m_xTextOK = transform.FindDeepChild<TextMeshProUGUI>("textOK");
		m_xTextCancel = transform.FindDeepChild<TextMeshProUGUI>("textCancel");
		m_xButtonOK = transform.FindDeepChild<ButtonImageSwap>("btnOK");
		m_xButtonCancel = transform.FindDeepChild<ButtonImageSwap>("btnCancel");
	}
	
	
	void Start()
	{	
		// Deactivates the object first, so a replayed Show finds it inactive and therefore runs
		// the slide-in transition.
		gameObject.SetActive(false);
		Initialize();
		if (m_xStartAction != null)
		{
			m_xStartAction();
			m_xStartAction = null;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	void Update()
	{
		if( m_bShown == true )
		{
			// Unscaled time keeps the countdown running when Time.timeScale changes. Example: 15 s
			// minus frames totalling 0.4 s leaves 14.6, which still displays as 15.
			m_fTimeS -= Time.unscaledDeltaTime;

			SetCountdownText();

			if (m_fTimeS <= 0.0f)
			{
				// A timeout acts like Cancel. Hide clears m_bShown, so Update stops counting and
				// the callback fires only once.
				Hide();
				if (m_xQueryResult != null)
				{
					m_xQueryResult(false);
				}
			}
		}
	}

	private void SetCountdownText()
	{
		// Rounds up and clamps at zero: 0.2 shows 1 and uses the singular text, while -0.01 shows
		// 0.
		int iSeconds = Mathf.Max(Mathf.CeilToInt(m_fTimeS), 0);
		if (iSeconds == 1)
		{
			m_xTextMessage.text = LocalizationManager.L("VideoSettingsKeepOneSecond");
		}
		else
		{
			m_xTextMessage.text = LocalizationManager.L("VideoSettingsKeep", iSeconds.ToString(), string.Empty, string.Empty, string.Empty);
		}
	}

	IEnumerator PostShow()
	{
		// Waits one frame, then forces option 0 and selects the OK button.
		yield return 0;
		SetAction(0, true);
		m_xButtonOK.Select();
	}
}

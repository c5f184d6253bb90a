using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps track of the Button currently selected in the game forms, so Accept can press it. The
/// component on a button registers it when the event system selects it.
/// </summary>
public class ButtonSelected : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	public static Button Selected;

	//----------------------------------------------------------
	/// <summary>
	/// Makes xButton the selected one; null clears the selection.
	/// </summary>
	public static void SetFocus(Button xButton)
	{
		ReleaseFocus();
		Selected = xButton;
		if (xButton != null)
		{
			xButton.Select();
		}
	}

	//----------------------------------------------------------
	public static void ReleaseFocus()
	{
		if (Selected != null && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == Selected.gameObject)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
		Selected = null;
	}

	//----------------------------------------------------------
	public static void InvokeSelected()
	{
		if (Selected != null)
		{
			Selected.onClick.Invoke();
		}
	}

	//----------------------------------------------------------
	/// <summary>
	/// Drops this button's selection.
	/// </summary>
	public void Deselect()
	{
		Button xButton = GetComponent<Button>();
		if (xButton != null && Selected == xButton)
		{
			ReleaseFocus();
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		Selected = GetComponent<Button>();
	}

	public void OnDeselect(BaseEventData eventData)
	{
		if (Selected == GetComponent<Button>())
		{
			Selected = null;
		}
	}
}

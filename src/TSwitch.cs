/*
 * Binds one UI button to a vehicle switch: it finds the button's help icon and image children,
 * then shows the button with the switch's input action and one of its two images.
 */
using Ralleno.UI;
using UnityEngine;
using UnityEngine.UI;

public class TSwitch
{
	public Button m_xButton;

	public HelpIcon m_xHelpIcon;

	public Image m_xImage;

	public VehicleSwitch m_xSwitch;

	public int m_iSwitchIdx;

	public TSwitch(Button xButton)
	{
		Initialize(xButton.transform);
	}

	public void Initialize(Transform xRoot)
	{
		m_xButton = xRoot.GetComponent<Button>();
		m_xHelpIcon = xRoot.FindDeepChild<HelpIcon>("helpIcon");
		m_xImage = xRoot.FindDeepChild<Image>("imageIcon");
	}

	public void SetSwitch(VehicleSwitch xSwitch, int idx)
	{
		m_xSwitch = xSwitch;
		m_iSwitchIdx = idx;
		m_xButton.gameObject.SetActive(true);
		ESwitchActionInput eSwitchActionInput;
		Texture2D texture;
		// idx 0 selects ActionImage1 and a negative axis pole; any other idx selects ActionImage2
		// and a positive pole.
		if (idx == 0)
		{
			eSwitchActionInput = xSwitch.ActionInput;
			texture = xSwitch.ActionImage1;
		}
		else
		{
			eSwitchActionInput = xSwitch.ActionInput;
			texture = xSwitch.ActionImage2;
		}
		// The vertical and horizontal inputs of one operation map to the same action name; other
		// values leave it empty.
		string action = string.Empty;
		switch (eSwitchActionInput)
		{
		case ESwitchActionInput.Operation0Vertical:
			action = "VehicleOperation0";
			break;
		case ESwitchActionInput.Operation0Horizontal:
			action = "VehicleOperation0";
			break;
		case ESwitchActionInput.Operation1Vertical:
			action = "VehicleOperation1";
			break;
		case ESwitchActionInput.Operation1Horizontal:
			action = "VehicleOperation1";
			break;
		}
		m_xHelpIcon.action = action;
		m_xHelpIcon.axisContribution = ((idx != 0) ? Rewired.Pole.Positive : Rewired.Pole.Negative);
		eGfx.SetImage(m_xImage, texture);
	}
}

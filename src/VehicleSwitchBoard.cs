using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The HUD panel of the driven vehicle's switches (lifts, belts, arms). Each switch with an input
/// takes two of the panel's buttons, one per direction; unused buttons are hidden.
/// </summary>
public class VehicleSwitchBoard : MonoBehaviour
{
	[HideInInspector]
	public Vehicle m_xVehicle;

	private List<TSwitch> m_axSwitch;

	public void Show()
	{
		gameObject.SetActive(true);

		if (m_axSwitch == null)
		{
			m_axSwitch = new List<TSwitch>();
			foreach (Button xButton in GetComponentsInChildren<Button>(true))
			{
				TSwitch xSwitch = new TSwitch(xButton);
				m_axSwitch.Add(xSwitch);
				// Pointer down on a button moves its switch (negative pole: down) until pointer up.
				EventTrigger xTrigger = xButton.gameObject.AddComponent<EventTrigger>();
				foreach (EventTriggerType eType in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
				{
					EventTrigger.Entry xEntry = new EventTrigger.Entry();
					xEntry.eventID = eType;
					xEntry.callback.AddListener(xData => xSwitch.m_xSwitch.UIControl(eType == EventTriggerType.PointerDown, xSwitch.m_iSwitchIdx == 0));
					xTrigger.triggers.Add(xEntry);
				}
			}
		}

		int iButton = 0;
		if (m_xVehicle != null)
		{
			foreach (VehicleSwitch xSwitch in m_xVehicle.m_axVehicleSwitch)
			{
				if (xSwitch.ActionInput == ESwitchActionInput.None) { continue; }
				for (int iPole = 0; iPole < 2 && iButton < m_axSwitch.Count; iPole++)
				{
					m_axSwitch[iButton++].SetSwitch(xSwitch, iPole);
				}
			}
		}
		for (; iButton < m_axSwitch.Count; iButton++)
		{
			m_axSwitch[iButton].m_xButton.gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves the switches of the board's vehicle back into neutral.
	/// </summary>
	public void Reset()
	{
		VehicleReset(m_xVehicle);
	}

	/// <summary>
	/// True when every switch of the board's vehicle rests in neutral (or no vehicle is set).
	/// </summary>
	public bool isInNeutral()
	{
		if (m_xVehicle == null) { return true; }
		foreach (VehicleSwitch xSwitch in m_xVehicle.m_axVehicleSwitch)
		{
			if (!xSwitch.isInNeutral()) { return false; }
		}
		return true;
	}

	public static void VehicleReset(Vehicle xVehicle)
	{
		if (xVehicle == null) { return; }
		foreach (VehicleSwitch xSwitch in xVehicle.m_axVehicleSwitch)
		{
			xSwitch.Reset();
		}
	}
}

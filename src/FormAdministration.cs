using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The admin bar on top: one tab per EAdminGroup. Selecting a group shows that group's form and
/// hides the others; leaving Driving stops the driven vehicle or jet bridge.
/// </summary>
public class FormAdministration : MonoBehaviourInputFocus
{
	public Button m_xBtnHome;
	public Button m_xBtnTasks;
	public Button m_xBtnDrive;
	public Button m_xBtnService;
	public Button m_xBtnGasStation;

	public TextMeshProUGUI m_xTextTaskCount;
	public GameObject m_xActiveTask;
	public TextMeshProUGUI m_xTextActiveTask;
	public GameObject m_xSortHint;

	private EAdminGroup m_eSelectedGroup = EAdminGroup.HQ;
	private TFlightTask m_xActiveFlightTask;

	/// <summary>
	/// Off while a fade, the flight setup or a tutorial step locks the tabs.
	/// </summary>
	[HideInInspector]
	public bool IsActive = true;

	/// <summary>
	/// On while the pause menu is open.
	/// </summary>
	[HideInInspector]
	public bool IsPaused = false;

	public EAdminGroup SelectedGroup { get { return m_eSelectedGroup; } }

	//--------------------------------------------------------------------
	public void SelectGroup(EAdminGroup eGroup)
	{
		if (eGroup != m_eSelectedGroup) { TutorialManager.GetTutorial<ControlsTutorial>().SetGroupSwitchUsed(); }
		m_eSelectedGroup = eGroup;
		FormManager xForms = FormManager.me;

		if (eGroup != EAdminGroup.Driving)
		{
			// Leaving Driving stops whatever the player drives.
			if (Vehicle.m_xActiveVehicle != null) { MainGame.me.DeactivateVehicle(); }
			if (SkyBridge.m_xActiveJetBridge != null) { SkyBridge.m_xActiveJetBridge.StopSkyBridge(); }
		}

		if (eGroup == EAdminGroup.HQ) { xForms.formHQ.Show(); } else { xForms.formHQ.Hide(); }

		if (eGroup == EAdminGroup.Tasks)
		{
			xForms.formFlightList.Show();
			xForms.formTaskFlightList.Show(new TListAdapterFlight("Flights", FlightManager.me.m_axUserFlight));
		}
		else
		{
			xForms.formFlightList.Hide();
			xForms.formTaskFlightList.Hide();
			xForms.formGate.Hide();
		}

		// Service and gas station forms are shown by MainGame with their building's data.
		if (eGroup != EAdminGroup.Service) { xForms.formService.Hide(); }
		if (eGroup != EAdminGroup.GasStation) { xForms.formGasStation.Hide(); }
	}

	//--------------------------------------------------------------------
	private bool CanClick()
	{
		if (IsActive && !IsPaused)
		{
			MainMusic.Play(ESoundEffect.MenuClick);
			return true;
		}
		MainMusic.Play(ESoundEffect.MenuClickDisabled);
		return false;
	}

	public void OnHomeClick()
	{
		if (!CanClick()) { return; }
		MainGame.me.ActivateHome(null);
	}

	public void OnDrivingClick()
	{
		if (!CanClick()) { return; }
		MainGame.me.ActivateLastVehicle();
	}

	public void OnTaskClicks()
	{
		if (!CanClick()) { return; }
		MainGame.me.ActivateHomeCamera();
		SelectGroup(EAdminGroup.Tasks);
	}

	public void OnServiceClick()
	{
		if (!CanClick()) { return; }
		MainGame.me.ActivateService();
	}

	public void OnGasStationClick()
	{
		if (!CanClick()) { return; }
		MainGame.me.ActivateGasStation();
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// Ends the day. With flights still open (or bForceDetails) the player confirms first;
	/// bYesterday means the day is already over, so it ends at once.
	/// </summary>
	public void OnAddDayClick(bool bYesterday, bool bForceDetails = false)
	{
		if (!IsActive || IsPaused) { return; }

		int iOpen = 0;
		foreach (TFlight xFlight in FlightManager.me.m_axUserFlight)
		{
			if (!xFlight.m_bTasksCompleted) { iOpen++; }
		}

		if (bYesterday || (iOpen == 0 && !bForceDetails))
		{
			MainGame.me.AddDay();
			return;
		}

		FormManager.me.formQuery.Show(LocalizationManager.L("End day"), LocalizationManager.L("EndDayConfirm", iOpen.ToString()),
			LocalizationManager.L("Yes"), LocalizationManager.L("No"), delegate(bool bOk) { if (bOk) { MainGame.me.AddDay(); } });
	}

	//--------------------------------------------------------------------
	public void ShowActiveTask(TFlightTask xTask)
	{
		m_xActiveFlightTask = xTask;
		m_xActiveTask.SetActive(xTask != null);
		UpdateActiveTask();
	}

	public void HideActiveTask()
	{
		m_xActiveFlightTask = null;
		m_xActiveTask.SetActive(false);
	}

	private void UpdateActiveTask()
	{
		if (m_xActiveFlightTask == null) { return; }
		m_xTextActiveTask.text = m_xActiveFlightTask.m_xFlight.m_sName + " " + m_xActiveFlightTask.GetInfoString(true);
	}

	/// <summary>
	/// Counts the user tasks waiting for the player; the count also stops the fast-forward in
	/// MainGame.
	/// </summary>
	public void UpdateTaskCount()
	{
		int iCount = 0;
		foreach (TFlight xFlight in FlightManager.me.m_axUserFlight)
		{
			foreach (TFlightTask xTask in xFlight.m_axTask)
			{
				if (xTask.m_bActive && !xTask.m_bCompleted && !xTask.m_bCanceled) { iCount++; }
			}
		}
		FlightManager.me.m_iUserActiveTask = iCount;
		m_xTextTaskCount.text = iCount.ToString();
	}

	public void OnShowSortList(bool bShow)
	{
		m_xSortHint.SetActive(bShow);
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// Reached with the menu modifier held: Left and Right step through the groups whose tabs are
	/// usable.
	/// </summary>
	public override bool OnInputAction(EInputAction eAction)
	{
		if (base.OnInputAction(eAction)) { return true; }
		if (eAction != EInputAction.Left && eAction != EInputAction.Right) { return false; }
		if (!IsActive || IsPaused) { return true; }

		int iCount = (int)EAdminGroup.GasStation + 1;
		int iStep = (eAction == EInputAction.Right) ? 1 : iCount - 1;
		int iGroup = (int)m_eSelectedGroup;
		for (int i = 1; i < iCount; i++)
		{
			iGroup = (iGroup + iStep) % iCount;
			Button xButton = GetButton((EAdminGroup)iGroup);
			if (xButton == null || xButton.interactable)
			{
				MainGame.me.Select((EAdminGroup)iGroup);
				return true;
			}
		}
		return true;
	}

	private Button GetButton(EAdminGroup eGroup)
	{
		switch (eGroup)
		{
			case EAdminGroup.HQ:			return m_xBtnHome;
			case EAdminGroup.Tasks:			return m_xBtnTasks;
			case EAdminGroup.Driving:		return m_xBtnDrive;
			case EAdminGroup.Service:		return m_xBtnService;
			case EAdminGroup.GasStation:	return m_xBtnGasStation;
		}
		return null;
	}

	//--------------------------------------------------------------------
	void Update()
	{
		if (FlightManager.me == null) { return; }
		UpdateTaskCount();
		UpdateActiveTask();
	}
}

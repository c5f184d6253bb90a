/*
 * Manages the gas station panel, which has two personnel rows with two action buttons each, two
 * upgrade rows with one button each, and a vehicle-service list below them. SetContent pushes the
 * station's workers and upgrade levels into the row widgets, and Update calls Refresh every frame
 * while the panel is shown, so the rows track the station live. Keyboard navigation keeps a row
 * index: 0 and 1 are personnel rows, 2 and 3 are upgrade rows, and m_axUpgrade.Length + 2 or more
 * means the list. Button clicks go through OnPersonnelAction and OnUpgradeClick to assign, release
 * or cancel workers, start refueling, or request upgrades.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FormGasStation : TList
{
	private TextMeshProUGUI m_xTextName;
	private TextMeshProUGUI m_xTextFunction;
	private TextMeshProUGUI m_xTextStatus;
    private TextMeshProUGUI m_xTextFuel;
	
	/// <summary>
	/// Two entries are created in Initialize, and the navigation code hard-codes 2 as the personnel
	/// row count.
	/// </summary>
	private TGasStationPersonnel[] m_axPersonnel;
	private TServiceUpgrade[] m_axUpgrade;
		
	[HideInInspector]
	public TGasStation m_xGasStation;
	[HideInInspector]
	public bool m_bShown;
	[HideInInspector]
	public bool m_bInitialized;

	/// <summary>
	/// Row of the keyboard cursor; values at m_axUpgrade.Length + 2 or above mean the list has
	/// focus.
	/// </summary>
	private int currentRow;
	/// <summary>
	/// 0 or 1 within a personnel row; upgrade rows and the list use 0.
	/// </summary>
	private int currentRowButton;
	
	public FormGasStation()
	{
	}
	
	public void Initialize()
	{
		if (m_bInitialized)
		{			
			return;			
		}
		m_bInitialized = true;
		m_xTextName = transform.FindDeepChild<TextMeshProUGUI>("labelInfo1");
		m_xTextFunction = transform.FindDeepChild<TextMeshProUGUI>("labelInfo2");
		m_xTextStatus = transform.FindDeepChild<TextMeshProUGUI>("textInfo1");
		m_xTextFuel = transform.FindDeepChild<TextMeshProUGUI>("textInfo2");

		m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");		
		m_axPersonnel = new TGasStationPersonnel[2];
		
		for(int i = 0; i < m_axPersonnel.Length; i++){
			m_axPersonnel[i] = new TGasStationPersonnel();
			m_axPersonnel[i].Initialize(transform.FindDeepChild("Personnel" + (i+1)));
			// Each listener captures its own copy of the index instead of the shared loop
			// variable.
			int iPersonnelId = i;						
			// The action string is read from the row when the button is clicked, not when the
			// listener is registered.
			m_axPersonnel[i].m_axButtonAction[0].onClick.AddListener(delegate {OnPersonnelAction(iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[0]);});
			m_axPersonnel[i].m_axButtonAction[1].onClick.AddListener(delegate {OnPersonnelAction(iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[1]);});	
		}		
		m_axUpgrade = new TServiceUpgrade[2];
		for(int i = 0; i < m_axUpgrade.Length; i++){
			m_axUpgrade[i] = new TServiceUpgrade();
			m_axUpgrade[i].Initialize(transform.FindDeepChild("Upgrade" + (i + 1)));
			int iUpgradeId = i;						
			m_axUpgrade[i].m_xButtonUpgrade.onClick.AddListener(delegate {OnUpgradeClick(iUpgradeId);});			
		}
	}
		
	public void Refresh()
    {           
		if (!m_bShown || m_xGasStation == null)
		{
			return;
		}		
    	// Returns early when hidden or without a station, so Update's per-frame call does nothing
    	// then.
    	SetContent(m_xGasStation);	
	}
	
	public void SetContent(TGasStation xGasStation)
	{		
		if (xGasStation == null)
		{
			return;
		}
		
		m_xGasStation = xGasStation;				
		
		m_axUpgrade[0].Update(xGasStation.m_xGasStation.PersonnelUpdate, xGasStation.m_iUpgradeWorker);
		m_axUpgrade[1].Update(xGasStation.m_xGasStation.PumpUpdate, xGasStation.m_iUpgradePump);
		
		TPersonnel xWorker0 = m_xGasStation.m_xWorker0;
		TPersonnel xWorker1 = m_xGasStation.m_xWorker1;
		
		m_axPersonnel[0].Update(0, xWorker0, m_xGasStation);
		m_axPersonnel[1].Update(1, xWorker1, m_xGasStation);
		
		// The four info labels are blanked on every call.
		m_xTextName.text = "";		
		m_xTextFunction.text = "";
		m_xTextStatus.text = "";
		m_xTextFuel.text = "";
	}
	
	public override void OnSetFocus(bool bFocus)
	{
		if (bFocus)
		{						
			// GetInitialButton also moves currentRow and currentRowButton onto the button it
			// returns.
			Button xButton = GetInitialButton();
			if (xButton != null)
				xButton.Select();

			// The active list row goes back to Normal while a button holds the selection; this
			// needs m_iActiveIndex to be a valid row.
			if (m_xAdapter.GetItemCount() > 0)
			{
				m_xAdapter.SetItemState(m_axItem[m_iActiveIndex], EListItemState.Normal, m_iActiveIndex);
			}

			m_xActiveButton = xButton;
		}
		else
		{
			TInput.ReleaseSelection();
		}
	}

	public override bool OnInputAction(EInputAction eAction)
	{		
		if (base.OnInputAction(eAction)) {
			return true;
		}			
		
		switch (eAction) {
		case EInputAction.Left: {
			// move to the first button, if it's not already there
			if (currentRow < 2 && currentRowButton < 1 && 
				 m_axPersonnel[currentRow].m_axButtonAction[1].gameObject.activeSelf &&
				 m_axPersonnel[currentRow].m_axButtonAction[1].interactable)
			{
				currentRowButton = 1;
				m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].Select();
			}
		}
		return true;						
		
		case EInputAction.Right: {
			// move to the last button, if it's not already there
			if (currentRow < 2 && currentRowButton > 0 &&
				m_axPersonnel[currentRow].m_axButtonAction[0].gameObject.activeSelf &&
				m_axPersonnel[currentRow].m_axButtonAction[0].interactable)
			{
				currentRowButton = 0;
				m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].Select();
			}
		}
		return true;						
		
		case EInputAction.Up: {
			// start at the current row - 1 and check for a button
			Button buttonAbove = null;
			int checkingRowIndex = currentRow;
			bool skipTop = true;

			// are we switching from the list to somewhere else?
			if (checkingRowIndex >= m_axUpgrade.Length + 2) {
				// move up the list first
				if (MoveUp()) {
					skipTop = false;
				}
				else {
					// we're at the top of the list, go to bottom row
					m_xAdapter.SetItemState(m_axItem[m_iActiveIndex], EListItemState.Normal, m_iActiveIndex);
					EventSystem.current.SetSelectedGameObject(null);
					checkingRowIndex = m_axUpgrade.Length + 2;
				}
			}

			// Walks upward one row at a time. Example: from row 3 with upgrade 0 unusable, row 2
			// is passed over and row 1's buttons are tried.
			while (skipTop && checkingRowIndex > 0 &&
				checkingRowIndex <= m_axUpgrade.Length + 2 &&
				buttonAbove == null)
			{
				checkingRowIndex--;
				if (checkingRowIndex < 2)
				{
					// this row is a personnel row
					// check the first button, then the second if that's not active
					int iButton = currentRowButton;
					// Tries the current column first, then the other one, wrapping 1 to 0, and
					// stops after both; from column 1 in a row where only button 0 is usable, it
					// checks 1 and then picks 0.
					do
					{
						if (m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton].gameObject.activeSelf &&
							m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton].interactable)
						{
							buttonAbove = m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton];
							currentRow = checkingRowIndex;
							currentRowButton = iButton;
							break;
						}
						iButton++;
						if (iButton > 1)
							iButton = 0;
					}
					while (iButton != currentRowButton);
				}
				else if (checkingRowIndex < (m_axUpgrade.Length + 2))
				{
					// this row is an upgrade row
					if (m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade.gameObject.activeSelf &&
						m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade.interactable)
					{
						buttonAbove = m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade;
						currentRow = checkingRowIndex;
						currentRowButton = 0;
					}
				}
			}
			// If no usable button lies above, both the selection and currentRow stay unchanged.
			if (buttonAbove != null)
				buttonAbove.Select();
		}
		return true;						
		
		case EInputAction.Down: {
			// start at the current row + 1 and check for a button
			Button buttonBelow = null;
			int checkingRowIndex = currentRow;

			// In the list, Down just moves within it; checkingRowIndex is already at the loop
			// bound, so no button search follows.
			if (checkingRowIndex >= m_axUpgrade.Length + 2) {
				MoveDown();
			}

			// Walks downward; past the last upgrade row it drops into the list, but only if the
			// list has items.
			while (checkingRowIndex < (m_axUpgrade.Length + 2) && buttonBelow == null)
			{
				checkingRowIndex++;
				if (checkingRowIndex < 2)
				{
					// this row is a personnel row
					// check the first button, then the second if that's not active
					int iButton = currentRowButton;
					do
					{
						if (m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton].gameObject.activeSelf &&
							m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton].interactable)
						{
							buttonBelow = m_axPersonnel[checkingRowIndex].m_axButtonAction[iButton];
							currentRow = checkingRowIndex;
							currentRowButton = iButton;
							break;
						}
						iButton++;
						if (iButton > 1)
							iButton = 0;
					}
					while (iButton != currentRowButton);
				}
				else if (checkingRowIndex < (m_axUpgrade.Length + 2))
				{
					// this row is an upgrade row
					if (m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade.gameObject.activeSelf &&
						m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade.interactable)
					{
						buttonBelow = m_axUpgrade[checkingRowIndex - 2].m_xButtonUpgrade;
						currentRow = checkingRowIndex;
						currentRowButton = 0;
					}
				}
				else if (m_xAdapter.GetItemCount() > 0)
				{
					// this is the bottom row, so give up and drop in to the driver list
					if (currentRow < 2)
					{
						// A deselect event is sent to the button being left, because the selection
						// moves into the list rather than onto another button.
						ExecuteEvents.Execute<IDeselectHandler>(m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.deselectHandler);
					}
					else
					{
						ExecuteEvents.Execute<IDeselectHandler>(m_axUpgrade[currentRow - 2].m_xButtonUpgrade.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.deselectHandler);						
					}

					// The active index is cleared before selecting row 0, and currentRow moves to
					// the list value so Up, Down and Accept treat the list as focused.
					m_iActiveIndex = -1;
					ListSetActiveIndex(0);
					currentRow = m_axUpgrade.Length + 2;
					currentRowButton = 0;
					break;
				}
			}
			
			if (buttonBelow != null)
				buttonBelow.Select();
		}
		return true;						
		
		case EInputAction.Accept: {
			// check if we're in the list
			if (currentRow >= m_axUpgrade.Length + 2)
				// call a list action
				m_xAdapter.ClickItem(m_iActiveIndex);
			else
				ButtonSelected.InvokeSelected();
		}
		return true;
		
		case EInputAction.Back: {
		}
		return true;			
		}
		
		return false;
	}

	private Button GetInitialButton()
	{
		Button xButton = null;
		// Scans rows top to bottom and personnel buttons in index order, returning the first
		// visible, interactable one; with none it returns null and leaves the cursor unchanged.
		for (int i = 0; i < m_axUpgrade.Length + 2; i++)
		{
			if (i < 2)
			{
				for (int j = 0; j < 2; j++)
				{
					if (m_axPersonnel[i].m_axButtonAction[j].gameObject.activeSelf &&
						m_axPersonnel[i].m_axButtonAction[j].interactable)
					{
						xButton = m_axPersonnel[i].m_axButtonAction[j];
						currentRow = i;
						currentRowButton = j;
						break;
					}
				}
				if (xButton != null)
				{
					break;
				}
			}
			else
			{
				if (m_axUpgrade[i - 2].m_xButtonUpgrade.gameObject.activeSelf &&
					m_axUpgrade[i - 2].m_xButtonUpgrade.interactable)
				{
					xButton = m_axUpgrade[i - 2].m_xButtonUpgrade;
					currentRow = i;
					currentRowButton = 0;
					break;
				}
			}
		}

		return xButton;
	}
			
	public bool isShown() { return m_bShown; }
	
	public void Show(TGasStation xGasStation)
	{		
		if (!m_bInitialized)
		{
			Initialize();
			gameObject.SetActive(true);
		}		
		// The slide-in restarts when the panel is hidden, inactive or mid-transition, so reopening
		// during a slide-out still brings it back.
		if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0, 0, 0.25f);			
		}
		SetContent(xGasStation);
		
		// A new service adapter is built on every Show, which also hides the list and property
		// forms.
		TListAdapter xAdapter = new TListAdapterVehicleService(false);
		xAdapter.m_xList = this;
		ListSetContent(xAdapter);
		TInput.SetFocus(this);
				
		FormManager.me.formList.Hide();		
		FormManager.me.formVehicleProperties.Hide();		
		FormManager.me.formPersonnelProperties.Hide();		
	}

	public void Hide()
	{
		if (m_bShown)
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0, 0, 0.25f);
		}
		m_bShown = false;
		// Clearing the station stops Update's refresh; input focus is not released here.
		m_xGasStation = null;
	}

	public void AssignWorker(int iSlot, TPersonnel xWorker)
	{
		// A worker driving a vehicle on a flight task is left unassigned without any message.
		if (xWorker.m_xVehicleDriving != null)
		{
			if (xWorker.m_xVehicleDriving.m_xGameVehicle.m_xTask.m_xFlightTask != null)
			{
				return;
			}
		}

		// If the requirements fail, a one-button notice names the required engineer level and
		// nothing is assigned.
		if (!m_xGasStation.m_xRequirements.Check(xWorker))
		{
			FormManager.me.formQuery.Show(
	            LocalizationManager.L("Gas Station"),
                LocalizationManager.L("NotMeetRequirementsStation",
                    LocalizationManager.L("EngineerLevelReadout", m_xGasStation.m_xRequirements.PersonnelEngineer.ToString()), string.Empty, string.Empty, string.Empty),
				LocalizationManager.L("ok"),
				null,
			    delegate(bool ok)
			    {
			        return;
			    }, false, false);
			return;
		}
		// The worker's previous station, driving and service jobs are released before the worker
		// takes the slot.
		xWorker.ReleaseStation();
		xWorker.UnassignVehicleDriving();
		xWorker.UnassignVehicleService();
		if (iSlot == 0)
		{
			m_xGasStation.m_xWorker0 = xWorker;
		}
		else
		{
			m_xGasStation.m_xWorker1 = xWorker;		
		}
		xWorker.AssignStation(EStation.GasStation, m_xGasStation.m_xGasStation);
	}
	
	public void ReleaseWorker(int iSlot)
	{
		// Any slot other than 0 is treated as slot 1.
		TPersonnel xWorker = iSlot == 0 ? m_xGasStation.m_xWorker0 : m_xGasStation.m_xWorker1;
		if (xWorker == null)
		{
			return;
		}			
		xWorker.UnassignVehicleDriving();
		xWorker.UnassignVehicleService();
		xWorker.ReleaseStation();
		if (iSlot == 0)
		{
			m_xGasStation.m_xWorker0 = null;
		}
		else
		{
			m_xGasStation.m_xWorker1 = null;		
		}
	}
	
	public void OnCloseClick()
	{
		Hide();		
	}
	
	public void OnUpgradeClick(int iUpgrade)
	{
		m_xGasStation.UpgradeQuery(iUpgrade);
	}

	public void OnPersonnelAction(int iWorker, string sAction)
	{
		TPersonnel xWorker = iWorker == 0 ? m_xGasStation.m_xWorker0 : m_xGasStation.m_xWorker1;
		
		// After AssignPlayer none of the later checks match; the next frame's Update refreshes the
		// rows.
		if (sAction == "AssignPlayer")
		{
			AssignWorker(iWorker, PersonnelManager.me.m_xPlayer);
		}
		
		if (sAction == "Assign")
		{
			if (iWorker == 0 && m_xGasStation.m_xWorker0 == null)
			{
				// This list is opened without the station's requirements, unlike
				// OnPersonnelClick0; AssignWorker still checks them when a worker is selected.
				PersonnelManager.me.ShowAvailableWorkers("Select gas station worker", null, OnListSelectWorker0);
			}
			if (iWorker == 1 && m_xGasStation.m_xWorker1 == null)
			{
				PersonnelManager.me.ShowAvailableWorkers("Select gas station worker", null, OnListSelectWorker1);
			}
			return;
		}		
		else if (sAction == "Cancel")
		{			
			// Cancel requires the slot's worker to be non-null and to have a service vehicle.
			VehicleManager.me.VehicleCancelTask(xWorker.m_xVehicleService.m_xGameVehicle );
			return;
		}
		else if (sAction == "StartRefuel")
		{						
			// Refuels the vehicle the station reports as available, and does nothing when there is
			// none.
			TVehicle xVehicle = m_xGasStation.VehicleJobAvailable();
			if (xVehicle != null) {
				VehicleManager.me.VehicleRefuel(xVehicle);
			}
			return;
		}
		else if (sAction == "Release")
		{
			ReleaseWorker(iWorker);			
			Refresh();
			return;
		}		
	}
	
	public void OnPersonnelClick0()
	{	
		if (m_xGasStation.m_xWorker0 == null)
		{
			PersonnelManager.me.ShowAvailableWorkers("Select service worker", m_xGasStation.m_xRequirements, OnListSelectWorker0);
		}
		
	}
	
	public void OnPersonnelClick1()
	{
		if (m_xGasStation.m_xWorker1 == null)
		{
			PersonnelManager.me.ShowAvailableWorkers("Select service worker", m_xGasStation.m_xRequirements, OnListSelectWorker1);
		}
	}

	private void OnListSelectWorker0(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
	{
		AssignWorker(0, xPersonnel);
		Refresh();
		// The worker picker is closed after the assignment and refresh.
		FormManager.me.formList.Hide();
	}
	
	private void OnListSelectWorker1(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
	{
		AssignWorker(1, xPersonnel);
		Refresh();
		FormManager.me.formList.Hide();
	}

	void Start()
	{
		// Setup runs here only if Show hasn't already initialized the form; without a station the
		// object is deactivated.
		if (!m_bInitialized)
		{
			Initialize();
			if (m_xGasStation != null)
			{
				SetContent(m_xGasStation);				
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	void Update()
	{
		// Refreshes every frame while the panel is shown and has a station.
		if (m_bShown && m_xGasStation != null)
		{			
			Refresh();
		}
	}		
}

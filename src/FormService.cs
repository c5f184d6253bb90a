/*
 * Drives a service-station panel made of two worker slots with two action buttons each, three
 * upgrade rows, and a vehicle list handled by the TList base. Show initializes the panel on first
 * use, fills it through SetContent, installs a vehicle-service list adapter and takes input focus.
 * While the form is shown and bound to a service, Update calls Refresh every frame, which rebuilds
 * both worker panels and all upgrade rows from the TService. Button clicks lead to
 * OnPersonnelAction and OnUpgradeClick, which change the service's worker slots or start tasks.
 * Directional navigation moves through a row index: rows 0 and 1 are the worker panels, rows 2 to
 * 4 the upgrades, and row 5 hands control to the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FormService : TList
{
    private TextMeshProUGUI m_xTextName;  // "labelInfo1"
    private TextMeshProUGUI m_xTextFunction;  // "labelInfo2"
    private TextMeshProUGUI m_xTextStatus;  // "textInfo1"
    private TextMeshProUGUI m_xTextFuel;  // "textInfo2"

    /// <summary>
    /// Worker panels, one per slot of the service; the array index is the slot number that
    /// AssignWorker and ReleaseWorker use.
    /// </summary>
    TServicePersonnel[] m_axPersonnel = null;  // 2
    /// <summary>
    /// Upgrade rows, filled by SetContent in the order worker, workshop, lift; their count plus 2
    /// is the list's row index during navigation.
    /// </summary>
    TServiceUpgrade[] m_axUpgrade = null;  // 3

    [HideInInspector]
    public TService m_xService = null;
    [HideInInspector]
    public bool m_bShown = false;
    [HideInInspector]
    public bool m_bInitialized = false;

    /// <summary>
    /// Navigation row: 0 and 1 are worker panels, 2 up to m_axUpgrade.Length+1 are upgrade buttons,
    /// and m_axUpgrade.Length+2 is the list.
    /// </summary>
    private int currentRow = 0;
    /// <summary>
    /// Which of the two action buttons is focused in a worker row; it is set to 0 on upgrade and
    /// list rows.
    /// </summary>
    private int currentRowButton = 0;

    public FormService()
    {

    }

    public void Initialize()
    {
        if (m_bInitialized)
            return;

        m_bInitialized = true;

        m_xTextName = transform.FindDeepChild<TextMeshProUGUI>("labelInfo1");
        m_xTextFunction = transform.FindDeepChild<TextMeshProUGUI>("labelInfo2");
        m_xTextStatus = transform.FindDeepChild<TextMeshProUGUI>("textInfo1");
        m_xTextFuel = transform.FindDeepChild<TextMeshProUGUI>("textInfo2");
        m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");

        // Panels are found under children named Personnel1 and Personnel2, so slot i maps to the
        // child numbered i+1.
        m_axPersonnel = new TServicePersonnel[2];
        for (int i = 0; i < m_axPersonnel.Length; i++)
        {
            m_axPersonnel[i] = new TServicePersonnel();
            m_axPersonnel[i].Initialize(transform.FindDeepChild("Personnel" + (i + 1)));
            // Every iteration of a for statement shares one loop variable, so without this copy
            // each listener would read i after the loop, which is 2, outside the array.
            int iPersonnelId = i;
            // The action string is read when the click happens, not when the listener is added, so
            // each button runs whatever action TServicePersonnel.Update last stored for it.
            m_axPersonnel[i].m_axButtonAction[0].onClick.AddListener(delegate () { OnPersonnelAction(iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[0]); });
            m_axPersonnel[i].m_axButtonAction[1].onClick.AddListener(delegate () { OnPersonnelAction(iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[1]); });
        }

        m_axUpgrade = new TServiceUpgrade[3];
        for (int i = 0; i < m_axUpgrade.Length; i++)
        {
            m_axUpgrade[i] = new TServiceUpgrade();
            // Rows come from Upgrade1 to Upgrade3; the click passes the row index, which
            // SetContent ties to the worker, workshop and lift upgrades in that order.
            m_axUpgrade[i].Initialize(transform.FindDeepChild("Upgrade" + (i + 1)));
            int iUpgradeId = i;
            m_axUpgrade[i].m_xButtonUpgrade.onClick.AddListener(delegate () { OnUpgradeClick(iUpgradeId); });
        }
    }

    public void Refresh()
    {
        // Does nothing before Show or after Hide, because Hide clears both m_bShown and
        // m_xService.
        if (m_bShown == false || m_xService == null)
            return;
        SetContent (m_xService);
    }

    public void SetContent(TService xService)
    {
        // A null service leaves the panel and m_xService as they were.
        if (xService == null)
            return;

        m_xService = xService;

        // Each row gets its upgrade definition and the service's current level for it; a null
        // definition hides the row.
        m_axUpgrade[0].Update(xService.m_xService.PersonnelUpdate, xService.m_iUpgradeWorker);
        m_axUpgrade[1].Update(xService.m_xService.WorkshopUpdate, xService.m_iUpgradeWorkshop);
        m_axUpgrade[2].Update(xService.m_xService.LiftUpdate, xService.m_iUpgradeLift);

        TPersonnel xWorker0 = m_xService.m_xWorker0;
        TPersonnel xWorker1 = m_xService.m_xWorker1;

        // Each panel gets its slot index so it can tell whether the worker upgrade level unlocks
        // that slot.
        m_axPersonnel[0].Update(0, xWorker0, m_xService);
        m_axPersonnel[1].Update(1, xWorker1, m_xService);

        // The four info texts are blanked on every call, and Update calls this every frame, so any
        // text put on them is cleared on the next refresh.
        m_xTextName.text = string.Empty;
        m_xTextFunction.text = string.Empty;
        m_xTextStatus.text = string.Empty;
        m_xTextFuel.text = string.Empty;
    }

    public override void OnSetFocus(bool bFocus)
    {
        // Gaining focus selects the first usable button from the top and sets the list item at
        // m_iActiveIndex back to Normal, so focus starts above the list.
        if (bFocus)
        {
            // GetInitialButton also moves currentRow and currentRowButton to the button it finds;
            // when none is usable they keep their old values and nothing is selected.
            Button button = GetInitialButton();
            if (button != null)
            {
                button.Select();
            }

            if (m_xAdapter.GetItemCount() > 0)
			{
				m_xAdapter.SetItemState(m_axItem[m_iActiveIndex], EListItemState.Normal, m_iActiveIndex);
            }
            m_xActiveButton = button;
        }
        else
        {
            TInput.ReleaseSelection();
        }
    }

    public override bool OnInputAction(EInputAction eAction)
    {
        // Actions that the TList base consumes are not handled again here.
        if (base.OnInputAction(eAction) == true)
            return true;

        switch (eAction)
        {
            // In a worker row, Left moves from button 0 to button 1 and Right moves back, only to
            // a button that is both active and interactable; on other rows the key is consumed
            // without effect.
            case EInputAction.Left:
                if (currentRow < 2 && currentRowButton < 1)
                {
                    if (m_axPersonnel[currentRow].m_axButtonAction[1].gameObject.activeSelf && m_axPersonnel[currentRow].m_axButtonAction[1].interactable)
                    {
                        currentRowButton = 1;
                        m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].Select();
                    }
                }
                return true;
            case EInputAction.Right:
                if (currentRow < 2 && currentRowButton > 0)
                {
                    if (m_axPersonnel[currentRow].m_axButtonAction[0].gameObject.activeSelf && m_axPersonnel[currentRow].m_axButtonAction[0].interactable)
                    {
                        currentRowButton = 0;
                        m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].Select();
                    }
                }
                return true;
            case EInputAction.Up:
                {
                    Button button = null;
                    int iRow = currentRow;
                    bool bDone = false;

                    // On the list row, Up first moves inside the list; only when MoveUp returns
                    // false does focus leave it, with the item reset to Normal and the selection
                    // cleared, and the search starts from the list row.
                    if (iRow >= m_axUpgrade.Length + 2)
                    {
                        if (MoveUp() == false)
                        {
                            m_xAdapter.SetItemState(m_axItem[m_iActiveIndex], EListItemState.Normal, m_iActiveIndex);
                            EventSystem.current.SetSelectedGameObject(null);
                            iRow = m_axUpgrade.Length + 2;
                        }
                        else
                        {
                            bDone = true;
                        }
                    }

                    // Walks upward until an active, interactable button is found. Example: from
                    // upgrade row 3 with row 2's button hidden, it checks row 2, then worker row
                    // 1. Passing row 0 without a match selects nothing.
                    while (bDone == false && iRow > 0 && iRow <= m_axUpgrade.Length + 2 && button == null)
                    {
                        iRow--;

                        if (iRow < 2)
                        {
                            // personnel
                            int iButton = currentRowButton;
                            // Tries the column that focus came from first, then the other one;
                            // iButton wraps from 1 to 0, so the do-while checks each of the two
                            // buttons once.
                            do
                            {
                                if (m_axPersonnel[iRow].m_axButtonAction[iButton].gameObject.activeSelf && m_axPersonnel[iRow].m_axButtonAction[iButton].interactable)
                                {
                                    button = m_axPersonnel[iRow].m_axButtonAction[iButton];
                                    currentRow = iRow;
                                    currentRowButton = iButton;
                                    break;
                                }
                                iButton++;
                                if (iButton > 1)
                                    iButton = 0;
                            }
                            while (iButton != currentRowButton);
                        }
                        else
                        {
                            // upgrades
                            if (m_axUpgrade[iRow - 2].m_xButtonUpgrade.gameObject.activeSelf && m_axUpgrade[iRow - 2].m_xButtonUpgrade.interactable)
                            {
                                button = m_axUpgrade[iRow - 2].m_xButtonUpgrade;
                                currentRow = iRow;
                                currentRowButton = 0;
                            }
                        }
                    }

                    if (button != null)
                        button.Select();
                }
                return true;
            case EInputAction.Down:
                {
                    Button button = null;
                    int iRow = currentRow;

                    // On the list row, Down only moves inside the list; iRow is already at the
                    // list row, so the search loop below does not run.
                    if (iRow >= m_axUpgrade.Length + 2)
                    {
                        MoveDown();
                    }

                    // Walks downward. Example: from worker row 0 with all three upgrade buttons
                    // disabled, it checks rows 1 to 4 and then reaches 5, the list row.
                    while (iRow < m_axUpgrade.Length + 2 && button == null)
                    {
                        iRow++;

                        if (iRow < 2)
                        {
                            // personnel
                            int iButton = currentRowButton;
                            do
                            {
                                if (m_axPersonnel[iRow].m_axButtonAction[iButton].gameObject.activeSelf && m_axPersonnel[iRow].m_axButtonAction[iButton].interactable)
                                {
                                    button = m_axPersonnel[iRow].m_axButtonAction[iButton];
                                    currentRow = iRow;
                                    currentRowButton = iButton;
                                    break;
                                }
                                iButton++;
                                if (iButton > 1)
                                {
                                    iButton = 0;
                                }
                            }
                            while (iButton != currentRowButton);
                        }
                        else if (iRow < m_axUpgrade.Length + 2)
                        {
                            // upgrades
                            if (m_axUpgrade[iRow - 2].m_xButtonUpgrade.gameObject.activeSelf && m_axUpgrade[iRow - 2].m_xButtonUpgrade.interactable)
                            {
                                button = m_axUpgrade[iRow - 2].m_xButtonUpgrade;
                                currentRow = iRow;
                                currentRowButton = 0;
                            }
                        }
                        else
                        {
                            // Entering the list needs at least one item; with an empty list the
                            // loop ends at row 5 with no button, and focus stays where it was.
                            if (m_xAdapter.GetItemCount() > 0)
                            {
                                if (currentRow < 2)
                                {
                                    // A deselect event is sent by hand to the button that had
                                    // focus so that its highlight is removed, because no other
                                    // button is selected on this path.
                                    ExecuteEvents.Execute<IDeselectHandler>(m_axPersonnel[currentRow].m_axButtonAction[currentRowButton].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.deselectHandler);
                                }
                                else
                                {
                                    ExecuteEvents.Execute<IDeselectHandler>(m_axUpgrade[currentRow - 2].m_xButtonUpgrade.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.deselectHandler);
                                }

                                // The active index is cleared before ListSetActiveIndex(0), so the
                                // list is moved to its first item from having no active item;
                                // currentRow then marks the list row for later Up, Down and
                                // Accept.
                                m_iActiveIndex = -1;
                                ListSetActiveIndex(0);
                                currentRow = m_axUpgrade.Length + 2;
                                currentRowButton = 0;
                                break;
                            }
                        }
                    }

                    if (button != null)
                        button.Select();
                }
                return true;
            case EInputAction.Accept:
                // Accept clicks the active list item when the list row has focus.
                if (currentRow >= m_axUpgrade.Length + 2)
                {
                    // list
                    m_xAdapter.ClickItem(m_iActiveIndex);
                }
                else
                {
                    // On a button row, Accept is passed to ButtonSelected.InvokeSelected instead
                    // of using currentRow to pick a button.
                    ButtonSelected.InvokeSelected();
                }
                return true;
            // Back is reported as handled but does nothing; every action not listed returns false.
            case EInputAction.Back:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Scans rows from the top, trying button 0 before button 1 in worker rows, and returns the
    /// first active, interactable button. It updates currentRow and currentRowButton as it goes,
    /// and returns null with both unchanged when no button qualifies.
    /// </summary>
    private Button GetInitialButton()
    {
        Button button = null;

        for (int iRow = 0; iRow < m_axUpgrade.Length + 2; iRow++)
        {
            if (iRow < 2)
            {
                // personnel
                for (int iButton = 0; iButton < 2; iButton++)
                {
                    if (m_axPersonnel[iRow].m_axButtonAction[iButton].gameObject.activeSelf && m_axPersonnel[iRow].m_axButtonAction[iButton].interactable)
                    {
                        button = m_axPersonnel[iRow].m_axButtonAction[iButton];
                        currentRow = iRow;
                        currentRowButton = iButton;
                        break;
                    }
                }

                if (button != null)
                    break;
            }
            else
            {
                // upgrades
                if (m_axUpgrade[iRow - 2].m_xButtonUpgrade.gameObject.activeSelf && m_axUpgrade[iRow - 2].m_xButtonUpgrade.interactable)
                {
                    button = m_axUpgrade[iRow - 2].m_xButtonUpgrade;
                    currentRow = iRow;
                    currentRowButton = 0;
                    break;
                }
            }
        }

        return button;
    }

    public bool isShown()
    {
        return m_bShown;
    }

    public void Show(TService xService)
    {
        // The first Show on a form that was never initialized sets up child references and
        // activates the object, which Start may have deactivated.
        if (m_bInitialized == false)
        {
            Initialize();
            gameObject.SetActive(true);
        }

        // The slide-in runs when the form is hidden, inactive or in a transition, so calling Show
        // on a form that is already visible only swaps its content.
        if (m_bShown == false || gameObject.activeSelf == false || UITransitionManager.me.isInTransition(gameObject) == true)
        {
            m_bShown = true;
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
        }

        SetContent(xService);

        // Each Show creates a new vehicle-service adapter and gives it a reference back to this
        // form before ListSetContent installs it.
        TListAdapter xList = new TListAdapterVehicleService(true);
        xList.m_xList = this;
        ListSetContent(xList);

		TInput.SetFocus(this);

        // The worker picker and the property forms are hidden so they do not stay open over this
        // panel.
        FormManager.me.formList.Hide();
        FormManager.me.formVehicleProperties.Hide();
        FormManager.me.formPersonnelProperties.Hide();
    }

    public void Hide()
    {
        // The slide-out only runs for a form that is shown; clearing m_xService stops Update from
        // refreshing.
        if (m_bShown == true)
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
        }

        m_bShown = false;
        m_xService = null;
    }

    public void AssignWorker(int iSlot, TPersonnel xWorker)
    {
        // A worker whose driven vehicle has a flight task is not assigned, and the call returns
        // with no message.
        if (xWorker.m_xVehicleDriving != null && xWorker.m_xVehicleDriving.m_xGameVehicle.m_xTask.m_xFlightTask != null)
        {
            return;
        }

        // A worker who fails the station requirements gets a one-button dialog that shows the
        // required engineer level, and the slot stays unchanged; the empty callback means closing
        // the dialog does nothing more.
        if (m_xService.m_xRequirements.Check(xWorker) == false)
        {
            FormManager.me.formQuery.Show(
                LocalizationManager.L("Service Station"),
                LocalizationManager.L("NotMeetRequirementsStation", LocalizationManager.L("EngineerLevelReadout", m_xService.m_xRequirements.PersonnelEngineer.ToString(), string.Empty, string.Empty, string.Empty), string.Empty, string.Empty, string.Empty),
                LocalizationManager.L("ok"),
                null,
                delegate (bool ok) { },
                false);
            return;
        }

        // The worker's earlier station and vehicle assignments are dropped before the slot is set,
        // and then the worker is bound to this service's station.
        xWorker.ReleaseStation();
        xWorker.UnassignVehicleDriving();
        xWorker.UnassignVehicleService();

        // Slot 0 writes m_xWorker0; any other value writes m_xWorker1.
        if (iSlot == 0)
        {
            m_xService.m_xWorker0 = xWorker;
        }
        else
        {
            m_xService.m_xWorker1 = xWorker;
        }
        xWorker.AssignStation(EStation.Service, m_xService.m_xService);
    }

    public void ReleaseWorker(int iSlot)
    {
        // Any slot other than 0 is treated as slot 1; an empty slot is ignored.
        TPersonnel xWorker = iSlot == 0 ? m_xService.m_xWorker0 : m_xService.m_xWorker1;
        if (xWorker == null)
        {
            return;
        }

        xWorker.UnassignVehicleDriving();
        xWorker.UnassignVehicleService();
        xWorker.ReleaseStation();

        if (iSlot == 0)
        {
            m_xService.m_xWorker0 = null;
        }
        else
        {
            m_xService.m_xWorker1 = null;
        }
    }

    public void OnCloseClick()
    {
        Hide();
    }

    public void OnUpgradeClick(int iUpgrade)
    {
        // The row index 0, 1 or 2 is passed on unchanged and matches the worker, workshop and lift
        // rows that SetContent set up.
        m_xService.UpgradeQuery(iUpgrade);
    }

    /// <summary>
    /// sAction is one of the strings that TServicePersonnel.AddAction stored for the clicked
    /// button; a string that no branch matches does nothing.
    /// </summary>
    public void OnPersonnelAction(int iWorker, string sAction)
    {
        TPersonnel oWorker = iWorker == 0 ? m_xService.m_xWorker0 : m_xService.m_xWorker1;

        // AssignPlayer puts the player character in the slot through AssignWorker, so the
        // flight-task and requirement checks still apply; it has no return, but none of the later
        // strings can match.
        if (sAction == "AssignPlayer")
        {
            AssignWorker(iWorker, PersonnelManager.me.m_xPlayer);
        }

        if (sAction == "Assign")
        {
            // Assign opens the worker picker only when the slot is empty and passes no
            // requirements filter; AssignWorker checks requirements once a worker is chosen.
            if (iWorker == 0 && m_xService.m_xWorker0 == null)
            {
                PersonnelManager.me.ShowAvailableWorkers("Select service worker", null, OnListSelectWorker0);
            }

            if (iWorker == 1 && m_xService.m_xWorker1 == null)
            {
                PersonnelManager.me.ShowAvailableWorkers("Select service worker", null, OnListSelectWorker1);
            }
            return;
        }

        if (sAction == "Cancel")
        {
            // Cancel is put on a button only when the worker has a service vehicle, and it cancels
            // that vehicle's task.
            VehicleManager.me.VehicleCancelTask(oWorker.m_xVehicleService.m_xGameVehicle);
            return;
        }

        if (sAction == "StartService")
        {
            // StartService begins maintenance on a vehicle waiting at a service parking space, if
            // one exists; otherwise the click does nothing.
            TVehicle oTaxi = m_xService.VehicleJobAvailable(EParkingSpaceFunction.Service);
            if (oTaxi != null)
            {
                VehicleManager.me.VehicleMaintenance(oTaxi);
            }
            return;
        }

        if (sAction == "Release")
        {
            ReleaseWorker(iWorker);
            // Refresh rebuilds the panel at once, so the released slot shows its empty state and
            // its new actions.
            Refresh();
            return;
        }
    }

    /// <summary>
    /// Clicking an empty slot opens the picker filtered by the service's requirements; a filled
    /// slot ignores the click.
    /// </summary>
    public void OnPersonnelClick0()
    {
        if (m_xService.m_xWorker0 == null)
        {
            PersonnelManager.me.ShowAvailableWorkers("Select service worker", m_xService.m_xRequirements, OnListSelectWorker0);
        }
    }

    public void OnPersonnelClick1()
    {
        if (m_xService.m_xWorker1 == null)
        {
            PersonnelManager.me.ShowAvailableWorkers("Select service worker", m_xService.m_xRequirements, OnListSelectWorker1);
        }
    }

    /// <summary>
    /// Worker picker callback: the chosen worker goes into slot 0, the panel is rebuilt and the
    /// picker form is closed.
    /// </summary>
    void OnListSelectWorker0(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
    {
        AssignWorker(0, xPersonnel);
        Refresh();
        FormManager.me.formList.Hide();
    }

    /// <summary>
    /// Same as OnListSelectWorker0, for slot 1.
    /// </summary>
    void OnListSelectWorker1(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
    {
        AssignWorker(1, xPersonnel);
        Refresh();
        FormManager.me.formList.Hide();
    }

    /// <summary>
    /// Start initializes the form only if Show has not done it already; without a service the
    /// object is deactivated until Show turns it on again.
    /// </summary>
    void Start ()
    {
        if (m_bInitialized == false)
        {
            this.Initialize();
            if (m_xService != null)
            {
                SetContent(m_xService);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// The per-frame rebuild keeps worker status, task progress and upgrade affordability current
	/// as money and tasks change.
	/// </summary>
	void Update ()
    {
        if (m_bShown == false || m_xService == null)
            return;

        Refresh();
    }
}

/// <summary>
/// One upgrade row: name and price texts, up to five level stars and an upgrade button, all found
/// under the row's transform in Initialize.
/// </summary>
public class TServiceUpgrade
{
    public GameObject m_xUpgrade;
    public TextMeshProUGUI m_xTextName;
    public TextMeshProUGUI m_xTextPrice;
    public Image[] m_axImageStars;
    public Button m_xButtonUpgrade;

    public TServiceUpgrade()
    {

    }

    public void Initialize(Transform xTransform)
    {
        m_xUpgrade = xTransform.gameObject;
        m_xTextName = xTransform.FindDeepChild<TextMeshProUGUI>("textUpgrade");
        m_xTextPrice = xTransform.FindDeepChild<TextMeshProUGUI>("textPrice");
        // Five star images are looked up, so an upgrade with more than five levels shows only five
        // stars.
        m_axImageStars = new Image[5];
        m_axImageStars[0] = xTransform.FindDeepChild<Image>("Star1");
        m_axImageStars[1] = xTransform.FindDeepChild<Image>("Star2");
        m_axImageStars[2] = xTransform.FindDeepChild<Image>("Star3");
        m_axImageStars[3] = xTransform.FindDeepChild<Image>("Star4");
        m_axImageStars[4] = xTransform.FindDeepChild<Image>("Star5");
        m_xButtonUpgrade = xTransform.FindDeepChild<Button>("btnUpgrade");
    }

    public void Hide()
    {
        m_xUpgrade.SetActive(false);
    }

    /// <summary>
    /// iLevel picks the next level's entry, whose required level and price decide whether the
    /// button is interactable and what the price text shows.
    /// </summary>
    public void Update(BuildingUpgrade xUpgrade, int iLevel)
    {
        // A null definition hides the whole row.
        if (xUpgrade == null)
        {
            m_xUpgrade.SetActive(false);
            return;
        }

        m_xUpgrade.SetActive(true);

        // iLevel indexes the next level to buy; at or past Level.Length there is none and no
        // upgrade is possible. Example: three levels and iLevel 3 give null.
        TBuildingUpgradeLevel xUpgradeLevel = iLevel >= xUpgrade.Level.Length ? null : xUpgrade.Level[iLevel];
        string upgradeLock = string.Empty;
        bool bCanUpgrade = (xUpgradeLevel != null);
        if (bCanUpgrade)
        {
            // The required level is checked before money, and money only when the level check
            // passes, so upgradeLock names the first unmet condition: a required level of 5 shows
            // Level 5 even when funds are also short.
            if (MainGame.me.Game.Level < xUpgradeLevel.RequiredLevel)
            {
                bCanUpgrade = false;
                upgradeLock = "Level " + xUpgradeLevel.RequiredLevel;
            }

            if (bCanUpgrade && MainGame.me.Game.Money < xUpgradeLevel.Price)
            {
                bCanUpgrade = false;
                upgradeLock = eMath.NumToCurrency((int)xUpgradeLevel.Price);
            }

        }

        // Visibility comes from the definition's own m_iLevel, while interactability comes from
        // bCanUpgrade, which was derived from iLevel.
        m_xButtonUpgrade.gameObject.SetActive(xUpgrade.m_iLevel < xUpgrade.Level.Length);
        m_xButtonUpgrade.interactable = true;
        m_xButtonUpgrade.interactable = bCanUpgrade;

        ToolTip xToolTip = m_xButtonUpgrade.GetComponent<ToolTip>();

        if (xUpgrade.m_iLevel < xUpgrade.Level.Length)
        {
            if (xToolTip != null)
            {
                xToolTip.SetColor(EToolTipColor.Default);
                xToolTip.Text = xUpgradeLevel.ToolTipText;
            }

            // The price text is black and shows the price when the upgrade is possible; otherwise
            // it is red and shows the lock reason.
            m_xTextPrice.color = Color.black;
            m_xTextPrice.gameObject.SetActive(true);

            if (xUpgrade.m_iLevel < xUpgrade.Level.Length && bCanUpgrade == true)
            {
                m_xTextPrice.text = eMath.NumToCurrency((int)xUpgradeLevel.Price);
            }
            else
            {
                m_xTextPrice.color = Color.red;
                m_xTextPrice.text = upgradeLock;
            }
        }

        // A star is shown for each defined level, up to five, and is white for each level already
        // reached. Example: m_iLevel 2 and four levels make stars 1 and 2 white, give stars 3 and
        // 4 the other colour, and hide star 5.
        int iMaxLevel = xUpgrade.Level.Length;

        for (int i = 0; i < m_axImageStars.Length; i++)
        {
            m_axImageStars[i].gameObject.SetActive(i < iMaxLevel);
            m_axImageStars[i].color = xUpgrade.m_iLevel > i ? Color.white : eGfx.Color(0x72727200 + 255);

            ToolTip xToolTipStar = m_axImageStars[i].GetComponent<ToolTip>();
            if (xToolTipStar != null && i < xUpgrade.Level.Length)
            {
                xToolTipStar.Text = xUpgrade.Level[i].ToolTipText;
            }
        }
    }
}

/// <summary>
/// One worker-slot panel: status texts, a progress slider and two action buttons whose meaning is
/// chosen on each Update and stored as strings in m_asButtonAction.
/// </summary>
public class TServicePersonnel
{
    private Image m_xPersonnelBackground;
    private Image m_xPersonnelTitleImage;
    private TextMeshProUGUI m_xPersonnelTextName;
    private TextMeshProUGUI m_xPersonnelTextFunction;
    private TextMeshProUGUI m_xPersonnelLabel1;
    private TextMeshProUGUI m_xPersonnelLabel2;
    private TextMeshProUGUI m_xPersonnelText1;
    private TextMeshProUGUI m_xPersonnelText2;
    private Slider m_xPersonnelSliderProgress;
    private TextMeshProUGUI m_xPersonnelTextProgress;

    /// <summary>
    /// Next free action button for AddAction; Update sets it back to 0 before placing the actions.
    /// </summary>
    public int m_iAction = 0;
    public Button[]  m_axButtonAction = null;  // 2
    /// <summary>
    /// Action string for each button, read by FormService's click listeners at click time; a hidden
    /// button keeps its last string.
    /// </summary>
    public string[] m_asButtonAction = null;   // 2

    public TServicePersonnel()
    {

    }

    public void Initialize(Transform xTransform)
    {
        m_xPersonnelBackground = xTransform.FindDeepChild<Image>("imgPersonnelBackground");
        m_xPersonnelTitleImage = xTransform.FindDeepChild<Image>("imgPersonnelTitleImage");
        m_xPersonnelTextName = xTransform.FindDeepChild<TextMeshProUGUI>("textPersonnelName");
        m_xPersonnelTextFunction = xTransform.FindDeepChild<TextMeshProUGUI>("textPersonnelFunction");
        m_xPersonnelLabel1 = xTransform.FindDeepChild<TextMeshProUGUI>("labelPersonnel1");
        m_xPersonnelLabel2 = xTransform.FindDeepChild<TextMeshProUGUI>("labelPersonnel1");
        m_xPersonnelText1 = xTransform.FindDeepChild<TextMeshProUGUI>("textPersonnel1");
        m_xPersonnelText2 = xTransform.FindDeepChild<TextMeshProUGUI>("textPersonnel2");
        m_xPersonnelSliderProgress = xTransform.FindDeepChild<Slider>("sliderProgress");
        m_xPersonnelTextProgress = xTransform.FindDeepChild<TextMeshProUGUI>("textProgress");

        m_axButtonAction = new Button[2];
        m_asButtonAction = new string[2] { string.Empty, string.Empty };
        m_axButtonAction[0] = xTransform.FindDeepChild<Button>("btnAction1");
        m_axButtonAction[1] = xTransform.FindDeepChild<Button>("btnAction2");
    }

    /// <summary>
    /// Places a non-empty action on the next free button, takes that button off the hide list and
    /// chooses its icon. An empty action uses no button, so if only the second action is set it
    /// lands on button 0.
    /// </summary>
    private void AddAction(string sAction, ref List<Button> buttonsToHide)
    {
        if (sAction == string.Empty)
        {
            return;
        }

        m_asButtonAction[m_iAction] = sAction;
        buttonsToHide.Remove(m_axButtonAction[m_iAction]);
        m_axButtonAction[m_iAction].gameObject.SetActive(true);

        ToolTip xToolTip = m_axButtonAction[m_iAction].GetComponent<ToolTip>();
        if (xToolTip != null)
        {
            xToolTip.Text = sAction;
        }

        // Assign, AssignPlayer and any other string not listed below use the hire icon.
        string iconName = "personnel_hire";

        switch (sAction)
        {
            case "Release":
                iconName = "personnel_fire";
                break;
            case "StartService":
                iconName = "personnel_servicing";
                break;
            case "Cancel":
                iconName = "vehicle_cancel_task";
                break;
        }

        eGfx.LoadImage(m_axButtonAction[m_iAction].transform.FindDeepChild<Image>("btnImage"), "menu/icons/" + iconName);

        m_iAction++;
    }

    /// <summary>
    /// Rebuilds the panel for slot iIndex and picks up to two action strings in one of three states
    /// (locked slot, empty slot, assigned worker), then places the actions at the end.
    /// </summary>
    public void Update(int iIndex, TPersonnel xPersonnel, TService xService)
    {
        m_xPersonnelTextName.text = string.Empty;
        m_xPersonnelTextFunction.text = string.Empty;

        string sAction1 = string.Empty;
        string sAction2 = string.Empty;

        // A slot is locked when its index is at or above the service's worker upgrade level,
        // unless it is slot 0 and holds a worker. Example: m_iUpgradeWorker 1 locks only slot 1;
        // m_iUpgradeWorker 0 locks both, yet slot 0 still offers AssignPlayer.
        if (iIndex >= xService.m_iUpgradeWorker && !(iIndex == 0 && xService.m_xWorker0 != null))
        {
            m_xPersonnelTitleImage.color = eGfx.Color(0xC8444490);
            m_xPersonnelBackground.color = eGfx.Color(0xA3A3A3FF);
            m_xPersonnelTextFunction.text = "Personnel upgrade required.";
            m_xPersonnelText1.gameObject.SetActive(false);
            m_xPersonnelText2.gameObject.SetActive(false);
            m_xPersonnelLabel1.gameObject.SetActive(false);
            m_xPersonnelLabel2.gameObject.SetActive(false);
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);

            if (iIndex == 0)
            {
                sAction1 = "AssignPlayer";
            }
        }
        else if (xPersonnel == null)
        {
            m_xPersonnelTitleImage.color = eGfx.Color(0x448FC890);
            m_xPersonnelBackground.color = eGfx.Color(0xA3A3A3FF);

            m_xPersonnelTextFunction.text = LocalizationManager.L("Personnel not assigned");
            m_xPersonnelText1.gameObject.SetActive(false);
            m_xPersonnelText2.gameObject.SetActive(false);
            m_xPersonnelLabel1.gameObject.SetActive(false);
            m_xPersonnelLabel2.gameObject.SetActive(false);
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);
            // An unlocked empty slot offers Assign on button 0 and AssignPlayer on button 1.
            sAction1 = "Assign";
            sAction2 = "AssignPlayer";
        }
        else
        {
            m_xPersonnelTitleImage.color = eGfx.Color(0x448FC8FF);
            m_xPersonnelBackground.color = eGfx.Color(0xFFFFFFFF);
            // The vehicle the worker is servicing; without one, the branch below treats the worker
            // as free at the station.
            TVehicle xVehicle = xPersonnel.m_xVehicleService == null ? null : xPersonnel.m_xVehicleService.m_xGameVehicle;

            m_xPersonnelTextName.text = xPersonnel.m_sName;
            m_xPersonnelTextFunction.text = "Engineer Level " + xPersonnel.m_xEngineer.m_iLevel;
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);

            if (xVehicle != null)
            {
                string sStatus = string.Empty;
                switch (xVehicle.m_eStatus)
                {
                    case EVehicleStatus.Maintenance:
                        sStatus = "Maintenance";
                        // Replaced by "Cancel" or "Release" below, as Maintenance comes after
                        // WaitActions.
                        sAction1 = "StartService";
                        break;
                    case EVehicleStatus.Upgrade:
                        sStatus = "Upgrade";
                        break;
                    case EVehicleStatus.Refueling:
                        sStatus = "Refueling";
                        break;
                    default:
                        sStatus = "Driver";
                        break;
                }

                // Statuses from WaitActions up are treated as a running task with progress. Lower
                // values show only the status text.
                if (xVehicle.m_eStatus >= EVehicleStatus.WaitActions)
                {
                    m_xPersonnelText1.gameObject.SetActive(false);

                    if (xVehicle.m_xTask.m_bRequirementsValid)
                    {
                        sAction1 = "Cancel";
                        m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(true);
                        m_xPersonnelTextProgress.text = xVehicle.m_xTask.GetInfoString(false);
                        // Progress is scaled by 100, so a task progress of 0.4 sets the slider to
                        // 40.
                        m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();
                    }
                    else
                    {
                        // When the task's requirements are not met, the only action is Release,
                        // and the progress text shows the requirement info instead of the task
                        // info.
                        sAction1 = "Release";
                        m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(true);
                        m_xPersonnelTextProgress.text = xVehicle.m_xTask.m_sRequirementsInfo;
                        m_xPersonnelSliderProgress.value = 100.0f * xVehicle.m_xTask.Progress();
                        m_xPersonnelTitleImage.color = eGfx.Color(0xC8444490);
                    }
                }
                else
                {
                    m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);
                    m_xPersonnelLabel1.gameObject.SetActive(true);
                    m_xPersonnelText1.gameObject.SetActive(true);
                    // Below WaitActions the panel shows the Idle label with the vehicle's status
                    // text.
                    m_xPersonnelLabel1.text = LocalizationManager.L("Idle");
                    m_xPersonnelText1.text = LocalizationManager.L(sStatus);
                }
            }
            else
            {
                // A worker without a vehicle can always be released, and can also start a service
                // when a vehicle waits at a service space.
                TVehicle xCar = xService.VehicleJobAvailable(EParkingSpaceFunction.Service);

                sAction1 = "Release";
                if (xCar != null)
                {
                    sAction2 = "StartService";
                }
            }
        }

        // Both buttons start on the hide list; AddAction removes each one it uses, and the rest
        // are hidden, so a button with no action this time never stays visible.
        m_iAction = 0;
        List<Button> buttonsToHide = new List<Button>();
        for (int i = 0; i < m_axButtonAction.Length; i++)
        {
            buttonsToHide.Add(m_axButtonAction[i]);
        }
        AddAction(sAction1, ref buttonsToHide);
        AddAction(sAction2, ref buttonsToHide);

        for (int i = 0; i < buttonsToHide.Count; i++)
        {
            buttonsToHide[i].gameObject.SetActive(false);
        }
    }
}

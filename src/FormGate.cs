/*
 * Drives the gate panel for one flight: a header with the flight item and gate name, one gate
 * worker slot, two upgrade rows, and a scrollable list of the flight's tasks, each row carrying up
 * to five action buttons. Show stores the flight and either lets Start initialize and refresh or
 * slides the panel in and refreshes at once, while Hide slides it out and clears the flight, which
 * stops Refresh and Update. Refresh rebuilds m_axTask from the flight's uncanceled tasks and hands
 * it to a list adapter that reports button clicks to OnVehicleClicked. Up and Down move between
 * rows, and Left and Right move between buttons using each task's m_iListButtons bitmask, where
 * bit i enables button i. Other code calls Changed to request a refresh on the next Update, which
 * also re-reads row content every 0.2 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class FormGate : TList
{
    //UI
    TextMeshProUGUI m_xTextName;
    /// <summary>
    /// One worker slot; its index is the slot number passed to AssignWorker and OnPersonnelAction.
    /// </summary>
    TGatePersonnel[] m_axPersonnel;
    /// <summary>
    /// Index 0 shows the gate's personnel upgrade and index 1 its pump upgrade, as filled in
    /// SetContent and passed to UpgradeQuery.
    /// </summary>
    TServiceUpgrade[] m_axUpgrade;
    public GameObject viewVehicleHelpIcon;
    [HideInInspector]
    public TFlight m_xFlight;
    [HideInInspector]
    public bool m_bShown;
    [HideInInspector]
    public bool m_bInitialized = false;
    /// <summary>
    /// Selected button in the active row, matching bit positions in m_iListButtons: 0 vehicle, 1
    /// drive, 2 operate, 3 cancel, 4 buy.
    /// </summary>
    int m_iSelectedButton = -1;
    /// <summary>
    /// Set by Changed and consumed in Update, so several notifications before one frame lead to a
    /// single Refresh.
    /// </summary>
    bool m_bChanged = false;
    /// <summary>
    /// Next Time.fixedTime at which Update re-reads the list rows.
    /// </summary>
    float m_fNextUpdate = 0.0f;

    /// <summary>
    /// Rebuilt by Refresh in row order, so m_iActiveIndex indexes into it.
    /// </summary>
    public List<TFlightTask> m_axTask = new List<TFlightTask>();
    /// <summary>
    /// Task waiting for a vehicle choice, set by SelectTaskVehicle and cleared by the selection
    /// callback.
    /// </summary>
    TFlightTask m_xSelectedTask;

    /// <summary>
    /// Only flags the change; the refresh itself runs in Update while the panel is shown with a
    /// flight.
    /// </summary>
    public void Changed()
    {
        m_bChanged = true;
    }

    /// <summary>
    /// Returns null when no row is active or the index is past the end after a rebuild.
    /// </summary>
    public TFlightTask GetSelectedTask()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return null; }
        return m_axTask[m_iActiveIndex];
    }

    void OnSelectTaskListCallback( TListAdapter xList, TVehicle xVehicle, int iIndex )
    {
        // Locked vehicles are ignored silently and the selection list stays open.
        if( xVehicle.m_bLockedOnTask )
        {
            return;
        }
        // A vehicle already on a task plays the disabled click and also leaves the list open for
        // another pick.
        if( xVehicle.m_xTask.m_eTask != EVehicleTask.None )
        {
            MainMusic.Play( ESoundEffect.MenuClickDisabled );
            return;
        }
        // The list closes before the null check, so a pick with no pending task still dismisses
        // it.
        FormManager.me.formListSelect.Hide();
        if( m_xSelectedTask == null ) { return; }
        // With a driver the task runs under AI; without one the vehicle is only attached to the
        // task.
        if( xVehicle.m_xPersonnelDriver != null )
        {
            m_xSelectedTask.StartAI( xVehicle.m_xVehicle );
        }
        else
        {
            m_xSelectedTask.AssignVehicle( xVehicle.m_xVehicle, false );
        }
        // Cleared so a later callback cannot reuse this task.
        m_xSelectedTask = null;
    }

    void SelectTaskVehicle( int iIndex )
    {
        m_xSelectedTask = m_axTask[iIndex];
        // Back and Left input on the form list are routed to this form.
        FormManager.me.formList.InputBack = FormManager.me.formList.InputLeft = this;
        List<TVehicle> axVehicle = new List<TVehicle>();
        foreach( TVehicle xVehicle in VehicleManager.me.m_axVehicle )
        {
            // Offers only vehicles whose task type matches the task's area, skipping those with
            // rent due.
            if( xVehicle.TaskType == m_axTask[iIndex].m_xArea.Task && ( xVehicle.m_eStatus != EVehicleStatus.RentDue ) )
            {
                axVehicle.Add( xVehicle );
            }
        }
        FormManager.me.formListSelect.Show( new TListAdapterVehicleDetail( "AvailableVehicles", axVehicle, OnSelectTaskListCallback ) );
    }

    /// <summary>
    /// True when an enabled button lies below the selected index; masking with iFlag - 1 keeps only
    /// the lower bits, e.g. selected 3 and buttons 0b00101 gives 0b111 &amp; 0b101 = 0b101, so a
    /// left step exists.
    /// </summary>
    bool isButtonLeft()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return false; }
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        int iFlag = 1 << m_iSelectedButton;
        return m_iSelectedButton > 0 && ( xTask.m_iListButtons & ( iFlag - 1 ) ) > 0;
    }

    bool isButtonRight()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return false; }
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        // Shifting out the current bit and all below leaves a nonzero value only when a higher bit
        // is set, e.g. selected 1 and buttons 0b1010 gives 0b10. The cap at 3 keeps the step from
        // going past the buy button at index 4.
        return m_iSelectedButton < 3 && ( xTask.m_iListButtons >> ( m_iSelectedButton + 1 ) ) > 0;
    }

    /// <summary>
    /// Steps down once, then up to three more times past disabled buttons; isButtonLeft guarantees
    /// an enabled lower bit, so at most four steps reach index 0. E.g. selected 4 with buttons
    /// 0b10001 walks 3, 2, 1, 0 and stops on the vehicle button.
    /// </summary>
    bool MoveButtonLeft()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return false; }
        if( !isButtonLeft() ) { return false; }
        m_iSelectedButton--;
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton--; }
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton--; }
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton--; }
        SelectButton();
        return true;
    }

    /// <summary>
    /// Mirror of MoveButtonLeft, one step up plus up to three skips, e.g. selected 0 with buttons
    /// 0b10001 walks 1, 2, 3, 4 to the buy button.
    /// </summary>
    bool MoveButtonRight()        
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return false; }
        if( !isButtonRight() ) { return false; }
        m_iSelectedButton++;
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton++; }
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton++; }
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0 ) { m_iSelectedButton++; }
        SelectButton();
        return true;
    }

    /// <summary>
    /// Keeps the current selection when its bit is enabled; otherwise takes the first enabled bit
    /// among 1 to 4 and falls back to 0. E.g. buttons 0b01100 with selection 1 moves to 2, and
    /// buttons 0 leaves 0.
    /// </summary>
    void SelectAvailableButton()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return; }
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        if( ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) != 0 ) { return; }
        m_iSelectedButton = 0;
        if( ( xTask.m_iListButtons & 2 ) > 0 ) { m_iSelectedButton = 1; }
        else if( ( xTask.m_iListButtons & 4 ) > 0 ) { m_iSelectedButton = 2; }
        else if( ( xTask.m_iListButtons & 8 ) > 0 ) { m_iSelectedButton = 3; }
        else if( ( xTask.m_iListButtons & 16 ) > 0 ) { m_iSelectedButton = 4; }

    }

    /// <summary>
    /// Looks the five buttons up by name under the active task's UI object on each call, then gives
    /// the one at m_iSelectedButton the UI selection and stores it as m_xActiveButton.
    /// </summary>
    void SelectButton()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count )
        {
            viewVehicleHelpIcon.SetActive( false );
            return;
        }
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        Transform xItem = xTask.m_xUIObject.transform;
        

        // The help icon shows only when the task has a vehicle, the case in which Alternate can
        // switch to its camera.
        if (xTask.m_xVehicle != null )
        {
            viewVehicleHelpIcon.SetActive( true );
        }
        else
        {
            viewVehicleHelpIcon.SetActive( false );
        }

        Button btnVehicle = xItem.FindDeepChild<Button>( "btnVehicle" );
        Button btnDrive = xItem.FindDeepChild<Button>( "btnDrive" );
        Button btnOperate = xItem.FindDeepChild<Button>( "btnOperate" );
        Button btnCancel = xItem.FindDeepChild<Button>( "btnCancel" );
        Button btnBuy = xItem.FindDeepChild<Button>( "btnBuy" );

        // Must run before the switch so a disabled index is replaced by an enabled one for this
        // row.
        SelectAvailableButton();
        switch( m_iSelectedButton )
        {
            case 0: m_xActiveButton = btnVehicle; btnVehicle.Select(); break;
            case 1: m_xActiveButton = btnDrive; btnDrive.Select(); break;
            case 2: m_xActiveButton = btnOperate; btnOperate.Select(); break;
            case 3: m_xActiveButton = btnCancel; btnCancel.Select(); break;
            case 4: m_xActiveButton = btnBuy; btnBuy.Select(); break;
        }
    }

    /// <summary>
    /// True when the active row has buttons but none is held or the held index is disabled, e.g.
    /// after Refresh changed the row's m_iListButtons.
    /// </summary>
    bool NeedsSelect()
    {
        if( m_iActiveIndex < 0 || m_iActiveIndex >= m_axTask.Count ) { return false; }
        TFlightTask xTask = m_axTask[m_iActiveIndex];
        if( xTask.m_iListButtons == 0 ) { return false; }
        if( m_xActiveButton == null ) { return true; }
        return ( xTask.m_iListButtons & ( 1 << m_iSelectedButton ) ) == 0;
    }

    /// <summary>
    /// Focus is refused while the panel is hidden.
    /// </summary>
    public override bool OnCanSetFocus()
    {
        return m_bShown;
    }
    /// <summary>
    /// Gaining focus reselects a row button; losing it releases the shared button selection.
    /// </summary>
    public override void OnSetFocus( bool bFocus )
    {
        if( bFocus )
        {
            SelectButton();
        }
        else
        {
            ButtonSelected.ReleaseFocus();
        }
    }

    /// <summary>
    /// The base list gets each action first. Left and Right return false when no further button
    /// exists, leaving the action unhandled, and Back hides the panel but also returns false.
    /// </summary>
    public override bool OnInputAction( EInputAction eAction )
    {
        if( base.OnInputAction( eAction ) ) { return true; }

        switch( eAction )
        {
            case EInputAction.Left: if( MoveButtonLeft() ) { return true; } break;
            case EInputAction.Right: if( MoveButtonRight() ) { return true; } break;
            // Moving rows changes m_iActiveIndex, so the button is reselected for the new row.
            case EInputAction.Up: MoveUp(); SelectButton(); return true;
            case EInputAction.Down: MoveDown(); SelectButton(); return true;
            case EInputAction.Accept:
                ButtonSelected.InvokeSelected();
                return true;
            case EInputAction.Back: Hide(); break;
            // Moves the camera to the active task's vehicle, if it has one.
            case EInputAction.Alternate:
                if (m_iActiveIndex >= 0 && m_iActiveIndex < m_axTask.Count)
                {
                    TFlightTask xTask = m_axTask[m_iActiveIndex];
                    if (xTask.m_xVehicle != null)
                    {
                    MainGame.me.ActivateBestVehicleCamera(xTask.m_xVehicle.m_xGameVehicle, xTask.m_xVehicle.m_xGameVehicle.m_eCameraMode);
                    }
                }
            break;
        }
        return false;
    }

    /// <summary>
    /// Runs once, guarded by m_bInitialized, looking up the header text and scroll view and binding
    /// the worker and upgrade buttons.
    /// </summary>
    public void Initialize()
    {
        if( m_bInitialized ) { return; }
        m_bInitialized = true;
        m_xTextName = transform.FindDeepChild<TextMeshProUGUI>( "textName" );
        m_xScroll = transform.FindDeepChild<ScrollRect>( "ScrollView" );

        m_axPersonnel = new TGatePersonnel[1];
        for( int i = 0; i < m_axPersonnel.Length; i++ )
        {
            m_axPersonnel[i] = new TGatePersonnel();
            m_axPersonnel[i].Initialize( transform.FindDeepChild( "Personnel" + ( i + 1 ) ) );
            // Copy of the loop index so each listener captures its own slot; the for variable is
            // shared across iterations and would read as its final value.
            int iPersonnelId = i;
            // The action string is read from m_asButtonAction when the click happens, so each
            // click uses whatever action the row holds at that time.
            m_axPersonnel[i].m_axButtonAction[0].onClick.AddListener( () => { OnPersonnelAction( iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[0] ); } );
            m_axPersonnel[i].m_axButtonAction[1].onClick.AddListener( () => { OnPersonnelAction( iPersonnelId, m_axPersonnel[iPersonnelId].m_asButtonAction[1] ); } );
        }

        m_axUpgrade = new TServiceUpgrade[2];
        for( int i = 0; i < m_axUpgrade.Length; i++ )
        {
            m_axUpgrade[i] = new TServiceUpgrade();
            m_axUpgrade[i].Initialize( transform.FindDeepChild( "Upgrade" + ( i + 1 ) ) );
            int iUpgradeId = i;
            m_axUpgrade[i].m_xButtonUpgrade.onClick.AddListener( () => { OnUpgradeClick( iUpgradeId ); } );
        }
    }
    /// <summary>
    /// Does nothing while hidden or without a flight, and ignores a request naming another flight,
    /// so callers can pass any changed flight.
    /// </summary>
    public void Refresh( TFlight xReqFlight = null, bool skipScrollUpdate = false)
    {
        if( !m_bShown || m_xFlight == null ) { return; }
        if( xReqFlight != null && xReqFlight != m_xFlight ) { return; }
        // Update and the buy confirmation pass true; Show and worker changes pass false.
        this.skipScrollUpdate = skipScrollUpdate;

        SetContent( m_xFlight );
        // A fresh list replaces the old one, so an index from before the rebuild can point at
        // another task or past the end; the range checks elsewhere cover the latter.
        m_axTask = new List<TFlightTask>();
        foreach( TFlightTask xTask in m_xFlight.m_axTask )
        {
            // Canceled tasks get no row at all.
            if( xTask.m_bCanceled )
            {
                continue;
            }
            m_axTask.Add( xTask );
            // Tasks in progress (active, working or with m_iActiveTask above zero) that are not
            // completed start their tutorial.
            if( xTask.m_bActive || xTask.m_bWorking || xTask.m_iActiveTask > 0 )
            {
            if( !xTask.m_bCompleted )
            {
                TaskTypeTutorial.StartTutorial( xTask );
            }
            }
        }
        // The adapter reports button clicks to OnVehicleClicked and holds this form as its list.
        TListAdapterFlightTask xAdapter = new TListAdapterFlightTask(m_axTask);
        xAdapter.OnVehicleClicked = OnVehicleClicked;
        xAdapter.m_xList = this;
        ListSetContent( xAdapter );
    }
    /// <summary>
    /// Fills the header from the flight: upgrade rows, worker slot 0, gate name and flight item. A
    /// null flight returns early and leaves m_xFlight unchanged.
    /// </summary>
    public void SetContent( TFlight xFlight )
    {
        if( xFlight == null )
        {
            return;
        }
        m_xFlight = xFlight;
        AirportGateSetup xGateSetup = m_xFlight.m_xGateSetup;

        // The gate's game object supplies the upgrade levels and the worker shown in slot 0.
        TGate xGasStation = m_xFlight.m_xGateSetup.m_xGate.m_xGameGate;
        m_axUpgrade[0].Update( xGasStation.m_xGate.PersonnelUpdate, xGasStation.m_iUpgradeWorker );
        m_axUpgrade[1].Update( xGasStation.m_xGate.PumpUpdate, xGasStation.m_iUpgradePump );

        TPersonnel xWorker0 = xGasStation.m_xWorker0;        
        m_axPersonnel[0].Update( 0, xWorker0, xGasStation );        

        m_xTextName.text = LocalizationManager.L( "Gate.Label" ) + " " + m_xFlight.m_xGateSetup.m_xGate.name;

        Transform xFlightItem = this.transform.FindDeepChild( "FlightListItem" );
        TListAdapterFlight.SetupItem( xFlightItem.gameObject, m_xFlight, true );

    }

    public bool isShown()
    {
        return m_bShown;
    }

    public void Show( TFlight xFlight )
    {
        // The flight list records the active flight even before this form is initialized.
        FormManager.me.formFlightList.m_xActiveFlight = xFlight;
        if( !m_bInitialized )
        {
            //Needed if Gate is larger then screen resolution. start() would move the form inside the screen, even if its shouldn't be shown yet.
            m_xFlight = xFlight;
            gameObject.SetActive( true );
            m_bShown = true;
            FormManager.me.formList.Hide();
            FormManager.me.formVehicleProperties.Hide();
            FormManager.me.formPersonnelProperties.Hide();
            return;
        }

        // Slides in when hidden, inactive or mid-transition, e.g. reopened during a slide-out; a
        // visible, settled panel only refreshes for the new flight.
        if( !m_bShown || !this.gameObject.activeSelf || UITransitionManager.me.isInTransition( this.gameObject ) )
        {
            m_bShown = true;
            UITransitionManager.AddTransition( this.gameObject,
                EUITransitionType.SlideIn, 0.0f, 0.0f, 0.25f );
        }

        m_xFlight = xFlight;
        Refresh( null, false );
        // Focus is taken after Refresh so OnSetFocus selects a button in the rebuilt rows.
        TInput.SetFocus( this );
        // With no active button, the shared button focus is cleared so no earlier button stays
        // selected.
        if( m_xActiveButton == null )
        {
            ButtonSelected.SetFocus(null);
        }

        FormManager.me.formList.Hide();
        FormManager.me.formVehicleProperties.Hide();
        FormManager.me.formPersonnelProperties.Hide();
    }
    /// <summary>
    /// Slides out only if shown, but always clears m_bShown and m_xFlight, which stops Refresh and
    /// Update.
    /// </summary>
    public void Hide()
    {
        if( m_bShown )
        {
            viewVehicleHelpIcon.SetActive( false );
            UITransitionManager.AddTransition( this.gameObject,
                EUITransitionType.SlideOut, 0.0f, 0.0f, 0.25f );
        }
        m_bShown = false;
        m_xFlight = null;
    }

    /// <summary>
    /// Refuses a worker whose driven vehicle is on a flight task. Otherwise the worker drops
    /// station, driving and service duties before taking the slot, and any slot other than 0 is
    /// stored as slot 1.
    /// </summary>
    public void AssignWorker( int iSlot, TPersonnel xWorker )
    {
        if( xWorker.m_xVehicleDriving != null && xWorker.m_xVehicleDriving.m_xGameVehicle.m_xTask.m_xFlightTask != null )
        {
            return;
        }
        xWorker.ReleaseStation();
        xWorker.UnassignVehicleDriving();
        xWorker.UnassignVehicleService();
        TGate xGasStation = m_xFlight.m_xGateSetup.m_xGate.m_xGameGate;
        if( iSlot == 0 ) { xGasStation.m_xWorker0 = xWorker; }
        else { xGasStation.m_xWorker1 = xWorker; }

        xWorker.AssignStation( EStation.GasStation, xGasStation.m_xGate );
    }

    /// <summary>
    /// Does nothing for an empty slot; vehicle duties are dropped before the station is released
    /// and the slot cleared.
    /// </summary>
    public void ReleaseWorker( int iSlot )
    {
        TGate xGasStation = m_xFlight.m_xGateSetup.m_xGate.m_xGameGate;
        TPersonnel xWorker = iSlot == 0 ? xGasStation.m_xWorker0 : xGasStation.m_xWorker1;
        if( xWorker == null ) { return; }
        xWorker.UnassignVehicleDriving();
        xWorker.UnassignVehicleService();
        xWorker.ReleaseStation();
        if( iSlot == 0 ) { xGasStation.m_xWorker0 = null; }
        else { xGasStation.m_xWorker1 = null; }
    }

    public void OnCloseClick()
    {
        Hide();        
    }

    /// <summary>
    /// iAction -1 is a row selection, and 0 to 4 match the button indices: choose vehicle, drive,
    /// operate, cancel and buy.
    /// </summary>
    public void OnVehicleClicked( TFlightTask xTask, GameObject xItem, int iIndex, int iAction )
    {
        if( iAction == -1 )
        {
            if( HasInputFocus() )
            {
                SelectButton();
            }
        }
        if( iAction == 0 )
        {
            SelectTaskVehicle( iIndex );
        }
        if( iAction == 1 )
        {
            // Sky bridge tasks start through the gate's sky bridge; other tasks activate the
            // task's vehicle.
            if(xTask.m_xArea.Task == ETaskType.SkyBridge){
                xTask.m_xFlight.m_xGateSetup.m_xSkyBridge.StartSkyBridgeTask(xTask);
            }else{
                MainGame.me.ActivateVehicle( xTask.m_xVehicle.m_xGameVehicle );
            }
        }
        if( iAction == 2 )
        {
            // Operate does nothing for sky bridge tasks; others activate the vehicle with the
            // extra flag set.
            if(xTask.m_xArea.Task == ETaskType.SkyBridge){
            }else{
                MainGame.me.ActivateVehicle( xTask.m_xVehicle.m_xGameVehicle, true );
            }
        }
        if( iAction == 3 )
        {
            xTask.Cancel();
        }
        if( iAction == 4 )
        {
            // Payment happens only after the player confirms, and a failed Pay leaves the task as
            // it was; on success the task completes and the list refreshes with the scroll update
            // skipped.
            FormManager.me.formQuery.Show( LocalizationManager.L( "Buy task" ), LocalizationManager.L( "ConfirmBuyTask", eMath.NumToCurrency( xTask.m_iCost ), string.Empty, string.Empty, string.Empty ), LocalizationManager.L( "Yes" ), LocalizationManager.L( "No" ),
                ( bool bOK ) =>
                {
                    if( bOK )
                    {
                        if( MainGame.me.Game.Pay( xTask.m_iCost ) )
                        {
                            xTask.Completed( true, false, true );
                            Refresh(null, true);
                        }
                    }
                } );
        }
        // Reselects after every action since the row's enabled buttons may have changed.
        SelectButton();
    }

    public void OnUpgradeClick( int iUpgrade )
    {
        m_xFlight.m_xGateSetup.m_xGate.m_xGameGate.UpgradeQuery( iUpgrade );
    }

    public void OnPersonnelAction( int iWorker, string sAction )
    {
        TGate xGate = m_xFlight.m_xGateSetup.m_xGate.m_xGameGate;
        TPersonnel xWorker = iWorker == 0 ? xGate.m_xWorker0 : xGate.m_xWorker1;
        if( sAction == "AssignPlayer" )
        {
            AssignWorker( iWorker, PersonnelManager.me.m_xPlayer );
        }
        else if( sAction == "Assign" )
        {
            // Returns without refreshing; the chosen callback assigns the worker to its slot and
            // refreshes itself.
            PersonnelManager.me.ShowAvailableWorkers( "Select gate worker", null, iWorker == 0 ? (EventPersonnelSelectionChanged)OnListSelectWorker0 : OnListSelectWorker1 );
            return;
        }
        else if( sAction == "Cancel" )
        {
            // Cancels the task of the vehicle this worker is servicing.
            VehicleManager.me.VehicleCancelTask( xWorker.m_xVehicleService.m_xGameVehicle );
        }
        else if( sAction == "StartRefuel" )
        {
            // Refuels the vehicle the gate reports as having a job available, if any.
            TVehicle xVehicle = xGate.VehicleJobAvailable();
            if( xVehicle != null ) { VehicleManager.me.VehicleRefuel( xVehicle ); }
        }
        else if( sAction == "Release" )
        {
            ReleaseWorker( iWorker );
        }
        Refresh( null, false );
    }

    public void OnPersonnelClick0()
    {
    }
    /// <summary>
    /// One selection callback per slot, since the list callback carries no slot number.
    /// </summary>
    void OnListSelectWorker0( TListAdapter xList, TPersonnel xPersonnel, int iIndex )
    {
        AssignWorker( 0, xPersonnel );
        Refresh(null, false);
        FormManager.me.formList.Hide();
    }
    void OnListSelectWorker1( TListAdapter xList, TPersonnel xPersonnel, int iIndex )
    {
        AssignWorker( 1, xPersonnel );
        Refresh(null, false);
        FormManager.me.formList.Hide();
    }

    /// <summary>
    /// Runs after the first Show has activated the object; a flight stored by that Show is
    /// refreshed and focused here, and without one the object deactivates.
    /// </summary>
    void Start()
    {
        Initialize();
        if( m_xFlight != null )
        {
            Refresh(null, false);
            TInput.SetFocus( this );
        }
        else
        {
            this.gameObject.SetActive( false );
        }
    }

    void Update()
    {
        if( !m_bShown || m_xFlight == null )
        {
            return;
        }
        if( m_bChanged )
        {
            m_bChanged = false;
            Refresh(null, true);
            // Reselects only when the held button became invalid, so a valid choice survives the
            // refresh.
            if( HasInputFocus() && NeedsSelect() )
            {
                SelectButton();
            }
            // A flight marked for deletion closes the panel after its final refresh.
            if( m_bShown && m_xFlight != null && m_xFlight.m_ePlaneState == EPlaneState.Delete )
            {
                Hide();
            }
        }
        // Every 0.2 seconds of fixed time the rows are re-read through the current adapter without
        // rebuilding m_axTask.
        if( Time.fixedTime > m_fNextUpdate )
        {
            m_fNextUpdate = Time.fixedTime + 0.2f;
            ListUpdateContent( m_xAdapter );
        }
    }
}

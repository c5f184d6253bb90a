/*
 * Shows one vehicle's details in a panel of widgets, fills in the actions the player may take on
 * it, and sends button clicks and controller input to the game's vehicle, personnel and parking
 * managers. Initialize looks up every widget by child name once; SetContent then rewrites all of
 * them from a TVehicle. Update calls Refresh each frame while the form is shown, so the panel
 * follows the vehicle's live state. Show, Hide and Start share m_bShown, m_bInitialized and
 * m_xVehicle. A Show that arrives before Start has run only stores the vehicle and activates the
 * object, and Start then fills the panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FormVehicleProperties : MonoBehaviourInputFocus
{
    private static Color STATUS_OKAY = new Color(0f, 0f, 0f, 0.2f);
    private static Color STATUS_BAD = new Color(1f, 0f, 0f, 1f);
    
    /// <summary>
    /// True from Show until Hide; it gates focus, Refresh and whether Hide plays the slide-out
    /// transition.
    /// </summary>
    private bool m_bShown;
    /// <summary>
    /// Set by the first Initialize call so that widget lookups and click listeners are added only
    /// once.
    /// </summary>
    private bool m_bInitialized;
    private Image m_xImageTitle;
    private Image m_xImageTitleBig;

    private TextMeshProUGUI m_xTextName;
    private TextMeshProUGUI m_xTextFunction;
    private Image m_xImageStatusEngine;
    private Image m_xImageStatusTemp;
    private Image m_xImageStatusBattery;
    private Image m_xImageStatusOil;
    private Image m_xImageStatusBrakes;
    private Image m_xImageStatusDPF;
    
    private TextMeshProUGUI m_xTextStatus;
    private TextMeshProUGUI m_xTextFuel;
    private TextMeshProUGUI m_xTextMaintenance;
    private TextMeshProUGUI m_xTextCost;
    private TextMeshProUGUI m_xTextPrice;
    private TextMeshProUGUI m_xTextRentPrice;
    private TextMeshProUGUI m_xLabelPrice;
    private TextMeshProUGUI m_xLabelRentPrice;
    private TextMeshProUGUI m_xTextYear;
    private TextMeshProUGUI m_xTextKM;
    private TextMeshProUGUI m_xTextCondition;

    private Image m_xPersonnelBackground;
    private Image m_xPersonnelTitleImage;
    private TextMeshProUGUI m_xPersonnelTextName;
    private TextMeshProUGUI m_xPersonnelTextFunction;
    
    private TextMeshProUGUI m_xPersonnelLabel1;
    private TextMeshProUGUI m_xPersonnelText1;
    
    private TextMeshProUGUI m_xPersonnelText2;
    
    private Slider m_xPersonnelSliderProgress;
    private TextMeshProUGUI m_xPersonnelTextProgress;
    
    
    /// <summary>
    /// Index of the selected slot in m_axButtonAction; it is used only while m_iActiveRow is 0.
    /// </summary>
    private int m_iActiveAction;
    /// <summary>
    /// Row 0 is the action button strip, and rows 1 to 5 map to upgrade panels m_axUpgrade[row -
    /// 1].
    /// </summary>
    private int m_iActiveRow;
    private Button[] m_axButtonAction;

    /// <summary>
    /// The action a button slot currently performs; SetContent assigns these to slots and
    /// OnActionClick dispatches on them.
    /// </summary>
    public enum EButtonAction
    {
        Buy,
        Rent,
        Reject,
        Sell,
        Return,
        Maintenance,
        DriveToMaintenance,
        Refuel,
        DriveToRefuel,
        Drive,
        DriveHome,
        Leave,
        CancelTask,
        ManualTask,
        AssignDriver,
        ReleaseDriver
    };
    /// <summary>
    /// Parallel to m_axButtonAction: slot i holds the action last given to button i by SetAction,
    /// so one click listener per slot can serve any action.
    /// </summary>
    private EButtonAction[] m_aeActionButtonId;

    /// <summary>
    /// Five upgrade panels; panel i shows the vehicle's upgrade i, and its index is passed to
    /// VehicleUpgradeQuery on click.
    /// </summary>
    private TUIVehicleUpgrade[] m_axUpgrade;
    #region Properties
    private TVehicle vehicle;
    public TVehicle m_xVehicle
    {
        get => vehicle;
        set => vehicle = value;
    }
    /// <summary>
    /// The form accepts input focus only while it is shown.
    /// </summary>
    public override bool OnCanSetFocus()
    {
        return m_bShown;
    }

    public override void OnSetFocus(bool bFocus)
    {
        // Gaining focus always starts at the first action button in row 0, whatever was selected
        // before.
        if (bFocus)
        {
            m_iActiveRow = 0;
            m_iActiveAction = 0;
            m_axButtonAction[m_iActiveAction].Select();
            m_xActiveButton = m_axButtonAction[m_iActiveAction];
        }
        else
        {
            TInput.ReleaseSelection();
        }
    }

    public override bool OnInputAction(EInputAction eAction)
    {
        // The base class gets the first chance at the action; anything it handles stops here.
        if (base.OnInputAction(eAction))
        {
            return true;
        }

        switch (eAction)
        {
            case EInputAction.Up:
                // Moving up from row 1 returns to the action strip and reselects the action button
                // that was active before the move down.
                if (m_iActiveRow > 0)
                {
                    m_iActiveRow--;

                    if (m_iActiveRow == 0)
                    {
                        m_axButtonAction[m_iActiveAction].Select();
                    }
                    else
                    {
                        m_axUpgrade[m_iActiveRow - 1].m_xButtonUpgrade.Select();
                    }
                }
                return true;

            case EInputAction.Down:
                // Upgrade rows can be reached only while the vehicle stands on a Service parking
                // space; otherwise Down is consumed without moving.
                bool bService = m_xVehicle.m_xParkingSpace != null && m_xVehicle.m_xParkingSpace.Function == EParkingSpaceFunction.Service;
                if (!bService)
                {
                    return true;
                }
                // The row stops at m_axUpgrade.Length, so with 5 panels the lowest reachable row
                // is 5, which is panel index 4.
                if(m_iActiveRow < m_axUpgrade.Length)
                {
                    m_iActiveRow++;
                    m_axUpgrade[m_iActiveRow - 1].m_xButtonUpgrade.Select();
                }
                return true;

            case EInputAction.Left:
                // In the upgrade rows Left is reported as unhandled (false), while Right below is
                // consumed (true).
                if (m_iActiveRow > 0)
                {
                    return false;
                }
                if (m_iActiveAction > 0)
                {
                    m_axButtonAction[--m_iActiveAction].Select();
                    return true;
                }
                return false;

            case EInputAction.Right:
                if (m_iActiveRow > 0)
                {
                    return true;
                }
                // Moves right only when the next slot is active, so selection never lands on a
                // button that SetContent hid.
                if (m_iActiveAction < m_axButtonAction.Length && m_axButtonAction[m_iActiveAction + 1].gameObject.activeSelf)
                {
                    m_axButtonAction[++m_iActiveAction].Select();
                }
                return true;

            case EInputAction.Accept:
                ButtonSelected.InvokeSelected();
                return true;

            case EInputAction.Back:
                // Closes the form but returns false, so the Back action is still reported as
                // unhandled to the caller.
                Hide();
                return false;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Fills every widget field by name through FindDeepChild, so the children named here must
    /// exist under this transform. It also wires the click listeners and must run before
    /// SetContent.
    /// </summary>
    private void Initialize()
    {
        if (m_bInitialized)
        {
            return;
        }
        m_bInitialized = true;

        m_xImageTitle = transform.FindDeepChild<Image>("TitleImage");
        m_xImageTitleBig = transform.FindDeepChild<Image>("TitleImageBig");
        m_xTextName = transform.FindDeepChild<TextMeshProUGUI>("textName");
        m_xTextFunction = transform.FindDeepChild<TextMeshProUGUI>("textFunction");
        m_xImageStatusEngine = transform.FindDeepChild<Image>("status_eng");
        m_xImageStatusTemp = transform.FindDeepChild<Image>("status_temp");
        m_xImageStatusBattery = transform.FindDeepChild<Image>("status_batt");
        m_xImageStatusOil = transform.FindDeepChild<Image>("status_oil");
        m_xImageStatusBrakes = transform.FindDeepChild<Image>("status_brakes");
        m_xImageStatusDPF = transform.FindDeepChild<Image>("status_dpf");
        m_xTextStatus = transform.FindDeepChild<TextMeshProUGUI>("textStatus");
        m_xTextFuel = transform.FindDeepChild<TextMeshProUGUI>("textFuel");
        m_xTextMaintenance = transform.FindDeepChild<TextMeshProUGUI>("textMaintenance");
        m_xTextCost = transform.FindDeepChild<TextMeshProUGUI>("textCost");
        m_xTextPrice = transform.FindDeepChild<TextMeshProUGUI>("textPrice");
        m_xTextRentPrice = transform.FindDeepChild<TextMeshProUGUI>("textRentPrice");
        m_xLabelPrice = transform.FindDeepChild<TextMeshProUGUI>("labelPrice");
        m_xLabelRentPrice = transform.FindDeepChild<TextMeshProUGUI>("labelRentPrice");
        m_xTextYear = transform.FindDeepChild<TextMeshProUGUI>("textYear");
        m_xTextKM = transform.FindDeepChild<TextMeshProUGUI>("textKM");
        m_xTextCondition = transform.FindDeepChild<TextMeshProUGUI>("textCondition");

        m_xPersonnelBackground = transform.FindDeepChild<Image>("imgPersonnelBackground");
        m_xPersonnelTitleImage = transform.FindDeepChild<Image>("imgPersonnelTitleImage");
        m_xPersonnelTextName = transform.FindDeepChild<TextMeshProUGUI>("textPersonnelName");
        m_xPersonnelTextFunction = transform.FindDeepChild<TextMeshProUGUI>("textPersonnelFunction");
        m_xPersonnelLabel1 = transform.FindDeepChild<TextMeshProUGUI>("labelPersonnel1");
        m_xPersonnelText1 = transform.FindDeepChild<TextMeshProUGUI>("textPersonnel1");
        m_xPersonnelText2 = transform.FindDeepChild<TextMeshProUGUI>("textPersonnel2");
        m_xPersonnelSliderProgress = transform.FindDeepChild<Slider>("sliderProgress");
        m_xPersonnelTextProgress = transform.FindDeepChild<TextMeshProUGUI>("textProgress");

        // Eight slots named btnAction1 to btnAction8. The most SetContent ever fills is seven for
        // an owned vehicle and three for an unowned one.
        const int cButtonAction = 8;
        m_aeActionButtonId = new EButtonAction[cButtonAction];
        m_axButtonAction = new Button[cButtonAction];
        for (int i = 0; i < cButtonAction; i++)
        {
            m_axButtonAction[i] = transform.FindDeepChild<Button>("btnAction" + (i + 1));
            // A per-iteration copy is needed because a C# for-loop variable is shared across
            // iterations; capturing i directly would give every listener the final value, 8.
            int iActionId = i;
            m_axButtonAction[i].onClick.AddListener(() => { OnActionClick(iActionId); });
        }

        // Five panels found as Upgrade1 to Upgrade5, each with its own click listener that carries
        // its index.
        m_axUpgrade = new TUIVehicleUpgrade[5];
        for (int i = 0; i < m_axUpgrade.Length; i++)
        {
            m_axUpgrade[i] = new TUIVehicleUpgrade();
            m_axUpgrade[i].Initialize(transform.FindDeepChild("Upgrade" + (i + 1)));

            int iUpgradeId = i;
            m_axUpgrade[i].m_xButtonUpgrade.onClick.AddListener(() => { OnUpgradeClick(iUpgradeId); });
        }
    }

    /// <summary>
    /// Redraws the whole panel from the current vehicle; Update calls it every frame while the form
    /// is shown.
    /// </summary>
    public void Refresh()
    {
        if (!m_bShown || m_xVehicle == null)
        {
            return;
        }
        SetContent(m_xVehicle);
    }
    
    /// <summary>
    /// Rewrites every field from xVehicle and stores it as the current vehicle. It rebuilds the
    /// action strip, the personnel block and the upgrade panels. A null vehicle leaves the form
    /// unchanged.
    /// </summary>
    public void SetContent(TVehicle xVehicle)
    {
        if (xVehicle == null)
        {
            return;
        }
        m_xVehicle = xVehicle;
        m_xTextName.text = LocalizationManager.L(xVehicle.TaskType);
        m_xTextFunction.text = xVehicle.m_sLicensePlate.Trim();
        m_xTextStatus.text = xVehicle.GetStatusString();
        // Both values are cast to int, which truncates: fuel 37.8 of capacity 60 gives "37/60"
        // after eMath.Num formatting.
        m_xTextFuel.text = eMath.Num((int) xVehicle.m_fFuel) + "/" +
                           eMath.Num((int) xVehicle.m_xVehicle.FuelCapacity);
        m_xTextMaintenance.text = TVehicle.GetMaintenanceString(xVehicle.m_fMaintenance);
        m_xTextCost.text = eMath.NumToCurrency((int) xVehicle.m_fMonthlyMaintenanceCost);
        m_xTextPrice.text = eMath.NumToCurrency((int) xVehicle.m_fPrice);
        m_xTextRentPrice.text = eMath.NumToCurrency((int) xVehicle.m_fRentPrice);
        m_xTextYear.text = xVehicle.m_iYear.ToString();
        m_xTextKM.text = eMath.Num((int) xVehicle.m_fKm);
        m_xTextCondition.text = TVehicle.GetConditionString(xVehicle.m_fCondition);
        SetStatusIndicators(xVehicle.m_eIncident);

        // The purchase price is shown only for vehicles not yet owned. For owned vehicles the
        // second price field is relabelled below.
        m_xTextPrice.gameObject.SetActive(!xVehicle.m_bOwned);
        m_xLabelPrice.gameObject.SetActive(!xVehicle.m_bOwned);
        if (xVehicle.m_bOwned)
        {
            if (xVehicle.m_bRented)
            {
                m_xLabelRentPrice.text = LocalizationManager.L("Rent Price");
                m_xTextRentPrice.text = eMath.NumToCurrency((int) xVehicle.m_fRentPrice);
            }
            else
            {
                m_xLabelRentPrice.text = LocalizationManager.L("Value");
                // An owned, non-rented vehicle shows half its price floored as its value: price
                // 12345 gives 6172.5, which is shown as 6172.
                m_xTextRentPrice.text = eMath.NumToCurrency(Mathf.FloorToInt(xVehicle.m_fPrice * 0.5f));
            }
        }
        else
        {
            m_xLabelRentPrice.text = LocalizationManager.L("Rent Price");
        }

        eGfx.SetImage(m_xImageTitle, xVehicle.m_xVehicle.Icon);
        eGfx.SetImage(m_xImageTitleBig, xVehicle.m_xVehicle.IconBig);
        // The small title icon is tinted only while rent is due; every other status resets it to
        // white.
        if (xVehicle.m_eStatus == EVehicleStatus.RentDue)
        {
            m_xImageTitle.color = eGfx.Color(0xf15252FF);
        }
        else
        {
            m_xImageTitle.color = Color.white;
        }

        // Starts with every slot marked for hiding; each SetAction call removes its slot, so
        // whatever is left after the branches below is hidden.
        var buttonsToHide = new List<Button>();
        for (int i = 0; i < m_axButtonAction.Length; i++)
        {
            buttonsToHide.Add(m_axButtonAction[i]);
        }
        
        if (!xVehicle.m_bOwned)
        {
            // Unowned vehicles always get Buy, Rent and Remove in slots 0 to 2; Buy and Rent are
            // disabled when the game cannot pay the price or the rent.
            SetAction(0, EButtonAction.Buy, LocalizationManager.R("Buy"), "vehicle_buy", ref buttonsToHide, MainGame.me.Game.CanPay(xVehicle.m_fPrice));
            SetAction(1, EButtonAction.Rent, LocalizationManager.R("Rent"), "vehicle_rent", ref buttonsToHide, MainGame.me.Game.CanPay(xVehicle.m_fRentPrice));
            SetAction(2, EButtonAction.Reject, LocalizationManager.R("Remove"), "vehicle_cancel", ref buttonsToHide, true);
        }
        else
        {
            // Owned vehicles fill slots in order via iButton++, so the buttons pack left with no
            // gaps, whatever set of conditions applies.
            int iButton = 0;
            // Exactly one of Leave, Cancel Task or Drive always takes the first slot. Drive is
            // disabled while rent is due.
            if (xVehicle.m_xVehicle.m_bActive)
            {
                SetAction(iButton++, EButtonAction.Leave, LocalizationManager.R("Leave"), "vehicle_leave", ref buttonsToHide, true);
            }
            else if (xVehicle.m_xTask.m_bActive)
            {
                SetAction(iButton++, EButtonAction.CancelTask, LocalizationManager.R("Cancel Task"), "vehicle_cancel_task", ref buttonsToHide, true);
            }
            else
            {
                SetAction(iButton++, EButtonAction.Drive, LocalizationManager.R("Drive"), "vehicle_drive", ref buttonsToHide, xVehicle.m_eStatus != EVehicleStatus.RentDue);
            }

            if (xVehicle.m_xTask.m_xFlightTask == null)
            {
                // Assign Driver appears when the vehicle has no AI vehicle, or the AI vehicle is
                // not valid, not driving, or not navigating on a custom route.
                if (m_xVehicle.m_xVehicle.m_xAIVehicle == null || 
                    !m_xVehicle.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bValid || 
                    !m_xVehicle.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bDriving ||
                    !m_xVehicle.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bCustomNavigate)
                {
                    SetAction(iButton++, EButtonAction.AssignDriver, LocalizationManager.R("Assign Driver"), "vehicle_assign_driver", ref buttonsToHide, xVehicle.m_eStatus != EVehicleStatus.RentDue);
                }
            }

            // The three drive-to targets need an assigned driver and a vehicle not locked on a
            // task. Each is left out when the vehicle already stands on a space of that function.
            if (!xVehicle.m_bLockedOnTask && xVehicle.m_xPersonnelDriver != null)
            {
                if (xVehicle.m_xParkingSpace == null || xVehicle.m_xParkingSpace.Function != EParkingSpaceFunction.Home)
                {
                    SetAction(iButton++, EButtonAction.DriveHome, LocalizationManager.R("Drive Home"), "vehicle_drive_home", ref buttonsToHide);
                }
                if (xVehicle.m_xParkingSpace == null || xVehicle.m_xParkingSpace.Function != EParkingSpaceFunction.Refuel)
                {
                    SetAction(iButton++, EButtonAction.DriveToRefuel, LocalizationManager.R("Drive to Refuel"), "vehicle_drive_refuel", ref buttonsToHide);
                }
                if (xVehicle.m_xParkingSpace == null || xVehicle.m_xParkingSpace.Function != EParkingSpaceFunction.Service)
                {
                    // Drive to Service also needs the game's Service feature to be enabled.
                    if (MainGame.me.Service.m_bEnable)
                    {
                        SetAction(iButton++, EButtonAction.DriveToMaintenance, LocalizationManager.R("Drive to Service"), "vehicle_drive_service", ref buttonsToHide);
                    }
                }
            }

            if (xVehicle.m_xPersonnelDriver != null)
            {
                // Release Driver is shown whenever a driver is assigned, but it can be pressed
                // only while the vehicle is Parked.
                SetAction(iButton++, EButtonAction.ReleaseDriver, LocalizationManager.R("Release Driver"), "vehicle_driver_release", ref buttonsToHide, xVehicle.m_eStatus == EVehicleStatus.Parked);
            }
            
            // Return for rented vehicles, or Sell for owned ones, is offered only while the
            // vehicle is parked on a Home or Service space.
            if (xVehicle.m_eStatus == EVehicleStatus.Parked && xVehicle.m_xParkingSpace != null)
            {
                switch (xVehicle.m_xParkingSpace.Function)
                {
                    case EParkingSpaceFunction.Home:
                    case EParkingSpaceFunction.Service:
                        if (xVehicle.m_bRented)
                        {
                            SetAction(iButton++, EButtonAction.Return, LocalizationManager.R("Return"), "vehicle_return", ref buttonsToHide, true);
                        }
                        else
                        {
                            SetAction(iButton++, EButtonAction.Sell, LocalizationManager.R("Sell"), "vehicle_sell", ref buttonsToHide, true);
                        }
                        break;
                }
            }
        }

        for (int i = 0; i < buttonsToHide.Count; i++)
        {
            buttonsToHide[i].gameObject.SetActive(false);
        }

        // This compares the enum's numeric order, so Maintenance and the statuses declared after it
        // show the service person and all others the driver.
        if ((int)xVehicle.m_eStatus >= (int)EVehicleStatus.Maintenance)
        {
            UpdatePersonnel(xVehicle, xVehicle.m_xPersonnelService);
        }
        else
        {
            UpdatePersonnel(xVehicle, xVehicle.m_xPersonnelDriver);
        }

        // Panel i shows the vehicle's upgrade i. With 3 upgrades, panels 0 to 2 are updated and
        // panels 3 and 4 are hidden by the loop below.
        for (int i = 0; i < xVehicle.m_axUpgrade.Count; i++)
        {
            m_axUpgrade[i].Update(xVehicle, xVehicle.m_axUpgrade[i]);
        }

        if (m_axUpgrade != null)
        {
            for (int i = xVehicle.m_axUpgrade.Count; i < m_axUpgrade.Length; i++)
            {
                m_axUpgrade[i].Hide();
            }
        }
    }

    /// <summary>
    /// Each icon is active only when the incident matches its own value, so at most one icon shows,
    /// and none shows for any other incident.
    /// </summary>
    private void SetStatusIndicators(EVehicleIncident incident)
    {
        m_xImageStatusEngine.gameObject.SetActive(incident == EVehicleIncident.Engine);
        m_xImageStatusTemp.gameObject.SetActive(incident == EVehicleIncident.CoolantTemp);
        m_xImageStatusBattery.gameObject.SetActive(incident == EVehicleIncident.Battery);
        m_xImageStatusOil.gameObject.SetActive(incident == EVehicleIncident.OilPressure);
        m_xImageStatusBrakes.gameObject.SetActive(incident == EVehicleIncident.Brakes);
        m_xImageStatusDPF.gameObject.SetActive(incident == EVehicleIncident.DPF);
    }

    /// <summary>
    /// Fills the personnel block for the given person, who may be null. The vehicle's status
    /// decides whether a task progress bar or a role label is shown. With no person, the block is
    /// shown in its unassigned style and lists the requirements that are still needed.
    /// </summary>
    public void UpdatePersonnel(TVehicle xVehicle, TPersonnel xPersonnel)
    {
        // Cleared first because the branches below set these fields only in some cases; parked
        // vehicles with no person keep an empty name.
        m_xPersonnelTextName.text = string.Empty;
        m_xPersonnelTextFunction.text = string.Empty;
        // This second text line is hidden on every update and never shown by this method.
        m_xPersonnelText2.gameObject.SetActive(false);

        if (xVehicle.m_eStatus != EVehicleStatus.Parked)
        {
            var sAction = string.Empty;
            // Chooses the localization key for the role label. Statuses other than the three named
            // ones fall back to "Driver".
            switch (xVehicle.m_eStatus)
            {
                case EVehicleStatus.Maintenance:
                    sAction = "Maintenance";
                    break;
                case EVehicleStatus.Upgrade:
                    sAction = "Upgrade";
                    break;
                case EVehicleStatus.Refueling:
                    sAction = "Refueling";
                    break;
                default:
                    sAction = "Driver";
                    break;
            }

            if (xPersonnel == null)
            {
                m_xPersonnelTextName.text = LocalizationManager.L("Unassigned");
            }

            // Maintenance and every status declared after it show the task's info text and
            // progress, scaled from the task's Progress(): a progress of 0.42 sets the slider to
            // 42.
            if (xVehicle.m_eStatus >= EVehicleStatus.Maintenance)
            {
                m_xPersonnelText1.gameObject.SetActive(false);
                m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(true);
                m_xPersonnelTextProgress.text = xVehicle.m_xTask.GetInfoString(false);
                m_xPersonnelSliderProgress.value = 100f * xVehicle.m_xTask.Progress();
            }
            else
            {
                m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);
                m_xPersonnelText1.gameObject.SetActive(true);
                m_xPersonnelLabel1.text = string.Empty;
                m_xPersonnelText1.text = LocalizationManager.L(sAction);
            }
        }
        else
        {
            m_xPersonnelText1.gameObject.SetActive(false);
            m_xPersonnelSliderProgress.transform.parent.gameObject.SetActive(false);
        }

        if (xPersonnel == null)
        {
            m_xPersonnelTitleImage.color = eGfx.Color(0x448FC890);
            m_xPersonnelBackground.color = eGfx.Color(0xa3a3a3ff);
            string sNeededTask = string.Empty;
            // An active task supplies its own requirement text; otherwise the requirement is built
            // from the vehicle's own personnel levels.
            if (xVehicle.m_xTask.m_bActive)
            {
                sNeededTask = xVehicle.m_xTask.GetRequirementsString();
            }
            else
            {
                if (xVehicle.m_xVehicle.Requirements.PersonnelHeavyDriver > 0)
                {
                    sNeededTask = LocalizationManager.L("TruckDriverLevelReadout",
                        xVehicle.m_xVehicle.Requirements.PersonnelHeavyDriver.ToString());
                }

                if (xVehicle.m_xVehicle.Requirements.PersonnelEngineer > 0)
                {
                    // With both levels above zero, the heavy-driver readout comes first and the
                    // engineer readout follows after ", "; with one level only, no separator is
                    // added.
                    if (!string.IsNullOrEmpty(sNeededTask))
                    {
                        sNeededTask += ", ";
                    }
                    sNeededTask += LocalizationManager.L("EngineerLevelReadout",
                        xVehicle.m_xVehicle.Requirements.PersonnelEngineer.ToString());
                }
            }
            // The function line gets the RequiredReadout text only when some requirement was
            // found; otherwise it stays empty.
            if (sNeededTask != string.Empty)
            {
                m_xPersonnelTextFunction.text =
                    LocalizationManager.L("RequiredReadout", sNeededTask);
            }
        }
        else
        {
            m_xPersonnelTitleImage.color = eGfx.Color(0x448fc8ff);
            m_xPersonnelBackground.color = eGfx.Color(0xffffffff);
            m_xPersonnelTextName.text = xPersonnel.m_sName;
            m_xPersonnelTextFunction.text = LocalizationManager.L(xPersonnel.m_sFunction);
        }
    }

    /// <summary>
    /// Claims slot iId for an action: it takes the slot out of the hide list, shows it, and sets
    /// its tooltip and enabled state. It loads the icon from "menu/icons/" plus sIcon and records
    /// the action that the slot's click will run.
    /// </summary>
    private void SetAction(int iId, EButtonAction eAction, string sText, string sIcon, ref List<Button> buttonsToHide, bool bEnable = true)
    {
        buttonsToHide.Remove(m_axButtonAction[iId]);
        m_axButtonAction[iId].GetComponent<ToolTip>().Text = sText;
        m_axButtonAction[iId].gameObject.SetActive(true);
        m_axButtonAction[iId].interactable = bEnable;

        eGfx.LoadImage(m_axButtonAction[iId].transform.FindDeepChild<Image>("btnImage"), "menu/icons/" + sIcon);
        m_aeActionButtonId[iId] = eAction;
    }

    public bool isShown()
    {
        return m_bShown;
    }
    /// <summary>
    /// Before Start has run, this only stores the vehicle and activates the object; Start then
    /// calls Initialize and SetContent and takes focus.
    /// </summary>
    public void Show(TVehicle xVehicle)
    {
        if (!m_bInitialized)
        {
            m_xVehicle = xVehicle;
            gameObject.SetActive(true);
            m_bShown = true;
            FormManager.me.formPersonnelProperties.Hide();
            return;
        }
        // The slide-in plays when the form is hidden, inactive, or still in a transition, such as
        // a slide-out that has not finished; an already open form just switches vehicle.
        if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
        {
            m_bShown = true;
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
        }
        SetContent(xVehicle);
        TInput.SetFocus(this);
        // The personnel form is closed every time this form opens, on both paths.
        FormManager.me.formPersonnelProperties.Hide();
    }

    /// <summary>
    /// Clears the vehicle, which stops Update from refreshing. The slide-out is queued only when
    /// the form was shown, and focus is released only if this form holds it.
    /// </summary>
    public void Hide()
    {
        if (m_bShown)
        {
            UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
        }
        m_bShown = false;
        m_xVehicle = null;
        if (TInput.m_xFocusManager.m_xActiveInputFocus == this)
        {
            TInput.ReleaseSelection();
        }
    }

    public void OnCloseClick()
    {
        Hide();
    }

    /// <summary>
    /// Looks up the action that SetContent last gave to the clicked slot and sends it to the
    /// matching manager call.
    /// </summary>
    public void OnActionClick(int iAction)
    {
        EButtonAction eButtonAction = m_aeActionButtonId[iAction];
        if (eButtonAction == EButtonAction.Buy)
        {
            VehicleManager.me.VehicleBuyQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Rent)
        {
            VehicleManager.me.VehicleRentQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Reject)
        {
            VehicleManager.me.VehicleReject(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Sell)
        {
            VehicleManager.me.VehicleSellQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Return)
        {
            VehicleManager.me.VehicleReturnQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Maintenance)
        {
            VehicleManager.me.VehicleMaintenanceQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Refuel)
        {
            VehicleManager.me.VehicleRefuelQuery(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.Drive)
        {
            // ActivateVehicle's second argument is true only for a non-null vehicle whose
            // ShouldOperate() returns true.
            MainGame.me.ActivateVehicle(m_xVehicle, m_xVehicle != null && m_xVehicle.ShouldOperate());
        }

        if (eButtonAction == EButtonAction.Leave)
        {
            MainGame.me.DeactivateVehicle(true);
        }

        if (eButtonAction == EButtonAction.CancelTask)
        {
            VehicleManager.me.VehicleCancelTask(m_xVehicle);
        }

        if (eButtonAction == EButtonAction.AssignDriver)
        {
            PersonnelManager.me.ShowAvailableDrivers(m_xVehicle.m_xVehicle.Requirements);
        }

        if (eButtonAction == EButtonAction.ReleaseDriver)
        {
            m_xVehicle.UnassignVehicleDriving();
        }

        // The three drive-to actions map to the Service, User and GasStation parking usages.
        if (eButtonAction == EButtonAction.DriveToMaintenance)
        {
            VehicleManager.me.DriveToParking(m_xVehicle, EParkingUsage.Service);
        }

        if (eButtonAction == EButtonAction.DriveHome)
        {
            VehicleManager.me.DriveToParking(m_xVehicle, EParkingUsage.User);
        }

        if (eButtonAction == EButtonAction.DriveToRefuel)
        {
            VehicleManager.me.DriveToParking(m_xVehicle, EParkingUsage.GasStation);
        }
    }
    /// <summary>
    /// iUpgrade is the panel index, which equals the vehicle's upgrade index because panel i
    /// displays upgrade i.
    /// </summary>
    public void OnUpgradeClick(int iUpgrade)
    {
        VehicleManager.me.VehicleUpgradeQuery(m_xVehicle, iUpgrade);
    }

    public void OnPersonnelClick()
    {
        // When both a driver and a service person are set, the service person's Show call runs
        // second.
        if (m_xVehicle.m_xPersonnelDriver != null)
        {
            FormManager.me.formPersonnelProperties.Show( m_xVehicle.m_xPersonnelDriver );
        }
        if (m_xVehicle.m_xPersonnelService != null)
        {
            FormManager.me.formPersonnelProperties.Show( m_xVehicle.m_xPersonnelService );
        }
    }

    /// <summary>
    /// Runs once after the first Show has activated the object, or when the object starts active in
    /// the scene. With no vehicle stored, the form deactivates itself until Show is called.
    /// </summary>
    private void Start()
    {
        Initialize();
        if (m_xVehicle != null)
        {
            SetContent( m_xVehicle );
            TInput.SetFocus(this);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Redraws the panel every frame while a vehicle is shown, so status, fuel and buttons track
    /// the vehicle without explicit notifications.
    /// </summary>
    private void Update()
    {
        if (!m_bShown || m_xVehicle == null)
        {
            return;
        }
        Refresh();
    }
}

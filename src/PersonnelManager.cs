/*
 * Keeps the company's staff list and the pool of job candidates, and drives hiring, firing,
 * upgrades, pay and sick or injury leave from the game's daily tick. Candidates live in
 * m_axAvailable from creation until their start date. Once UpdateDay sees a hired candidate's
 * start date, it moves them into m_axPersonnel. Every person is registered with TSaveLoadManager
 * while held in either list and unregistered when dropped. On load, LoadData must run before
 * LinkData, which rebuilds both lists from GUIDs, and GetSaveData writes them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersonnelManager : MonoBehaviour
{
    /// <summary>
    /// Set from the constructor, so other code reaches the manager through PersonnelManager.me once
    /// Unity has created the component.
    /// </summary>
    public static PersonnelManager     me;

    TPersonnel                        player;

    /// <summary>
    /// One first name per line; CreateRandomName splits this text on newlines and trims each entry.
    /// </summary>
    [TextArea(0, 10)]
    public string                     Names = string.Empty;
    [TextArea(0, 10)]
    public string                     SecondNames = string.Empty;

    /// <summary>
    /// Staff currently employed, including the player entry and anyone fired whose leaving date has
    /// not yet passed.
    /// </summary>
    [HideInInspector]
    public List<TPersonnel>           m_axPersonnel = new List<TPersonnel>();
    /// <summary>
    /// Candidates that are Available, plus those already hired who have not reached their start
    /// date.
    /// </summary>
    [HideInInspector]
    public List<TPersonnel>           m_axAvailable = new List<TPersonnel>();

    /// <summary>
    /// Link id given to the player in CreatePlayer and used to find the player again in LinkData;
    /// LoadData overwrites it from saved data.
    /// </summary>
    public string                     PlayerPersonnelGuid = "d193bd57-a72c-4acf-a43d-35e465017ffb";

    public PersonnelManager()
    {
        me = this;
    }

    public TPersonnel m_xPlayer
    {
        get { return player; }
        set { player = value; }
    }
    
    /// <summary>
    /// Each part is trimmed, which also removes a trailing carriage return left by Windows line
    /// endings. The integer Range call excludes its upper bound, so any line can be picked.
    /// </summary>
    public string CreateRandomName()
    {
        string[] asNames = Names.Split('\n');
        string[] asSecond = SecondNames.Split('\n');
        
        return asNames[UnityEngine.Random.Range(0, asNames.Length)].Trim() + " " + asSecond[UnityEngine.Random.Range(0, asSecond.Length)].Trim();
    }

    /// <summary>
    /// Skills are weighted 200, 300 and 550 per level on top of a 1500 base, then scaled and
    /// divided by 31. Example: driver 2, truck 1, engineer 0, factor 1.0 gives 1500+400+300 = 2200,
    /// and 2200/31 rounded up is 71. UpdateDay deducts this amount on each day it runs.
    /// </summary>
    public float CreateSalary(TPersonnel xPersonnel)
    {
        return Mathf.Ceil((1500 + xPersonnel.m_xDriver.m_iLevel * 200 + xPersonnel.m_xTruckDriver.m_iLevel * 300 + xPersonnel.m_xEngineer.m_iLevel * 550) * xPersonnel.m_fSalaryFactor / 31);
    }

    public TPersonnel CreateRandomPersonnel()
    {
        TPersonnel xPersonnel = new TPersonnel();

        // The new link id keeps the type the fresh TPersonnel already carries.
        xPersonnel.m_xLinkId = TLinkId.CreateRandomTLinkId(xPersonnel.m_xLinkId.m_sType);

        xPersonnel.m_sName = this.CreateRandomName();
        xPersonnel.m_fSalaryFactor = Random.Range(0.8f, 1.2f);

        // Integer Range excludes its maximum, so driver level is 1 or 2 and the other two skills
        // are 0 to 2.
        xPersonnel.m_xDriver.m_iLevel = Random.Range(1, 3);
        xPersonnel.m_xTruckDriver.m_iLevel = Random.Range(0, 3);
        xPersonnel.m_xEngineer.m_iLevel = Random.Range(0, 3);

        xPersonnel.m_fReliable = Random.Range(0.3f, 1.0f);

        // Overall level is 1 plus all skill levels, so it falls between 2 and 7.
        xPersonnel.m_iLevel = 1 + xPersonnel.m_xDriver.m_iLevel + xPersonnel.m_xTruckDriver.m_iLevel + xPersonnel.m_xEngineer.m_iLevel;
        // XP is placed between the previous level's threshold and 100 below the current level's
        // threshold, so the person is not yet close to levelling up.
        xPersonnel.m_iXP = Random.Range(TPersonnel.GetLevelXP(xPersonnel.m_iLevel - 1), TPersonnel.GetLevelXP(xPersonnel.m_iLevel) - 100);
        xPersonnel.m_fMonthlyCost = CreateSalary(xPersonnel);
        // Start date is 1 to 12 days ahead. The next line truncates it to midnight so comparisons
        // with game time happen at the start of that day.
        xPersonnel.m_xDate = MainGame.me.Game.Time.AddDays(Random.Range(1, 13));
        xPersonnel.m_xDate = new System.DateTime(xPersonnel.m_xDate.Year, xPersonnel.m_xDate.Month, xPersonnel.m_xDate.Day, 0, 0, 0);
        // The first sick or injury check comes at least 30 days after starting, plus a span
        // eMath.Blend derives from reliability.
        xPersonnel.m_xNextOffTimeDate = xPersonnel.m_xDate.AddDays(30 + eMath.Blend(xPersonnel.m_fReliable, 0.3f, 1, 14, 160, true));

        xPersonnel.m_sFunction = LocalizationManager.L("Driver");
        int iLevel = xPersonnel.m_xDriver.m_iLevel;

        // Ties go to the later skill. With driver 2, truck 2 and engineer 1 the function is Truck
        // Driver; with driver 1, truck 0 and engineer 1 it is Engineer. The engineer check
        // compares against the highest level so far, so iLevel needs no update after it.
        if (xPersonnel.m_xTruckDriver.m_iLevel >= iLevel) { iLevel = xPersonnel.m_xTruckDriver.m_iLevel; xPersonnel.m_sFunction = LocalizationManager.L("Truck Driver"); }
        if (xPersonnel.m_xEngineer.m_iLevel >= iLevel) { xPersonnel.m_sFunction = LocalizationManager.L("Engineer"); }
        TSaveLoadManager.Register(xPersonnel);

        return xPersonnel;
    }

    /// <summary>
    /// Thins out the candidate pool and then tops it up to about 16 or more.
    /// </summary>
    public void CreateAvailablePersonnel()
    {
        // RemoveAt(i--) steps back so the element that shifts into slot i is not skipped. Only
        // candidates still in Available mode are considered, so hired ones waiting to start stay
        // in the list.
        for (int i = 0; i < m_axAvailable.Count; i++)
        {
            TPersonnel xPersonnel = m_axAvailable[i];

            if (xPersonnel.m_eMode == EPersonnelMode.Available)
            {
                // A candidate is dropped if their start date is still ahead of game time;
                // otherwise they are dropped with a 50% chance.
                if ((xPersonnel.m_xDate > MainGame.me.Game.Time) || Random.Range(0f, 1f) > 0.5f)
                {
                    m_axAvailable.RemoveAt(i--);
                    TSaveLoadManager.Unregister(xPersonnel);
                }
            }
        }

        // A negative count means the pool is over 16, and then nothing is added. At exactly 16 the
        // count is 0, which still passes, and 1 to 4 are added.
        int iCount = 16 - m_axAvailable.Count;

        if (iCount < 0) return;

        // Example: 10 remain, so 6 plus 1 to 4 gives 7 to 10 new candidates, leaving the pool at
        // 17 to 20.
        iCount += Random.Range(1, 5);

        for (int i = 0; i < iCount; i++)
        {
            m_axAvailable.Add(CreateRandomPersonnel());
        }
    }

    public void UpdateUI()
    {
        FormManager.me.formList.Refresh("Personnel");
        FormManager.me.formList.Refresh("AvailablePersonnel");
        FormManager.me.formPersonnelProperties.Refresh();
    }

    /// <summary>
    /// The person stays in m_axAvailable in Hired mode; UpdateDay moves them to the staff list when
    /// their start date arrives.
    /// </summary>
    public void PersonnelHire(TPersonnel xPersonnel)
    {
        xPersonnel.m_eMode = EPersonnelMode.Hired;

        MainGame.me.ledger.HirePersonnel(xPersonnel);

        FormManager.me.formPersonnelProperties.Refresh();

        TutorialManager.GetTutorial<HQTutorial>().HirePersonnel();

        // The start date shown is the later of the candidate's date and tomorrow.
        FormManager.me.formWarning.Show(LocalizationManager.L("Personnel Hired"), LocalizationManager.L("XYWorkingOnZ", xPersonnel.m_sFunction, xPersonnel.m_sName, eMath.Date(xPersonnel.m_xDate > MainGame.me.Game.Time.AddDays(1) ? xPersonnel.m_xDate : MainGame.me.Game.Time.AddDays(1)), string.Empty));
        this.UpdateUI();
    }

    public void PersonnelHireQuery(TPersonnel xPersonnel)
    {
        FormManager.me.formQuery.Show(LocalizationManager.L("Hire"), LocalizationManager.L("ConfirmHireXY", xPersonnel.m_sFunction, xPersonnel.m_sName, string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
        {
            if (bOk)
            {
                this.PersonnelHire(xPersonnel);
            }
        });
    }

    /// <summary>
    /// Unregistering drops the candidate from saved state as well as from the pool. The game-over
    /// check follows because the pool has shrunk.
    /// </summary>
    public void PersonnelReject(TPersonnel xPersonnel)
    {
        m_axAvailable.Remove(xPersonnel);
        TSaveLoadManager.Unregister(xPersonnel);

        FormManager.me.formList.Refresh("AvailablePersonnel");
        FormManager.me.formPersonnelProperties.Hide();

        MainGame.me.CheckGameOver(false);
    }

    public void PersonnelFire(TPersonnel xPersonnel)
    {
        xPersonnel.m_bFired = true;
        // Leaving date is the last day of the current month: the first of the month, plus one
        // month, minus one day. Example: the 14th of March gives the 31st of March. The person
        // keeps working and being paid until UpdateDay sees that date.
        xPersonnel.m_xDate = new System.DateTime(MainGame.me.Game.Time.Year, MainGame.me.Game.Time.Month, 1).AddMonths(1).AddDays(-1);

        MainGame.me.ledger.FirePersonnel(xPersonnel);

        // The tutorial is told about the firing before the warning and the game-over check.
        TutorialManager.GetTutorial<PersonnelTutorial>().ForceCompletion(xPersonnel);

        FormManager.me.formWarning.Show(LocalizationManager.L("Personnel Fired"), LocalizationManager.L("XYLeaveOnZ", xPersonnel.m_sFunction, xPersonnel.m_sName, eMath.Date(xPersonnel.m_xDate), string.Empty));

        MainGame.me.CheckGameOver(false);

        this.UpdateUI();
    }

    public void PersonnelFireQuery(TPersonnel xPersonnel)
    {
        FormManager.me.formQuery.Show(LocalizationManager.L("Fire"), LocalizationManager.L("ConfirmFireXY", xPersonnel.m_sFunction, xPersonnel.m_sName, string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
        {
            if (bOk)
            {
                this.PersonnelFire(xPersonnel);
            }
        });
    }

    public void PersonnelUpgrade(TPersonnel xPersonnel, int iUpgrade)
    {
        xPersonnel.Upgrade(iUpgrade);

        UpdateUI();
    }

    public void PersonnelUpgradeQuery(TPersonnel xPersonnel, int iUpgrade)
    {
        // The tutorial step is recorded only when the player confirms, before the upgrade is
        // applied.
        FormManager.me.formQuery.Show(LocalizationManager.L("Upgrade"), LocalizationManager.L("ConfirmUpgradeXY", xPersonnel.ToString(), TPersonnel.GetUpgradeName(iUpgrade), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
        {
            if (bOk)
            {
                TutorialManager.GetTutorial<PersonnelTutorial>().UpgradePersonnel();
                this.PersonnelUpgrade(xPersonnel, iUpgrade);
            }
        });
    }

    /// <summary>
    /// Daily tick. It refreshes the candidate pool, starts hired candidates whose date has come,
    /// then runs pay, leave and firing for each employee, and finally refreshes the lists.
    /// </summary>
    public void UpdateDay()
    {
        CreateAvailablePersonnel();

        for (int i = 0; i < m_axAvailable.Count; i++)
        {
            TPersonnel xPersonnel = m_axAvailable[i];

            if (xPersonnel.m_eMode == EPersonnelMode.Hired)
            {
                // Start dates are midnight, so the person starts on the first tick of that day or
                // later.
                if (MainGame.me.Game.Time >= xPersonnel.m_xDate)
                {
                    m_axPersonnel.Add(xPersonnel);
                    m_axAvailable.RemoveAt(i--);

                    xPersonnel.m_eMode = EPersonnelMode.Working;
                    MainGame.me.ledger.StartPersonnel(xPersonnel);

                    FormManager.me.formWarning.Show(LocalizationManager.L("First day"), LocalizationManager.L("XYStartedWorkingToday", xPersonnel.m_sFunction.ToLower(), xPersonnel.m_sName, string.Empty, string.Empty));
                }
            }
        }

        for (int i = 0; i < m_axPersonnel.Count; i++)
        {
            TPersonnel xPersonnel = m_axPersonnel[i];

            // The player is never paid, fired, or sent on leave.
            if (xPersonnel.m_bPlayer)
            {
                continue;
            }

            if (xPersonnel.m_bFired && (MainGame.me.Game.Time >= xPersonnel.m_xDate))
            {
                m_axPersonnel.RemoveAt(i--);
                TSaveLoadManager.Unregister(xPersonnel);

                // The repeated m_bFired test is always true here. The notice appears only if the
                // removal happens on the first day of a month, which matches the day after the
                // leaving date from PersonnelFire.
                if (xPersonnel.m_bFired && (MainGame.me.Game.Time.Day == 1))
                {
                    FormManager.me.formWarning.Show(LocalizationManager.L("Fired"), LocalizationManager.L("XYStoppedWorkingYesterday", xPersonnel.m_sFunction.ToLower(), xPersonnel.m_sName, string.Empty, string.Empty));
                }
                continue;
            }

            // Counts every day on the books, including days on leave or unpaid.
            xPersonnel.m_iHiredDays++;

            if (xPersonnel.m_eMode == EPersonnelMode.Working)
            {
                // Only Working staff are paid; hired-but-not-started people are not in this list.
                if (MainGame.me.Game.CanPay(xPersonnel.m_fMonthlyCost))
                {
                    // This restores the status saved when a payment failed.
                    if (xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid) xPersonnel.m_eWorkStatus = xPersonnel.m_ePreviousWorkStatus;
                    MainGame.me.Game.Pay(xPersonnel.m_fMonthlyCost);
                    MainGame.me.ledger.PayPersonnel(xPersonnel, xPersonnel.m_fMonthlyCost);
                }
                else
                {
                    // The current status is saved before being replaced by Unpaid (once, on the
                    // first unpaid day), so a later successful payment can restore it at the top
                    // of this branch.
                    if (xPersonnel.m_eWorkStatus != EPersonnelWorkStatus.Unpaid) xPersonnel.m_ePreviousWorkStatus = xPersonnel.m_eWorkStatus;
                    xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Unpaid;

                    // An unpaid person loses any vehicle, service assignment and station, so they
                    // are no longer Idle-eligible in the selection lists.
                    xPersonnel.UnassignVehicleDriving();
                    xPersonnel.UnassignVehicleService();
                    xPersonnel.ReleaseStation();
                }
            }

            // This check comes after payment, so an employee just marked Unpaid cannot fall ill
            // the same day.
            if (xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Idle)
            {
                if (MainGame.me.Game.Time >= xPersonnel.m_xNextOffTimeDate)
                {
                    // Off days are 1 plus a roll of 0 to 5 times (2 minus reliability), truncated.
                    // Example: reliability 0.5 and a roll of 4 gives 1 + 4 × 1.5 = 7 days.
                    xPersonnel.m_iOffTimeDays = (int)(1 + Random.Range(0, 6) * (2 - xPersonnel.m_fReliable));
                    float fOffMin = eMath.Blend(xPersonnel.m_fReliable, 0.3f, 1, 14, 160, true);
                    // The maximum is twice the minimum, so the next leave starts after the off
                    // days plus a random span between one and two Blend values.
                    float fOffMax = fOffMin + eMath.Blend(xPersonnel.m_fReliable, 0.3f, 1, 14, 160, true);
                    xPersonnel.m_xNextOffTimeDate = MainGame.me.Game.Time.AddDays(xPersonnel.m_iOffTimeDays + Random.Range(fOffMin, fOffMax));

                    // About 40% of leave is injury and 60% is sickness.
                    if (Random.Range(0f, 1f) > 0.6f)
                    {
                        xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Injured;
                        FormManager.me.formWarning.Show(LocalizationManager.L("Injury"), LocalizationManager.L("XWasInjured", xPersonnel.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Warning);
                    }
                    else
                    {
                        xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Sick;
                        FormManager.me.formWarning.Show(LocalizationManager.L("Sick"), LocalizationManager.L("XGotSick", xPersonnel.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Warning);
                    }
                }
            }
            else
            {
                // Unpaid staff whose saved status is Sick keep counting down, so unpaid time still
                // heals them.
                if ((xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Sick) || ((xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid) && (xPersonnel.m_ePreviousWorkStatus == EPersonnelWorkStatus.Sick)))
                {
                    if (--xPersonnel.m_iOffTimeDays <= 0)
                    {
                        // For unpaid staff only the saved status becomes Idle; the next successful
                        // payment restores it.
                        if (xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid)
                        {
                            xPersonnel.m_ePreviousWorkStatus = EPersonnelWorkStatus.Idle;
                        }
                        else
                        {
                            xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Idle;
                        }
                        FormManager.me.formWarning.Show(LocalizationManager.L("Healty"), LocalizationManager.L("XRecovered", xPersonnel.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Info);
                    }
                    else
                    {
                        // The sick-day counter grows on every day except the day of recovery.
                        xPersonnel.m_iSickDays++;
                    }
                }

                if ((xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Injured) || ((xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid) && (xPersonnel.m_ePreviousWorkStatus == EPersonnelWorkStatus.Injured)))
                {
                    // A sick person who recovered above is now Idle, so this branch does not also
                    // run for them.
                    if (--xPersonnel.m_iOffTimeDays <= 0)
                    {
                        if (xPersonnel.m_eWorkStatus == EPersonnelWorkStatus.Unpaid)
                        {
                            xPersonnel.m_ePreviousWorkStatus = EPersonnelWorkStatus.Idle;
                            FormManager.me.formWarning.Show(LocalizationManager.L("Healed"), LocalizationManager.L("{%1} got well and is ready to return to work.", xPersonnel.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Info);
                        }
                        else
                        {
                            xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Idle;
                            FormManager.me.formWarning.Show(LocalizationManager.L("Healed"), LocalizationManager.L("{%1} got well and is back to work.", xPersonnel.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Info);
                        }
                    }
                    else
                    {
                        // The injured-day counter grows on every day except the day of healing.
                        xPersonnel.m_iInjuredDays++;
                    }
                }
            }
        }

        UpdateUI();
    }

    /// <summary>
    /// Callback for the driver selection list built by ShowAvailableDrivers. It does nothing if the
    /// vehicle form has no vehicle.
    /// </summary>
    void OnVehicleSelectDriver(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
    {
        if (FormManager.me.formVehicleProperties.m_xVehicle == null)
        {
            return;
        }

        // Requirements are checked again here against the chosen person. A vehicle with a flight
        // task cannot change driver, and the click plays the disabled sound.
        if ((!FormManager.me.formVehicleProperties.m_xVehicle.m_xVehicle.Requirements.Check(xPersonnel)) ||
            (FormManager.me.formVehicleProperties.m_xVehicle.m_xTask.m_xFlightTask != null))
        {
            MainMusic.Play(ESoundEffect.MenuClickDisabled);
            return;
        }

        MainMusic.Play(ESoundEffect.MenuClick);

        FormManager.me.formVehicleProperties.m_xVehicle.AssignVehicleDriving(xPersonnel);

        FormManager.me.formVehicleProperties.Refresh();
        FormManager.me.formPersonnelProperties.Refresh();

        FormManager.me.formListSelect.Hide();
    }

    /// <summary>
    /// Lists Idle, Working, non-player staff; the requirements go to the list adapter, and
    /// OnVehicleSelectDriver checks them again on selection.
    /// </summary>
    public void ShowAvailableDrivers(TRequirements xRequirements)
    {
        List<TPersonnel> axPersonnel = new List<TPersonnel>();

        foreach (TPersonnel xPersonnel in m_axPersonnel)
        {
            if ((xPersonnel.m_eWorkStatus != EPersonnelWorkStatus.Idle) || xPersonnel.m_bPlayer || (xPersonnel.m_eMode != EPersonnelMode.Working))
            {
                continue;
            }

            axPersonnel.Add(xPersonnel);
        }

        FormManager.me.formListSelect.Show(new TListAdapterPersonnelDetail("VehicleSelectDriver", xRequirements, axPersonnel, OnVehicleSelectDriver), null);
    }

    /// <summary>
    /// Offers Idle non-player staff not already at a station. A null xRequirements skips the skill
    /// filter.
    /// </summary>
    public void ShowAvailableWorkers(string sTitle, TRequirements xRequirements, EventPersonnelSelectionChanged OnChanged = null)
    {
        List<TPersonnel> axPersonnel = new List<TPersonnel>();

        foreach (TPersonnel xPersonnel in m_axPersonnel)
        {
            if ((xPersonnel.m_eWorkStatus != EPersonnelWorkStatus.Idle) || (xPersonnel.m_eStation != EStation.None) || xPersonnel.m_bPlayer)
            {
                continue;
            }

            if (xRequirements != null)
            {
                // The heavy-driver requirement is compared against the truck driver skill level.
                if (xPersonnel.m_xTruckDriver.m_iLevel < xRequirements.PersonnelHeavyDriver) continue;
                if (xPersonnel.m_xEngineer.m_iLevel < xRequirements.PersonnelEngineer) continue;
            }

            axPersonnel.Add(xPersonnel);
        }

        FormManager.me.formList.Show(new TListAdapterPersonnel(sTitle, axPersonnel, OnChanged));
    }

    /// <summary>
    /// Callback for the list from ShowAvailablePersonnel; assigns the chosen person to service the
    /// vehicle open in the vehicle form.
    /// </summary>
    void OnVehicleSelectPersonnel(TListAdapter xList, TPersonnel xPersonnel, int iIndex)
    {
        if (FormManager.me.formVehicleProperties.m_xVehicle == null)
        {
            return;
        }

        FormManager.me.formVehicleProperties.m_xVehicle.AssignVehicleService(xPersonnel);

        FormManager.me.formVehicleProperties.Refresh();
        FormManager.me.formPersonnelProperties.Refresh();

        FormManager.me.formList.Hide();
    }

    /// <summary>
    /// Unlike ShowAvailableWorkers, this does not skip staff already at a station, and
    /// xRequirements is used without a null check.
    /// </summary>
    public void ShowAvailablePersonnel(TRequirements xRequirements)
    {
        List<TPersonnel> axPersonnel = new List<TPersonnel>();

        foreach (TPersonnel xPersonnel in m_axPersonnel)
        {
            if ((xPersonnel.m_eWorkStatus != EPersonnelWorkStatus.Idle) || xPersonnel.m_bPlayer)
            {
                continue;
            }

            if (xPersonnel.m_xTruckDriver.m_iLevel < xRequirements.PersonnelHeavyDriver) continue;
            if (xPersonnel.m_xEngineer.m_iLevel < xRequirements.PersonnelEngineer) continue;

            axPersonnel.Add(xPersonnel);
        }

        FormManager.me.formList.Show(new TListAdapterPersonnel("VehicleSelectPersonnel", axPersonnel, OnVehicleSelectPersonnel));
    }

    /// <summary>
    /// Unregisters and empties both lists, including the player entry when it is in m_axPersonnel;
    /// m_xPlayer itself keeps its reference.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_axPersonnel.Count; i++)
        {
            TSaveLoadManager.Unregister(m_axPersonnel[i]);
        }

        m_axPersonnel.Clear();

        for (int i = 0; i < m_axAvailable.Count; i++)
        {
            TSaveLoadManager.Unregister(m_axAvailable[i]);
        }

        m_axAvailable.Clear();
    }

    /// <summary>
    /// The player gets the fixed PlayerPersonnelGuid so LinkData can find them. Their monthly cost
    /// is zero, and they are registered and put on the staff list.
    /// </summary>
    public void CreatePlayer()
    {
        m_xPlayer = new TPersonnel();
        m_xPlayer.m_xLinkId.m_sId = PlayerPersonnelGuid;
        m_xPlayer.m_sName = "Player";
        m_xPlayer.m_bPlayer = true;
        m_xPlayer.m_fReliable = 1;
        m_xPlayer.m_fMonthlyCost = 0;
        m_xPlayer.m_eMode = EPersonnelMode.Working;
        m_xPlayer.m_xDriver.m_iLevel = 1;
        m_xPlayer.m_xTruckDriver.m_iLevel = 1;
        m_xPlayer.m_xEngineer.m_iLevel = 1;

        TSaveLoadManager.Register(m_xPlayer);
        m_axPersonnel.Add(m_xPlayer);
    }

	void Start()
    {
        // Registering the manager lets the save system call LoadData, LinkData and GetSaveData.
        TSaveLoadManager.Register(this);
    }

    /// <summary>
    /// Only the player GUID is read here; the lists need the resolved game state and are rebuilt in
    /// LinkData.
    /// </summary>
    public void LoadData(PersonnelManagerData personnelManagerData)
    {
        this.PlayerPersonnelGuid = personnelManagerData.playerPersonnelGuid;
    }

    public void LinkData(TGameState gameState, PersonnelManagerData personnelManagerData)
    {
        // Needs PlayerPersonnelGuid from LoadData, so LoadData must run first.
        m_xPlayer = gameState.GetItemForGuid<TPersonnel>(this.PlayerPersonnelGuid);
        if (m_xPlayer == null)
        {
            Debug.LogError("Could not find player personnel (" + this.PlayerPersonnelGuid + ")");
        }
        
        m_axPersonnel.Clear();
        // The player goes first in the rebuilt staff list, ahead of the saved GUIDs. GUIDs that do
        // not resolve are logged and skipped.
        m_axPersonnel.Add(m_xPlayer);
        for (int i = 0; i < personnelManagerData.personnelGuids.Count; ++i)
        {
            TPersonnel personnel = gameState.GetItemForGuid<TPersonnel>(personnelManagerData.personnelGuids[i]);
            if (personnel != null)
            {
                m_axPersonnel.Add(personnel);
            }
            else
            {
                Debug.LogError("Could not find hired personnel (" + personnelManagerData.personnelGuids[i] + ")");
            }
        }

        m_axAvailable.Clear();
        for (int i = 0; i < personnelManagerData.availableGuids.Count; ++i)
        {
            TPersonnel personnel = gameState.GetItemForGuid<TPersonnel>(personnelManagerData.availableGuids[i]);
            if (personnel != null)
            {
                m_axAvailable.Add(personnel);
            }
            else
            {
                Debug.LogError("Could not find available personnel (" + personnelManagerData.availableGuids[i] + ")");
            }
        }
    }

    public PersonnelManagerData GetSaveData()
    {
        var personnelManagerData = new PersonnelManagerData();

        // GetSaveData writes version 0 into the saved data.
        personnelManagerData.version = 0;
        personnelManagerData.playerPersonnelGuid = this.PlayerPersonnelGuid;

        personnelManagerData.personnelGuids = new List<string>();
        for (int i = 0; i < m_axPersonnel.Count; ++i)
        {
            // The player is left out because LinkData adds them back from playerPersonnelGuid;
            // saving them here would add them twice on load.
            if (m_axPersonnel[i].m_xLinkId.m_sId != this.PlayerPersonnelGuid)
            {
                personnelManagerData.personnelGuids.Add(m_axPersonnel[i].m_xLinkId.m_sId);
            }
        }

        personnelManagerData.availableGuids = new List<string>();
        for (int i = 0; i < m_axAvailable.Count; ++i)
        {
            personnelManagerData.availableGuids.Add(m_axAvailable[i].m_xLinkId.m_sId);
        }

        return personnelManagerData;
    }
}

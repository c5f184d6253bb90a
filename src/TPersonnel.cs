/*
 * Models a staff member: identity, employment state, station and building, driving and service
 * vehicles, experience, overall level, and three skill tracks each held in a TPersonnelUpgrade.
 * The assignment methods update both sides of a link. Buildings are told through AssignPersonnel
 * and ReleasePersonnel, and vehicles get their driver or service slot set. AddXP raises the level
 * through NextLevel, which either raises the player's lowest skill or grants a point that Upgrade
 * later spends. Saving goes through GetSaveData into PersonnelData. Loading takes two steps:
 * LoadData restores plain values, then LinkData resolves the building and vehicle guids.
 */
using System;
using UnityEngine;

/// <summary>
/// One skill track's level, copied to and from PersonnelUpgradeData.
/// </summary>
public class TPersonnelUpgrade
{
	public int m_iLevel;

	public void LoadData(PersonnelUpgradeData personnelUpgradeData)
	{
		m_iLevel = personnelUpgradeData.level;
	}

	public PersonnelUpgradeData GetSaveData()
	{
		PersonnelUpgradeData personnelUpgradeData = new PersonnelUpgradeData();

		personnelUpgradeData.level = m_iLevel;

		return personnelUpgradeData;
	}
}

/// <summary>
/// A staff member, identified by its TLink id. The link type is set to the runtime type name on
/// load.
/// </summary>
[System.Serializable]
public class TPersonnel : TLink
{
	public int m_iImage;
	public bool m_bPlayer;
	public string m_sName = string.Empty;
	public string m_sFunction = string.Empty;
	/// <summary>
	/// Defaults to the moment the object is created, unless LoadData overwrites it.
	/// </summary>
	public DateTime m_xDate = DateTime.Now;
	
	public EPersonnelMode m_eMode;
    public bool m_bFired;
	public EPersonnelWorkStatus m_eWorkStatus;
    public EPersonnelWorkStatus m_ePreviousWorkStatus;
    public EStation m_eStation;
    public GameBuilding m_xGameBuilding;

    public DateTime     m_xNextOffTimeDate = DateTime.MinValue;
    public int          m_iOffTimeDays;
	public int m_iXP;
    public int          m_iAvailableUpgrade;

    public float m_fMonthlyCost;

	public int			m_iSickDays;
	public int			m_iInjuredDays;
    public int m_iHiredDays;
	
	public TPersonnelUpgrade m_xDriver = new TPersonnelUpgrade();
	public TPersonnelUpgrade m_xTruckDriver = new TPersonnelUpgrade();
	public TPersonnelUpgrade m_xEngineer = new TPersonnelUpgrade();
    /// <summary>
    /// Overall level. It starts at 1, and NextLevel stops raising it at 10.
    /// </summary>
    public int               m_iLevel = 1;
    public float             m_fSalaryFactor = 1.0f;
    public float             m_fReliable = 0.5f;

    public GameObject m_xUIObject;
    public Vehicle m_xVehicleDriving;
    public Vehicle m_xVehicleService;
    /// <summary>
    /// The first vehicle assignment rolls a random character and stores it here. Later assignments
    /// load that stored character into the vehicle, so its look stays the same across vehicles.
    /// </summary>
    bool vehicleCharacterSet;
    VehicleCharacterData vehicleCharacterData;

    public TPersonnel()
    {
	}

    public override string ToString()
    {
        return m_sFunction + " " + m_sName;
    }

    /// <summary>
    /// Releases any previous station first, so only the newest building holds this person. With a
    /// null building, the station is set without any building.
    /// </summary>
    public void AssignStation(EStation eStation, GameBuilding xBuilding = null)
    {
        ReleaseStation();

        m_eStation = eStation;
        if (xBuilding != null)
        {
            m_xGameBuilding = xBuilding;
            xBuilding.AssignPersonnel(this);
        }
    }
    
    public void ReleaseStation()
    {
        m_eStation = EStation.None;
        if (m_xGameBuilding != null)
        {
            // The field is cleared before ReleasePersonnel is called, so this person has no
            // building while the building removes them.
            GameBuilding xBuilding = m_xGameBuilding;
            m_xGameBuilding = null;
            xBuilding.ReleasePersonnel(this);
        }
    }
    
    public void AssignCharacter(Vehicle vehicle)
    {
        if (vehicleCharacterSet == false)
        {
            if (vehicle.vehicleCharacter != null)
            {
                vehicleCharacterSet = true;
                vehicle.vehicleCharacter.SetNewRandomCharacter();
                vehicleCharacterData = vehicle.vehicleCharacter.GetSaveData();
            }
        }
        else
        {
            if (vehicle.vehicleCharacter != null)
            {
                vehicle.vehicleCharacter.LoadData(vehicleCharacterData);
            }
        }
    }

    public void AssignVehicleDriving(TVehicle xVehicle)
    {
        // If the vehicle already has a driver, this call changes nothing on either side.
        if (xVehicle.m_xPersonnelDriver != null) return;

        xVehicle.m_xPersonnelDriver = this;
        m_xVehicleDriving = xVehicle.m_xVehicle;
        AssignCharacter(m_xVehicleDriving);
    }

    public void UnassignVehicleDriving()
    {
        // Only clears the link if this person is still the vehicle's driver. Otherwise both sides
        // are left untouched.
        if (m_xVehicleDriving == null || m_xVehicleDriving.m_xGameVehicle.m_xPersonnelDriver != this) return;

        m_xVehicleDriving.m_xGameVehicle.m_xPersonnelDriver = null;
        m_xVehicleDriving = null;
    }

    public void AssignVehicleService(TVehicle xVehicle)
    {
        if (xVehicle.m_xPersonnelService != null) return;

        xVehicle.m_xPersonnelService = this;
        m_xVehicleService = xVehicle.m_xVehicle;
        AssignCharacter(m_xVehicleService);
    }

    public void UnassignVehicleService()
    {
        if (m_xVehicleService == null || m_xVehicleService.m_xGameVehicle.m_xPersonnelService != this) return;

        m_xVehicleService.m_xGameVehicle.m_xPersonnelService = null;
        m_xVehicleService = null;
    }

	/// <summary>
	/// Indices match Upgrade: 0 is driver, 1 is truck driver, 2 is engineer. Any other value
	/// returns "Driver".
	/// </summary>
	public static string GetUpgradeName(int iUpgrade)
	{
		switch (iUpgrade)
		{
		case 0:
			return "Driver";
		case 1:
			return "Truck driver";
		case 2:
			return "Engineer";
		default:
			return "Driver";
		}
	}

	/// <summary>
	/// Spends one available point per call, and does nothing when no points remain.
	/// </summary>
	public void Upgrade(int iUpgrade)
	{
		if (m_iAvailableUpgrade <= 0) return;

		m_iAvailableUpgrade --;

		switch (iUpgrade)
		{
		case 0:
			m_xDriver.m_iLevel++;
			break;
		case 1:
			m_xTruckDriver.m_iLevel++;
			break;
		case 2:
			m_xEngineer.m_iLevel++;
			break;
		}

		Statistics.UpgradePersonnel(this);
	}

	/// <summary>
	/// XP total needed to leave a level. For example, level 3 needs 1500. Level 0 and anything
	/// above 10 return 0.
	/// </summary>
	public static int GetLevelXP(int iLevel)
	{
		switch (iLevel)
		{
		case 1:
			return 500;
		case 2:
			return 1000;
		case 3:
			return 1500;
		case 4:
			return 2000;
		case 5:
			return 3000;
		case 6:
			return 4000;
		case 7:
			return 5000;
		case 8:
			return 7000;
		case 9:
			return 10000;
        case 10:
            return 15000;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Fraction of the way from the previous level's threshold to this one. For example, level 3
	/// with 1200 XP gives (1200-1000)/(1500-1000) = 0.4, and level 1 with 250 XP gives 250/500 =
	/// 0.5.
	/// </summary>
	public float GetProgressStatus()
	{
		if (m_iLevel >= 10) return 1.0f;
		
		int iThisLevel = GetLevelXP(m_iLevel - 1);
		int iNextLevel = GetLevelXP(m_iLevel);

		return (float)(m_iXP - iThisLevel) / (float)(iNextLevel - iThisLevel);
	}

	/// <summary>
	/// Checks only one threshold per call. From level 1 with 0 XP, adding 1200 reaches level 2
	/// only, and the 1000 threshold is checked on the next call.
	/// </summary>
	public void AddXP(int iXP)
	{
        m_iXP += iXP;

        if (m_iXP >= GetLevelXP(m_iLevel))
        {
            NextLevel();
        }
	}

	public void NextLevel()
	{
        if (m_iLevel >= 10) return;
        m_iLevel++;

        // The player is identified by reference to PersonnelManager's m_xPlayer, not by m_bPlayer.
        if (this == PersonnelManager.me.m_xPlayer)
        {
            // Auto upgrade the lowest skill

			TPersonnelUpgrade xPlayerUpgrade = m_xTruckDriver;
			// Strict comparisons resolve ties in favor of truck driver, then engineer. With all
			// three skills at 2, truck driver is raised.
			if (m_xEngineer.m_iLevel < xPlayerUpgrade.m_iLevel) xPlayerUpgrade = m_xEngineer;
			if (m_xDriver.m_iLevel < xPlayerUpgrade.m_iLevel) xPlayerUpgrade = m_xDriver;
			xPlayerUpgrade.m_iLevel++;
        }
        else
        {
            // Award an upgrade
            m_iAvailableUpgrade++;
            
            FormManager.me.formWarning.Show(ToString(), LocalizationManager.L("Level gained!"), EWarningType.Info);
        }

        // Runs after both branches, so the list and properties forms show the new level.
        FormManager.me.formList.Refresh();
        FormManager.me.formPersonnelProperties.Refresh();
	}

    /// <summary>
    /// Enums are parsed from their saved names, with fallbacks when parsing fails. Building and
    /// vehicle links are left for LinkData.
    /// </summary>
    public void LoadData(PersonnelData personnelData)
    {
        m_xLinkId.m_sType = GetType().ToString();
        m_xLinkId.m_sId = personnelData.guid;
        m_sName = personnelData.name;
        m_sFunction = personnelData.function;
        m_iImage = personnelData.image;
        m_bPlayer = personnelData.player;
    	m_xDate = personnelData.date;
    	m_eMode = TSaveLoadManager.GetEnum<EPersonnelMode>(personnelData.mode, EPersonnelMode.Available);
        m_bFired = personnelData.fired;
        m_eWorkStatus = TSaveLoadManager.GetEnum<EPersonnelWorkStatus>(personnelData.workStatus, EPersonnelWorkStatus.Idle);
        m_ePreviousWorkStatus = TSaveLoadManager.GetEnum<EPersonnelWorkStatus>(personnelData.previousWorkStatus, EPersonnelWorkStatus.Idle);
        m_eStation = TSaveLoadManager.GetEnum<EStation>(personnelData.station, EStation.None);
        m_xNextOffTimeDate = personnelData.nextOffTimeDate;
        m_iOffTimeDays = personnelData.offTimeDays;
        m_xDriver.LoadData(personnelData.driver);
        m_xTruckDriver.LoadData(personnelData.truckDriver);
        m_xEngineer.LoadData(personnelData.engineer);
        m_iXP = personnelData.xp;
        m_iLevel = personnelData.level;
        m_iAvailableUpgrade = personnelData.availableUpgrade;
        m_fSalaryFactor = personnelData.salaryFactor;
        m_fMonthlyCost = personnelData.monthlyCost;
        m_fReliable = personnelData.reliable;
    	m_iSickDays = personnelData.sickDays;
    	m_iInjuredDays = personnelData.injuredDays;
    	m_iHiredDays = personnelData.hiredDays;
        vehicleCharacterSet = personnelData.vehicleCharacterSet;
        vehicleCharacterData = personnelData.vehicleCharacter;
	}

    /// <summary>
    /// Call this once gameState holds the buildings and vehicles. It only sets these fields and
    /// does not register with the building or the vehicle slots.
    /// </summary>
    public void LinkData(TGameState gameState, PersonnelData personnelData)
    {
        m_xGameBuilding = gameState.GetItemForGuid<GameBuilding>(personnelData.gameBuildingGuid);
        m_xVehicleDriving = gameState.GetItemForGuid<Vehicle>(personnelData.drivingVehicleGuid);
        m_xVehicleService = gameState.GetItemForGuid<Vehicle>(personnelData.serviceVehicleGuid);
    }

	/// <summary>
	/// Enums are written as their names for LoadData to parse. Guid fields stay unset when the link
	/// is null.
	/// </summary>
	public PersonnelData GetSaveData()
	{
        PersonnelData personnelData = new PersonnelData();
        personnelData.version = 0;
        personnelData.guid = m_xLinkId.m_sId;
        personnelData.name = m_sName;
        personnelData.function = m_sFunction;
        personnelData.image = m_iImage;
        personnelData.player = m_bPlayer;
        personnelData.date = m_xDate;
        personnelData.mode = m_eMode.ToString(); 
        personnelData.fired = m_bFired;
        personnelData.workStatus = m_eWorkStatus.ToString();
        personnelData.previousWorkStatus = m_ePreviousWorkStatus.ToString();
        personnelData.station = m_eStation.ToString();
        if (m_xGameBuilding != null)
        {
            personnelData.gameBuildingGuid = m_xGameBuilding.m_xLinkId.m_sId;
        }
        personnelData.nextOffTimeDate = m_xNextOffTimeDate;
        personnelData.offTimeDays = m_iOffTimeDays;
        personnelData.driver = m_xDriver.GetSaveData();
        personnelData.truckDriver = m_xTruckDriver.GetSaveData();
        personnelData.engineer = m_xEngineer.GetSaveData();
        personnelData.xp = m_iXP;
        personnelData.level = m_iLevel;
        personnelData.availableUpgrade = m_iAvailableUpgrade;
        personnelData.salaryFactor = m_fSalaryFactor;
        personnelData.monthlyCost = m_fMonthlyCost;
        personnelData.reliable = m_fReliable;
    	personnelData.sickDays = m_iSickDays;
    	personnelData.injuredDays = m_iInjuredDays;
    	personnelData.hiredDays = m_iHiredDays;
        if (m_xVehicleDriving != null)
        {
            personnelData.drivingVehicleGuid = m_xVehicleDriving.m_xLinkId.m_sId;
        }
        if (m_xVehicleService != null)
        {
            personnelData.serviceVehicleGuid = m_xVehicleService.m_xLinkId.m_sId;
        }
        personnelData.vehicleCharacterSet = vehicleCharacterSet;
        personnelData.vehicleCharacter = vehicleCharacterData;
		return personnelData;
	}
}

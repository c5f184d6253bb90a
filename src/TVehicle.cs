/*
 * Holds the game-side state of one vehicle, such as ownership, odometer, fuel, wear, incidents,
 * upgrades, current task, driver, service worker, parking space and navigation path, and links
 * that state to its Vehicle scene component. Task methods move the vehicle between statuses such
 * as Working, Parked and Outside and keep the driver's Idle or Working status in step. Service
 * methods charge the player through MainGame and end with ServiceDone. The wear and incident
 * updates lower maintenance and chassis values as kilometres build up and trigger random
 * incidents, which Maintenance clears. Saving is split in three steps: GetSaveData writes a flat
 * record with enums stored as strings, LoadData restores plain values, and LinkData resolves saved
 * ids into references and rebuilds the navigation path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class TVehicle
{
    [HideInInspector]
    public bool m_bOwned = false;
    [HideInInspector]
    public bool m_bRented = false;
    [HideInInspector]
    public bool m_bDeleted = false;
    [HideInInspector]
    public EVehicleStatus m_eStatus;
    [HideInInspector]
    public DateTime m_xDate;
    [HideInInspector]
    public bool m_bLockedOnTask = false;

    [HideInInspector]
    public float m_fPrice = 0.0f;
    [HideInInspector]
    public float m_fRentPrice = 0.0f;
    [HideInInspector]
    public double m_fKm = 0.0f;
    /// <summary>
    /// Odometer reading when wear was last applied; UpdateWear treats 0 as unset and seeds it from
    /// m_fKm.
    /// </summary>
    [HideInInspector]
    public double m_fKmLastUpdate = 0.0f;
    [HideInInspector]
    public int m_iYear;
    [HideInInspector]
    public float m_fFuel = 20.0f;
    [HideInInspector]
    public float m_fEngineTemp = 18.0f;
    [HideInInspector]
    public float m_fNextIncidentKm = 0.0f; // random KM to trigger vehicle incident
    [HideInInspector]
    public EVehicleIncident m_eIncident = EVehicleIncident.None;
    /// <summary>
    /// Used only in UpdateIncidents, where a lower value brings the next incident sooner.
    /// </summary>
    [HideInInspector]
    public float m_fCondition = 1.0f;
    /// <summary>
    /// Scales wear in UpdateWear; at 1.0 the maintenance value does not drop at all.
    /// </summary>
    [HideInInspector]
    public float m_fMaintenanceCondition = 1.0f;
    /// <summary>
    /// Lowered by UpdateWear and clamped at 0, then restored to 1 by Maintenance.
    /// </summary>
    [HideInInspector]
    public float m_fMaintenance = 1.0f;
    /// <summary>
    /// Lowered by UpdateWear and clamped at 0; below 0.2 it forces an engine incident.
    /// </summary>
    [HideInInspector]
    public float m_fChassisWear = 1.0f;
    [HideInInspector]
    public string m_sLicensePlate = string.Empty;
    [HideInInspector]
    public List<TVehicleUpgrade> m_axUpgrade = new List<TVehicleUpgrade>();
    /// <summary>
    /// Always allocated, so task code can read m_xTask without a null check even when no task is
    /// assigned.
    /// </summary>
    [HideInInspector]
    public TVehicleTask m_xTask = new TVehicleTask();
    private TPersonnel personnelDriver;
    public TPersonnel m_xPersonnelDriver { set { personnelDriver = value; } get { return personnelDriver; } }
    private TPersonnel personnelService;
    public TPersonnel m_xPersonnelService{ set { personnelService = value; } get { return personnelService; } }
    [HideInInspector]
    public Vehicle m_xVehicle;
    /// <summary>
    /// Added to by every Maintenance call.
    /// </summary>
    [HideInInspector]
    public float m_fMonthlyMaintenanceCost = 0.0f;
    [HideInInspector]
    public ParkingSpace m_xParkingSpace;
    [HideInInspector]
    public Skidmarks m_xNavigationPath;
    /// <summary>
    /// Set and cleared by Start/StopActionTargeting and used as their re-entry guard.
    /// </summary>
    [HideInInspector]
    public bool m_bEnableSwitchBoard = false;
    /// <summary>
    /// Holds two flags; UnassignTask sets every entry back to true, and LoadData fills only as many
    /// as the array holds.
    /// </summary>
    [HideInInspector]
    public bool[] m_abSwitchEnable = { true, true };
    [HideInInspector]
    public ECameraMode m_eCameraMode;
    [HideInInspector]
    public bool m_bActiveForOperateOnly = false;

    [HideInInspector]
    public AICompany m_xAICompany;

    public EVehicleType VehicleType;

    public ETaskType TaskType = ETaskType.Other;

    public EVehicleHudMiniDisplay ActiveMiniDisplay;

    public EVehicleSize VehicleSize = EVehicleSize.Small;

    /// <summary>
    /// Saved with the vehicle so that LinkData can rebuild the path after a load.
    /// </summary>
    private bool hasNavigation = false;

    /// <summary>
    /// Takes over the upgrade list held by whatever object the Vehicle component points to, then
    /// points the component at this instance. The list must be read before the reference is
    /// overwritten, or the component would hand back this object's own list.
    /// </summary>
    void OnDataLoad(object xReader, bool bInstance)
    {
        m_axUpgrade = m_xVehicle.m_xGameVehicle.m_axUpgrade;
        m_xVehicle.m_xGameVehicle = this;
    }

    public override string ToString()
    {
        return TaskType.ToString() + " " + m_sLicensePlate.Trim();
    }

    /// <summary>
    /// Unregisters the component, and its AI part if present, from the save manager before
    /// destroying it, so no stale object is left to save.
    /// </summary>
    public void Destroy()
    {
        if (m_xVehicle != null)
        {
            TSaveLoadManager.Unregister(m_xVehicle);
            if (m_xVehicle.m_xAIVehicle != null)
            {
                TSaveLoadManager.Unregister(m_xVehicle.m_xAIVehicle);
            }
            UnityEngine.Object.Destroy(m_xVehicle);
            m_xVehicle = null;
        }
    }

    /// <summary>
    /// Merges the component's upgrades into m_axUpgrade by name: matches are rebound to the
    /// component's upgrade and refreshed, unknown names are appended, and entries with no match in
    /// the component stay as they are.
    /// </summary>
    public void SetupUpdates()
    {
        foreach (VehicleUpgrade xVehicleUpgrade in m_xVehicle.m_axUpgrade)
        {
            bool bFound = false;
            foreach (TVehicleUpgrade xUpgrade in m_axUpgrade)
            {
                if (xUpgrade.m_sName == xVehicleUpgrade.name)
                {
                    xUpgrade.m_xUpgrade = xVehicleUpgrade;
                    xUpgrade.Update();
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                TVehicleUpgrade xUpgrade = new TVehicleUpgrade();
                xUpgrade.m_xUpgrade = xVehicleUpgrade;
                xUpgrade.m_sName = xVehicleUpgrade.name;
                xUpgrade.Update();
                m_axUpgrade.Add(xUpgrade);
            }
        }
    }

    /// <summary>
    /// Runs the same name-based merge as SetupUpdates, but reads the upgrades from the given
    /// vehicle rather than from m_xVehicle.
    /// </summary>
    public void ImportUpdates(Vehicle xVehicle)
    {
        foreach (VehicleUpgrade xVehicleUpgrade in xVehicle.m_axUpgrade)
        {
            bool bFound = false;
            foreach (TVehicleUpgrade xUpgrade in m_axUpgrade)
            {
                if (xUpgrade.m_sName == xVehicleUpgrade.name)
                {
                    xUpgrade.m_xUpgrade = xVehicleUpgrade;
                    xUpgrade.Update();
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                TVehicleUpgrade xUpgrade = new TVehicleUpgrade();
                xUpgrade.m_xUpgrade = xVehicleUpgrade;
                xUpgrade.m_sName = xVehicleUpgrade.name;
                xUpgrade.Update();
                m_axUpgrade.Add(xUpgrade);
            }
        }
    }

    /// <summary>
    /// Returns the first upgrade with that name, or null if none matches.
    /// </summary>
    public TVehicleUpgrade FindUpgrade(string sName)
    {
        foreach (TVehicleUpgrade xUpgrade in m_axUpgrade)
        {
            if (xUpgrade.m_sName == sName)
            {
                return xUpgrade;
            }
        }
        return null;
    }

    public bool CanActionTargeting()
    {
        if (m_xVehicle.m_xActionPoint == null)
            return false;
        return true;
    }

    /// <summary>
    /// Returns early if targeting is already on, unless bForce is set, and does nothing if the
    /// vehicle has no action point.
    /// </summary>
    public void StartActionTargeting(bool bForce = false)
    {
        if (m_bEnableSwitchBoard && !bForce)
            return;
        if (!CanActionTargeting())
            return;
        m_bEnableSwitchBoard = true;
        m_xVehicle.m_xActionPoint.Show(true);
        m_xTask.m_xFlightTask.m_xArea.m_xActionTarget.Show(true);
    }

    /// <summary>
    /// Works as the reverse of StartActionTargeting, hiding the vehicle's action point and the
    /// flight task area's target when they exist.
    /// </summary>
    public void StopActionTargeting(bool bForce = false)
    {
        if (!m_bEnableSwitchBoard && !bForce)
            return;
        if (!CanActionTargeting())
            return;
        m_bEnableSwitchBoard = false;
        if(m_xVehicle.m_xActionPoint != null)
            m_xVehicle.m_xActionPoint.Show(false);
        if(m_xTask.m_xFlightTask != null && m_xTask.m_xFlightTask.m_xArea.m_xActionTarget != null)
            m_xTask.m_xFlightTask.m_xArea.m_xActionTarget.Show(false);
    }

    public void ResetVehicleOperation()
    {
        if (m_xVehicle.VehicleHud != null)
        {
            VehicleSwitchBoard.VehicleReset(m_xVehicle);
        }
    }

    /// <summary>
    /// UnassignTask runs first and resets the status to Parked when the vehicle has a parking
    /// space, or to Outside when it does not. As a result a parked player vehicle stays Parked,
    /// while a vehicle on the street, or any vehicle given an AI task, becomes Working.
    /// </summary>
    public void AssignTask(TFlightTask xTask, bool aiTask)
    {
        UnassignTask();
        if (m_eStatus != EVehicleStatus.Parked || aiTask)
            m_eStatus = EVehicleStatus.Working;
        m_xTask.m_eTask = EVehicleTask.FlightTask;
        m_xTask.m_xFlightTask = xTask;
        // Only an idle driver is switched to Working; any other status is left unchanged and
        // logged.
        if (m_xPersonnelDriver != null)
        {
            if (m_xPersonnelDriver.m_eWorkStatus == EPersonnelWorkStatus.Idle)
                m_xPersonnelDriver.m_eWorkStatus = EPersonnelWorkStatus.Working;
            else
                Debug.LogWarning("Assigning a task to an AI vehicle with a driver at an unexpected status [" + m_xPersonnelDriver.m_eWorkStatus + "]", m_xVehicle);
        }
    }

    public void UnassignTask()
    {
        UnlockFromTask();
        // An AI vehicle that is driving its own custom route is taken out of its parking space and
        // has its AI reset, so it stops following the task route.
        if (m_xVehicle.m_xAIVehicle != null &&
            m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bValid &&
            m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bDriving &&
            m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bCustomNavigate)
        {
            if (m_xParkingSpace != null)
            {
                m_xParkingSpace.Unpark();
            }
            m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.Reset();
        }
        if (m_xParkingSpace == null) // on the street
        {
            m_eStatus = EVehicleStatus.Outside;
        }
        else
        {
            m_eStatus = EVehicleStatus.Parked;
        }
        // Every switch is re-enabled for whatever task comes next.
        for (int i = 0; i < m_abSwitchEnable.Length; i++)
        {
            m_abSwitchEnable[i] = true;
        }
        m_xTask.m_eTask = EVehicleTask.None;
        m_xTask.m_xFlightTask = null;
        // A driver in another status, such as off duty, is left as is; only Working goes back to
        // Idle.
        if (m_xPersonnelDriver != null && m_xPersonnelDriver.m_eWorkStatus == EPersonnelWorkStatus.Working)
        {
            m_xPersonnelDriver.m_eWorkStatus = EPersonnelWorkStatus.Idle;
        }
    }

    /// <summary>
    /// Stops the vehicle and removes the route shown for it; hasNavigation is cleared so the route
    /// is not rebuilt from a save.
    /// </summary>
    public void LockOnTask()
    {
        m_bLockedOnTask = true;
        m_xVehicle.Immobilize(true);
        if (m_xNavigationPath != null)
            m_xNavigationPath.Clear();
        hasNavigation = false;
    }

    public void UnlockFromTask()
    {
        m_bLockedOnTask = false;
    }

    /// <summary>
    /// Refused while a flight task is active. The driver's previous vehicle is released first, then
    /// this vehicle's current driver, so neither side ends up with two links before TPersonnel
    /// records the new pairing.
    /// </summary>
    public void AssignVehicleDriving(TPersonnel xPersonnel)
    {
        if (m_xTask.m_xFlightTask != null)
            return;
        if (xPersonnel.m_xVehicleDriving != null)
            xPersonnel.m_xVehicleDriving.m_xGameVehicle.UnassignVehicleDriving();
        if (m_xPersonnelDriver != null)
            UnassignVehicleDriving();
        xPersonnel.AssignVehicleDriving(this);
    }

    /// <summary>
    /// Acts only when the current driver's driving link points back at this vehicle, and not during
    /// a flight task.
    /// </summary>
    public void UnassignVehicleDriving()
    {
        if (m_xTask.m_xFlightTask != null)
            return;
        if (m_xPersonnelDriver == null)
            return;
        if (m_xPersonnelDriver.m_xVehicleDriving.m_xGameVehicle != this)
            return;
        if (m_xPersonnelDriver.m_eWorkStatus == EPersonnelWorkStatus.Working)
        {
            m_xPersonnelDriver.m_eWorkStatus = EPersonnelWorkStatus.Idle;
        }
        m_xPersonnelDriver.UnassignVehicleDriving();
    }

    /// <summary>
    /// Releases the worker's previous service vehicle and this vehicle's current worker before
    /// TPersonnel records the new link.
    /// </summary>
    public void AssignVehicleService(TPersonnel xPersonnel)
    {
        if (xPersonnel.m_xVehicleService != null)
        {
            xPersonnel.m_xVehicleService.m_xGameVehicle.UnassignVehicleService();
        }
        if (m_xPersonnelService != null)
            UnassignVehicleService();
        xPersonnel.AssignVehicleService(this);
    }

    /// <summary>
    /// Acts only when the service worker's link points back at this vehicle.
    /// </summary>
    public void UnassignVehicleService()
    {
        if (m_xPersonnelService == null)
            return;
        if (m_xPersonnelService.m_xVehicleService.m_xGameVehicle != this)
            return;
        m_xPersonnelService.UnassignVehicleService();
    }

    public void StartTask(EVehicleTask eTask, string sUpgradeName = "")
    {
        m_xTask.Start(this, eTask, sUpgradeName);
    }

    /// <summary>
    /// Common ending for Maintenance, Refuel and ApplyUpgrade: frees the service worker and sets
    /// the status to Parked.
    /// </summary>
    public void ServiceDone()
    {
        UnassignVehicleService();
        m_eStatus = EVehicleStatus.Parked;
    }

    /// <summary>
    /// The price is a base of 75 plus 1% of the vehicle price for each unit of lost maintenance and
    /// chassis wear. For example, with maintenance 0.6, chassis wear 0.8 and a price of 20000,
    /// fCondition is 0.6 and the charge is 75 + 0.6 × 20000 × 0.01 = 195.
    /// </summary>
    public void Maintenance()
    {
        float fCondition = (1.0f - m_fMaintenance) + (1.0f - m_fChassisWear);
        float fPrice = 75.0f + fCondition * m_fPrice * 0.01f;
        if (m_eIncident != EVehicleIncident.None)
        {
            // An active incident adds an integer cost from 100 to 999, and the threshold is reset
            // to 0 so UpdateIncidents draws a new one.
            fPrice += UnityEngine.Random.Range(100, 1000);
            m_eIncident = EVehicleIncident.None;
            m_fNextIncidentKm = 0.0f;
        }
        else
        {
            // With no incident, the next incident is pushed back by 1000 to 4999 km.
            m_fNextIncidentKm += UnityEngine.Random.Range(1000, 5000);
        }
        MainGame.me.Game.Pay(fPrice);
        m_fMonthlyMaintenanceCost += fPrice;
        m_fMaintenance = 1.0f;
        m_fChassisWear = 1.0f;
        ServiceDone();
    }

    /// <summary>
    /// Charges 0.7 for each missing unit of fuel. For example, a capacity of 60 with 20 left costs
    /// 40 × 0.7 = 28, and the tank is filled.
    /// </summary>
    public float Refuel()
    {
        float fFuelleft = m_xVehicle.FuelCapacity - m_fFuel;
        float fPrice = fFuelleft * 0.7f;
        MainGame.me.Game.Pay(fPrice);
        m_fFuel = m_xVehicle.FuelCapacity;
        ServiceDone();
        return fPrice;
    }

    /// <summary>
    /// ServiceDone runs even when no upgrade matches. Only the first entry with that name that is
    /// below its maximum level is raised, and the price is paid before the level goes up, so the
    /// cost of the current next level is what gets charged.
    /// </summary>
    public void ApplyUpgrade(string sUpgradeName)
    {
        ServiceDone();
        foreach (TVehicleUpgrade xUpgrade in m_axUpgrade)
        {
            if (xUpgrade.m_sName == sUpgradeName && xUpgrade.m_iLevel < xUpgrade.m_iMaxLevel)
            {
                MainGame.me.Game.Pay(xUpgrade.m_fNextLevelPrice);
                xUpgrade.m_iLevel++;
                xUpgrade.Update();

                Statistics.UpgradeVehicle(this);
                return;
            }
        }
    }

    public void AssignWorker(TPersonnel xPersonnel)
    {
        m_xPersonnelService = xPersonnel;
    }

    public void UnassignWorker()
    {
        m_xPersonnelService = null;
    }

    /// <summary>
    /// Bands are half-open, with each lower bound inclusive. For example, 0.5 falls in the 0.4–0.6
    /// band and gives "maintenance_yes", while 0.8 gives "maintenance_no".
    /// </summary>
    public static string GetMaintenanceString(float fCondition)
    {
        if (fCondition < 0.2f)
            return LocalizationManager.L("maintenance_critical");
        else if (fCondition < 0.4f)
            return LocalizationManager.L("maintenance_urgent");
        else if (fCondition < 0.6f)
            return LocalizationManager.L("maintenance_yes");
        else if (fCondition < 0.8f)
            return LocalizationManager.L("maintenance_soon");
        else
            return LocalizationManager.L("maintenance_no");
    }

    /// <summary>
    /// Uses the same five bands as GetMaintenanceString, mapped to condition labels.
    /// </summary>
    public static string GetConditionString(float fCondition)
    {
        if (fCondition < 0.2f)
            return LocalizationManager.L("condition_very bad");
        else if (fCondition < 0.4f)
            return LocalizationManager.L("condition_bad");
        else if (fCondition < 0.6f)
            return LocalizationManager.L("condition_average");
        else if (fCondition < 0.8f)
            return LocalizationManager.L("condition_good");
        else
            return LocalizationManager.L("condition_excelent");
    }

    public string GetStatusName()
    {
        switch (m_eStatus)
        {
            case EVehicleStatus.Upgrade:
                return LocalizationManager.L(m_eStatus);
            case EVehicleStatus.Maintenance:
                return LocalizationManager.L(m_eStatus);
            // For any other status the name depends only on whether a parking space is set.
            default:
                if (m_xParkingSpace != null)
                {
                    return LocalizationManager.L("statusname_Parked");
                }
                return LocalizationManager.L("statusname_Unknown");
        }
    }

    public string GetStatusString()
    {
        switch (m_eStatus)
        {
            case EVehicleStatus.Upgrade:
                return LocalizationManager.L("status_in progress");
            case EVehicleStatus.Maintenance:
                return LocalizationManager.L("status_in progress");
            default:
                // A vehicle with rent due shows its status even while parked; any other parked
                // vehicle shows the function of its parking space.
                if (m_xParkingSpace != null && m_eStatus != EVehicleStatus.RentDue)
                {
                    switch (m_xParkingSpace.Function)
                    {
                        case EParkingSpaceFunction.Service:
                            return LocalizationManager.L(m_xParkingSpace.Function);
                        case EParkingSpaceFunction.Refuel:
                            return LocalizationManager.L(m_xParkingSpace.Function);
                        default:
                            return LocalizationManager.L(m_xParkingSpace.Function);
                    }
                }
                return LocalizationManager.L(m_eStatus);
        }
    }

    /// <summary>
    /// True only when a flight task is active, its area and task work exist, and the task work
    /// reports that it is operating.
    /// </summary>
    public bool ShouldOperate()
    {
        if (m_xTask.m_eTask == EVehicleTask.FlightTask && m_xTask.m_xFlightTask != null)
        {
            if(m_xTask.m_xFlightTask.m_xArea != null && m_xTask.m_xFlightTask.m_xArea.m_xTaskWork != null)
            {
                return m_xTask.m_xFlightTask.m_xArea.m_xTaskWork.isActiveOperate();
            }
        }
        return false;
    }

    public void UpdateWear()
    {
        // The first call only sets the baseline, so kilometres driven before it do not count as
        // wear.
        if (m_fKmLastUpdate == 0.0)
        {
            m_fKmLastUpdate = m_fKm;
        }
        if (m_fChassisWear < 0.2f && m_eIncident == EVehicleIncident.None)
        {
            m_eIncident = EVehicleIncident.Engine;
        }
        // Wear is applied only after more than 5 km since the last update. For example, from 994
        // to 1000 km, fKm is 6 and the chassis loses 0.1 × 0.01–0.02 × 6, which is 0.006 to 0.012.
        float fKm = (float)(m_fKm - m_fKmLastUpdate);
        if (fKm > 5.0f)
        {
            m_fKmLastUpdate = m_fKm;
            float fMaintenanceUse = 0.1f * (1.0f - m_fMaintenanceCondition) * UnityEngine.Random.Range(0.05f, 0.01f) * fKm;
            float fChassisWearUse = 0.1f * UnityEngine.Random.Range(0.01f, 0.02f) * fKm;
            // An active incident multiplies the maintenance loss by 1.5 to 4.
            if (m_eIncident != EVehicleIncident.None)
            {
                fMaintenanceUse *= UnityEngine.Random.Range(1.5f, 4.0f);
            }
            m_fMaintenance -= fMaintenanceUse;
            m_fChassisWear -= fChassisWearUse;
            if (m_fMaintenance < 0.0f) m_fMaintenance = 0.0f;
            if (m_fChassisWear < 0.0f) m_fChassisWear = 0.0f;
        }
    }
    public void UpdateIncidents()
    {
        if (m_eIncident != EVehicleIncident.None)
        {
            return;
        }
        // A zero threshold means none has been drawn yet. The random part is larger when
        // maintenance, maintenance condition or condition are low, is scaled by 0.1, and is added
        // to the current odometer reading scaled by the vehicle's reliability modifier. For
        // example, with maintenance 0.5 and both conditions at 1, the added part is 0.5 × 500–1999
        // × 0.1, which is about 25 to 100 km.
        if (m_fNextIncidentKm == 0.0f)
        {
            m_fNextIncidentKm = (1.0f - m_fMaintenance) * UnityEngine.Random.Range(500, 2000) + (1.0f - m_fMaintenanceCondition) * UnityEngine.Random.Range(500, 2000) + (1.0f - m_fCondition) * UnityEngine.Random.Range(1000, 10000);
            m_fNextIncidentKm *= 0.1f;
            m_fNextIncidentKm += (float)m_fKm * m_xVehicle.m_fReliabilityModifier;
        }
        if (m_fKm >= m_fNextIncidentKm)
        {
            // The upper bound is exclusive, so Last + 1 lets every incident from First to Last occur.
            m_eIncident = (EVehicleIncident)UnityEngine.Random.Range((int)EVehicleIncident.First, (int)EVehicleIncident.Last + 1);
        }
    }

    /// <summary>
    /// Marks the vehicle deleted and undoes its links: working staff go back to Idle, the parking
    /// space is cleared only if it holds this vehicle, the scene component is deleted, and the
    /// properties form is closed if it shows this vehicle.
    /// </summary>
    public void Delete()
    {
        m_bDeleted = true;
        if (m_xPersonnelDriver != null && m_xPersonnelDriver.m_eWorkStatus == EPersonnelWorkStatus.Working)
        {
            m_xPersonnelDriver.m_eWorkStatus = EPersonnelWorkStatus.Idle;
        }
        if (m_xPersonnelService != null && m_xPersonnelService.m_eWorkStatus == EPersonnelWorkStatus.Working)
        {
            m_xPersonnelService.m_eWorkStatus = EPersonnelWorkStatus.Idle;
        }
        if (m_xParkingSpace != null && m_xParkingSpace.m_xParkedVehicle == this)
        {
            m_xParkingSpace.m_xParkedVehicle = null;
        }
        if (m_xVehicle != null)
        {
            m_xVehicle.Delete();
        }
        if (FormManager.me.formVehicleProperties.m_xVehicle == this)
        {
            FormManager.me.formVehicleProperties.Hide();
        }
    }

    /// <summary>
    /// Empties the shown path but keeps the Skidmarks object so FindNavigation can reuse it.
    /// </summary>
    public void ClearNavigation()
    {
        if (m_xNavigationPath == null)
            return;
        m_xNavigationPath.Clear();
        hasNavigation = false;
    }

    /// <summary>
    /// Recolours the path from the flight task's time status on each update. For carrier vehicles a
    /// canceled task is shown as Start. Canceled and VeryLate statuses turn blinking on through the
    /// material's "_Blink" value.
    /// </summary>
    public void UpdateNavigation()
    {
        if (m_xNavigationPath == null)
            return;
        if (m_xTask.m_eTask != EVehicleTask.FlightTask)
            return;
        EFlightTaskTimeStatus eStatus = m_xTask.m_xFlightTask.GetTimeStatus();
        if(TaskType == ETaskType.AirplaneCarrier )
        {
            if(eStatus == EFlightTaskTimeStatus.Canceled)
                eStatus = EFlightTaskTimeStatus.Start;
        }
        Color xColor = TFlightTask.GetColor(eStatus, false);
        float fBlink = 0.0f;
        switch (eStatus)
        {
            case EFlightTaskTimeStatus.Canceled:
                fBlink = 1.0f;
                break;
            case EFlightTaskTimeStatus.VeryLate:
                fBlink = 1.0f;
                break;
        }
        m_xNavigationPath.skidmarksMaterial.SetColor("_Color", xColor);
        m_xNavigationPath.skidmarksMaterial.SetFloat("_Blink", fBlink);
    }

    /// <summary>
    /// Without a flight task or an active area, the path reference is dropped, but the existing
    /// object is not destroyed.
    /// </summary>
    public bool FindNavigation(bool isPlayer)
    {
        if (m_xTask.m_eTask != EVehicleTask.FlightTask || m_xTask.m_xFlightTask.GetActiveArea() == null)
        {
            m_xNavigationPath = null;
            hasNavigation = false;
            return false;
        }
        TFlightTask xTask = m_xTask.m_xFlightTask;
        TRoadNavigationSettings xSettings = new TRoadNavigationSettings();
        // Both ends of the route are constrained: the start to the vehicle's heading and the end
        // to the marker's heading, with off-road joins allowed at each end.
        xSettings.m_bUseEndDirection = true;
        xSettings.m_vEndDirection = xTask.GetActiveArea().m_xMarker.transform.forward;
        xSettings.m_bUseStartDirection = true;
        xSettings.m_vStartDirection = m_xVehicle.transform.forward;
        xSettings.m_bMakeEndOffNavigationPath = true;
        xSettings.m_bMakeStartOffNavigationPath = true;
        xSettings.m_bPlayer = isPlayer;
        RoadNavigation navref = MainGame.me.RoadNavigation;
        // A FollowMe vehicle in a PlaneTaxiWait area plans on the plane network with a 30-unit
        // minimum turning radius; every other vehicle uses the road network.
        if (this.TaskType == ETaskType.FollowMe)
        {
            if(m_xTask.m_xFlightTask.GetActiveArea().Activation == EActionActivation.PlaneTaxiWait)
            {
                xSettings.m_fMinTurningRadius = 30.0f;
                navref = MainGame.me.PlaneNavigation;
            }
        }

        TNavigationPiece[] axNavigationPiece = navref.FindSmoothPath(m_xVehicle.transform.position, xTask.GetActiveArea().transform.position, xSettings);

        // When no route is found, false is returned and the previous path is left as it was.
        if (axNavigationPiece == null)
            return false;
        List<Vector3> axPoints = new List<Vector3>();
        for (int i = 0; i < axNavigationPiece.Length; i++)
        {
            // Each piece adds its sampled points, in order, to the shared list.
            axNavigationPiece[i].CreatePoints(axPoints, 0.05f, 0.25f);
        }
        if (m_xNavigationPath == null)
        {
            m_xNavigationPath = Skidmarks.Create(MainGame.me.transform.FindDeepChild("NavigationPath"));
        }
        m_xNavigationPath.Clear();
        if (m_xNavigationPath != null)
        {
            int iLastIndex = -1;
            // Adds a lead-in point by mirroring the second point through the first. For example, a
            // first point at (0,0,0) and a second at (1,0,0) give (-1,0,0). Each AddSkidMark call
            // is chained to the index returned by the one before, starting from -1.
            iLastIndex = m_xNavigationPath.AddSkidMark(axPoints[0] - (axPoints[1] - axPoints[0]), Vector3.up, 1.0f, 0.5f, iLastIndex);
            for (int i = 0; i < axPoints.Count; i++)
            {
                iLastIndex = m_xNavigationPath.AddSkidMark(axPoints[i], Vector3.up, 1.0f, 0.5f, iLastIndex);
            }
        }
        UpdateNavigation();
        hasNavigation = true;
        return true;
    }

    /// <summary>
    /// The task update runs first, so the path colour reflects any status change made in the same
    /// frame.
    /// </summary>
    public void Update(float fDt)
    {
        m_xTask.Update(this, fDt);
        UpdateNavigation();
    }

    /// <summary>
    /// Restores plain values only; references are resolved later in LinkData. Enum strings that
    /// fail to parse fall back to the defaults given.
    /// </summary>
    public void LoadData(GameVehicleData gameVehicleData)
    {
        m_sLicensePlate = gameVehicleData.licensePlate;
        m_bOwned = gameVehicleData.owned;
        m_bRented = gameVehicleData.rented;
        m_bDeleted = gameVehicleData.deleted;
        m_eStatus = TSaveLoadManager.GetEnum<EVehicleStatus>(gameVehicleData.status, EVehicleStatus.Shop);
        m_xDate = gameVehicleData.date;
        m_bLockedOnTask = gameVehicleData.lockedOnTask;
        m_fPrice = gameVehicleData.price;
        m_fRentPrice = gameVehicleData.rentPrice;
        m_fKm = gameVehicleData.km;
        m_fKmLastUpdate = gameVehicleData.kmLastUpdate;
        m_iYear = gameVehicleData.year;
        m_fFuel = gameVehicleData.fuel;
        m_fEngineTemp = gameVehicleData.engineTemp;
        m_fNextIncidentKm = gameVehicleData.nextIncidentKm;
        m_eIncident = TSaveLoadManager.GetEnum<EVehicleIncident>(gameVehicleData.incident, EVehicleIncident.None);
        m_fCondition = gameVehicleData.condition;
        m_fMaintenanceCondition = gameVehicleData.maintenanceCondition;
        m_fMaintenance = gameVehicleData.maintenance;
        m_fChassisWear = gameVehicleData.chassisWear;
        // Saved upgrades are matched by position, not by name, into the existing list. Extra saved
        // entries are ignored, and list entries with no saved data keep their current values.
        if (gameVehicleData.upgrades != null)
        {
            for (int i = 0; i < gameVehicleData.upgrades.Count; i++)
            {
                if (i < m_axUpgrade.Count)
                {
                    m_axUpgrade[i].LoadData(gameVehicleData.upgrades[i]);
                }
                else
                {
                    break;
                }
            }
        }
        m_fMonthlyMaintenanceCost = gameVehicleData.monthlyMaintenanceCost;
        m_xTask.LoadData(gameVehicleData.task);
        m_bEnableSwitchBoard = gameVehicleData.enableSwitchBoard;
        m_eCameraMode = TSaveLoadManager.GetEnum<ECameraMode>(gameVehicleData.cameraMode, ECameraMode.Normal);
        if (gameVehicleData.switchEnable != null)
        {
            for (int i = 0; i < gameVehicleData.switchEnable.Count; i++)
            {
                if (i < m_abSwitchEnable.Length)
                {
                    m_abSwitchEnable[i] = gameVehicleData.switchEnable[i];
                }
                else
                {
                    break;
                }
            }
        }
        m_bActiveForOperateOnly = gameVehicleData.activeForOperateOnly;
        VehicleType = TSaveLoadManager.GetEnum<EVehicleType>(gameVehicleData.vehicleType, EVehicleType.Car);
        TaskType = TSaveLoadManager.GetEnum<ETaskType>(gameVehicleData.taskType, default(ETaskType));
        VehicleSize = TSaveLoadManager.GetEnum<EVehicleSize>(gameVehicleData.vehicleSize, default(EVehicleSize));
        ActiveMiniDisplay = TSaveLoadManager.GetEnum<EVehicleHudMiniDisplay>(gameVehicleData.activeMiniDisplay, EVehicleHudMiniDisplay.FuelConsumption);
    }

    /// <summary>
    /// Must run after LoadData. The task is linked before FindNavigation, because the route is
    /// built from the task's active area.
    /// </summary>
    public void LinkData(TGameState gameState, GameVehicleData gameVehicleData)
    {
        m_xPersonnelDriver = gameState.GetItemForGuid<TPersonnel>(gameVehicleData.driverPersonnelGuid);
        m_xPersonnelService = gameState.GetItemForGuid<TPersonnel>(gameVehicleData.servicePersonnelGuid);
        m_xParkingSpace = gameState.GetItemForGuid<ParkingSpace>(gameVehicleData.parkingSpaceGuid);
        m_xTask.LinkData(gameState, gameVehicleData.task);
        m_xAICompany = gameState.GetItemForGuid<AICompany>(gameVehicleData.aiCompanyGuid);
        if (gameVehicleData.hasNavigation)
        {
            FindNavigation(m_xVehicle.m_bActive);
        }
    }

    /// <summary>
    /// Enums are written as strings to match the GetEnum parsing in LoadData. Ids are written only
    /// for references that are set, and the path itself is not saved, only the hasNavigation flag
    /// used to rebuild it.
    /// </summary>
    public GameVehicleData GetSaveData()
    {
        GameVehicleData gameVehicleData = new GameVehicleData();

        gameVehicleData.version = 0;

        gameVehicleData.licensePlate = m_sLicensePlate;
        gameVehicleData.owned = m_bOwned;
        gameVehicleData.rented = m_bRented;
        gameVehicleData.deleted = m_bDeleted;
        gameVehicleData.status = m_eStatus.ToString();
        gameVehicleData.date = m_xDate;
        gameVehicleData.lockedOnTask = m_bLockedOnTask;
        gameVehicleData.price = m_fPrice;
        gameVehicleData.rentPrice = m_fRentPrice;
        gameVehicleData.km = m_fKm;
        gameVehicleData.kmLastUpdate = m_fKmLastUpdate;
        gameVehicleData.year = m_iYear;
        gameVehicleData.fuel = m_fFuel;
        gameVehicleData.engineTemp = m_fEngineTemp;
        gameVehicleData.nextIncidentKm = m_fNextIncidentKm;
        gameVehicleData.incident = m_eIncident.ToString();
        gameVehicleData.condition = m_fCondition;
        gameVehicleData.maintenanceCondition = m_fMaintenanceCondition;
        gameVehicleData.maintenance = m_fMaintenance;
        gameVehicleData.chassisWear = m_fChassisWear;
        gameVehicleData.upgrades = new List<VehicleUpgradeData>();
        for (int i = 0; i < m_axUpgrade.Count; i++)
        {
            gameVehicleData.upgrades.Add(m_axUpgrade[i].GetSaveData());
        }
        if (m_xPersonnelDriver != null)
        {
            gameVehicleData.driverPersonnelGuid = m_xPersonnelDriver.m_xLinkId.m_sId;
        }
        if (m_xPersonnelService != null)
        {
            gameVehicleData.servicePersonnelGuid = m_xPersonnelService.m_xLinkId.m_sId;
        }
        gameVehicleData.monthlyMaintenanceCost = m_fMonthlyMaintenanceCost;
        if (m_xParkingSpace != null)
        {
            gameVehicleData.parkingSpaceGuid = m_xParkingSpace.m_xLinkId.m_sId;
        }
        gameVehicleData.task = m_xTask.GetSaveData();
        gameVehicleData.hasNavigation = hasNavigation;
        gameVehicleData.enableSwitchBoard = m_bEnableSwitchBoard;
        gameVehicleData.cameraMode = m_eCameraMode.ToString();
        gameVehicleData.switchEnable = new List<bool>();
        for (int i = 0; i < m_abSwitchEnable.Length; i++)
        {
            gameVehicleData.switchEnable.Add(m_abSwitchEnable[i]);
        }
        gameVehicleData.activeForOperateOnly = m_bActiveForOperateOnly;
        if(m_xAICompany != null)
        {
            gameVehicleData.aiCompanyGuid = m_xAICompany.m_xLinkId.m_sId;
        }
        gameVehicleData.vehicleType = VehicleType.ToString();
        gameVehicleData.taskType = TaskType.ToString();
        gameVehicleData.vehicleSize = VehicleSize.ToString();
        gameVehicleData.activeMiniDisplay = ActiveMiniDisplay.ToString();

        return gameVehicleData;
    }
}

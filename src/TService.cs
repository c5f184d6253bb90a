/*
 * Runs a service building that handles vehicle maintenance and upgrade work with two worker slots
 * and three upgrade tracks: worker, workshop and lift. VehicleJobAvailable finds a parked vehicle
 * on a space of a requested function, and VehicleUnassignedJob finds a vehicle already in upgrade
 * or maintenance that has no worker. AssignVehicle passes a vehicle to the first idle worker.
 * UpgradeQuery confirms a purchase before Upgrade pays, raises the matching counter and activates
 * the upgrade. GetSaveData, LoadData and LinkData persist the counters and the worker references.
 */
using UnityEngine;

public class TService
{
    public TService()
    {
    }

    /// <summary>
    /// Returns false for an empty slot or a worker that is not Idle.
    /// </summary>
    public bool isWorkerAvailable(TPersonnel xWorker)
    {
        return !(xWorker == null) && xWorker.m_eWorkStatus == EPersonnelWorkStatus.Idle;
    }

    /// <summary>
    /// Tries worker 0 and then worker 1. If both are busy, the vehicle is not queued here.
    /// </summary>
    public void AssignVehicle(TVehicle xVehicle)
    {
        if (AssignWorker(m_xWorker0, xVehicle))
        {
            return;
        }
        if (AssignWorker(m_xWorker1, xVehicle))
        {
            return;
        }
    }

    private bool AssignWorker(TPersonnel xWorker, TVehicle xVehicle)
    {
        if (!isWorkerAvailable(xWorker))
        {
            return false;
        }
        xWorker.AssignVehicleService(xVehicle);
        return true;
    }

    /// <summary>
    /// Index 0 is the worker counter, 1 the workshop counter and 2 the lift counter. Payment
    /// happens before the counter is raised, and the raised value is stored in the upgrade's level
    /// before Activate.
    /// </summary>
    public void Upgrade(int iUpdate, float fPrice, BuildingUpgrade xUpgrade)
    {
        MainGame.me.Game.Pay((double)fPrice);
        switch (iUpdate)
        {
        case 0:
            xUpgrade.m_iLevel = ++this.m_iUpgradeWorker;
            break;
        case 1:
            xUpgrade.m_iLevel = ++this.m_iUpgradeWorkshop;
            break;
        case 2:
            xUpgrade.m_iLevel = ++this.m_iUpgradeLift;
            break;
        }
        xUpgrade.Activate();
        FormManager.me.formService.Refresh();
    }

    public void UpgradeQuery(int iUpgrade)
	{
		BuildingUpgrade xBuildingUpgrade = null;
		TBuildingUpgradeLevel xLevel = null;

		// Each case pairs an upgrade with its own counter, and that counter is the Level index of
		// the next purchase. For example, a lift counter of 1 reads LiftUpdate.Level[1].
		switch (iUpgrade)
		{
			case 0:
				xBuildingUpgrade = m_xService.PersonnelUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradeWorker];
				break;
			case 1:
				xBuildingUpgrade = m_xService.WorkshopUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradeWorkshop];
				break;
			case 2:
				xBuildingUpgrade = m_xService.LiftUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradeLift];
				break;
		}

		// On Yes, the captured index, level entry and upgrade are passed to Upgrade, so the charge
		// uses the same entry the dialog priced.
		FormManager.me.formQuery.Show(LocalizationManager.L("Service upgrade"), LocalizationManager.L("ConfirmUpgrade1for2", LocalizationManager.L(xBuildingUpgrade.name), eMath.NumToCurrency((int)xLevel.Price)), LocalizationManager.L("Yes"), LocalizationManager.L("No"), delegate(bool bOk)
		{
			if (bOk)
			{
				Upgrade(iUpgrade, xLevel.Price, xBuildingUpgrade);
			}
		}, false, true);
	}

    public TVehicle VehicleJobAvailable(EParkingSpaceFunction eFunction)
    {
        foreach (ParkingSpace xSpace in m_xService.Parking.m_axParkingSpace)
        {
            if (xSpace.m_xParkedVehicle != null && xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Parked)
            {
                // On Service spaces, a vehicle qualifies only with maintenance at or below 0.99,
                // so 0.99 qualifies and 0.995 does not. Spaces of any other requested function
                // accept every parked vehicle.
                if (xSpace.Function == eFunction && (xSpace.Function != EParkingSpaceFunction.Service || xSpace.m_xParkedVehicle.m_fMaintenance <= 0.99f))
                {
                    return xSpace.m_xParkedVehicle;
                }
            }
        }
        return null;
    }

    public TVehicle VehicleUnassignedJob()
    {
        foreach (ParkingSpace xSpace in m_xService.Parking.m_axParkingSpace)
        {
            // Both the Upgrade and Maintenance statuses count as work in progress. Only vehicles
            // with no m_xPersonnelService are returned, first match first.
            if (xSpace.m_xParkedVehicle != null && (xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Upgrade || xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Maintenance) && xSpace.m_xParkedVehicle.m_xPersonnelService == null)
            {
                return xSpace.m_xParkedVehicle;
            }
        }
        return null;
    }

    /// <summary>
    /// All three counters are copied from the save data; worker references wait for LinkData.
    /// </summary>
    public void LoadData(GameServiceData gameServiceData)
    {
        m_iUpgradeWorker = gameServiceData.upgradeWorker;
        m_iUpgradeWorkshop = gameServiceData.upgradeWorkshop;
        m_iUpgradeLift = gameServiceData.upgradeLift;
    }

    public void LinkData(TGameState gameState, GameServiceData gameServiceData)
    {
        m_xWorker0 = gameState.GetItemForGuid<TPersonnel>(gameServiceData.worker0Guid, null);
        m_xWorker1 = gameState.GetItemForGuid<TPersonnel>(gameServiceData.worker1Guid, null);
    }

    public GameServiceData GetSaveData()
    {
        GameServiceData result = new GameServiceData();
        result.version = 0;
        // An empty worker slot writes no guid.
        if (this.m_xWorker0 != null)
        {
            result.worker0Guid = this.m_xWorker0.m_xLinkId.m_sId;
        }
        if (this.m_xWorker1 != null)
        {
            result.worker1Guid = this.m_xWorker1.m_xLinkId.m_sId;
        }
        result.upgradeWorker = this.m_iUpgradeWorker;
        result.upgradeWorkshop = this.m_iUpgradeWorkshop;
        result.upgradeLift = this.m_iUpgradeLift;
        return result;
    }

    public TPersonnel m_xWorker0;

    public TPersonnel m_xWorker1;

    /// <summary>
    /// The building requires one personnel engineer and one maintenance engineer.
    /// </summary>
    public TRequirements m_xRequirements = new TRequirements
    {
        PersonnelEngineer = 1,
        MaintenanceEngineer = 1
    };

    public int m_iUpgradeWorker;

    public int m_iUpgradeWorkshop;

    public int m_iUpgradeLift;

    public Service m_xService;
}

/*
 * Runs a gas station's two worker slots and its refuel jobs. VehicleJobAvailable and
 * VehicleUnassignedJob scan the station's parking spaces for vehicles that need work, and
 * AssignVehicle hands such a vehicle to the first idle worker. UpgradeQuery shows a Yes/No dialog;
 * on Yes, Upgrade pays and raises one of two upgrade counters, which also index the next level's
 * price. Saving goes through GetSaveData, and loading goes through LoadData for the counters and
 * then LinkData for the worker references, which are resolved by guid.
 */
using UnityEngine;

public class TGasStation
{
	public TGasStation()
	{
	}

	/// <summary>
	/// A slot is available only when it holds a worker whose status is Idle; an empty slot gives
	/// false.
	/// </summary>
	public bool isWorkerAvailable(TPersonnel xWorker)
	{
		return !(xWorker == null) && xWorker.m_eWorkStatus == EPersonnelWorkStatus.Idle;
	}

	/// <summary>
	/// Worker 0 is tried first, and worker 1 only if worker 0 is not idle. If neither is idle, the
	/// vehicle stays unassigned and nothing reports it.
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
	/// The price is paid before any counter changes. Index 0 raises the worker counter and 1 raises
	/// the pump counter, and the new value becomes the upgrade's level before Activate. Example: a
	/// counter of 0 becomes 1, so xUpgrade.m_iLevel is 1.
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
			xUpgrade.m_iLevel = ++this.m_iUpgradePump;
			break;
		}
		xUpgrade.Activate();
		FormManager.me.formGasStation.Refresh();
	}

	public void UpgradeQuery(int iUpgrade)
	{
		BuildingUpgrade xBuildingUpgrade = null;
		TBuildingUpgradeLevel xLevel = null;

		// Each counter indexes Level directly, so a counter of 0 shows the price of the first
		// level still to buy.
		switch (iUpgrade)
		{
			case 0:
				xBuildingUpgrade = m_xGasStation.PersonnelUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradeWorker];
				break;
			case 1:
				xBuildingUpgrade = m_xGasStation.PumpUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradePump];
				break;
		}

		// The callback captures iUpgrade, xLevel and xBuildingUpgrade, so a Yes charges the same
		// level entry that the dialog displayed.
		FormManager.me.formQuery.Show(LocalizationManager.L("Gas Station upgrade"), LocalizationManager.L("ConfirmUpgrade1for2", LocalizationManager.L(xBuildingUpgrade.name), eMath.NumToCurrency((int)xLevel.Price)), LocalizationManager.L("Yes"), LocalizationManager.L("No"), delegate(bool bOk)
		{
			if (bOk)
			{
				Upgrade(iUpgrade, xLevel.Price, xBuildingUpgrade);
			}
		}, false, true);
	}

	public TVehicle VehicleJobAvailable()
	{
		foreach (ParkingSpace xSpace in m_xGasStation.Parking.m_axParkingSpace)
		{
			if (xSpace.m_xParkedVehicle != null && xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Parked)
			{
				// Only parked vehicles on Refuel spaces that are more than 3 units below capacity
				// count. With capacity 50, fuel 46.9 qualifies and 47 does not.
				if (xSpace.Function == EParkingSpaceFunction.Refuel && xSpace.m_xParkedVehicle.m_fFuel < xSpace.m_xParkedVehicle.m_xVehicle.FuelCapacity - 3f)
				{
					return xSpace.m_xParkedVehicle;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first vehicle, in parking-space order, that is already refueling but has no
	/// worker serving it.
	/// </summary>
	public TVehicle VehicleUnassignedJob()
	{
		foreach (ParkingSpace xSpace in m_xGasStation.Parking.m_axParkingSpace)
		{
			if (xSpace.m_xParkedVehicle != null && xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Refueling && xSpace.m_xParkedVehicle.m_xPersonnelService == null)
			{
				return xSpace.m_xParkedVehicle;
			}
		}
		return null;
	}

	public void LoadData(GameGasStationData gameGasStationData)
	{
		m_iUpgradeWorker = gameGasStationData.upgradeWorker;
		m_iUpgradePump = gameGasStationData.upgradePump;
	}

	/// <summary>
	/// This needs the game state to map saved guids back to personnel objects, whereas LoadData
	/// copies only plain counters.
	/// </summary>
	public void LinkData(TGameState gameState, GameGasStationData gameGasStationData)
	{
		m_xWorker0 = gameState.GetItemForGuid<TPersonnel>(gameGasStationData.worker0Guid, null);
		m_xWorker1 = gameState.GetItemForGuid<TPersonnel>(gameGasStationData.worker1Guid, null);
	}

	public GameGasStationData GetSaveData()
	{
		GameGasStationData result = new GameGasStationData();
		result.version = 0;
		// Only occupied slots write a guid, so an empty slot leaves its guid at the
		// GameGasStationData default.
		if (this.m_xWorker0 != null)
		{
			result.worker0Guid = this.m_xWorker0.m_xLinkId.m_sId;
		}
		if (this.m_xWorker1 != null)
		{
			result.worker1Guid = this.m_xWorker1.m_xLinkId.m_sId;
		}
		result.upgradeWorker = this.m_iUpgradeWorker;
		result.upgradePump = this.m_iUpgradePump;
		return result;
	}

	public TPersonnel m_xWorker0;

	public TPersonnel m_xWorker1;

	/// <summary>
	/// The station requires one personnel engineer.
	/// </summary>
	public TRequirements m_xRequirements = new TRequirements
	{
		PersonnelEngineer = 1
	};

	public int m_iUpgradeWorker;

	public int m_iUpgradePump;

	public GasStation m_xGasStation;
}

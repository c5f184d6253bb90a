/*
 * Manages an airport gate: one plane slot, two worker slots, refuel jobs found on the gate's
 * parking, and two upgrade counters. CanAssignPlane and AssignPlane manage the plane slot.
 * VehicleJobAvailable and VehicleUnassignedJob look for vehicles needing work, and AssignVehicle
 * gives a vehicle to the first idle worker. UpgradeQuery confirms a purchase in a dialog before
 * Upgrade pays and raises a counter. GetSaveData, LoadData and LinkData persist the counters and
 * the worker and plane references, with the references restored through game-state guid lookups.
 */
using UnityEngine;

public class TGate
{
	public TGate()
	{
	}

	/// <summary>
	/// The gate holds at most one plane in the sense that this reports free only while no plane
	/// reference is set.
	/// </summary>
	public bool CanAssignPlane()
	{
		return this.m_xPlane == null;
	}

	/// <summary>
	/// The slot is overwritten without checking it, so callers should ask CanAssignPlane first.
	/// </summary>
	public void AssignPlane(Plane xPlane)
	{
		this.m_xPlane = xPlane;
	}

	/// <summary>
	/// Gives true only for a non-null worker whose status is Idle.
	/// </summary>
	public bool isWorkerAvailable(TPersonnel xWorker)
	{
		return !(xWorker == null) && xWorker.m_eWorkStatus == EPersonnelWorkStatus.Idle;
	}

	/// <summary>
	/// Worker 0 has priority over worker 1. When both are busy or missing, the call does nothing.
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
	/// The money is paid first. Index 0 increments the worker counter and 1 increments the pump
	/// counter, and the incremented value is written to xUpgrade.m_iLevel before the gate form is
	/// refreshed.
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
		FormManager.me.formGate.Refresh();
	}

	public void UpgradeQuery(int iUpgrade)
	{
		BuildingUpgrade xBuildingUpgrade = null;
		TBuildingUpgradeLevel xLevel = null;

		// The current counter is used as the index into Level, so it always points at the next
		// level to purchase. For example, a counter of 2 reads Level[2].
		switch (iUpgrade)
		{
			case 0:
				xBuildingUpgrade = m_xGate.PersonnelUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradeWorker];
				break;
			case 1:
				xBuildingUpgrade = m_xGate.PumpUpdate;
				xLevel = xBuildingUpgrade.Level[m_iUpgradePump];
				break;
		}

		// The price shown in the dialog is cast to int for display, while the captured
		// xLevel.Price float is what Upgrade charges on Yes.
		FormManager.me.formQuery.Show(LocalizationManager.L("Gate upgrade"), LocalizationManager.L("ConfirmUpgrade1for2", LocalizationManager.L(xBuildingUpgrade.name), eMath.NumToCurrency((int)xLevel.Price)), LocalizationManager.L("Yes"), LocalizationManager.L("No"), delegate(bool bOk)
		{
			if (bOk)
			{
				Upgrade(iUpgrade, xLevel.Price, xBuildingUpgrade);
			}
		}, false, true);
	}

	public TVehicle VehicleJobAvailable()
	{
		// A gate without parking has no refuel jobs, so both job searches return null in that
		// case.
		if (m_xGate.Parking == null)
		{
			return null;
		}

		foreach (ParkingSpace xSpace in m_xGate.Parking.m_axParkingSpace)
		{
			if (xSpace.m_xParkedVehicle != null && xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Parked)
			{
				// Fuel must be more than 3 below capacity. For example, capacity 40 and fuel 36.5
				// qualifies, while fuel 37 does not.
				if (xSpace.Function == EParkingSpaceFunction.Refuel && xSpace.m_xParkedVehicle.m_fFuel < (xSpace.m_xParkedVehicle.m_xVehicle.FuelCapacity - 3f))
				{
					return xSpace.m_xParkedVehicle;
				}
			}
		}
		return null;
	}

	public TVehicle VehicleUnassignedJob()
	{
		if (m_xGate.Parking == null)
		{
			return null;
		}

		// Matches vehicles in the Refueling status with no assigned personnel, which are vehicles
		// whose service started but lost or never got a worker.
		foreach (ParkingSpace xSpace in m_xGate.Parking.m_axParkingSpace)
		{
			if (xSpace.m_xParkedVehicle != null && xSpace.m_xParkedVehicle.m_eStatus == EVehicleStatus.Refueling && xSpace.m_xParkedVehicle.m_xPersonnelService == null)
			{
				return xSpace.m_xParkedVehicle;
			}
		}
		return null;
	}

	public void LoadData(GameGateData gameGateData)
	{
		m_iUpgradeWorker = gameGateData.upgradeWorker;
		m_iUpgradePump = gameGateData.upgradePump;
	}

	/// <summary>
	/// The worker and plane references are restored by looking up their saved guids in the game
	/// state.
	/// </summary>
	public void LinkData(TGameState gameState, GameGateData gameGateData)
	{
		m_xWorker0 = gameState.GetItemForGuid<TPersonnel>(gameGateData.worker0Guid, null);
		m_xWorker1 = gameState.GetItemForGuid<TPersonnel>(gameGateData.worker1Guid, null);
		m_xPlane = gameState.GetItemForGuid<Plane>(gameGateData.planeGuid, null);
	}

	public GameGateData GetSaveData()
	{
		GameGateData result = new GameGateData();
		result.version = 0;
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
		// The plane guid is written only when a plane occupies the gate.
		if (this.m_xPlane != null)
		{
			result.planeGuid = this.m_xPlane.m_xLinkId.m_sId;
		}
		return result;
	}

	public TPersonnel m_xWorker0;

	public TPersonnel m_xWorker1;

	public int m_iUpgradeWorker;

	public int m_iUpgradePump;

	public AirportGate m_xGate;

	public Plane m_xPlane;
}

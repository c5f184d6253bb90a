/*
 * Runs a gas station building that hands unassigned vehicle jobs to its two worker slots and
 * supplies a pump upgrade multiplier for parking spaces under it. Each frame, Update checks
 * whether either worker slot can take work. If one can, it asks the shared TGasStation state for a
 * vehicle without a job and assigns it, so at most one vehicle is handed out per frame. Save and
 * restore come in two steps: LoadData copies stored values, while LinkData takes the TGameState so
 * the inner state can resolve its references. GetSaveData mirrors LoadData field by field.
 */
using UnityEngine;
using TMPro;

public class GasStation : GameBuilding
{
    public BuildingUpgrade PersonnelUpdate;
    public BuildingUpgrade PumpUpdate;

    /// <summary>
    /// Holds the worker slots and job queue; Start points its m_xGasStation back at this component.
    /// </summary>
    public TGasStation m_xGameGasStation = new TGasStation();

    /// <summary>
    /// Clears the vehicle service first, then empties whichever slot held this personnel; both
    /// slots are checked, so the person is removed even if listed twice.
    /// </summary>
    public override void OnReleasePersonnel(TPersonnel xPersonnel)
    {
        xPersonnel.UnassignVehicleService();

        if(m_xGameGasStation.m_xWorker0 == xPersonnel) {
            m_xGameGasStation.m_xWorker0 = null;
        }

        if (m_xGameGasStation.m_xWorker1 == xPersonnel)
        {
            m_xGameGasStation.m_xWorker1 = null;
        }
    }

    /// <summary>
    /// Returns the neutral multiplier 1.0 when there is no space, or when the space is not under a
    /// GasStation in the hierarchy; otherwise it returns the pump upgrade's active value.
    /// </summary>
    public static float GetUpgradeModifier(ParkingSpace xSpace)
    {
        if (xSpace == null) return 1.0f;

        GasStation m = xSpace.transform.GetComponentInParent<GasStation>();

        if (m == null) return 1.0f;

        return m.PumpUpdate.GetActiveValue();
    }

    protected override void Start()
    {
        base.Start();

        m_xGameGasStation.m_xGasStation = this;
    }

    private void Update()
    {
        // Skips the job search when neither slot can take work.
        if(!m_xGameGasStation.isWorkerAvailable( m_xGameGasStation.m_xWorker0 )
            && !m_xGameGasStation.isWorkerAvailable( m_xGameGasStation.m_xWorker1 ) ) {

            return;
        }

        TVehicle xUnassignedVehicle = m_xGameGasStation.VehicleUnassignedJob();

        if (xUnassignedVehicle != null)
        {
            m_xGameGasStation.AssignVehicle(xUnassignedVehicle);
        }
    }

    /// <summary>
    /// Each upgrade is restored only if it is assigned on this building, so stored data for a
    /// missing upgrade is ignored.
    /// </summary>
    public void LoadData(GasStationData gasStationData)
    {
        m_xLinkId.m_sId = gasStationData.guid;
        m_xGameGasStation.LoadData(gasStationData.gameGasStation);

        if(PersonnelUpdate != null)
        {
            PersonnelUpdate.LoadData(gasStationData.personnelUpdate);
        }

        if (PumpUpdate != null)
        {
            PumpUpdate.LoadData(gasStationData.pumpUpdate);
        }
    }

    public void LinkData(TGameState gameState, GasStationData gasStationData)
    {
        m_xGameGasStation.LinkData(gameState, gasStationData.gameGasStation);
    }

	public GasStationData GetSaveData()
    {
        GasStationData gasStationData = new GasStationData();
        gasStationData.version = 0;
		gasStationData.guid = this.m_xLinkId.m_sId;
        gasStationData.gameGasStation = this.m_xGameGasStation.GetSaveData();

        // A missing upgrade is saved as empty BuildingUpgradeData, so both upgrade fields in the
        // save are never null.
        if(PersonnelUpdate != null)
        {
            gasStationData.personnelUpdate = PersonnelUpdate.GetSaveData();
        }
        else
        {
            gasStationData.personnelUpdate = new BuildingUpgradeData();
        }
        
        if (PumpUpdate != null)
        {
            gasStationData.pumpUpdate = PumpUpdate.GetSaveData();
        }
        else
        {
            gasStationData.pumpUpdate = new BuildingUpgradeData();
        }

        return gasStationData;
    }

}

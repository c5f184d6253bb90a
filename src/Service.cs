/*
 * Service building that hands queued vehicle jobs to its two workers, exposes its lift and
 * workshop upgrade values to parking spaces, and saves its state. Each frame, Update checks
 * whether at least one worker slot is available and, if so, has the game-side TService assign one
 * unassigned vehicle. Enable switches the flag, parking, the doors and the administration service
 * button together, and OnReleasePersonnel clears a worker from whichever slot held it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Service : GameBuilding
{
    // Overridable upgrade
    public BuildingUpgrade  PersonnelUpdate;
    public BuildingUpgrade  WorkshopUpdate;    // 1 vehicle per workshop update
    public BuildingUpgrade  LiftUpdate;        // Time modifier for vehicle repair jobs
    
	public TService m_xGameService = new TService();
    [HideInInspector] public bool m_bEnable = true;

    #region Interface
    public void Enable(bool bEnable)
    {
        m_bEnable = bEnable;
        Parking.Enable = bEnable;
        MultiDoors doors = GetComponentInChildren<MultiDoors>();
        if(doors != null)
            doors.enabled = bEnable;

        // The administration form's service button follows the same flag, so it is not
        // interactable while the building is disabled.
        FormManager.me.formAdministration.m_xBtnService.interactable = bEnable;
    }
    #endregion   
    #region Personnel Events
    public override void OnReleasePersonnel(TPersonnel xPersonnel)
    {
        xPersonnel.UnassignVehicleService();
        // Both slots are checked, so a worker held in either one is cleared.
        if (m_xGameService.m_xWorker0 == xPersonnel)
            m_xGameService.m_xWorker0 = null;
        if (m_xGameService.m_xWorker1 == xPersonnel)
            m_xGameService.m_xWorker1 = null;
    }
    #endregion
    #region Static access
    /// <summary>
    /// Lift upgrade value of the Service that owns the parking space; returns 1 when the space is
    /// null or not under a Service.
    /// </summary>
    static public float GetUpgradeModifier(ParkingSpace xSpace)
    {
        if (xSpace == null)
            return 1.0f;
        Service service = xSpace.transform.GetComponentInParent<Service>();
        if (service == null)
            return 1.0f;

        return service.LiftUpdate.GetActiveValue();
    }

    static public int GetWorkshopModifier(ParkingSpace xSpace)
    {
        if (xSpace == null)
            return 1;
        Service service = xSpace.transform.GetComponentInParent<Service>();
        if (service == null)
            return 1;

        // The cast truncates toward zero; for example, an active value of 2.7 gives 2.
        return (int)service.WorkshopUpdate.GetActiveValue();
    }
    #endregion
    #region Unity Events
    protected override void Start ()
    {
        base.Start();		
		// The game-side service gets its building reference only after the base setup has run.
		m_xGameService.m_xService = this;
	}
	
	private void Update ()
	{
        // Skips when both worker slots are unavailable; at most one vehicle is assigned per frame.
        if (!m_xGameService.isWorkerAvailable(m_xGameService.m_xWorker0) && !m_xGameService.isWorkerAvailable(m_xGameService.m_xWorker1))
            return;
  
        // Assign a job
        TVehicle xVehicle = m_xGameService.VehicleUnassignedJob();
        if (xVehicle != null)
            m_xGameService.AssignVehicle(xVehicle);
    }
    #endregion
    #region Load/Save 
    /// <summary>
    /// An upgrade that is not set on this building is skipped, and its saved record is ignored.
    /// </summary>
    public void	LoadData(ServiceData serviceData)
	{
		m_xLinkId.m_sId = serviceData.guid;
        m_xGameService.LoadData(serviceData.gameService);

        // Receptionist
        if (PersonnelUpdate != null)
            PersonnelUpdate.LoadData(serviceData.personnelUpdate);

        // Workshop
        if (WorkshopUpdate != null)
            WorkshopUpdate.LoadData(serviceData.workshopUpdate);

        // Lift
        if (LiftUpdate != null)
            LiftUpdate.LoadData(serviceData.liftUpdate);

        m_bEnable = serviceData.enable;
    }
	
	/// <summary>
	/// Resolves the game service's saved references through the game state once loading has put
	/// objects in place.
	/// </summary>
	public void	LinkData(TGameState gameState, ServiceData serviceData)
	{
		m_xGameService.LinkData(gameState, serviceData.gameService);
	}
	
	public ServiceData GetSaveData()
	{
		ServiceData serviceData = new ServiceData();
		
		serviceData.version = 0;
		serviceData.guid = m_xLinkId.m_sId;
		// When an upgrade is not set, an empty BuildingUpgradeData is written in its place, so
		// every save carries all three upgrade records.
		serviceData.gameService = m_xGameService.GetSaveData();

        // Receptionist
        if (PersonnelUpdate != null)
            serviceData.personnelUpdate = PersonnelUpdate.GetSaveData();
        else
            serviceData.personnelUpdate = new BuildingUpgradeData();     

        // Workshop
        if (WorkshopUpdate != null)
            serviceData.workshopUpdate = WorkshopUpdate.GetSaveData();
        else
            serviceData.workshopUpdate = new BuildingUpgradeData();

        // Lift
        if (LiftUpdate != null)
            serviceData.liftUpdate = LiftUpdate.GetSaveData();
        else
            serviceData.liftUpdate = new BuildingUpgradeData();

        serviceData.enable = m_bEnable;

        return serviceData;
	}
    #endregion
}

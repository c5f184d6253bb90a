/*
 * Represents a spot where a vehicle of a given task type does work for a flight. It tracks whether
 * the spot is held by the current flight task's vehicle or by a vehicle left behind after the
 * flight was unassigned. AssignFlight shows the area and drops any leftover vehicle.
 * UnassignFlight hides the marker and keeps the task's vehicle as the parked one, and Update
 * deactivates the GameObject once that vehicle has driven away. Start caches child components and
 * registers with the save system. LoadData, LinkData and GetSaveData persist this state, and
 * loaded stops Start from hiding an action target whose visibility LoadData has already set.
 */
using UnityEngine;

public class ActionArea : MonoBehaviourLink
{
    public ETaskType            Task = ETaskType.Bus;
	public EVehicleSize  		VehicleSize  = EVehicleSize.Medium;
	public bool		 			Arrival 	 = true;
	public bool		 			Departure;
	public int		 			WorkTimeStart;
	public int		 			WorkTimeEnd	 = 30;
	public Vector3 	 			AreaSize     = new Vector3(1.5f, 0.0f, 4.0f);
    public ActionArea           TemplateArea;
    public ActionArea           DependendArea;
    public ActionArea           WorkDependendArea;
    public EAreaTaskVisualization   Visualization;
    public bool                 TurnVisualizationDirection;
    public EActionActivation    Activation  = EActionActivation.PlaneOnGate;
    public EAreaWorkType        WorkType    = EAreaWorkType.TimeBased;
    public string               WorkName    = string.Empty;
    public Vector2              WorkTime    = new Vector2(15,30);
    public bool                 SecondaryTask;
    public bool                 OptionalTask;
    public bool                 AlwaysRemoveFromGate = true;
    public bool                 CancelIfSkyBridge;
    public bool                 ReverseAreaExit;
    public TaskArea             ArrivalStartTask;
    public TaskArea             ArrivalEndTask;
    public TaskArea             DepartureStartTask;
    public TaskArea             DepartureEndTask;
    public TaskArea             RemoveFromGate;
    public ECargoTask           ArrivalCargoTask = ECargoTask.None;
    public ECargoTask           DepartureCargoTask = ECargoTask.None;
    [HideInInspector]
    public Transform            m_xEnterPoint;
    [HideInInspector]
	public VisualSizeMarker		m_xMarker;
    [HideInInspector]
	public TaskArea				m_xTaskArea;
    [HideInInspector]
    public ActionTarget         m_xActionTarget;
    [HideInInspector]
    public TaskWorkCallback     m_xTaskWork;
    [HideInInspector]
    public string               m_sSourceGuid;
    [HideInInspector]
    public string               m_sAirportGateSetupGuid;

    /// <summary>
    /// The flight task the area is assigned to; null while unassigned.
    /// </summary>
    private TFlightTask         currentFlightTask;
    /// <summary>
    /// The vehicle that stayed on the area after UnassignFlight. It keeps the area reserved until
    /// it moves away or a new flight is assigned.
    /// </summary>
    private Vehicle             parkedVehicle;

    /// <summary>
    /// Set false by UnassignFlight; Update only considers deactivating the area while this is
    /// false.
    /// </summary>
    private bool                showing = true;
    private bool                loaded;

	public void AssignFlight(TFlightTask flightTask)
	{
        showing = true;

		currentFlightTask = flightTask;
		// A null task keeps any parked vehicle. Otherwise the vehicle's back-link is cleared only
		// if it still points here, so a link to another area is not removed.
		if (currentFlightTask != null)
		{
			if(parkedVehicle != null && parkedVehicle.m_xActionArea == this)
			{
				parkedVehicle.m_xActionArea = null;
			}
			parkedVehicle = null;
		}

		gameObject.SetActive(true);
		if (m_xMarker != null)
		{
			m_xMarker.gameObject.SetActive(true);
		}
	}

	public void UnassignFlight()
	{
        showing = false;

        if(currentFlightTask != null)
        {
            // The task's vehicle becomes the parked vehicle, so isAreaAvailable keeps refusing
            // other vehicles until Update sees it leave.
            parkedVehicle = currentFlightTask.m_xVehicle;

            if (parkedVehicle != null)
            {
                parkedVehicle.m_xActionArea = this;
            }
            
        }
		currentFlightTask = null;

		if (m_xMarker != null)
		{
			m_xMarker.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A free area accepts any vehicle, including null. An occupied area accepts only its parked
	/// vehicle or the current task's vehicle.
	/// </summary>
	public bool isAreaAvailable(Vehicle vehicle)
	{
		if (currentFlightTask == null && parkedVehicle == null)
		{
			return true;
		}
        else
        {
            if(vehicle != null)
            {
                if(vehicle == parkedVehicle)
                {
                    return true;
                }
                if (currentFlightTask != null && currentFlightTask.m_xVehicle == vehicle)
                {
                    return true;
                }
            }
        }

		return false;
	}

    /// <summary>
    /// Valid when the vehicle's parking position is within 4 units of the area and faces roughly
    /// the same way (dot of forwards at least 0.7). For example, 3 units away and rotated 30
    /// degrees gives a dot of about 0.87, which is valid; rotated 60 degrees gives 0.5, which is
    /// rejected.
    /// </summary>
    public bool ValidVehicleParkingPosition(Vehicle xVehicle)
    {
        if (xVehicle != null && xVehicle.m_xParkingPosition != null)
        {
            float fDistance = (xVehicle.m_xParkingPosition.position - transform.position).magnitude;

            if (fDistance > 4.0f)
            {
                return false;
            }

            float fDot = Vector3.Dot(xVehicle.m_xParkingPosition.forward, transform.forward);

            if (fDot < 0.7f)
            {
                return false;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null when the matching start task is not set; any direction other than Arrival uses
    /// the departure task.
    /// </summary>
    public ActionArea GetStartActionArea(EFlightDirection eDirection)
    {
        if(eDirection == EFlightDirection.Arrival)
        {
            if (ArrivalStartTask != null)
            {
                return ArrivalStartTask.GetArea();
            }
        }
        else
        {
            if (DepartureStartTask != null)
            {
                return DepartureStartTask.GetArea();
            }
        }

        return null;
    }

    /// <summary>
    /// Same selection as GetStartActionArea, using the end tasks.
    /// </summary>
    public ActionArea GetEndActionArea(EFlightDirection eDirection)
    {
        if (eDirection == EFlightDirection.Arrival)
        {
            if (ArrivalEndTask != null)
            {
                return ArrivalEndTask.GetArea();
            }
        }
        else
        {
            if (DepartureEndTask != null)
            {
                return DepartureEndTask.GetArea();
            }
        }

        return null;
    }
    
    void Start()
	{
        // The task work callback takes this area's link id and the type "TaskWorkCallback". It is
        // unregistered first when its id differs, then registered again with the new id.
        m_xTaskWork = GetComponentInChildren<TaskWorkCallback>();

        if (m_xTaskWork != null)
        {
            if(m_xTaskWork.m_xLinkId.m_sId != m_xLinkId.m_sId)
            {
                TSaveLoadManager.Unregister(m_xTaskWork);
            }
            m_xTaskWork.m_xLinkId.m_sType = "TaskWorkCallback";
            m_xTaskWork.m_xLinkId.m_sId = m_xLinkId.m_sId;
            TSaveLoadManager.Register(m_xTaskWork);
        }
        
		m_xMarker 		= GetComponentInChildren<VisualSizeMarker>(true);
        m_xActionTarget = GetComponentInChildren<ActionTarget>(true);
        // The action target is hidden on a fresh start, but left as LoadData set it when the area
        // came from a save.
        if (!loaded && m_xActionTarget != null)
        {
            m_xActionTarget.Show(false);
        }

        // Falls back to the area's own transform when there is no EnterPoint child.
        m_xEnterPoint   = transform.FindDeepChild("EnterPoint");
        if(m_xEnterPoint == null)
        {
            m_xEnterPoint = transform;
        }

		if (m_xMarker != null)
		{
			// The marker gets half of AreaSize; the default (1.5, 0, 4) gives (0.75, 0, 2).
			m_xMarker.Size = AreaSize * 0.5f;
		}

        // Requires the area to have a parent; the TaskArea is taken from that parent.
        m_xTaskArea = transform.parent.GetComponent<TaskArea>();
		TSaveLoadManager.Register(this);
	}

	void Update()
	{
		// Acts only while the area is unassigned. A parked vehicle more than 5 units away is
		// released along with its back-link, and with no parked vehicle the area is deactivated at
		// once. Once inactive, Update no longer runs until AssignFlight reactivates the
		// GameObject.
		if (!showing)
		{
			if (currentFlightTask == null)
			{
                if(parkedVehicle != null)
                {
                    float distance = (parkedVehicle.transform.position - transform.position).magnitude;
                    if(distance > 5.0f)
                    {
                        if(parkedVehicle.m_xActionArea == this)
                        {
                            parkedVehicle.m_xActionArea = null;
                        }
                        parkedVehicle = null;
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
			}
		}
	}

	/// <summary>
	/// Draws a 1x2x1 wire box at the area and keeps the marker size in step with AreaSize while
	/// editing.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.black;
		Gizmos.DrawWireCube(transform.position, new Vector3(1, 2, 1));

		VisualSizeMarker xMarker = GetComponentInChildren<VisualSizeMarker>();

		if (xMarker != null)
		{
			xMarker.Size = AreaSize * 0.5f;
		}
	}

    public void LoadData(ActionAreaData actionAreaData)
    {
		// The marker is looked up here because Start may not have run yet when loading.
		m_xMarker = GetComponentInChildren<VisualSizeMarker>(true);

        m_sSourceGuid           = actionAreaData.sourceGuid;
        m_xLinkId.m_sId         = actionAreaData.guid;
        m_sAirportGateSetupGuid = actionAreaData.gateSetupGuid;

        // Restores the GameObject's active state, the target and marker visibility, and showing.
        // References to other objects wait for LinkData.
        gameObject.SetActive(actionAreaData.active);
        if(m_xActionTarget == null)
        {
            m_xActionTarget = GetComponentInChildren<ActionTarget>(true);
        }
        if (m_xActionTarget != null)
        {
            m_xActionTarget.Show(actionAreaData.actionTargetShowing);
        }
        showing = actionAreaData.showing;
		if (m_xMarker != null)
		{
			m_xMarker.gameObject.SetActive(actionAreaData.markerActive);
		}
        loaded = true;
    }

    public void LinkData(TGameState gameState, ActionAreaData actionAreaData)
    {
        // Resolves the saved task and vehicle guids and restores the vehicle's back-link to this
        // area.
        currentFlightTask = gameState.GetItemForGuid<TFlightTask>(actionAreaData.flightTaskGuid);
        parkedVehicle     = gameState.GetItemForGuid<Vehicle>(actionAreaData.parkedVehicleGuid);
        if (parkedVehicle != null)
        {
            parkedVehicle.m_xActionArea = this;
        }
    }

    public ActionAreaData GetSaveData()
    {
        ActionAreaData actionAreaData   = new ActionAreaData();

        actionAreaData.version          = 0;
        actionAreaData.sourceGuid       = m_sSourceGuid;
        actionAreaData.guid             = m_xLinkId.m_sId;
        actionAreaData.gateSetupGuid    = m_sAirportGateSetupGuid;
        actionAreaData.active           = gameObject.activeSelf;

        // Whether the action target counts as showing is read from its GameObject's own active
        // flag.
        if (m_xActionTarget != null && m_xActionTarget.gameObject.activeSelf == true)
        {
            actionAreaData.actionTargetShowing = true;
        }
        else
        {
            actionAreaData.actionTargetShowing = false;
        }
        // The task and vehicle guids are left unset when there is nothing to reference.
        if(currentFlightTask != null)
        {
            actionAreaData.flightTaskGuid = currentFlightTask.m_xLinkId.m_sId;
        }
        if(parkedVehicle != null)
        {
            actionAreaData.parkedVehicleGuid = parkedVehicle.m_xLinkId.m_sId;
        }
        actionAreaData.showing         = showing;
        if (m_xMarker != null)
        {
            actionAreaData.markerActive = m_xMarker.gameObject.activeSelf;
        }

        return actionAreaData;
    }
}

using UnityEngine;

/// <summary>
/// ParkingSpot.
/// </summary>
public class ParkingSpace : MonoBehaviourLink
{
	public EParkingSpaceFunction Function;
    public EVehicleSize Size = EVehicleSize.Medium;
	public bool FollowOrientation = true;
	private Color colorParked = new Color( 1.0f, 0.0f, 0.0f, 0.5f );
	private Color colorAvailable = new Color( 0.0f, 1.0f, 0.0f, 0.5f );
	private Color colorTaken = new Color( 1.0f, 0.0f, 0.0f, 0.5f );
	private Color colorValidPosition = new Color( 1.0f, 0.0f, 0.0f, 0.5f );
    private Color colorNotValidPosition = new Color(1.0f, 1.0f, 0.0f, 0.5f);

	[HideInInspector]
	public bool m_bReserved;
    private TVehicle parkedVehicle;

    [HideInInspector]
	public VisualSizeMarker m_xMarker;
    [HideInInspector]
    public int m_iCollision;

    // The parking from which this parking space was derived
    // We will need this data for accessing the "Usage" status of this parking space
    [HideInInspector]
    public Parking m_xParking;

    private Bounds m_xBounds;

    public TVehicle m_xParkedVehicle
    { get { return parkedVehicle; } set { parkedVehicle = value; } }

    /// <summary>
    /// Free only when nothing is parked and no reservation is held.
    /// </summary>
    public bool isFree()
    {
        return m_xParkedVehicle == null && !m_bReserved;
    }

    public void Reserve()
    {
        m_bReserved = true;
    }

	/// <summary>
	/// Vehicles without a parking position are ignored. Parking clears a reservation and, for the
	/// active vehicle only, triggers the space's function.
	/// </summary>
	public void Park(TVehicle xVehicle)
	{
        if (xVehicle.m_xVehicle.m_xParkingPosition == null) return;

        m_xParkedVehicle = xVehicle;
        m_bReserved = false;
		xVehicle.m_eStatus = EVehicleStatus.Parked;
        xVehicle.m_xParkingSpace = this;

		FormManager.me.formVehicleProperties.Refresh();
		SetParkPosition( xVehicle );
		if( Vehicle.m_xActiveVehicle != null && Vehicle.m_xActiveVehicle.m_xGameVehicle == xVehicle )
		{
			switch( Function )
			{
				case EParkingSpaceFunction.Home:
					MainGame.me.ActivateHome( xVehicle );
					break;
				case EParkingSpaceFunction.Parking:
					break;
				case EParkingSpaceFunction.Service:
					MainGame.me.ActivateService( xVehicle );
					break;
				case EParkingSpaceFunction.Refuel:
					MainGame.me.ActivateGasStation( xVehicle );
					break;
				default:
					FormManager.me.formVehicleProperties.Show( xVehicle );
					break;
			}
		}
	}

	/// <summary>
	/// Vehicle is always frozen; it is only snapped onto the space when it is not the active one.
	/// </summary>
	public void SetParkPosition( TVehicle xVehicle )
	{
		xVehicle.m_xVehicle.Immobilize( true );
		if( !xVehicle.m_xVehicle.m_bActive ) xVehicle.m_xVehicle.SetPosition( transform, false );
	}

	public void Unpark()
	{
        if ( m_xParkedVehicle == null ) return;

        // A vehicle with a flight task goes back to Working, otherwise Outside.
        if (m_xParkedVehicle.m_xTask.m_xFlightTask != null)
        {
            m_xParkedVehicle.m_eStatus = EVehicleStatus.Working;
        }
        else
        {
            m_xParkedVehicle.m_eStatus = EVehicleStatus.Outside;
        }

        // Remove the reference to this parking space from the vehicle
        m_xParkedVehicle.m_xParkingSpace = null;
        m_xParkedVehicle = null;
	}

    /// <summary>
    /// Footprint for Size; angleY in degrees. Near 90 or 270 degrees, x and z swap, e.g. Large is
    /// 3.4 x 10.5 facing forward and 10.5 x 3.4 turned. Medium is square so it does not change.
    /// </summary>
    public Vector3 GetAreaSize(float fY = 1.0f, float angleY = 0.0f)
    {
        bool perpendicular = false;
        if ((angleY >= 45.0f && angleY < 135.0f) ||
           (angleY >= 225.0f && angleY < 315.0f))
        {
            perpendicular = true;
        }

        if (perpendicular)
        {
            switch (Size)
            {
                case EVehicleSize.Small:
                    return new Vector3(5.2f, fY, 2.5f);
                case EVehicleSize.Medium:
                    return new Vector3(2.0f, fY, 2.0f);
                case EVehicleSize.Large:
                    return new Vector3(10.5f, fY, 3.4f);
                case EVehicleSize.ExtraLarge:
                    return new Vector3(13.0f, fY, 4.3f);
                default:
                    return new Vector3(2.0f, fY, 2.0f);
            }
        }
        else
        {
            switch (Size)
            {
                case EVehicleSize.Small:
                    return new Vector3(2.5f, fY, 5.2f);
                case EVehicleSize.Medium:
                    return new Vector3(2.0f, fY, 2.0f);
                case EVehicleSize.Large:
                    return new Vector3(3.4f, fY, 10.5f);
                case EVehicleSize.ExtraLarge:
                    return new Vector3(4.3f, fY, 13.0f);
                default:
                    return new Vector3(2.0f, fY, 2.0f);
            }
        }
    }

	public void ShowArea()
	{
		if( m_xMarker != null ) return;
		GameObject xMarker = GameObject.Instantiate( Main.me.ParkingSpotMarker );
		m_xMarker = xMarker.GetComponent<VisualSizeMarker>();
		m_xMarker.transform.SetParent( transform );
        m_xMarker.transform.localPosition = Vector3.zero;
        m_xMarker.transform.localEulerAngles = Vector3.zero;
		// Marker Size takes half-extents, hence the halving; no angle is passed, since the marker
		// is parented with zero local rotation.
		m_xMarker.Size = GetAreaSize() / 2.0f;
        m_xMarker.gameObject.SetActive(true);
        UpdateMarker();
    }

	public void HideArea()
	{
		if( m_xMarker == null ) return;
		// The whole marker GameObject is destroyed.
		Destroy( m_xMarker.gameObject );
		m_xMarker = null;
	}

    private bool ValidVehicleParkingPosition(Vehicle xVehicle)
    {
        // Calculate some coordinates with which we will determine if the vehicle is parked correctly
        Vector3 forwards = xVehicle.transform.forward;
        Vector3 sides = xVehicle.transform.right;
        Vector3 centeredPosition = xVehicle.transform.position;
        // Fixed height so the test falls inside the bounds, which are 5 high and centred on the
        // space.
        centeredPosition.y = 0.5f;

        // These are edge midpoints along the vehicle's forward and right axes, not true corners.
        Vector3 corner1 = centeredPosition + (xVehicle.m_xBounds.extents.z * forwards);
        Vector3 corner2 = centeredPosition - (xVehicle.m_xBounds.extents.z * forwards);
        Vector3 corner3 = centeredPosition + (xVehicle.m_xBounds.extents.x * sides);
        Vector3 corner4 = centeredPosition - (xVehicle.m_xBounds.extents.x * sides);

        // Check if at least three points of the four are contained in the parking space
        int cornersCount = 0;
        if (m_xBounds.Contains(corner1))
            cornersCount++;
        if (m_xBounds.Contains(corner2))
            cornersCount++;
        if (m_xBounds.Contains(corner3))
            cornersCount++;
        if (m_xBounds.Contains(corner4))
            cornersCount++;

        // Three of four points inside is enough, allowing some overhang on one side.
        bool vehiclePositionIsValid = (cornersCount > 2);
        bool vehicleOrientationIsValid = true;

        if (FollowOrientation)
        {
            // We need to then validate whether the vehicle is facing the correct way
            float dotProduct = Vector3.Dot(xVehicle.m_xParkingPosition.forward, this.transform.forward);

            // Cosine above 0.70 means within about 45 degrees of the space's forward direction.
            if (dotProduct > 0.70f)
            {
                vehicleOrientationIsValid = true;
            }
            else
            {
                vehicleOrientationIsValid = false;
            }
        }

        return vehiclePositionIsValid && vehicleOrientationIsValid;
    }

    /// <summary>
    /// With a vehicle argument it may park that vehicle; with none it only recolours. An already
    /// parked vehicle that has left the space is unparked here.
    /// </summary>
    private void UpdateMarker(Vehicle xVehicle = null)
    {
        if (m_xMarker == null)
            return;

        if (m_xParkedVehicle != null)
        {
            if (xVehicle != null && m_xParkedVehicle == xVehicle.m_xGameVehicle)
            {
                m_xMarker.SetColor(colorParked);
            }
            else
            {
                m_xMarker.SetColor(colorTaken);

                // Special case so that if the service vehicle is doing something it doesn't reserve parking space
                if (m_xParkedVehicle.m_xTask.m_eTask == EVehicleTask.FlightTask &&
                    m_xParkedVehicle.m_xTask.m_xFlightTask != null &&
                    m_xParkedVehicle.m_xTask.m_xFlightTask.m_xParkingSpace == this)
                {
                    // The space stays held while the parked vehicle's flight task targets this
                    // space, even if it has moved off.
                    return;
                }
            }

            // Validate here that the vehicle is also correctly parked, if so then continue, else clear the parking space
            if (!ValidVehicleParkingPosition(m_xParkedVehicle.m_xVehicle))
            {
                Unpark();
                m_xMarker.SetColor(colorAvailable);
            }

            return;
        }

        if (xVehicle != null)
        {
            bool validVehicleSize = true;
            bool validVehiclePosition = true;
            validVehiclePosition = ValidVehicleParkingPosition(xVehicle);

            if (validVehiclePosition)
            {
                // Parking happens only once the vehicle is both correctly placed and still.
                if (xVehicle.m_bStill)
                {
                    Park(xVehicle.m_xGameVehicle);
                    return;
                }
            }
            else
            {
                validVehicleSize = false;
            }

            m_xMarker.SetColor(validVehicleSize ? colorValidPosition : colorNotValidPosition);
        }
        else
        {
            m_xMarker.SetColor(colorAvailable);
        }
    }

    public void UpdateAllMarkers()
    {
        if (m_xParking == null)
            return;
        foreach(ParkingSpace parkingSpace in m_xParking.m_axParkingSpace)
        {
            parkingSpace.UpdateMarker();
        }
    }

    void Awake()
    {
        // Bounds are world-space and axis-aligned, fixed at Awake, so moving or rotating the space
        // later does not update them.
        m_xBounds = new Bounds(transform.position, GetAreaSize(5.0f, transform.rotation.eulerAngles.y));
    }

    void Start()
    {
        TSaveLoadManager.Register(this);
    }

    void Update()
    {
        // Check for parked AI vehicles and if their parking has become invalid, then unassign that
        if ((m_xParking.Usage == EParkingUsage.AI || m_xParking.Usage == EParkingUsage.AIReturn) &&
            m_xParkedVehicle != null && m_xParkedVehicle.m_eStatus != EVehicleStatus.Parked &&
            m_xParkedVehicle.m_xVehicle.m_xParkingPosition != null &&
            (m_xParkedVehicle.m_xTask.m_xFlightTask == null || m_xParkedVehicle.m_xTask.m_xFlightTask.m_xParkingSpace != this))
        {
            // Vehicle off its original parking space
            // Automatically assign the parking status to outside
            if (!ValidVehicleParkingPosition(m_xParkedVehicle.m_xVehicle))
            {
                // Unpark overwrites the status, so it is saved and restored to keep what the
                // vehicle was doing.
                TVehicle xVehicle = m_xParkedVehicle;
                EVehicleStatus status = xVehicle.m_eStatus;
                Unpark();
                xVehicle.m_eStatus = status;
            }
        }

        // If we are not controlling a vehicle there is not much reason to show the parking spaces either
        if (Vehicle.m_xActiveVehicle == null)
        {
            HideArea();
            return;
        }

        // If we have a vehicle which is not landing aka we have controlled it away from the parking we unpark
        if (m_xParking.Usage == EParkingUsage.User &&
            Vehicle.m_xActiveVehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Parked &&
            Vehicle.m_xActiveVehicle.m_xGameVehicle.m_xParkingSpace == this && !Vehicle.m_xActiveVehicle.m_bStill)
        {
            Unpark();
            HideArea();
            return;
        }

        // We're going to need to decide on the following factors now about showing parking spaces

        if (m_xParking.Usage != EParkingUsage.User && m_xParking.Usage != EParkingUsage.GasStation &&
            m_xParking.Usage != EParkingUsage.Service)
        {
            return;
        }

        // - Vehicle Size and Parking Type
        int sizeDiff = Size - Vehicle.m_xActiveVehicle.m_xGameVehicle.VehicleSize;
        if (sizeDiff != 0 && sizeDiff != 10 && sizeDiff != 5)
        {
            HideArea();
            return;
        }

        // - Distance
        float distance = (Vehicle.m_xActiveVehicle.transform.position - transform.position).magnitude;
        // Show within 50, hide beyond 90; the gap keeps the marker from flickering.
        if (distance < 50.0f) { ShowArea(); }
        if (distance > 90.0f) { HideArea(); }

        // - Landing on Parked/Non Parked Space and Validity for Landing
        if (Vehicle.m_xActiveVehicle.m_xGameVehicle.m_eStatus == EVehicleStatus.Parked &&
            Vehicle.m_xActiveVehicle.m_xGameVehicle.m_xParkingSpace != this)
        {
            // Vehicle parked but not on this space, update this space without it
            UpdateMarker();
        }
        else
        {
            // Only a vehicle within 5 units is considered for parking on this space.
            if (distance < 5.0f)
            {
                // Vehicle parked on this space or the vehicle is controlled and hovering above
                UpdateMarker(Vehicle.m_xActiveVehicle);
            }
            else
            {
                UpdateMarker();
            }
        }
    }

    public void LoadData(ParkingSpaceData parkingSpaceData)
    {
        // these data can be loaded already at this point, since they don't depend on other game objects
        m_xLinkId.m_sType = GetType().ToString();
        m_xLinkId.m_sId = parkingSpaceData.guid;
        m_bReserved = parkingSpaceData.reserved;
        m_iCollision = parkingSpaceData.collision;
        if (parkingSpaceData.markerVisible)
        {
            ShowArea();
        }
        else
        {
            HideArea();
        }
    }

    /// <summary>
    /// Runs after LoadData, once every saved object exists, so the vehicle guid can be resolved.
    /// </summary>
    public void LinkData(TGameState gameState, ParkingSpaceData parkingSpaceData)
    {
        // linked objects can be resolved only after all game objects have been created
        Vehicle parkedVehicle = gameState.GetItemForGuid<Vehicle>(parkingSpaceData.parkedVehicleGuid, null);
        if (parkedVehicle != null)
        {
            m_xParkedVehicle = parkedVehicle.m_xGameVehicle;
        }
        UpdateMarker(m_xParkedVehicle != null ? m_xParkedVehicle.m_xVehicle : null);
    }

    public ParkingSpaceData GetSaveData()
    {
        ParkingSpaceData parkingSpaceData;
        parkingSpaceData = new ParkingSpaceData();
        parkingSpaceData.version = 0;
        parkingSpaceData.guid = m_xLinkId.m_sId;
        parkingSpaceData.reserved = m_bReserved;
        if (m_xParkedVehicle != null) {
            // The vehicle's link id is stored, which LinkData resolves later.
            parkingSpaceData.parkedVehicleGuid = m_xParkedVehicle.m_xVehicle.m_xLinkId.m_sId;
        }
        parkingSpaceData.markerVisible = (m_xMarker != null);
        parkingSpaceData.collision = m_iCollision;
        return parkingSpaceData;
    }
}

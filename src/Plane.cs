/*
 * Drives an airport plane: it picks a livery from its child PlaneTexture components, plays
 * scripted landing and takeoff motions, carries a towing vehicle on its front wheels, and saves
 * and restores itself. Land and TakeOff only record a base local pose, a start time from the game
 * clock and the animation kind. Update then samples the matching keyframe tables each frame until
 * the fixed duration passes, and hides the model when a takeoff ends. Initialize caches the
 * transform, AI vehicle, front-wheel node and renderers once; Awake calls it, and TakeOff and
 * Update depend on it having run. Restoring goes through LoadData and then LinkData, which turns
 * stored guids back into references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Plane : MonoBehaviourLink
{
	// Set from internal
	[HideInInspector] public Vehicle						m_xAttachedCarrier = null;
	[HideInInspector] public AIVehicle						m_xAIVehicle = null;
    /// <summary>
    /// Found by name in Initialize; when it is null, AttachVehicle does nothing.
    /// </summary>
    [HideInInspector] public Transform						m_xFrontWheels = null;
	
	// Linked data
	[HideInInspector] public string							m_sSourceGuid = null;
	
	// Game Data
	public string Name = string.Empty;
	public bool Cargo;
    public EPlaneSize PlaneSize = EPlaneSize.Medium;
   
	public bool Passengers = true;
    public int PassengersCapacity = 100;
    public Vector2 Pay = new Vector2(8000, 12000);


    /// <summary>
    /// LinkData restores it from its guid, and GetSaveData saves it by guid.
    /// </summary>
    [HideInInspector] public TFlight currentFlight;

    // Local stuff
    private bool initialized = false;
    public EPlaneAnimation PlaneAnimation { get { return planeAnimation; } }
    /// <summary>
    /// Both animations run for a fixed span of game time in seconds; Update divides the elapsed
    /// time by this value to get the normalized position along the keyframe tables.
    /// </summary>
    private const float TAKEOFF_TIME_S = 20.0f;
    private const float LANDING_TIME_S = 20.0f;
    /// <summary>
    /// Read from MainGame.me.Game.Time rather than real time, so the animation follows the game
    /// clock and is saved with the plane.
    /// </summary>
    private DateTime animationStartTime;
    /// <summary>
    /// Local pose captured when an animation starts; each frame's keyframe offset is applied
    /// relative to it.
    /// </summary>
    private Vector3 animationBasePosition = Vector3.zero;
    private Quaternion animationBaseRotation = Quaternion.identity;
    private EPlaneAnimation planeAnimation = EPlaneAnimation.None;

    private Transform localTransform;
    private Renderer[] renderers;
    /// <summary>
    /// Kept separately from the renderers themselves so that a hidden plane stays hidden after a
    /// save and reload.
    /// </summary>
    private bool renderersEnabled = true;

    #region Takeoff / landing position and rotation data

    /// <summary>
    /// Keyframe tables, sampled by normalized time through Ralleno.ValueGraph.floatFromGraph.
    /// Takeoff tables hold 24 entries each and landing tables 26. Within one animation, the Y, Z
    /// and X-rotation tables are read at the same time value: Y and Z as offsets along the plane's
    /// local up and forward axes, and X-rotation as a pitch in degrees.
    /// </summary>
    private static readonly float[] TAKEOFF_POSITION_Y = new float[] {
         0f,        0f,       0f,        0f,        0f,        0f,        0f,        0f,          0f,        0f,          0f,        0f,        0f,        0f,          0f,      7.58677f,  38.86959f, 106.63206f, 223.65889f, 402.73376f, 697.61921f, 1067.7005f, 1384.19061f, 1518.3f
    };

    private static readonly float[] TAKEOFF_POSITION_Z = new float[] {
          0f,  0.15625f,  1.25f,  4.21875f,  10f,  21.19583f,  38.93175f,  61.93045f,  88.915f,  118.6075f,  149.7325f,  187.2025f,  235.5075f,  292.726f,  393.8625f,  531.086f,  672.00797f,  825.70702f,  1039.59497f, 1370.02881f, 1838.04907f, 2338.95996f, 2768.36987f, 3168.1123f
    };

    private static readonly float[] TAKEOFF_ROTATION_X = new float[] {
        0f,        0f,       0f,        0f,        0f,        0f,        0f,       0f,         0f,        0f,         0f,       0f,       0f,       -7.5333f,   -15.038f,   -21.521f,   -29.072f,    -36.568f,    -39.965f,    -31.457f,     -27.406f,    -34.329f,      -25.492f,     -20.551f
    };

    /// <summary>
    /// The landing tables end at zero height, zero forward offset and zero pitch, so the final
    /// frame puts the plane exactly on the base pose captured in Land.
    /// </summary>
    private static readonly float[] LANDING_POSITION_Y = new float[] {
        1500f,   1357.78f,   1220.29f,   1087.95f,   961.169f,  840.352f,  725.915f,  618.267f,   517.822f,  424.99f,   340.184f,  263.813f,  196.29f,   138.027f,  89.4346f,  50.9241f,  22.9072f,  5.79537f,   0f,       0f,      0f,      0f,     0f,     0f,     0f,     0f
    };

    private static readonly float[] LANDING_POSITION_Z = new float[] {
        -3000f, -2980.5f,  -2924.8f, -2836.9f, -2720.8f, -2580.6f, -2420.1f, -2243.6f,  -2054.9f, -1858.1f, -1657.1f, -1456.2f, -1259.1f, -1070f,   -892.92f, -731.78f, -571.06f, -469.29f,  -369.41f,  -305.85f, -236.32f, -166.55f, -102.29f, -49.293f, -13.28f, 0f
    };

    private static readonly float[] LANDING_ROTATION_X = new float[] {
        3.3461f,      10f,       9.71971f,   8.92463f,  7.68339f,  6.06464f,  4.137f,     1.96912f, -0.3703f, -2.8127f, -5.2895f, -7.7319f, -10.071f, -12.239f, -14.166f, -15.785f, -17.026f, -17.822f,  -18.102f,  -13.409f,     -4.6931f, 0f,        0f,         0f,       0f,      0f
    };

    #endregion

    /// <summary>
    /// Chooses a livery for the given flight. PlaneTexture children (inactive ones included) that
    /// match both the flight's agency and its flight type come first. Those with no agency and the
    /// same type are the fallback. One of the candidates is then activated.
    /// </summary>
    public void SetupTexture(TFlight xFlight)
    {
        // Find agency texture
        PlaneTexture[] aTextures = GetComponentsInChildren<PlaneTexture>(true);

        List<PlaneTexture> planeTextures = new List<PlaneTexture>();
        foreach (PlaneTexture xTexture in aTextures)
        {
            if (xTexture.Agency == xFlight.m_xAgency && xTexture.FlightType == xFlight.m_eType)
            {
                planeTextures.Add(xTexture);
            }
        }

        // The fallback runs only when no agency-specific livery matched, so generic and specific
        // liveries are never mixed in one candidate list.
        if (planeTextures.Count == 0)
        {
            // Nothing found. Search for generic one
            foreach (PlaneTexture xTexture in aTextures)
            {
                if (xTexture.Agency == null && xTexture.FlightType == xFlight.m_eType)
                {
                    planeTextures.Add(xTexture);
                }
            }
        }

        // With no candidate at all, the plane keeps whatever textures it already has.
        if (planeTextures.Count == 0)
            return;

        // Select random cloth
        eMisc.Random(planeTextures).Activate(this);
    }

    /// <summary>
    /// Starts the landing approach for a flight. The flight's target is set to the gate even while
    /// another animation is running, but the pose and timer are reset only when the plane is idle.
    /// </summary>
    public void Land(TFlight xFlight)
    {
        // Makes sure localTransform and renderers are cached before they are used below, whichever
        // of Awake or Land runs first.
        Initialize();

        xFlight.m_eTarget = EPlaneTarget.Gate;

        if (planeAnimation == EPlaneAnimation.None)
        {
            // Align perfectly between airstrip start position and flight rotation (for takeoff precision)
            localTransform.eulerAngles = xFlight.m_xAirstrip.transform.eulerAngles;
            // Places the plane 10.4 units behind the airstrip origin along its forward axis; since
            // the landing tables end at zero offset, this is also where the landing finishes.
            localTransform.position = xFlight.m_xAirstrip.transform.position - xFlight.m_xAirstrip.transform.transform.forward * 10.4f;

            // The base pose is captured after the alignment, so the landing offsets are measured
            // from that runway point.
            animationBasePosition = localTransform.localPosition;
            animationBaseRotation = localTransform.localRotation;
            animationStartTime = MainGame.me.Game.Time;
            planeAnimation = EPlaneAnimation.Landing;

            // Re-show plane
            if (renderers != null)
            {
                // Undoes the hiding done at the end of a takeoff, so a plane used again for a
                // landing becomes visible.
                for (int i = 0; i < renderers.Length; i++)
                    renderers[i].enabled = true; ;
            }
            renderersEnabled = true;
        }
    }

    /// <summary>
    /// Starts the takeoff from wherever the plane stands now and has no effect while another
    /// animation is running. It does not call Initialize itself, so localTransform must already be
    /// cached.
    /// </summary>
    public void TakeOff(TFlight xFlight)
    {
        if(planeAnimation == EPlaneAnimation.None)
        {
            animationBasePosition = localTransform.localPosition;
            animationBaseRotation = localTransform.localRotation;
            animationStartTime = MainGame.me.Game.Time;
            planeAnimation = EPlaneAnimation.Takeoff;
        }
    }

    /// <summary>
    /// Forwards a destination to the attached AIVehicle with both off-path flags cleared; a plane
    /// without an AIVehicle ignores the call.
    /// </summary>
    public void Navigate(Vector3 vTarget)
	{
		if(m_xAIVehicle == null)
			return;

		TRoadNavigationSettings xSettings = new TRoadNavigationSettings();
		xSettings.m_bMakeStartOffNavigationPath = false;
		xSettings.m_bMakeEndOffNavigationPath = false;
		m_xAIVehicle.NavigateTo(vTarget, xSettings);	
	}
	
	/// <summary>
	/// Removes the plane and its AIVehicle from the save/load registry before destroying the game
	/// object.
	/// </summary>
	public void Delete()
	{
		TSaveLoadManager.Unregister(this);
		if(m_xAIVehicle != null)
			TSaveLoadManager.Unregister(m_xAIVehicle);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Immobilizes the carrier and parents it to the front-wheel node so that it moves with the
	/// plane; a plane without that node cannot take a carrier.
	/// </summary>
	public void AttachVehicle(Vehicle xCarrier)
	{
		if(m_xFrontWheels == null)
			return;
			
		xCarrier.Immobilize(true);
		xCarrier.transform.SetParent(m_xFrontWheels);
		m_xAttachedCarrier = xCarrier;
	}
	
	/// <summary>
	/// Re-parents the attached carrier under VehicleManager and forgets it; with no carrier
	/// attached, nothing happens.
	/// </summary>
	public void Detachvehicle()
	{
	    if(m_xAttachedCarrier == null)
	        return;
	        
		m_xAttachedCarrier.Immobilize(true);
		m_xAttachedCarrier.transform.SetParent(VehicleManager.me.transform);
        m_xAttachedCarrier = null;
	}
	
	#region Unity Events
    /// <summary>
    /// The body runs once per instance; the flag makes the repeated calls from Awake, Land and
    /// LoadData harmless.
    /// </summary>
    private void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

		localTransform = transform;
		m_xAIVehicle = GetComponent<AIVehicle>();
        m_xFrontWheels = transform.FindDeepChild("FrontWheels");
        renderers = GetComponentsInChildren<Renderer>();

        // Visual Warning
        if (m_xFrontWheels == null)
            Debug.LogWarning("Plane " + name + " front wheels not found. Plane is not viable for AirplaneCarrier", this);
    }
    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Registers the plane for saving and adds a collision-avoidance helper using the plane brake
    /// and stop distances. It gives that helper to both the plane and the AIVehicle's game-side
    /// object, and copies the plane's link id to the AIVehicle so the two share one id.
    /// </summary>
    void Start ()
	{
		TSaveLoadManager.Register(this);
        VehicleCollisionAvoidanceHelper helper = VehicleCollisionAvoidance.AddHelper(transform, VehicleCollisionAvoidance.AIType.Plane, VehicleCollisionAvoidance.me.planeBrakeDistance, VehicleCollisionAvoidance.me.planeStopDistance);
        helper.parentPlane = this;

        if (m_xAIVehicle != null)
			m_xAIVehicle.m_xGameAIVehicle.m_xHelper = helper;
		
		// Link AI/base to match id
		if(m_xAIVehicle != null)
			m_xAIVehicle.m_xLinkId.m_sId = m_xLinkId.m_sId;
	}
	
	void OnDestroy()
	{
		TSaveLoadManager.Unregister(this);
	}
	
	/// <summary>
	/// Advances an active landing or takeoff from the elapsed game time; with no animation it does
	/// nothing.
	/// </summary>
	void Update ()
	{
        if (planeAnimation != EPlaneAnimation.None)
        {
            // Update animation
            TimeSpan deltaTime = MainGame.me.Game.Time - animationStartTime;
            // The takeoff tables and duration are the default; a landing swaps all four below.
            double time = TAKEOFF_TIME_S;
            float[] yArray = TAKEOFF_POSITION_Y;
            float[] zArray = TAKEOFF_POSITION_Z;
            float[] rxArray = TAKEOFF_ROTATION_X;

            // Pick landing data, if preferable
            if(planeAnimation == EPlaneAnimation.Landing)
            {
                // Landing uses its own 26-entry tables but the same normalized time, so the longer
                // tables are spread over the same 0 to 1 range.
                time = LANDING_TIME_S;
                yArray = LANDING_POSITION_Y;
                zArray = LANDING_POSITION_Z;
                rxArray = LANDING_ROTATION_X;
            }

            // Once the duration is reached, the last keyframe is applied exactly and the state
            // returns to None, so that TakeOff or Land can start a new animation.
            if (deltaTime.TotalSeconds >= time)
            {
                // Animation over, position at last frame
                Vector3 localPosition = new Vector3(0, yArray[yArray.Length - 1], zArray[zArray.Length - 1]);
                // The offset is turned by the base rotation so it follows the plane's heading
                // instead of the parent's axes.
                localPosition = animationBaseRotation * localPosition;
                Quaternion localRotation = Quaternion.Euler(rxArray[rxArray.Length - 1], 0.0f, 0.0f);
                localTransform.localPosition = animationBasePosition + localPosition;
                localTransform.localRotation = animationBaseRotation * localRotation;

                // Disable renderers after takeoff
                if (planeAnimation == EPlaneAnimation.Takeoff)
                {
                    // Only a finished takeoff hides the model; a finished landing leaves it
                    // visible.
                    if (renderers != null)
                    {
                        for (int i = 0; i < renderers.Length; i++)
                            renderers[i].enabled = false;;
                    }
                    renderersEnabled = false;
                }

                planeAnimation = EPlaneAnimation.None;
            }
            else
            {
                // Calculate position
                float f = (float)(deltaTime.TotalSeconds / time);
                // Example: 10 s into a takeoff, f is 10 / 20 = 0.5, and all three tables are
                // sampled at that same point. Here f stays below 1 because the end case is handled
                // above.
                Vector3 localPosition = new Vector3(0, Ralleno.ValueGraph.floatFromGraph(f, yArray), Ralleno.ValueGraph.floatFromGraph(f, zArray));
                localPosition = animationBaseRotation * localPosition;
                Quaternion localRotation = Quaternion.Euler(Ralleno.ValueGraph.floatFromGraph(f, rxArray), 0.0f, 0.0f);
                localTransform.localPosition = animationBasePosition + localPosition;
                // The table pitch is multiplied after the base rotation, so it turns the plane
                // about its own local X axis.
                localTransform.localRotation = animationBaseRotation * localRotation;
            }
        }
    }
	#endregion
	
	#region Load/Save 
	/// <summary>
	/// Restores the state written by GetSaveData; references to other objects are restored
	/// afterwards in LinkData.
	/// </summary>
	public void	LoadData(PlaneData planeData)
	{
        Initialize();

        m_sSourceGuid = planeData.sourceGuid;

		m_xLinkId.m_sType = GetType().ToString();
		m_xLinkId.m_sId = planeData.guid;
		gameObject.SetActive(planeData.active);
        transform.localPosition = new Vector3(planeData.posX, planeData.posY, planeData.posZ);
        transform.localRotation = new Quaternion(planeData.qtX, planeData.qtY, planeData.qtZ, planeData.qtW);

        animationStartTime = planeData.animationStartTime;
        // The animation kind is stored as its enum name and parsed back, with None as the fallback
        // value.
        planeAnimation = TSaveLoadManager.GetEnum(planeData.planeAnimation, EPlaneAnimation.None);
        animationBasePosition = new Vector3(planeData.animationBasePositionX, planeData.animationBasePositionY, planeData.animationBasePositionZ);
        animationBaseRotation = new Quaternion(planeData.animationBaseRotationX, planeData.animationBaseRotationY, planeData.animationBaseRotationZ, planeData.animationBaseRotationW);
        renderersEnabled = planeData.renderersEnabled;

        // Only hiding is reapplied; when the saved flag is true, the renderers are left as they
        // are.
        if (!renderersEnabled)
        {
            if (renderers != null)
            {
                for (int i = 0; i < renderers.Length; i++)
                    renderers[i].enabled = false;
            }
        }

        // The AIVehicle gets its own data and the plane's guid, matching the id link that Start
        // sets.
        if (m_xAIVehicle != null)
		{
			m_xAIVehicle.LoadData(planeData.aiVehicle);
			m_xAIVehicle.m_xLinkId.m_sId = planeData.guid;
		}
	}
	
	/// <summary>
	/// Turns saved guids back into the carrier, the AIVehicle's links and the current flight
	/// through the game state's lookup.
	/// </summary>
	public void	LinkData(TGameState gameState, PlaneData planeData)
	{
		m_xAttachedCarrier = gameState.GetItemForGuid<Vehicle>(planeData.attachedVehicleGuid);
		
		
		if(m_xAIVehicle != null)
			m_xAIVehicle.LinkData(gameState, planeData.aiVehicle);
		
		currentFlight = gameState.GetItemForGuid<TFlight>(planeData.currentFlightGuid);
	}
	
	/// <summary>
	/// Builds a flat snapshot in which position, rotation and the animation base pose are split
	/// into separate float fields.
	/// </summary>
	public PlaneData GetSaveData()
	{
		PlaneData planeData = new PlaneData();
		
		planeData.version = 0;
		planeData.sourceGuid = m_sSourceGuid;
		planeData.guid = m_xLinkId.m_sId;
		planeData.active = gameObject.activeSelf;
		Vector3 p = transform.localPosition;
		planeData.posX = p.x;
		planeData.posY = p.y;
		planeData.posZ = p.z;
		Quaternion q = transform.localRotation;
		planeData.qtX = q.x;
		planeData.qtY = q.y;
		planeData.qtZ = q.z;
		planeData.qtW = q.w;

		planeData.animationStartTime = animationStartTime;
		planeData.planeAnimation = planeAnimation.ToString();
		planeData.animationBasePositionX = animationBasePosition.x;
        planeData.animationBasePositionY = animationBasePosition.y;
        planeData.animationBasePositionZ = animationBasePosition.z;
		planeData.animationBaseRotationX = animationBaseRotation.x;
		planeData.animationBaseRotationY = animationBaseRotation.y;
		planeData.animationBaseRotationZ = animationBaseRotation.z;
        planeData.animationBaseRotationW = animationBaseRotation.w;
        planeData.renderersEnabled = renderersEnabled;

        // The carrier and flight guids stay unset when there is no carrier or no flight.
        if (m_xAttachedCarrier != null)
			planeData.attachedVehicleGuid = m_xAttachedCarrier.m_xLinkId.m_sId;
		
		if(m_xAIVehicle != null)
		{
			planeData.aiVehicle = m_xAIVehicle.GetSaveData();
		}
		else
		{
			// A plane without an AIVehicle still writes an AI record, marked as not existing, so
			// the saved data always contains one.
			planeData.aiVehicle = new AIVehicleData();
			planeData.aiVehicle.version = 0;
			planeData.aiVehicle.exists = false;
		}
		
		if(currentFlight != null)
			planeData.currentFlightGuid = currentFlight.m_xLinkId.m_sId;
		return planeData;
	}
	#endregion
}

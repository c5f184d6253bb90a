/*
 * Unity component that wraps a TAIVehicle: it passes navigation requests on, advances it each
 * frame with the game's delta time, and spins and steers wheel visuals from its speed and
 * steering. It also keeps a list of vehicles blocking this one, with a blocked flag and a start
 * time. Start caches the wheels and the Vehicle, takes the length from the axle transforms,
 * records trailer offsets, copies the Vehicle's link id and registers with TSaveLoadManager;
 * OnDestroy unregisters it. Loading has two steps: LoadData restores values, then LinkData
 * resolves saved guids into objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIVehicle : MonoBehaviourLink
{
	/// <summary>
	/// The rigidbody, anchor and attached transforms are set in the inspector. InitializeTrailers
	/// fills the hidden fields, storing offsets in the vehicle's local rotation frame.
	/// </summary>
	[Serializable]
	public class Trailer
	{
		public Rigidbody rigidbody;

		public Transform anchorTransform;

		public Transform[] attachedTransforms;

		[HideInInspector]
		public GameObject gameObject;

		[HideInInspector]
		public Transform transform;

		[HideInInspector]
		public Vector3 anchorOffset;

		[HideInInspector]
		public Vector3[] attachedOffsets;
	}

	public float TopSpeed = 60f;

	public float MinDriveSpeed = 20f;

	public float MaxLookAheadDistance = 100f;

	public float PathEndStoppingDistance = 50f;

	public float TopSpeedAccelerationTime = 10f;

	public float BrakeTime = 5f;

	public float MinTurningRadius = 3f;

	public RoadNavigation Navigation;

	public Transform AxisFront;

	public Transform AxisRear;

	public Trailer[] Trailers;

	public bool drawNavigationPathDebug;

	[HideInInspector]
	public float m_fVehicleLength;

	[HideInInspector]
	public TAIVehicle m_xGameAIVehicle = new TAIVehicle();

	/// <summary>
	/// AddBlocker does not check for duplicates, and List.Remove takes out one entry, so a blocker
	/// added twice needs two RemoveBlocker calls.
	/// </summary>
	[HideInInspector]
	public List<AIVehicle> m_axAIVehicleBlockedBy = new List<AIVehicle>();

	[HideInInspector]
	public bool m_bBlocked;

	[HideInInspector]
	public DateTime m_xTimeBlockedStart;

	[HideInInspector]
	public AIWheel[] m_axWheel;

	[HideInInspector]
	public Vehicle m_xVehicle;

	[HideInInspector]
	public ActionArea m_xActionArea;

	/// <summary>
	/// Set by LoadData. Once set, Start keeps the loaded vehicle length and InitializeTrailers does
	/// nothing.
	/// </summary>
	private bool loaded;

	public void AddBlocker(AIVehicle xBlocker)
	{
		// The start time is taken only when the vehicle goes from unblocked to blocked, so later
		// blockers keep the first time.
		if (!m_bBlocked)
		{
			m_bBlocked = true;
			m_xTimeBlockedStart = MainGame.me.Game.Time;
		}
		m_axAIVehicleBlockedBy.Add(xBlocker);
	}

	public void RemoveBlocker(AIVehicle xBlocker)
	{
		m_axAIVehicleBlockedBy.Remove(xBlocker);
		m_bBlocked = m_axAIVehicleBlockedBy.Count > 0;
	}

	public bool NavigateTo(Vector3 vPos, TRoadNavigationSettings xSettings)
	{
		// A navigation given in the settings takes precedence over this component's own
		// Navigation.
		RoadNavigation roadNavigation = ((xSettings.m_xRoadNavigation != null) ? xSettings.m_xRoadNavigation : Navigation);
		bool result = m_xGameAIVehicle.NavigateTo(this, roadNavigation, transform.position, vPos, xSettings);
		if (result)
		{
			NavigationStart();
		}
		return result;
	}

	public bool NavigateToAdd(Vector3 vPos, TRoadNavigationSettings xSettings)
	{
		RoadNavigation xRoadNavigation = ((xSettings.m_xRoadNavigation != null) ? xSettings.m_xRoadNavigation : Navigation);
		// Unlike NavigateTo, this call passes neither this component nor the current position.
		bool result = m_xGameAIVehicle.NavigateToAdd(xRoadNavigation, vPos, xSettings);
		if (result)
		{
			NavigationStart();
		}
		return result;
	}

	public void NavigationStart()
	{
		if (m_xVehicle != null)
		{
			m_xVehicle.EnableAI(true);
		}
		m_xGameAIVehicle.NavigationStart();
	}

	public void InitializeTrailers()
	{
		if (loaded)
		{
			return;
		}
		if (Trailers != null)
		{
			// The inverse rotation turns world-space offsets into the vehicle's local frame, so
			// the offsets do not depend on how the vehicle faced at this moment.
			Quaternion qToLocal = Quaternion.Inverse(transform.rotation);
			for (int i = 0; i < Trailers.Length; i++)
			{
				Trailers[i].gameObject = Trailers[i].rigidbody.gameObject;
				Trailers[i].transform = Trailers[i].rigidbody.transform;
				// Each offset runs from the anchor to the trailer body: the rigidbody position
				// minus the anchor position.
				Trailers[i].anchorOffset = Trailers[i].rigidbody.transform.position - Trailers[i].anchorTransform.position;
				Trailers[i].anchorOffset = qToLocal * Trailers[i].anchorOffset;
				if (Trailers[i].attachedTransforms != null)
				{
					Trailers[i].attachedOffsets = new Vector3[Trailers[i].attachedTransforms.Length];
					for (int j = 0; j < Trailers[i].attachedTransforms.Length; j++)
					{
						Trailers[i].attachedOffsets[j] = Trailers[i].rigidbody.transform.position - Trailers[i].attachedTransforms[j].position;
						Trailers[i].attachedOffsets[j] = qToLocal * Trailers[i].attachedOffsets[j];
					}
				}
			}
		}
	}

	private void Start()
	{
		m_axWheel = GetComponentsInChildren<AIWheel>();
		m_xVehicle = GetComponent<Vehicle>();
		if (!loaded && AxisFront != null && AxisRear != null)
		{
			// Length is the front axle's local z minus the rear axle's; front at 2 and rear at
			// -1.5 give 3.5.
			m_fVehicleLength = (-AxisRear.transform.localPosition.z + AxisFront.transform.localPosition.z);
		}
		InitializeTrailers();
		if (m_xVehicle != null)
		{
			// Using the Vehicle's id makes saved guids for this component match those of its
			// Vehicle.
			m_xLinkId.m_sId = m_xVehicle.m_xLinkId.m_sId;
		}
		TSaveLoadManager.Register(this);
	}

	private void OnDestroy()
	{
		TSaveLoadManager.Unregister(this);
	}

	public void Obstacle(bool bObstacle)
	{
		m_xGameAIVehicle.Obstacle(bObstacle);
	}

	private void Update()
	{
		// Nothing moves until TAIVehicle is valid, and nothing moves once it is done.
		if (!m_xGameAIVehicle.m_bValid || m_xGameAIVehicle.m_bDone)
		{
			return;
		}
		float fDeltaTime = MainGame.me.Game.GetDeltaTime;
		m_xGameAIVehicle.Update(fDeltaTime);
		foreach (AIWheel xAIWheel in m_axWheel)
		{
			// Speed times eMath.fKmh2ms times dt gives the distance for this frame; dividing by
			// the radius gives radians, and Rad2Deg turns them into degrees. A distance of 0.5 on
			// a radius of 0.5 gives 1 rad, about 57.3 degrees.
			float fSpin = m_xGameAIVehicle.m_fSpeed * eMath.fKmh2ms * fDeltaTime * Mathf.Rad2Deg / xAIWheel.Radius;
			// A zero radius would divide by zero, so such wheels never build up rotation.
			if (xAIWheel.Radius != 0f)
			{
				xAIWheel.m_fRotation += (m_xGameAIVehicle.m_bReverse ? -fSpin : fSpin);
			}
			// A NaN rotation ends the whole update, so later AIWheels and the Vehicle's wheels are
			// not posed this frame.
			if (float.IsNaN(xAIWheel.m_fRotation))
			{
				return;
			}
			// Pitch is the rolled angle. Yaw is the negative steering times SteeringFactor, so a
			// factor of 0 keeps a wheel pointing straight.
			xAIWheel.transform.localEulerAngles = new Vector3(xAIWheel.m_fRotation, -m_xGameAIVehicle.m_fSteering * xAIWheel.SteeringFactor, 0f);
		}
		if (m_xVehicle == null)
		{
			return;
		}
		foreach (Wheel xWheel in m_xVehicle.m_axWheel)
		{
			// Only wheels with a child and a wheel collider turn; the first child gets the angles.
			// This spin does not use m_bReverse.
			if (xWheel.transform.childCount != 0 && xWheel.m_xWheelCollider != null)
			{
				Transform child = xWheel.transform.GetChild(0);
				xWheel.m_fRotation += m_xGameAIVehicle.m_fSpeed * eMath.fKmh2ms * fDeltaTime * Mathf.Rad2Deg / xWheel.m_xWheelCollider.radius;
				child.transform.localEulerAngles = new Vector3(xWheel.m_fRotation, -m_xGameAIVehicle.m_fSteering * xWheel.SteeringFactor, 0f);
			}
		}
	}

	public void LoadData(AIVehicleData aiVehicleData)
	{
		// Data with exists false leaves every current value unchanged.
		if (aiVehicleData.exists)
		{
			TopSpeed = aiVehicleData.topSpeed;
			MinDriveSpeed = aiVehicleData.minDriveSpeed;
			MaxLookAheadDistance = aiVehicleData.maxLookAheadDistance;
			PathEndStoppingDistance = aiVehicleData.pathEndStoppingDistance;
			TopSpeedAccelerationTime = aiVehicleData.topSpeedAccelerationTime;
			BrakeTime = aiVehicleData.brakeTime;
			MinTurningRadius = aiVehicleData.minTurningRadius;
			m_fVehicleLength = aiVehicleData.vehicleLength;
			m_xGameAIVehicle.LoadData(aiVehicleData.gameAIVehicle);
			// The loaded TAIVehicle is given this component back as its owner.
			m_xGameAIVehicle.m_xAIVehicle = this;
			m_bBlocked = aiVehicleData.blocked;
			m_xTimeBlockedStart = aiVehicleData.timeBlockedStart;
			loaded = true;
		}
	}

	public void LinkData(TGameState gameState, AIVehicleData aiVehicleData)
	{
		if (!aiVehicleData.exists)
		{
			return;
		}
		m_xGameAIVehicle.LinkData(gameState, aiVehicleData.gameAIVehicle);
		// The list is rebuilt from the saved guids, and any guid that does not resolve to an
		// AIVehicle is dropped.
		m_axAIVehicleBlockedBy.Clear();
		if (aiVehicleData.aiVehicleBlockedByGuids != null)
		{
			for (int i = 0; i < aiVehicleData.aiVehicleBlockedByGuids.Count; i++)
			{
				AIVehicle xBlocker = gameState.GetItemForGuid<AIVehicle>(aiVehicleData.aiVehicleBlockedByGuids[i]);
				if (xBlocker != null)
				{
					m_axAIVehicleBlockedBy.Add(xBlocker);
				}
			}
		}
		m_xActionArea = gameState.GetItemForGuid<ActionArea>(aiVehicleData.actionAreaGuid);
	}

	public AIVehicleData GetSaveData()
	{
		AIVehicleData aiVehicleData = new AIVehicleData();
		aiVehicleData.version = 0;
		aiVehicleData.exists = true;
		aiVehicleData.topSpeed = TopSpeed;
		aiVehicleData.minDriveSpeed = MinDriveSpeed;
		aiVehicleData.maxLookAheadDistance = MaxLookAheadDistance;
		aiVehicleData.pathEndStoppingDistance = PathEndStoppingDistance;
		aiVehicleData.topSpeedAccelerationTime = TopSpeedAccelerationTime;
		aiVehicleData.brakeTime = BrakeTime;
		aiVehicleData.minTurningRadius = MinTurningRadius;
		aiVehicleData.vehicleLength = m_fVehicleLength;
		aiVehicleData.gameAIVehicle = m_xGameAIVehicle.GetSaveData();
		aiVehicleData.aiVehicleBlockedByGuids = new List<string>();
		if (m_axAIVehicleBlockedBy != null)
		{
			for (int i = 0; i < m_axAIVehicleBlockedBy.Count; i++)
			{
				// Blockers are saved by their link ids, which LinkData turns back into objects.
				aiVehicleData.aiVehicleBlockedByGuids.Add(m_axAIVehicleBlockedBy[i].m_xLinkId.m_sId);
			}
		}
		aiVehicleData.blocked = m_bBlocked;
		aiVehicleData.timeBlockedStart = m_xTimeBlockedStart;
		// With no action area set, actionAreaGuid keeps its default value.
		if (m_xActionArea != null)
		{
			aiVehicleData.actionAreaGuid = m_xActionArea.m_xLinkId.m_sId;
		}
		return aiVehicleData;
	}
}

/*
 * Drives a player-controlled boarding bridge in a Unity scene. Each frame it reads four input
 * axes, writes them into the TSkyBridge game state, lets that state advance, then pushes its
 * outputs into SkeletonModifier joints. StartSkyBridge takes input focus, the camera and the
 * driving station and unfreezes the physics; StopSkyBridge freezes it again and releases the
 * station. The static m_xActiveJetBridge marks the bridge being driven. GetSaveData and LoadData
 * write and read the same local transforms for the root, Joint1, Bridge and BodyDrive, and the
 * loaded flag tells Start whether to keep the saved frozen state.
 */
using UnityEngine;

public class SkyBridge : MonoBehaviourInputFocus, ILink
{
	/// <summary>
	/// Joint drivers filled in the inspector. Rotate is also switched off and back on over the
	/// first two Update frames, and UpdateJoints drives it only under AI.
	/// </summary>
	public SkeletonModifier Rotate;

	public SkeletonModifier Nivelate;

	public SkeletonModifier Extension1;

	public SkeletonModifier Extension2;

	public SkeletonModifier Drive;

	public SkeletonModifier Steering;

	public SkeletonModifier Wheels;

	public SkeletonModifier Plane;

	[HideInInspector]
	public TSkyBridge m_xGameSkyBridge = new TSkyBridge();

	public TLinkId m_xLinkId = new TLinkId("JetBridge", string.Empty);

	[HideInInspector]
	public Rigidbody m_xBodyDrive;

	[HideInInspector]
	public ConfigurableJoint m_xLiftJoint;

	[HideInInspector]
	public Vector3 m_xInitialPos;

	[HideInInspector]
	public OrbitCamera m_xOrbitCamera;

	[HideInInspector]
	public bool m_bActive;

	[HideInInspector]
	public static SkyBridge m_xActiveJetBridge;

	[HideInInspector]
	public ActionPoint m_xActionPoint;

	[HideInInspector]
	public WheelCollider m_xWheel;

	[HideInInspector]
	public Vehicle m_xVehicle;

	/// <summary>
	/// These tuning values are saved and loaded, so after a load they replace the inspector values.
	/// </summary>
	public float TopSpeed = 3f;

	public float Acceleration = 2f;

	public float SteeringSpeed = 30f;

	public float ControlRotationSpeed = 15f;

	[HideInInspector]
	public string m_sSourceGuid;

	[HideInInspector]
	public string m_sAirportGateGuid;

	private Transform bridgeTransform;

	/// <summary>
	/// Mirrors the last Immobilize argument so it can be saved.
	/// </summary>
	private bool immobilized;

	private bool loaded;

	/// <summary>
	/// Counts to 3 and then stops, so the Rotate toggle in Update runs only once.
	/// </summary>
	private int frameCount;

	public TLinkId GetId()
	{
		return m_xLinkId;
	}

	public void SetId(TLinkId xId)
	{
		m_xLinkId = xId;
	}

	/// <summary>
	/// Returns true for every action without acting on it.
	/// </summary>
	public override bool OnInputAction(EInputAction eAction)
	{
		return true;
	}

	/// <summary>
	/// A null task is allowed: the bridge then starts without a task, and only the task-specific
	/// steps are skipped.
	/// </summary>
	public void StartSkyBridgeTask(TFlightTask xFlightTask)
	{
		m_xGameSkyBridge.m_xFlightTask = xFlightTask;
		if (xFlightTask != null)
		{
			if (xFlightTask.GetActiveArea().m_xActionTarget != null)
			{
				xFlightTask.GetActiveArea().m_xActionTarget.Show();
			}
			xFlightTask.AssignVehicle(m_xVehicle, bInheritedVehicle: false);
			xFlightTask.m_xSkyBridge = this;
		}
		m_xGameSkyBridge.m_bDone = false;
		StartSkyBridge();
	}

	public void StartSkyBridge()
	{
		m_xActiveJetBridge = this;
		MainGame.me.m_xLastJetBridge = this;
		m_bActive = true;
		m_xOrbitCamera.Activate();
		TInput.SetFocus(this);
		// Resetting to the retracted length makes UpdateJoints compute a segment extension of 0 on
		// the first frame.
		m_xGameSkyBridge.m_fExtendedLength = m_xInitialPos.magnitude;
		FormManager.me.formGate.Hide();
		PersonnelManager.me.m_xPlayer.AssignStation(EStation.Driving);
		MainGame.me.m_xLastVehicle = null;
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.Driving);
		GameBuilding.Deactivate();
		FormManager.me.formAdministration.m_xBtnDrive.interactable = true;
		MainGame.me.Game.SetGameSpeed(EGameSpeed.Normal);
		m_xActionPoint.Show();
		// Unfreezes child rigidbodies and enables SkeletonDynamics once focus, camera and UI are
		// set up.
		Immobilize(bImmobilize: false);
	}

	public void StopSkyBridgeTask()
	{
		m_xGameSkyBridge.m_xFlightTask = null;
		StopSkyBridge();
	}

	public void StopSkyBridge()
	{
		// The station is released only when this instance is the active one. Stopping some other
		// bridge therefore leaves the player's driving station alone.
		if (m_xActiveJetBridge == this)
		{
			m_xActiveJetBridge = null;
			PersonnelManager.me.m_xPlayer.ReleaseStation();
		}
		m_bActive = false;
		m_xActionPoint.Show(bShow: false);
		Immobilize(bImmobilize: true);
	}

	/// <summary>
	/// Acts on this object and its active children. Rigidbodies on objects named "Joint0" are never
	/// switched, so they keep whatever isKinematic they already have.
	/// </summary>
	public void Immobilize(bool bImmobilize)
	{
		immobilized = bImmobilize;
		if (m_xVehicle != null)
		{
			m_xVehicle.SetImmobilize(bImmobilize);
		}
		foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>())
		{
			if (rigidbody.transform.name != "Joint0")
			{
				rigidbody.isKinematic = bImmobilize;
			}
		}
		foreach (SkeletonDynamics skeletonDynamics in GetComponentsInChildren<SkeletonDynamics>())
		{
			skeletonDynamics.m_bEnable = !bImmobilize;
		}
	}

	private void Start()
	{
		m_xOrbitCamera = GetComponentInChildren<OrbitCamera>();
		m_xWheel = GetComponentInChildren<WheelCollider>();
		m_xActionPoint = GetComponentInChildren<ActionPoint>();
		m_xVehicle = GetComponentInChildren<Vehicle>();
		m_xGameSkyBridge.m_xSkyBridge = this;
		if (m_xBodyDrive == null)
		{
			// LoadData may already have resolved this, so the search runs only when the field is
			// still empty.
			m_xBodyDrive = base.transform.FindDeepChild<Rigidbody>("BodyDrive");
		}
		m_xLiftJoint = base.transform.FindDeepChild<ConfigurableJoint>("Bridge");
		bridgeTransform = m_xLiftJoint.transform;
		m_xInitialPos = Drive.transform.position - base.transform.position;
		// With no prior LoadData, loaded is false and the bridge starts frozen. After a load with
		// immobilized false, it starts free.
		Immobilize(bImmobilize: !loaded || immobilized);
		TSaveLoadManager.Register(this);
		if (m_xVehicle != null)
		{
			// The vehicle is re-registered under the bridge's id, so both are saved and looked up
			// with one id. An existing registration is removed first.
			if (!string.IsNullOrEmpty(m_xVehicle.m_xLinkId.m_sId))
			{
				TSaveLoadManager.Unregister(m_xVehicle);
			}
			m_xVehicle.m_xLinkId.m_sId = m_xLinkId.m_sId;
			TSaveLoadManager.Register(m_xVehicle);
		}
	}

	private void Update()
	{
		if (frameCount < 1)
		{
			frameCount++;
			if (Rotate != null)
			{
				Rotate.gameObject.SetActive(false);
			}
		}
		else if (frameCount < 2)
		{
			frameCount++;
			if (Rotate != null)
			{
				Rotate.gameObject.SetActive(true);
			}
		}
		else if (frameCount < 3)
		{
			frameCount++;
		}
		if (!m_bActive)
		{
			return;
		}
		// Game delta time, so the movement below follows the game speed setting.
		float deltaTime = MainGame.me.Game.GetDeltaTime;
		float fMoveAxis = TInput.GetAxis("SkyBridgeMove");
		float fSteeringAxis = TInput.GetAxis("SkyBridgeSteering");
		float fControlAxis = TInput.GetAxis("SkyBridgeControl");
		float fLiftAxis = TInput.GetAxis("SkyBridgeLift");
		if (fLiftAxis != 0f)
		{
			// The axis is subtracted, so a positive input lowers m_fLift. For example, axis 1 with
			// dt 0.1 gives a change of -0.05, clamped to -0.5..1.5.
			m_xGameSkyBridge.m_fLift = Mathf.Clamp(m_xGameSkyBridge.m_fLift - fLiftAxis * 0.5f * deltaTime, -0.5f, 1.5f);
		}
		if (fSteeringAxis != 0f)
		{
			// At full axis with SteeringSpeed 30, the heading moves 30 per second and is clamped
			// to ±180.
			m_xGameSkyBridge.m_fMovementOrientation = Mathf.Clamp(m_xGameSkyBridge.m_fMovementOrientation + fSteeringAxis * SteeringSpeed * deltaTime, -180f, 180f);
		}
		if (fControlAxis != 0f)
		{
			m_xGameSkyBridge.m_fControlOrientation = Mathf.Clamp(m_xGameSkyBridge.m_fControlOrientation + fControlAxis * ControlRotationSpeed * deltaTime, -180f, 180f);
		}
		if (fMoveAxis != 0f)
		{
			// With Acceleration 2 and TopSpeed 3, holding full axis from rest reaches top speed in
			// 1.5 seconds.
			m_xGameSkyBridge.m_fSpeed = Mathf.Clamp(m_xGameSkyBridge.m_fSpeed + fMoveAxis * Acceleration * deltaTime, -TopSpeed, TopSpeed);
		}
		else
		{
			// With no move input, speed decays toward zero at 10 per second, snapping to 0 instead
			// of overshooting. At dt 0.02 that is 0.2 per frame, so a speed of 3 stops after 15
			// frames.
			float fSpeedDecay = deltaTime * 10f;
			if (m_xGameSkyBridge.m_fSpeed > 0f)
			{
				m_xGameSkyBridge.m_fSpeed -= fSpeedDecay;
				if (m_xGameSkyBridge.m_fSpeed < 0f)
				{
					m_xGameSkyBridge.m_fSpeed = 0f;
				}
			}
			if (m_xGameSkyBridge.m_fSpeed < 0f)
			{
				m_xGameSkyBridge.m_fSpeed += fSpeedDecay;
				if (m_xGameSkyBridge.m_fSpeed > 0f)
				{
					m_xGameSkyBridge.m_fSpeed = 0f;
				}
			}
		}
		// The state update runs before UpdateJoints so the joints show this frame's values.
		m_xGameSkyBridge.Update(deltaTime);
		UpdateJoints();
	}

	public void UpdateJoints()
	{
		Wheels.SetValue(m_xGameSkyBridge.m_fWheelRotation);
		// Steering is the wheel angle relative to the body's current orientation, not an absolute
		// heading.
		Steering.SetValue(m_xGameSkyBridge.m_fMovementOrientation - m_xGameSkyBridge.m_fOrientation);
		if (m_xGameSkyBridge.m_bAI)
		{
			Rotate.SetValue(m_xGameSkyBridge.m_fOrientation);
		}
		float fInitialLength = m_xInitialPos.magnitude;
		float fExtendedLength = m_xGameSkyBridge.m_fExtendedLength;
		// The extra length is split evenly between the two segments. For example, a retracted
		// length of 10 extended to 14 gives 2 per segment.
		float fSegmentExtension = (fExtendedLength - fInitialLength) / 2f;
		Extension1.SetValue(fSegmentExtension);
		Extension2.SetValue(fSegmentExtension);
		Plane.SetValue(m_xGameSkyBridge.m_fControlOrientation);
	}

	private void FixedUpdate()
	{
		// Zeroes the local z rotation of the Bridge transform on every physics step.
		Vector3 localEulerAngles = bridgeTransform.localEulerAngles;
		localEulerAngles.z = 0f;
		bridgeTransform.localEulerAngles = localEulerAngles;
	}

	public void LoadData(SkyBridgeData skyBridgeData)
	{
		m_sSourceGuid = skyBridgeData.sourceGuid;
		m_xLinkId.m_sType = "JetBridge";
		m_xLinkId.m_sId = skyBridgeData.guid;
		// May deactivate the object, so Start and Update do not run for a bridge saved as
		// inactive.
		gameObject.SetActive(skyBridgeData.active);
		transform.localPosition = new Vector3(skyBridgeData.posX, skyBridgeData.posY, skyBridgeData.posZ);
		transform.localRotation = new Quaternion(skyBridgeData.qtX, skyBridgeData.qtY, skyBridgeData.qtZ, skyBridgeData.qtW);
		TopSpeed = skyBridgeData.topSpeed;
		Acceleration = skyBridgeData.acceleration;
		SteeringSpeed = skyBridgeData.steeringSpeed;
		ControlRotationSpeed = skyBridgeData.controlRotationSpeed;
		m_bActive = skyBridgeData.skyBridgeActive;
		m_xGameSkyBridge.LoadData(skyBridgeData.gameSkyBridge);
		m_sAirportGateGuid = skyBridgeData.gateGuid;
		immobilized = skyBridgeData.immobilized;
		// Only SkeletonDynamics is restored here. Rigidbody kinematic state is set later by
		// Start's Immobilize call, which reads immobilized and loaded.
		SkeletonDynamics[] axDynamics = GetComponentsInChildren<SkeletonDynamics>();
		if (axDynamics != null)
		{
			for (int i = 0; i < axDynamics.Length; i++)
			{
				axDynamics[i].m_bEnable = !immobilized;
			}
		}
		// Joint1 is optional, and its saved transform is skipped when the child is absent.
		Transform xJoint1 = transform.FindDeepChild<Transform>("Joint1");
		if (xJoint1 != null)
		{
			xJoint1.localPosition = new Vector3(skyBridgeData.joint1PosX, skyBridgeData.joint1PosY, skyBridgeData.joint1PosZ);
			xJoint1.localRotation = new Quaternion(skyBridgeData.joint1QtX, skyBridgeData.joint1QtY, skyBridgeData.joint1QtZ, skyBridgeData.joint1QtW);
		}
		// Resolves the lift joint when LoadData runs before Start has cached it.
		if (m_xLiftJoint == null)
		{
			m_xLiftJoint = base.transform.FindDeepChild<ConfigurableJoint>("Bridge");
			bridgeTransform = m_xLiftJoint.transform;
		}
		if (bridgeTransform != null)
		{
			bridgeTransform.localPosition = new Vector3(skyBridgeData.bridgePosX, skyBridgeData.bridgePosY, skyBridgeData.bridgePosZ);
			bridgeTransform.localRotation = new Quaternion(skyBridgeData.bridgeQtX, skyBridgeData.bridgeQtY, skyBridgeData.bridgeQtZ, skyBridgeData.bridgeQtW);
		}
		if (m_xBodyDrive == null)
		{
			m_xBodyDrive = base.transform.FindDeepChild<Rigidbody>("BodyDrive");
		}
		if (m_xBodyDrive != null)
		{
			m_xBodyDrive.transform.localPosition = new Vector3(skyBridgeData.drivePosX, skyBridgeData.drivePosY, skyBridgeData.drivePosZ);
			m_xBodyDrive.transform.localRotation = new Quaternion(skyBridgeData.driveQtX, skyBridgeData.driveQtY, skyBridgeData.driveQtZ, skyBridgeData.driveQtW);
		}
		// Tells Start to use the saved immobilized flag instead of freezing the bridge by default.
		loaded = true;
	}

	public void LinkData(TGameState gameState, SkyBridgeData skyBridgeData)
	{
		// Passes the game state and the same save block to TSkyBridge; nothing else is read here.
		m_xGameSkyBridge.LinkData(gameState, skyBridgeData.gameSkyBridge);
	}

	public SkyBridgeData GetSaveData()
	{
		SkyBridgeData skyBridgeData = new SkyBridgeData();
		// Always written as version 0.
		skyBridgeData.version = 0;
		skyBridgeData.sourceGuid = m_sSourceGuid;
		skyBridgeData.guid = m_xLinkId.m_sId;
		skyBridgeData.active = gameObject.activeSelf;
		Vector3 localPosition = transform.localPosition;
		skyBridgeData.posX = localPosition.x;
		skyBridgeData.posY = localPosition.y;
		skyBridgeData.posZ = localPosition.z;
		Quaternion localRotation = transform.localRotation;
		skyBridgeData.qtX = localRotation.x;
		skyBridgeData.qtY = localRotation.y;
		skyBridgeData.qtZ = localRotation.z;
		skyBridgeData.qtW = localRotation.w;
		skyBridgeData.topSpeed = TopSpeed;
		skyBridgeData.acceleration = Acceleration;
		skyBridgeData.steeringSpeed = SteeringSpeed;
		skyBridgeData.controlRotationSpeed = ControlRotationSpeed;
		skyBridgeData.skyBridgeActive = m_bActive;
		skyBridgeData.gameSkyBridge = m_xGameSkyBridge.GetSaveData();
		skyBridgeData.gateGuid = m_sAirportGateGuid;
		skyBridgeData.immobilized = immobilized;
		// Saves the same three children that LoadData restores. A missing child leaves its fields
		// at default values.
		Transform xJoint1 = transform.FindDeepChild<Transform>("Joint1");
		if (xJoint1 != null)
		{
			Vector3 vJoint1Pos = xJoint1.localPosition;
			Quaternion qJoint1Rot = xJoint1.localRotation;
			skyBridgeData.joint1PosX = vJoint1Pos.x;
			skyBridgeData.joint1PosY = vJoint1Pos.y;
			skyBridgeData.joint1PosZ = vJoint1Pos.z;
			skyBridgeData.joint1QtX = qJoint1Rot.x;
			skyBridgeData.joint1QtY = qJoint1Rot.y;
			skyBridgeData.joint1QtZ = qJoint1Rot.z;
			skyBridgeData.joint1QtW = qJoint1Rot.w;
		}
		if (bridgeTransform != null)
		{
			Vector3 vBridgePos = bridgeTransform.localPosition;
			Quaternion qBridgeRot = bridgeTransform.localRotation;
			skyBridgeData.bridgePosX = vBridgePos.x;
			skyBridgeData.bridgePosY = vBridgePos.y;
			skyBridgeData.bridgePosZ = vBridgePos.z;
			skyBridgeData.bridgeQtX = qBridgeRot.x;
			skyBridgeData.bridgeQtY = qBridgeRot.y;
			skyBridgeData.bridgeQtZ = qBridgeRot.z;
			skyBridgeData.bridgeQtW = qBridgeRot.w;
		}
		if (m_xBodyDrive != null)
		{
			Vector3 vDrivePos = m_xBodyDrive.transform.localPosition;
			Quaternion qDriveRot = m_xBodyDrive.transform.localRotation;
			skyBridgeData.drivePosX = vDrivePos.x;
			skyBridgeData.drivePosY = vDrivePos.y;
			skyBridgeData.drivePosZ = vDrivePos.z;
			skyBridgeData.driveQtX = qDriveRot.x;
			skyBridgeData.driveQtY = qDriveRot.y;
			skyBridgeData.driveQtZ = qDriveRot.z;
			skyBridgeData.driveQtW = qDriveRot.w;
		}
		return skyBridgeData;
	}
}

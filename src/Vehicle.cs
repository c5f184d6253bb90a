/*
 * Drives a Unity rigidbody vehicle from player input, hands input focus, camera, HUD and AI state
 * over when it is started or stopped, and saves and restores its runtime state. FixedUpdate
 * smooths the accelerate/brake and steering axes into m_fAcceleration and m_fSteering, applies
 * anti-roll forces and lays skidmarks. Update turns those smoothed values into wheel steer angles,
 * motor torque and brake torque, and also tracks speed, distance, gear, fuel, temperature, wear
 * and the reset-to-road search. Awake caches child components, and Start builds the visual wheels
 * and the bounds used for positioning and resets, then registers with the save manager. LoadData,
 * LinkData and GetSaveData move the same fields into and out of VehicleData, and the loaded flag
 * makes Start skip the bounds, cargo and action point setup that LoadData has already done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using torralor;
using Rewired;

/// <summary>
/// Vehicle.
/// </summary>
[Link]
[Serializable]
public class Vehicle : MonoBehaviourInputFocus, ILink
{
	// Wheel shape (visual part of the wheel)
    [Tooltip("If you need the visual wheels to be attached automatically, drag the wheel shape here.")]
    public GameObject wheelShapeLeft;
	/// <summary>
	/// Copied for wheels whose local x is 0 or more in Start; wheels at negative local x use
	/// wheelShapeLeft.
	/// </summary>
	public GameObject wheelShapeRight;
	/// <summary>
	/// The rear shapes, when set, replace the left/right shape for wheels behind the vehicle origin
	/// (local z below 0); when null, the plain left/right shape is used for those wheels too.
	/// </summary>
	public GameObject wheelShapeRearLeft;
	public GameObject wheelShapeRearRight;

    /// <summary>
    /// When null, FixedUpdate skips the ground-hit and skidmark work for every wheel, though
    /// anti-roll still runs first.
    /// </summary>
    public Skidmarks Skidmarks;
    /// <summary>
    /// Receives StartVehicle, UpdateVehicle and StopVehicle calls; the neutral state of its
    /// SwitchBoard overrides the target speed in Update.
    /// </summary>
    public VehicleHud VehicleHud;

    /// <summary>
    /// Replaces every other target speed in Update whenever the HUD switch board is not in neutral,
    /// including the reverse limit.
    /// </summary>
    public float TopSpeedWhenNotInNeutral;
    /// <summary>
    /// Maximum steering angle of the wheels
    /// </summary>
    [Tooltip("Maximum steering angle of the wheels")]
    public float maxAngle = 30f;
	/// <summary>
    ///Vehicle fuel capacity
    /// </summary>
	[Tooltip("Vehicle fuel capacity")]
	public float FuelCapacity = 45.0f;
	/// <summary>
	/// Updated each driving frame with the scaled distance and the fuel consumption factor; its
	/// state goes through GetSaveData and LoadData.
	/// </summary>
	public TFuelConsumption FuelConsumption = new TFuelConsumption();
	/// <summary>
	/// Updated once per driving frame, after fuel consumption.
	/// </summary>
	public TVehicleTemp Temp = new TVehicleTemp();

    /// <summary>
    /// Maximum torque applied to the driving wheels
    /// </summary>
    [Tooltip("Maximum torque applied to the driving wheels")]
    public float maxTorque = 300f;
    /// <summary>
    /// Sampled with speed divided by the current target speed, clamped to 0..1. The default gives
    /// 0.8 at standstill, peaks at 1 at 10% of the target, falls to 0.6 at 30% and to 0 at the
    /// target, so 30 km/h of a 100 km/h target gives 300 * 0.6 = 180 torque before the speed
    /// factor.
    /// </summary>
    public AnimationCurve TorqueCurve = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(0.1f, 1), new Keyframe(.3f, .6f), new Keyframe(1, 0));

    /// <summary>
    /// Maximum brake torque applied to the driving wheels
    /// </summary>
    [Tooltip("Maximum brake torque applied to the driving wheels")]
    public float brakeTorque = 10000f;
    /// <summary>
    /// Maximum hand brake torque applied to the driving wheels
    /// </summary>
    [Tooltip("Maximum hand brake torque applied to the driving wheels")]
    public float handBrakeTorque = 30000f;
    /// <summary>
    /// The vehicle's speed when the physics engine can use different amount of sub-steps (in km/h).
    /// </summary>
	[Tooltip("The vehicle's speed when the physics engine can use different amount of sub-steps (in km/h).")]
	public float criticalSpeed = 15f;
    /// <summary>
    /// Simulation sub-steps when the speed is above critical.
    /// </summary>
	[Tooltip("Simulation sub-steps when the speed is above critical.")]
    public int stepsBelow = 5;
    /// <summary>
    /// Simulation sub-steps when the speed is below critical.
    /// </summary>
	[Tooltip("Simulation sub-steps when the speed is below critical.")]
    public int stepsAbove = 1;

    /// <summary>
    /// The vehicle's top speed (in km/h).
    /// </summary>
	[Tooltip("The vehicle's top speed (in km/h).")]
    public int TopSpeed = 100;
    /// <summary>
    /// Used as the target speed while m_bReverse is set, without the speed factor or the incident
    /// and fuel reductions.
    /// </summary>
    public int TopSpeedReverse = 15;
    public int TopRPM = 6000;

	public Vector2 PriceRange = new Vector2(1000.0f, 2000.0f);
	public Vector2 MonthlyMaintenence = new Vector2(100.0f, 200.0f);
	public float ShopProbability = 1.0f;
	public TRequirements Requirements = new TRequirements();

	// Icons
	public Texture2D Icon;
	public Texture2D IconBig;

	/// <summary>
	/// Filled in Awake with the Standard-shader material slots of child mesh renderers;
	/// ApplyMaterialWear writes wear-driven shader values into each entry.
	/// </summary>
	List<Material> m_axWearMaterial = new List<Material>();
	
	/// <summary>
	/// Game-side state for this vehicle (fuel, wear, task, camera mode, navigation, parking); its
	/// back-reference to this component is set in the constructor and again in OnDataLoad.
	/// </summary>
	public TVehicle m_xGameVehicle = new TVehicle();
	public VehicleCharacter vehicleCharacter;

	/// <summary>
	/// Colliders whose triggers currently overlap this vehicle; OnTriggerEnter keeps each one once
	/// and OnTriggerExit removes it.
	/// </summary>
	[HideInInspector]
	public List<Collider> m_axCollider = new List<Collider>();

	/// <summary>
	/// Found in Start only when the vehicle was not loaded, and in LoadData when still null;
	/// whether its GameObject is active is saved as actionPointShowing.
	/// </summary>
	[HideInInspector]
	public ActionPoint m_xActionPoint;
	
	// Linking
	public TLinkId m_xLinkId = new TLinkId("Vehicle", string.Empty);
	/// <summary>
	/// LoadData overwrites the type with the runtime type name and the id with the saved guid.
	/// </summary>
	public TLinkId GetId() { return m_xLinkId; }
	public void SetId(TLinkId xId) { m_xLinkId = xId; }		

	/// <summary>
	/// Unity runs this constructor when it creates the component, including for Instantiate copies,
	/// so the game vehicle is linked before any callback runs.
	/// </summary>
	public Vehicle()
	{
		m_xGameVehicle.m_xVehicle = this;
	}

	// Factor handling
	float m_fSpeedFactor = 1.0f;
	/// <summary>
	/// With m_fSpeedFactor above and m_fBrakeFactor below, these are upgrade multipliers reset to 1
	/// by UpdateUpgradeFactors; speed scales both the target speed and the drive force in Update,
	/// brake scales wheel brake torque, and fuel is passed to FuelConsumption.Update.
	/// </summary>
	float m_fFuelConsumptionFactor = 1.0f;
    float m_fBrakeFactor = 1.0f;
	/// <summary>
	/// Rebuilt by UpdateUpgradeFactors and saved with the vehicle like the other factors.
	/// </summary>
	[HideInInspector]
	public float m_fReliabilityModifier = 1.0f;

	/// <summary>
	/// Smoothed steering, moved toward the raw steering axis each FixedUpdate and multiplied by
	/// maxAngle in Update.
	/// </summary>
	public float Steering { get { return m_fSteering; } }

    private void OnDataInitialize(object xLink)
    {
    }

    /// <summary>
    /// Clones this vehicle's GameObject, activates the clone and immobilizes it (kinematic bodies,
    /// wheels not updating) before restoring its position and rotation from the element; the clone
    /// is what is returned.
    /// </summary>
    private object OnDataInstanceCreate(TReaderObject xElement)
    {
		GameObject xObject = Instantiate(gameObject);
		Vehicle xVehicle = xObject.GetComponent<Vehicle>();
		xVehicle.gameObject.SetActive(true);
		xVehicle.Immobilize();
        xVehicle.OnDataLoad(xElement, false);
        return xVehicle;
    }

    /// <summary>
    /// Reads only the world position and Euler rotation; the rest of the vehicle state goes through
    /// LoadData.
    /// </summary>
    private void OnDataLoad(TReaderObject xElement, bool bInstance)
    {
        transform.position = xElement.Deserialize<Vector3>("transform.position");
        transform.eulerAngles = xElement.Deserialize<Vector3>("transform.eulerAngles");

		m_xGameVehicle.m_xVehicle = this;
    }

    /// <summary>
    /// Writes the same two keys OnDataLoad reads and always returns true.
    /// </summary>
    private bool OnDataSave(TWriter xWriter, bool bInstance)
    {
        xWriter.Serialize(transform.position, true, true, "transform.position");
        xWriter.Serialize(transform.eulerAngles, true, true, "transform.eulerAngles");

        return true;
    }

    /// <summary>
    /// Resets every factor to 1 and then walks the upgrades in order; level 0 is skipped, level n
    /// reads Levels[n-1], and a level value of 0 or 1 leaves the factor alone. Later upgrades
    /// overwrite earlier ones rather than multiplying: SpeedFactor 1.2 followed by 1.1 gives 1.1,
    /// not 1.32.
    /// </summary>
    public void UpdateUpgradeFactors()
    {
        m_fSpeedFactor = 1.0f;
        m_fFuelConsumptionFactor = 1.0f;
        m_fBrakeFactor = 1.0f;
        m_fReliabilityModifier = 1.0f;

		foreach(TVehicleUpgrade tUpgrade in m_xGameVehicle.m_axUpgrade)
		{
			if(tUpgrade.m_iLevel == 0) { continue; }
			TVehicleUpgradeLevel tUpgradeLevel = tUpgrade.m_xUpgrade.Levels[(tUpgrade.m_iLevel - 1)];
			if(tUpgradeLevel.SpeedFactor != 0.0f && tUpgradeLevel.SpeedFactor != 1.0f) { m_fSpeedFactor = tUpgradeLevel.SpeedFactor; }
			if(tUpgradeLevel.FuelConsumptionFactor != 0.0f && tUpgradeLevel.FuelConsumptionFactor != 1.0f) { m_fFuelConsumptionFactor = tUpgradeLevel.FuelConsumptionFactor; }
			if(tUpgradeLevel.BrakeFactor != 0.0f && tUpgradeLevel.BrakeFactor != 1.0f) { m_fBrakeFactor = tUpgradeLevel.BrakeFactor; }
			if(tUpgradeLevel.ReliabilityModifier != 0.0f && tUpgradeLevel.ReliabilityModifier != 1.0f) { m_fReliabilityModifier = tUpgradeLevel.ReliabilityModifier; }
		}
    }

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Unregisters the vehicle and its AI from saving, destroys its navigation path object and then
	/// its own GameObject, and removes the game vehicle from the manager list; Unity defers Destroy
	/// to the end of the frame, so the removal after it still runs.
	/// </summary>
	public void Delete()
	{
		TSaveLoadManager.Unregister<Vehicle>(this);
		if(m_xAIVehicle != null) { TSaveLoadManager.Unregister<AIVehicle>(m_xAIVehicle); }
		
		if(m_xGameVehicle.m_xNavigationPath != null)
		{
			GameObject.Destroy(m_xGameVehicle.m_xNavigationPath.gameObject);
		}

		// delete the gameobject we are
		GameObject.Destroy(gameObject);

		// remove from the vehicle manager
		VehicleManager.me.m_axVehicle.Remove(m_xGameVehicle);
	}
	
	// Focus handling
	public override bool OnCanSetFocus()
	{
		return true;
	}

    /// <summary>
    /// Losing input focus runs StopVehicle, which does nothing when the vehicle is not active.
    /// </summary>
    public override void OnSetFocus(bool bFocus)
    {
        if (bFocus == false)
        {
            StopVehicle();
        }
    }

	/// <summary>
	/// Direction, Accept and Alternate actions are reported as handled by returning true; Back
	/// stops the vehicle and then returns false, like any action not listed.
	/// </summary>
	public override bool OnInputAction(EInputAction eAction)
	{
		switch(eAction)
		{
			case EInputAction.Up:
				return true;
			case EInputAction.Down:
				return true;
			case EInputAction.Left:
				return true;
			case EInputAction.Right:
				return true;
			case EInputAction.Accept:
				return true;
			case EInputAction.Back:
				StopVehicle();
				break;
			case EInputAction.Alternate:
				return true;
		}
		return false;
	}

    /// <summary>
    /// The Contains check keeps a collider in the list once even if it enters again; a ParkingSpace
    /// among them refreshes its markers on both entry and exit.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (m_axCollider.Contains(other))
            return;
	    m_axCollider.Add(other);
        var xSpace = other.GetComponent<ParkingSpace>();
        if(xSpace != null)
        {
            xSpace.UpdateAllMarkers();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        m_axCollider.Remove(other);
        var xSpace = other.GetComponent<ParkingSpace>();
        if(xSpace != null)
        {
            xSpace.UpdateAllMarkers();
        }
    }

    /// <summary>
    /// Impact speed becomes wear: relative speed is clamped to 0..100 and scaled by 0.1, so a 30
    /// units/s hit gives 3, and chassis wear is a random 0.5..1 of that times 0.1, here 0.15..0.3.
    /// Hits on an object named Terrain are ignored.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name == "Terrain")
            return;
		
		float fValue = (Mathf.Clamp(collision.relativeVelocity.magnitude, 0.0f, 100.0f) * 0.1f);
  		float fChassisWear = UnityEngine.Random.Range(0.5f, 1.0f) * fValue * 0.1f;

		// Wear applies only from game level 2. Maintenance loss is a random 0.1..1.1 of the
		// chassis wear times (1.1 - maintenance condition), so condition 1 gives a multiplier of
		// 0.1 and condition 0 gives 1.1; both values are held at 0 or above.
		if(MainGame.me.Game.Level >= 2)
		{
			float fMaintenanceWear = (fChassisWear * UnityEngine.Random.Range(0.1f, 1.1f) * (1.1f - (m_xGameVehicle.m_fMaintenanceCondition)));
			m_xGameVehicle.m_fChassisWear -= fChassisWear;
			m_xGameVehicle.m_fMaintenance -= fMaintenanceWear;
			if(m_xGameVehicle.m_fChassisWear < 0.0f) { m_xGameVehicle.m_fChassisWear = 0.0f; }
			if(m_xGameVehicle.m_fMaintenance < 0.0f) { m_xGameVehicle.m_fMaintenance = 0.0f; }
		}
    }

    /// <summary>
    /// To position the vehicle on the parking spot the parking position must already be available
    /// So nog op de y-as
    /// </summary>
    /// <param name="xTransform"></param>
    public void SetPosition(Transform xTransform, bool bOverride = false)
    {
        SetPosition(xTransform, Vector3.zero);
    }

    /// <summary>
    /// To position the vehicle on the parking spot the parking position must already be available
    /// So nog op de y-as
    /// </summary>
    /// <param name="xTransform"></param>
    public void SetPosition(Transform xTransform, Vector3 vOffset)
    {
        // The parking position child is a local offset inside the vehicle; subtracting it in the
        // target's frame puts that child on the target, ignoring scale. Example: a child at local
        // (0,0,2) and an unrotated target at (10,0,10) put the vehicle origin at (10,0,8).
        Vector3 vLocalPosition = vOffset;
        if (m_xParkingPosition != null)
        {
            vLocalPosition = m_xParkingPosition.transform.localPosition + vOffset;
        }
        transform.position = xTransform.position - xTransform.TransformDirection(vLocalPosition);
        transform.rotation = xTransform.rotation;
    }

    /// <summary>
    /// Toggles the first ReflectionProbe found among the children and does nothing when there is
    /// none; every call in this class passes false.
    /// </summary>
    private void EnableReflectionProbe(bool enable)
    {
		ReflectionProbe xProbe = GetComponentInChildren<ReflectionProbe>();
		if(xProbe == null) { return; }
		xProbe.enabled = enable;
    }
	
	/// <summary>
	/// Front mode needs a CameraSpot child named FrontCamera; without one the request falls back to
	/// Normal. The mode actually used is stored on the game vehicle, so the next camera cycle in
	/// Update starts from it.
	/// </summary>
	public void SetVehicleCamera(ECameraMode eMode)
	{
		if(eMode == ECameraMode.Front)
		{
			var xCameraSpot = this.transform.FindDeepChild<CameraSpot>("FrontCamera");
			if(xCameraSpot != null)
			{
				MainGame.me.ActivateCamera(xCameraSpot ,eMode);
				m_xGameVehicle.m_eCameraMode = eMode;
				return;
			}
			// No front camera available, so switch back to normal camera mode
			eMode = ECameraMode.Normal;
		}
		m_xGameVehicle.m_eCameraMode = eMode;
        MainGame.me.ActivateVehicleCamera(this, eMode);
	}

    /// <summary>
    /// Start the vehicle with the possibility that this is an operate only (it does not require a task).
    /// </summary>
	public void StartVehicle(bool bOperateOnly = false)
	{
		// Only one vehicle is driven at a time: the vehicle held in m_xActiveVehicle is stopped
		// first, even when it is this one and even when the task lock below then refuses the
		// start.
		if(m_xActiveVehicle) {
			m_xActiveVehicle.StopVehicle();
		}

        if (!bOperateOnly && m_xGameVehicle.m_bLockedOnTask)
        {
            // vehicle is locked on a running task, it's not possible to switch operate when off
            // you have to continue to switch operate off when the task is running
            FormManager.me.formWarning.Show(name, LocalizationManager.L("UnableOperateVehicleLockedTask"), EWarningType.Error);
            return;
        }
		m_xActiveVehicle = this;
		FormManager.me.formAdministration.ShowActiveTask(m_xGameVehicle.m_xTask.m_xFlightTask);

        // Disable AI if needed.
        if (m_xAIVehicle != null && m_xAIVehicle.m_xGameAIVehicle.m_bValid)
        {
            // AI is switched off here only when it is valid, driving and on a custom navigation;
            // then the vehicle leaves its parking space and the AI state is reset.
            if (m_xAIVehicle.m_xGameAIVehicle.m_bDriving)
            {
                if (m_xAIVehicle.m_xGameAIVehicle.m_bCustomNavigate == true)
                {
                    if (m_xGameVehicle.m_xParkingSpace != null)
                    {
                        m_xGameVehicle.m_xParkingSpace.Unpark();
                    }

                    EnableAI(false);
                    m_xAIVehicle.m_xGameAIVehicle.Reset();
                }
            }
        }

		//set the vehicle driver
		PersonnelManager.me.m_xPlayer.AssignCharacter(this);

        // Operate-only start: makes the vehicle active with the switch board enabled and input
        // focus, but skips the HUD Show, map, license plates, reflection probe and navigation of a
        // full start; Update then holds speed at zero while m_bActiveForOperateOnly is set.
        if (bOperateOnly)
        {
            m_bActive = true;
            m_xGameVehicle.m_bActiveForOperateOnly = true;
			m_xGameVehicle.m_bEnableSwitchBoard = true;

            gameObject.SetActive(true);
            if (VehicleHud != null)
            {
                VehicleHud.StartVehicle(this);
            }

			// set the camera on this vehicle
			SetVehicleCamera(m_xGameVehicle.m_eCameraMode);
			UpdateUpgradeFactors();

			TInput.SetFocus(this);
            MainGame.me.Game.SetGameSpeed(EGameSpeed.Normal);

            if (this.VehicleHud != null && VehicleHud.SwitchBoard != null)
            {
                VehicleHud.SwitchBoard.Show();
            }

            return;
        }

        // Disable any active AI on a task
        m_xGameVehicle.m_bActiveForOperateOnly = false;
        // Full start clears operate-only mode and, when there is an AI component, forces AI off
        // even if the branch above left it on, which also releases the wheels and bodies through
        // Immobilize(false).
        EnableAI(false);        

		if(this.VehicleHud != null) { VehicleHud.Show(); }
		
		gameObject.SetActive(true);

		m_bActive = true;
		
        if (VehicleHud != null)
        {
            VehicleHud.StartVehicle(this);
        }
		if(MainGame.me.Map != null)
		{
			MainGame.me.Map.Driver = transform;
			MainGame.me.Map.Show();
		}

		// Every TextMeshPro under the vehicle is given the license plate text.
		TMPro.TextMeshPro[] axTextMesh = GetComponentsInChildren<TMPro.TextMeshPro>();
		foreach(TMPro.TextMeshPro xTextMesh in axTextMesh)
		{
			xTextMesh.text = m_xGameVehicle.m_sLicensePlate;
		}

        EnableReflectionProbe(false);

		SetVehicleCamera(m_xGameVehicle.m_eCameraMode);

		UpdateUpgradeFactors();

		// Start any navigation if availablem needed.
		m_xGameVehicle.FindNavigation(true);
		
		// set the focus
		TInput.SetFocus(this);

        // The switch board is reset unless an earlier operate-only start set m_bEnableSwitchBoard,
        // in which case its settings carry into this drive.
        if (!m_xGameVehicle.m_bEnableSwitchBoard)
        {
            VehicleHud.SwitchBoard.Reset();
        }

        // Both start paths put the game back to normal speed.
        MainGame.me.Game.SetGameSpeed(EGameSpeed.Normal);
	}
	
	/// <summary>
	/// Guarded by m_bActive, so a call on an inactive vehicle returns at once. It hands the vehicle
	/// back to its personnel driver if one is assigned, stops and hides the HUD, releases input
	/// focus, clears navigation and hides the active task.
	/// </summary>
	public void StopVehicle()
    {
        if (!m_bActive)
            return;

		m_bActive = false;

		if(m_xGameVehicle.m_xPersonnelDriver != null)
		{
			m_xGameVehicle.m_xPersonnelDriver.AssignCharacter(this);
		}
		
		if(VehicleHud != null)
		{
			VehicleHud.StopVehicle();
            VehicleHud.Hide(true);
        }

        EnableReflectionProbe(false);

		TInput.ReleaseFocus(this);
		
		// stop any active moving
		m_xGameVehicle.ClearNavigation();

		// hide the admin
		FormManager.me.formAdministration.HideActiveTask();
    }

	/// <summary>
	/// Caches the rigidbody, engine and child components (wheels and cargo including inactive ones,
	/// switches, upgrades) that Start, Update and the save code read; every later loop over
	/// m_axWheel depends on this having run.
	/// </summary>
	public void Awake()
	{
		// Find all mesh renderers to make changes in visuals
		MeshRenderer[] axMesh = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer xMesh in axMesh)
		{
			for(int i=0; i<xMesh.materials.Length; i++)
			{
				// Only materials using the shader named Standard are collected for wear.
				if(xMesh.materials[i].shader.name == "Standard")
				{
					xMesh.materials[i] = xMesh.materials.Clone() as Material;
					m_axWearMaterial.Add(xMesh.materials[i]);
				}
			}
		}

        m_xAIVehicle = GetComponent<AIVehicle>();

		m_axUpgrade = GetComponentsInChildren<VehicleUpgrade>();

		
		m_xGameVehicle.SetupUpdates();
        m_xBody = GetComponent<Rigidbody>();
		m_xEngine = GetComponent<VehicleEngine>();
        m_axWheel = GetComponentsInChildren<Wheel>(true);
		m_axCargo = GetComponentsInChildren<TaskCargo>(true);
		m_axVehicleSwitch = GetComponentsInChildren<VehicleSwitch>();

        // Vehicles without a SkyBridge get a collision-avoidance helper sized by the manager's
        // vehicle brake and stop distances, and an AI vehicle keeps a reference to it. Immobilize
        // and LoadData skip rigidbodies carrying that helper when toggling kinematic.
        var skyBridge = GetComponent<SkyBridge>();
        if (skyBridge == null)
        {
            var xHelper = VehicleCollisionAvoidance.AddHelper(transform, VehicleCollisionAvoidance.AIType.Vehicle, VehicleCollisionAvoidance.me.vehicleBrakeDistance, VehicleCollisionAvoidance.me.vehicleStopDistance);
            if (m_xAIVehicle != null)
            {
                m_xAIVehicle.m_xGameAIVehicle.m_xHelper = xHelper;
            }
        }
	}

	
	/// <summary>
	/// Parts guarded by loaded are skipped when LoadData ran first, because LoadData already
	/// rebuilt the bounds and restored cargo and the action point.
	/// </summary>
	void Start()
    {
		// Find save
		UnityEngine.Transform xSave = this.transform.FindDeepChild("Save");

		if(m_xEasySuspension == null) { m_xEasySuspension = GetComponent<EasySuspension>(); }

		// A child named Save supplies the transforms TransformRestore puts back on a reset and in
		// CargoShowAll, and its box colliders give the trailer bounds.
		if(xSave != null)
		{
			m_xTransformRestore.Save(xSave);
			if(loaded == false)
			{
				// Get all right box colliders and creates bouding box for carriable
				CalculateTrailerBounds(xSave);
			}
		}
		else
		{
			if(loaded == false)
			{
				// Zero extents mark that there is no trailer; the reset code in Update checks
				// exactly this.
				trailerBounds = new Bounds();
			}
		}
		
		if(loaded == false)
        {
	    	CargoHideAll();
        }
		
		if(loaded == false)
		{
			m_xActionPoint = GetComponentInChildren<ActionPoint>();
		}

		//find the parking position.
		m_xParkingPosition = this.transform.Find("ParkingPosition");

		EnableReflectionProbe(false);

        // Find attached wheels and load the databack
        for (int i = 0; i < m_axWheel.Length; i++)
        {
            Wheel xWheel = m_axWheel[i];
            GameObject axWheelShape = null;

            // Picks a visual per wheel by local position: negative x is left, otherwise right, and
            // negative z marks a rear wheel that uses the rear shape when one is set. Example: a
            // wheel at (-0.8, 0, -1.4) takes wheelShapeRearLeft, or wheelShapeLeft if that is
            // null.
            if (xWheel.transform.localPosition.x < 0.0f)
            {
                axWheelShape = wheelShapeLeft;
            }
            else
            {
                axWheelShape = wheelShapeRight;
            }

			if (xWheel.transform.localPosition.z < 0.0f)
            {
                if (xWheel.transform.localPosition.x < 0.0f)
                {
					if(wheelShapeRearLeft != null) { axWheelShape = wheelShapeRearLeft; }
                }
                else
                {
					if(wheelShapeRearRight != null) { axWheelShape = wheelShapeRearRight; }
                }
            }

            // Wheels with Visualize off or no shape get nothing; the copy keeps the prefab's scale
            // and UpdatePosition then aligns it with the wheel.
            if (xWheel.Visualize == true && axWheelShape != null)
			{
				GameObject xWheelShape = Instantiate(axWheelShape);
				xWheelShape.transform.parent = xWheel.transform;
				xWheelShape.transform.localScale = axWheelShape.transform.localScale;
				xWheelShape.SetActive(true);

				xWheel.UpdatePosition();
			}
		}

		// Make the bounds of the car to determine the size of the vehicle for positioning 
        if(loaded == false)
        {
            // vehicleBounds starts as a zero-size box at the vehicle origin and grows around every
            // enabled, self-active renderer, while m_xBounds keeps the one renderer bounds with
            // the largest horizontal diagonal.
            MeshRenderer[] axMesh = GetComponentsInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] axSkinned = GetComponentsInChildren<SkinnedMeshRenderer>();

            m_xBounds = new Bounds();
            vehicleBounds = new Bounds();
            vehicleBounds.center = transform.position;

            foreach(MeshRenderer xMesh in axMesh)
            {
                if(xMesh.enabled == true && xMesh.gameObject.activeSelf == true)
                {
                    vehicleBounds.Encapsulate(xMesh.bounds);
                    if(GetBoxSize(xMesh.bounds.size) > GetBoxSize(m_xBounds.size))
                    {
                        m_xBounds = xMesh.bounds;
                    }
                }
            }
            foreach(SkinnedMeshRenderer xSkinned in axSkinned)
            {
                if(xSkinned.enabled == true && xSkinned.gameObject.activeSelf == true)
                {
                    vehicleBounds.Encapsulate(xSkinned.bounds);
                    if(GetBoxSize(xSkinned.bounds.size) > GetBoxSize(m_xBounds.size))
                    {
                        m_xBounds = xSkinned.bounds;
                    }
                }
            }
        }

        //register persistence.
		TSaveLoadManager.Register<Vehicle>(this);

		// Iniitialization done
		initialized = true;
	}
	
	/// <summary>
	/// Removes the registration made at the end of Start.
	/// </summary>
	void OnDestroy()
	{
		TSaveLoadManager.Unregister<Vehicle>(this);
	}

	/// <summary>
	/// Height is dropped so sizes compare by horizontal diagonal: a 4 x 2 x 2 box gives sqrt(16 +
	/// 4), about 4.47.
	/// </summary>
	float GetBoxSize(Vector3 xSize)
	{
		xSize.y = 0.0f;
		return xSize.magnitude;
	}

	// Set properties during runtime may cost performance
	public void ApplyMaterialWear()
	{
		// Writes three shader properties per collected material from maintenance, condition and
		// chassis wear through eMath.Blend.
		foreach(Material xMat in m_axWearMaterial)
		{
			xMat.SetFloat("_Metallic", eMath.Blend(m_xGameVehicle.m_fMaintenance, 0.0f, 0.9f, 0.7f, 0.9f, true));
			xMat.SetFloat("_Glossiness", eMath.Blend(m_xGameVehicle.m_fCondition, 0.0f, 0.9f, 0.2f, 0.35f, true));
			xMat.SetFloat("_DetailNormalMapScale", eMath.Blend(m_xGameVehicle.m_fChassisWear, 0.3f, 0.9f, 1.0f, 0.0f, true));
		}
	}

	public void GetUpdateFactor(){}

    /// <summary>
    /// Returns early in three states: AI control disables this component and the suspension helper
    /// so Update stops until EnableAI(false) or LoadData enables it again; an inactive vehicle
    /// clamps every active wheel with full hand-brake torque; operate-only use keeps speed at zero.
    /// </summary>
    private void Update()
    {
		if(m_bAI)
		{
			if(m_xEasySuspension != null) { m_xEasySuspension.enabled = false; }
			this.enabled = false;
			return;
		}

		if(m_bActive == false)
		{
			foreach(Wheel xWheel in m_axWheel)
			{
				if(xWheel.gameObject.activeInHierarchy)
				{
					xWheel.m_xWheelCollider.brakeTorque = handBrakeTorque * xWheel.HandBrakefactor;
				}
			}
			// Held by the hand brake it stands still, as the parking spaces read on its first driven frame.
			m_bStill = true;
			return;
		}

		if(m_xGameVehicle.m_bActiveForOperateOnly)
		{
			m_bStill = true;
			m_fSpeed = 0.0f;
			return;
		}
		
		Transform xTransform = transform;
		
		// A reset is allowed only when moving slower than 3 units/s or when below height 10; the
		// target is the point PutOnGround returns for the vehicle's x and z at height 1, raised by
		// 0.5.
		if(TInput.GetInputDown("VehicleReset"))
        {
            if (m_xBody.velocity.magnitude < 3.0f || xTransform.position.y < 10.0f)
            {
			    Vector3 vPosition = xTransform.position;
			    vPosition.y = 1.0f;
			    vPosition = MainGame.PutOnGround(vPosition);
                vPosition.y += 0.5f;

                Vector3 vCarryPosition = vPosition;
                Vector3 vHalfExtend = vehicleBounds.extents;
			    bool bCarrying = false;
			    // Any active cargo counts as carrying; then, if trailer bounds exist, the test box
			    // grows to cover vehicle and trailer and is shifted horizontally by the difference
			    // of their centers.
			    if(m_axCargo != null)
			    {
				    for(int i=0; i<m_axCargo.Length; i++)
				    {
					    if(m_axCargo[i].gameObject.activeInHierarchy) { bCarrying = true; break; }
				    }
			    }
			    if(bCarrying)
			    {
				    if(trailerBounds.extents.x != 0.0f || trailerBounds.extents.y != 0.0f || trailerBounds.extents.z != 0.0f)
				    {
					    Bounds xEncapsulate = EncapsulateAdjustCenter(vehicleBounds, trailerBounds);
						vHalfExtend = xEncapsulate.extents;
					    Vector3 vCenterOffset = xEncapsulate.center - vehicleBounds.center;
					    vCenterOffset.y = 0.0f;
					    vCarryPosition += vCenterOffset;
				    }
			    }
			    // The box is lifted by its full height so the downward cast starts above the spot
			    // and sweeps one height down.
			    vCarryPosition.y += vHalfExtend.y * 2.0f;

				// Search in 8 diagonals until a place has been found
				float fYaw = xTransform.rotation.eulerAngles.y;
				float fYawOffset = fYaw % 45.0f;
				float fTargetYaw;
				if(fYawOffset < 22.5f)
				{
					fTargetYaw = fYaw - fYawOffset;
				}
				else
				{
					fTargetYaw = fYaw + (45.0f - fYawOffset);
				}
				bool bPlaceFound = false;
				// Five positions (the spot, then plus x, plus z, minus x, minus z by one half
				// extent along world axes) times eight yaws from the snapped one give at most 40
				// tries; the first box cast without a blocking hit wins.
				for(int k = 0; k < 5; k++)
				{
					// Per dimension offseting to search through a bigger area by supplying 5 positions around the orignal
					Vector3 vPutPosition = vPosition;
					Vector3 vCarryPutPosition = vCarryPosition;
					switch(k)
					{
						case 1:
							vPutPosition.x += vHalfExtend.x;
							vCarryPutPosition.x += vHalfExtend.x;							
							break;
						case 2:
							vPutPosition.z += vHalfExtend.z;
							vCarryPutPosition.z += vHalfExtend.z;							
							break;
						case 3:
							vPutPosition.x -= vHalfExtend.x;
							vCarryPutPosition.x -= vHalfExtend.x;							
							break;
						case 4:
							vPutPosition.z -= vHalfExtend.z;
							vCarryPutPosition.z -= vHalfExtend.z;							
							break;
					}
					for(int i = 0; i < 8; i++)
					{
						Quaternion xYawRot = Quaternion.Euler(0.0f, fTargetYaw + (i * 45.0f), 0.0f);
						// Casts against the layer mask given here; hits on this vehicle, its
						// children, triggers and objects named GroundCollision or Terrain do not
						// block.
						RaycastHit[] axContacts = Physics.BoxCastAll(vCarryPutPosition, vHalfExtend, Vector3.down, xYawRot, vHalfExtend.y * 2.0f, 0x0901);
						int iHits = 0;
						if(axContacts != null)
						{
							for(int j=0; j<axContacts.Length; j++)
							{
								RaycastHit xContact = axContacts[j];
								if(xContact.transform.gameObject != gameObject && xContact.collider.isTrigger == false && xContact.transform.IsChildOf(xTransform) == false && xContact.transform.name != "GroundCollision" && xContact.transform.name != "Terrain")
								{
									iHits++;
								}
								if(iHits > 0) { break; }
							}
						}
						// On success every rigidbody in the vehicle is stopped and the saved
						// transforms are restored; if no spot is free the vehicle stays where it
						// was.
						if(iHits == 0)
						{
							xTransform.position = vPutPosition;
							xTransform.rotation = xYawRot;
							Rigidbody xBody = m_xBody;
							xBody.velocity = Vector3.zero;
							xBody.angularVelocity = Vector3.zero;
							Rigidbody[] axRigidBody = GetComponentsInChildren<Rigidbody>();
							if(axRigidBody != null)
							{
								foreach(Rigidbody xRigidBody in axRigidBody)
								{
									xRigidBody.velocity = Vector3.zero;
									xRigidBody.angularVelocity = Vector3.zero;
								}
							}
							m_xTransformRestore.Restore();
							bPlaceFound = true;
							break;
						}
					}
					if(bPlaceFound) { break; }
				}
			}
        }
		
		// Set through the first wheel collider, which Unity applies to all wheel colliders on the
		// same rigidbody; criticalSpeed is turned from km/h to m/s, so 15 becomes about 4.17.
		m_axWheel[0].m_xWheelCollider.ConfigureVehicleSubsteps(criticalSpeed / 3.6f, stepsBelow, stepsAbove);

		// Rigidbody speed in m/s times 3.6 is km/h; m_fSpeed moves halfway toward it each frame,
		// so from 0 toward a steady 40 it reads 20, 30, 35.
		float fSpeed = m_xBody.velocity.magnitude * 3.6f;
		float fRPM = 0.0f;
		int iGear = m_bReverse ? -1 : 1;

		// Determine speed
		m_fSpeed = m_fSpeed + ((fSpeed - m_fSpeed) * 0.5f);

		// Determine distance
		float fDist = (xTransform.position - m_vPrevPos).magnitude;
        m_vPrevPos = xTransform.position;
		// A jump of more than 10 units in one frame, such as the reset above, adds no distance.
		if(fDist > 10.0f) { fDist = 0.0f; }

		float fKmPerHour = 10.0f;
		// m_fKm grows by distance times 10 / 1000 per frame, so 2 units add 0.02; the same
		// distance times 10 goes to fuel consumption.
		m_xGameVehicle.m_fKm += fDist * fKmPerHour / 1000.0f;

		// Without an engine component RPM eases toward 0 and the gear stays 1 forward or -1
		// reverse; with one, the forward gear comes from the engine and gear 1 below 0.1 km/h is
		// shown as 0.
		if(m_xEngine != null)
		{
			// Determine gear and rpm
			m_xEngine.UpdateEngine(m_fSpeed);
			fRPM = m_xEngine.m_fRPM;
			if(iGear > 0) { iGear = m_xEngine.m_xGear; }
			if(iGear == 1 && m_fSpeed < 0.1f) { iGear = 0; }
		}

		// RPM has % of jitter because of RPM confniguration
		m_fRPM = m_fRPM + ((fRPM - m_fRPM) * 0.5f);
		m_iGear = iGear;

		// Calculate fuel consumption
		FuelConsumption.Update(this, fDist * fKmPerHour, m_fFuelConsumptionFactor);

		// Temperature
		Temp.Update(this);

		// Is still
		m_bStill = (m_xBody.velocity.magnitude < 0.5f);

		// Revearse
		if(m_xBody.velocity.magnitude < 5.0f)
		{
			// Below 5 units/s the direction flips when the smoothed acceleration points the other
			// way, but only once per press: m_bCanChangeDirection is cleared here and set again in
			// FixedUpdate after the pedal drops below 0.95, so a held pedal does not rock the
			// vehicle back and forth.
			if(m_bReverse)
			{
				if(m_fAcceleration > 0.0f && m_bCanChangeDirection)
				{
					m_bCanChangeDirection = false;
					m_bReverse = false;
				}
			}
			else
			{
				if(m_fAcceleration < 0.0f && m_bCanChangeDirection)
				{
					m_bCanChangeDirection = false;
					m_bReverse = true;
				}
			}
		}
		
		// Actual motion also corrects the flag: rolling backward faster than 0.3 along the forward
		// axis in gear 1 switches to reverse, and rolling forward in gear -1 switches back.
		bool bGoingForward = Vector3.Dot(m_xBody.velocity, transform.forward) > 0.3f;
		bool bGoingReverse = Vector3.Dot(m_xBody.velocity, transform.forward) < -0.3f;
		if(m_iGear == 1 && bGoingReverse) { m_bReverse = true; }
		if(m_iGear == -1 && bGoingForward) { m_bReverse = false; }

		// In reverse the pedal sense flips, so the brake (negative acceleration) becomes torque
		// for the reversed motor and the accelerator becomes braking.
		float fTargetAcceleration = m_fAcceleration;
		if(m_bReverse) { fTargetAcceleration = -fTargetAcceleration; }
		
        float fAngle = maxAngle * m_fSteering;
        float fForwardTorque = fTargetAcceleration;
		float fReverseTorque = -fTargetAcceleration;
		// Target speed in km/h is TopSpeed times the speed factor, cut to 30% but not below 20
		// when the service system is on and there is an incident, or when there is no incident,
		// the task is not SkyBridge and fuel is below 1. Example: TopSpeed 100 with low fuel gives
		// 30; TopSpeed 50 gives 15, raised to 20.
		float fWant = TopSpeed * m_fSpeedFactor;
        if(MainGame.me.Service.m_bEnable && m_xGameVehicle.m_eIncident != EVehicleIncident.None)
        {
            fWant *= 0.3f;
            if(fWant < 20.0f) { fWant = 20.0f; }
        }
        if(m_xGameVehicle.m_eIncident == EVehicleIncident.None && m_xGameVehicle.TaskType != ETaskType.SkyBridge && m_xGameVehicle.m_fFuel < 1.0f)
        {
            fWant *= 0.3f;
            if(fWant < 20.0f) { fWant = 20.0f; }
        }


        // Reverse replaces the target with TopSpeedReverse, and a non-neutral switch board then
        // replaces whatever value is left.
        if (m_bReverse)
        {
            fWant = TopSpeedReverse;
        }

        if (VehicleHud != null && VehicleHud.SwitchBoard.isInNeutral() == false)
        {
            fWant = TopSpeedWhenNotInNeutral;
        }

        // Drive force falls as speed nears the target along TorqueCurve and is zero above it; at
        // 50 of 100 km/h the curve is sampled at 0.5, between its 0.6 and 0 keys.
        float fForce = maxTorque * TorqueCurve.Evaluate(Mathf.Clamp((m_fSpeed / fWant), 0.0f, 1.0f)) * m_fSpeedFactor;
        if(m_fSpeed > fWant) { fForce = 0.0f; }
        // Only the positive half of each survives; with the pedal exactly at rest both are zero,
        // and a tiny brake value is used instead.
        if(fForwardTorque <= 0.0f) { fForwardTorque = 0.0f; }
		if(fReverseTorque <= 0.0f) { fReverseTorque = 0.0f; }
		if(fForwardTorque == 0.0f && fReverseTorque == 0.0f) { fReverseTorque = 0.00001f; } // Boost Unity over the edge

		m_fHandBrake = TInput.GetInput("VehicleHandbrake");

		// Change active camera
		if(TInput.GetInputDown("VehicleCameraChange"))
		{
			// Cycles the camera mode by integer value and wraps to 0 after the number of enum
			// values, so the values must run from 0 without gaps.
			int iMode = (int)m_xGameVehicle.m_eCameraMode;
			iMode++;
			if(iMode >= Enum.GetValues(typeof(ECameraMode)).Length) { iMode = 0; }
			SetVehicleCamera((ECameraMode)iMode);
		}

        // When the speed difference gets too big due to stacking braking input
        // reverse it.
        float fDiff = m_fSpeed - fWant;
        if(fDiff > 0.0f)
        {
            fForwardTorque *= eMath.Blend(fDiff, 0.0f, 10.0f, 1.0f, 0.0f, true);
        }

		// Wear, incidents and the HUD update once per driving frame, before the wheels get their
		// new torques.
		m_xGameVehicle.UpdateWear();
        m_xGameVehicle.UpdateIncidents();
        if(VehicleHud != null) { VehicleHud.UpdateVehicle(this); }

        // Near standstill with no drive and almost no brake input, fReverseTorque is recomputed
        // from m_fSpeed through eMath.Blend so the wheels get a small holding brake.
        if(fTargetAcceleration < 0.01f && m_fSpeed < 0.2f && fReverseTorque < 0.01f)
        {
            fReverseTorque = eMath.Blend(m_fSpeed, 1.0f, 2.0f, 0.01f, 0.0f, true);
        }
        
		// Per-wheel factors scale the shared values; a factor of 0 leaves that wheel's steer angle
		// or motor torque as it was, while brake torque is written on every active wheel. Foot and
		// hand brake are not added: the larger wins, so fReverseTorque 0.5 with brakeTorque 10000
		// gives 5000, and a full hand brake with factor 1 gives 30000, which is used.
		foreach(Wheel xWheel in m_axWheel)
        {
			if(!xWheel.gameObject.activeInHierarchy) { continue; }

			if(xWheel.SteeringFactor != 0.0f)
			{
				xWheel.m_xWheelCollider.steerAngle = (fAngle * xWheel.SteeringFactor);
			}

			if(xWheel.DriveFactor != 0.0f)
			{
                xWheel.m_xWheelCollider.motorTorque = ((m_bReverse ? -1 : 1) * fForwardTorque * fForce * xWheel.DriveFactor);
            }

            float fBrake = 0.0f;
			if(xWheel.BrakeFactor > 0.0f && fReverseTorque > 0.0f)
            {
                fBrake = fReverseTorque * brakeTorque * xWheel.BrakeFactor * m_fBrakeFactor;
            }
			if(xWheel.HandBrakefactor > 0.0f && m_fHandBrake > 0.0f)
			{
				float fHandblock = m_fHandBrake * handBrakeTorque * xWheel.HandBrakefactor;
				if(fHandblock > fBrake) { fBrake = fHandblock; }
            }
            
            xWheel.m_xWheelCollider.brakeTorque = fBrake;
        }

        if (Time.fixedTime > m_fNextSlowUpdate)
        {
            m_fNextSlowUpdate = Time.fixedTime + 5.0f;

        }
        
    }

    /// <summary>
    /// Anti-roll between a wheel and its AntiRollPair: each side's extension is the distance from
    /// wheel to ground contact minus the radius, divided by the suspension travel, and is 1 for a
    /// wheel off the ground. The difference times AntiRoll pushes the body down at the more
    /// extended wheel and up at the other, so 0.8 against 0.3 with AntiRoll 5000 gives 2500.
    /// </summary>
    void AntiRollUpdate(Wheel xWheel)
    {
		var xHit = new WheelHit();
        float fLHeight = 1.0f;
        float fRHeight = 1.0f;

        WheelCollider xLeft = xWheel.m_xWheelCollider;
        WheelCollider xRight = xWheel.AntiRollPair.m_xWheelCollider;
        // Ordering by local x makes xLeft the lower-x wheel of the pair, whichever of the two
        // called.
        if(xLeft.transform.localPosition.x > xRight.transform.localPosition.x)
        {
            WheelCollider xSwap = xLeft;
            xLeft = xRight;
            xRight = xSwap;
        }

		bool grounded = xLeft.GetGroundHit(out xHit);
        if(grounded)
        {
			fLHeight = ((-xLeft.transform.InverseTransformPoint(xHit.point).y - xLeft.radius) / xLeft.suspensionDistance);
        }

		bool rgrounded = xRight.GetGroundHit(out xHit);
        if(rgrounded)
        {
			fRHeight = ((-xRight.transform.InverseTransformPoint(xHit.point).y - xRight.radius) / xRight.suspensionDistance);
        }

        float fAntiRoll = (fLHeight - fRHeight) * xWheel.AntiRoll;
        if(grounded)
        {
            m_xBody.AddForceAtPosition(xLeft.transform.up * -fAntiRoll, xLeft.transform.position);
        }
        if(rgrounded)
        {
            m_xBody.AddForceAtPosition(xRight.transform.up * fAntiRoll, xRight.transform.position);
        }
    }

    /// <summary>
    /// Input is read here and smoothed toward the raw axes; Update consumes the smoothed values.
    /// The combined axis is accelerate minus brake, so both pressed fully gives 0.
    /// </summary>
    void FixedUpdate()
    {
		if(m_bAI) { return; }

        if(m_xBody == null)
            return;

        float fAccelerate = TInput.GetAxis("VehicleAccelerate") - TInput.GetAxis("VehicleBrake");
		float fSteering = TInput.GetAxis("VehicleSteering");

        // Cruise control holds the pedal value from when the cruise button was pressed while
        // accelerating above 0.1; braking over 0.05, pressing cruise again or pressing more than
        // 0.05 past the held value cancels it. Example: held at 0.6, a pedal at 0.3 keeps 0.6 and
        // a pedal at 0.7 cancels.
        if(m_fCruiseControlSpeed > 0.1f)
        {
            if(TInput.GetAxis("VehicleBrake") > 0.05f || TInput.GetInputDown("VehicleCruise")) { m_fCruiseControlSpeed = 0.0f; }
            else if(fAccelerate > (m_fCruiseControlSpeed + 0.05f)) { m_fCruiseControlSpeed = 0.0f; }
            else { fAccelerate = m_fCruiseControlSpeed; }
        }
        else
        {
            if(fAccelerate > 0.1f && TInput.GetInputDown("VehicleCruise")) { m_fCruiseControlSpeed = fAccelerate; }
        }
		
        // Re-arms a direction change once slower than 5 units/s and the pedal is below 0.95 either
        // way.
        if(m_xBody.velocity.magnitude < 5.0f && m_bCanChangeDirection == false && Mathf.Abs(fAccelerate) < 0.95f)
        {
            m_bCanChangeDirection = true;
        }

        // The per-step rate comes from eMath.Blend of speed with bounds 5 and 50 km/h and rates
        // 0.08 and 0.02; the same rate drives acceleration up and down and steering.
        float fATAcclSpeedLimit = 5.0f;
        float fATAcclSpeedLimitTop = 50.0f;
        float fATAcclSpeedLimitFactor = 0.08f;
        float fATAcclSpeedLimitFactorTop = 0.02f;

        float fReactionFactor = eMath.Blend(m_fSpeed, fATAcclSpeedLimit, fATAcclSpeedLimitTop, fATAcclSpeedLimitFactor, fATAcclSpeedLimitFactorTop, true);
        float fBreakFactor = eMath.Blend(m_fSpeed, fATAcclSpeedLimit, fATAcclSpeedLimitTop, fATAcclSpeedLimitFactor, fATAcclSpeedLimitFactorTop, true);

        // Moves m_fAcceleration toward the input by at most one rate step and never past it; at
        // 0.08 per step, going from 0 to a full pedal of 1 takes 13 fixed steps.
        if (m_fAcceleration < fAccelerate)
        {
            m_fAcceleration += fReactionFactor;
            if (m_fAcceleration > fAccelerate)
            {
                m_fAcceleration = fAccelerate;
            }
        }
        if (m_fAcceleration > fAccelerate)
        {
			m_fAcceleration -= fBreakFactor;
			
			if (m_fAcceleration < fAccelerate)
            {
                m_fAcceleration = fAccelerate;
            }
        }
        //steering
        if (m_fSteering < fSteering)
		{
			// Steering uses the same speed-based rate and also stops exactly at the axis value.
			m_fSteering += fBreakFactor;
            if (m_fSteering > fSteering)
            {
                m_fSteering = fSteering;
            }
        }
        if (m_fSteering > fSteering)
		{
			m_fSteering -= fBreakFactor;
            if (m_fSteering < fSteering)
            {
                m_fSteering = fSteering;
            }
        }

		// Number of skidmarksections.
        int aiSkids = 0;

        // Skidmark strength cap from body speed in km/h, blended with bounds 10 and 25 and values
        // 0.5 and 0.9.
        float fFade = eMath.Blend(m_xBody.velocity.magnitude * 3.6f, 10.0f, 25.0f, 0.5f, 0.9f, true);
        foreach(Wheel xWheel in m_axWheel)
        {
			if(!xWheel.gameObject.activeInHierarchy) { continue; }

            if (xWheel.AntiRollPair != null)
            {
                AntiRollUpdate(xWheel);
            }

            // Without a Skidmarks renderer the rest of the loop is skipped, but anti-roll above
            // has already run for this wheel.
            if (Skidmarks == null)
                continue;

			//get wheel hit for it is quicker than calculating all suspension.
			WheelHit xWheelHit;
			bool bValid = xWheel.m_xWheelCollider.GetGroundHit(out xWheelHit);
            if(bValid && Skidmarks != null)
            {
                // Forward and sideways slip sizes are each blended to a strength up to fFade and
                // added; a positive sum lays a mark 1.5 physics steps of travel ahead of the
                // contact point, and zero ends the current mark.
                float fForward = eMath.Blend(Mathf.Abs(xWheelHit.forwardSlip), 0.4f, 0.9f, 0.0f, fFade, true);
                float fSideways = eMath.Blend(Mathf.Abs(xWheelHit.sidewaysSlip), 0.2f, 0.4f, 0.0f, fFade, true);
                float fMark = fForward + fSideways;

                if(fMark > 0.0f)
                {
                    Vector3 vPosition = xWheelHit.point + m_xBody.velocity * Time.fixedDeltaTime * 1.5f;
                    xWheel.m_xSkidmark.AddSkidmark(Skidmarks, vPosition, xWheelHit.normal, fMark, xWheel.TireWidth, Time.fixedDeltaTime);
                }
                else
                {
                    xWheel.m_xSkidmark.StopSkidmarks();
                }
            }
			
			aiSkids++;
		}
    }

	//Immobilize vehicle eg In case of a breakdown
    public void Immobilize(bool bEnable = true)
    {
        // Immobilizing stops wheel updates and makes every child rigidbody kinematic, including
        // inactive ones, except those with a collision-avoidance helper; releasing enables the
        // wheel components and colliders again. Action targeting is stopped either way.
        SetImmobilize(bEnable);

        foreach (var wheel in m_axWheel)
        {
			wheel.m_bUpdate = bEnable == false;
			if (bEnable == false)
			{
				wheel.enabled = true;
				wheel.GetComponent<WheelCollider>().enabled = true;
			}
        }

        Rigidbody[] axRigidBody = gameObject.GetComponentsInChildren<Rigidbody>(true);
        foreach(Rigidbody xRigidBody in axRigidBody)
        {
            VehicleCollisionAvoidanceHelper xHelper = xRigidBody.GetComponent<VehicleCollisionAvoidanceHelper>();
            if(xHelper != null) { continue; }
            xRigidBody.isKinematic = bEnable;
        }

		m_xGameVehicle.StopActionTargeting(true);
    }

    /// <summary>
    /// Sets only the flag that GetSaveData writes; wheels and bodies are left as they are.
    /// </summary>
    public void SetImmobilize(bool immobilize)
    {
        immobilized = immobilize;
    }
	
	/// <summary>
	/// Does nothing without an AI component. Turning AI on immobilizes the vehicle and lets Update
	/// disable this component on its next run; turning it off enables this component and the
	/// suspension helper before releasing the bodies.
	/// </summary>
	public void EnableAI(bool bEnable = true)
	{
		if(m_xAIVehicle == null) { return; }
		m_bAI = bEnable;
		if(bEnable == false)
		{
            enabled = true;
            if (m_xEasySuspension != null) { m_xEasySuspension.enabled = true; }
		}
		Immobilize(bEnable);
    }

	/// <summary>
	/// Child named ParkingPosition, or null; SetPosition offsets by its local position.
	/// </summary>
	[HideInInspector]
	public Transform m_xParkingPosition;

	/// <summary>
	/// These are the visible bounds of the vehcle. Used for positioning.
	/// </summary>
	[HideInInspector]
	public Bounds m_xBounds;
	/// <summary>
	/// Encloses all visible renderers, grown from the vehicle origin; its extents size the reset
	/// box cast.
	/// </summary>
	Bounds vehicleBounds;
	/// <summary>
	/// Union of the Save child's box colliders; zero extents mean there is no trailer.
	/// </summary>
	Bounds trailerBounds;

	[HideInInspector]
	public bool m_bActive;

	[HideInInspector]
	public bool m_bStill;

	/// <summary>
	/// Holds the transforms saved from the Save child in Start and restored on a reset and in
	/// CargoShowAll.
	/// </summary>
	TransformRestore m_xTransformRestore = new TransformRestore();
    
	/// <summary>
	/// The first collider seeds the bounds so the world origin is not pulled in, as it would be by
	/// growing a default Bounds; later ones are merged. Without box colliders the result is an
	/// empty box at the origin.
	/// </summary>
	void CalculateTrailerBounds(UnityEngine.Transform xSave)
    {
		BoxCollider[] axCollider = xSave.GetComponentsInChildren<BoxCollider>();
		trailerBounds = new Bounds();
		bool bStart = false;
		foreach(BoxCollider xCollider in axCollider)
		{
			if(bStart == false)
			{
				trailerBounds = xCollider.bounds;
				bStart = true;
			}
			else
			{
				trailerBounds = EncapsulateAdjustCenter(trailerBounds, xCollider.bounds);				
			}
		}
	}
	
    /// <summary>
    /// Returns the smallest box holding both, built from their min and max corners. Example: center
    /// (0,0,0) and (3,0,0), both with extents (1,1,1), give min x -1 and max x 4, so extents
    /// (2.5,1,1) and center (1.5,0,0).
    /// </summary>
    Bounds EncapsulateAdjustCenter(Bounds bounds1, Bounds bounds2)
 	{
	    Vector3 b1max = bounds1.center + bounds1.extents;
	    Vector3 b1min = bounds1.center - bounds1.extents;

	    Vector3 b2max = bounds2.center + bounds2.extents;
	    Vector3 b2min = bounds2.center - bounds2.extents;

	    if (b2max.x > b1max.x) b1max.x = b2max.x;
	    if (b2max.y > b1max.y) b1max.y = b2max.y;
	    if (b2max.z > b1max.z) b1max.z = b2max.z;

	    if (b2min.x < b1min.x) b1min.x = b2min.x;
	    if (b2min.y < b1min.y) b1min.y = b2min.y;
	    if (b2min.z < b1min.z) b1min.z = b2min.z;
				
		Bounds retBounds = new Bounds();
	    retBounds.extents = new Vector3((b1max.x - b1min.x)*0.5f, (b1max.y - b1min.y) * 0.5f, (b1max.z - b1min.z) * 0.5f);
	    retBounds.center = new Vector3(retBounds.extents.x + b1min.x, retBounds.extents.y + b1min.y, retBounds.extents.z + b1min.z);

	    return retBounds;
 	}


	/// <summary>
	/// Restores the transforms saved from the Save child, then activates every cargo object of the
	/// given type.
	/// </summary>
	public void CargoShowAll(ETaskCargoType eCargo = ETaskCargoType.Main)
	{
		m_xTransformRestore.Restore();
        foreach (var cargo in m_axCargo)
        {
            if (cargo.CargoType == eCargo) { cargo.gameObject.SetActive(true); }
        }
	}

	/// <summary>
	/// Activates the first hidden cargo of the type in array order and returns true when that one
	/// is the last entry of the whole array, or when none is hidden. Example: with types [Main,
	/// Main, Other] all hidden, two calls return false and a third finds nothing to show and
	/// returns true.
	/// </summary>
	public bool CargoShowNext(ETaskCargoType eCargo = ETaskCargoType.Main)
    {
        for (int i = 0; i < m_axCargo.Length; i++)
        {
            TaskCargo xCargo = m_axCargo[i];
            if(xCargo.CargoType != eCargo) { continue; }
            if (xCargo.gameObject.activeSelf == true) { continue; }
            xCargo.gameObject.SetActive(true);
            return i == m_axCargo.Length - 1;
        }
        return true;
    }

    /// <summary>
    /// Reads m_axCargo, so Awake or the lookup in GetSaveData must have filled it.
    /// </summary>
    public void CargoHideAll(ETaskCargoType eCargo = ETaskCargoType.Main)
    {
        foreach (var cargo in m_axCargo)
        {
            if (cargo.CargoType == eCargo) { cargo.gameObject.SetActive(false); }
        }
    }

    /// <summary>
    /// Hides the first visible cargo of the type, scanning from the start, so the cargo shown first
    /// by CargoShowNext is hidden first.
    /// </summary>
    public void CargoHideOne(ETaskCargoType eCargo = ETaskCargoType.Main)
    {
        foreach(var cargo in m_axCargo)
        {
            if(cargo.CargoType != eCargo) { continue; }
            if(cargo.gameObject.activeSelf == false) { continue; }
            cargo.gameObject.SetActive(false);
            return;
        }
    }

	// Save / load
	public void LoadData(VehicleData vehicleData)
	{
		// Restores a vehicle in a fixed order: identity, bounds, active state, trailer bounds, AI,
		// transform, fuel, physics state, game vehicle, cargo, AI flag, factors, immobilized
		// state, action point, switches and character.
		m_xParkingPosition = transform.Find("ParkingPosition");
		m_sSourceGuid = vehicleData.sourceGuid;
		// The link type becomes the full runtime type name.
		m_xLinkId.m_sType = GetType().ToString();
		m_xLinkId.m_sId = vehicleData.guid;

		// Rebuild the bounds of the vehicle
		MeshRenderer[] axMeshes = GetComponentsInChildren<MeshRenderer>();
		SkinnedMeshRenderer[] axSkinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		m_xBounds = new Bounds();
		vehicleBounds = new Bounds();
		vehicleBounds.center = transform.position;
		foreach(MeshRenderer xRenderer in axMeshes)
		{
			if(xRenderer.enabled == false || xRenderer.gameObject.activeSelf == false) { continue; }
			vehicleBounds.Encapsulate(xRenderer.bounds);
			if(GetBoxSize(xRenderer.bounds.size) > GetBoxSize(m_xBounds.size)) { m_xBounds = xRenderer.bounds; }
		}
		foreach(SkinnedMeshRenderer xRenderer in axSkinnedMeshes)
		{
			if(xRenderer.enabled == false || xRenderer.gameObject.activeSelf == false) { continue; }
			vehicleBounds.Encapsulate(xRenderer.bounds);
			if(GetBoxSize(xRenderer.bounds.size) > GetBoxSize(m_xBounds.size)) { m_xBounds = xRenderer.bounds; }
		}

		gameObject.SetActive(vehicleData.active);

		UnityEngine.Transform xSave = this.transform.FindDeepChild("Save");
		if(xSave != null) { CalculateTrailerBounds(xSave); }
		else { trailerBounds = new Bounds(); }

		if(m_xAIVehicle != null)
		{
			m_xAIVehicle.InitializeTrailers();
			m_xAIVehicle.LoadData(vehicleData.aiVehicle);
			m_xAIVehicle.m_xLinkId.m_sId = vehicleData.guid;
		}

		// Position and rotation are local to the parent, matching GetSaveData.
		transform.localPosition = new Vector3(vehicleData.posX, vehicleData.posY, vehicleData.posZ);
		transform.localRotation = new Quaternion(vehicleData.qtX, vehicleData.qtY, vehicleData.qtZ, vehicleData.qtW);

		if(m_xEasySuspension == null) { m_xEasySuspension = GetComponent<EasySuspension>(); }

		FuelConsumption.LoadData(vehicleData.fuelConsumption);

		// Velocities are zeroed so motion from before the load does not carry the restored
		// transform away.
		if(m_xBody == null) { m_xBody = GetComponent<Rigidbody>(); }
		if(m_xBody != null)
		{
			m_xBody.velocity = Vector3.zero;
			m_xBody.angularVelocity = Vector3.zero;
		}

		// Smoothed speed, RPM and gear are restored as saved, while m_bStill is set to true.
		m_fSpeed = vehicleData.speed;
		m_fRPM = vehicleData.rpm;
		m_iGear = vehicleData.gear;
		m_fFuelUsage = vehicleData.fuelUsage;
		m_bReverse = vehicleData.reverse;
		m_fHandBrake = vehicleData.handBrake;
		m_vPrevPos = new Vector3(vehicleData.prevPosX, vehicleData.prevPosY, vehicleData.prevPosZ);

		m_xGameVehicle.LoadData(vehicleData.gameVehicleData);
		m_bActive = vehicleData.vehicleActive;
		m_bStill = true;

		// Restore the cargo
		if(m_axCargo == null || m_axCargo.Length == 0) { m_axCargo = GetComponentsInChildren<TaskCargo>(true); }
		if(m_axCargo != null)
		{
			foreach(TaskCargo xCargo in m_axCargo)
			{
				// Each cargo is matched to saved data by its source guid, or by its link id when
				// it has none; the first matching entry wins and unmatched cargo keeps its current
				// state.
				string sKey = string.IsNullOrEmpty(xCargo.m_sSourceGuid) ? xCargo.m_xLinkId.m_sId : xCargo.m_sSourceGuid;
				for(int i = 0; i < vehicleData.taskCargo.Count; i++)
				{
					if(vehicleData.taskCargo[i].sourceGuid != sKey) { continue; }
					xCargo.LoadData(vehicleData.taskCargo[i]);
					break;
				}
			}
		}

		// A non-AI vehicle enables this component and its suspension helper; an AI vehicle leaves
		// them as they are, and Update, if it runs, turns them off.
		m_bAI = vehicleData.ai;
		if(m_bAI == false)
		{
			if(m_xEasySuspension != null) { m_xEasySuspension.enabled = true; }
			enabled = true;
		}

		// Factors come from the save, not from UpdateUpgradeFactors, so they hold until the next
		// start recomputes them.
		m_fSpeedFactor = vehicleData.speedFactor;
		m_fFuelConsumptionFactor = vehicleData.fuelConsumptionFactor;
		m_fBrakeFactor = vehicleData.brakeFactor;
		m_fReliabilityModifier = vehicleData.reliabilityModifier;
		immobilized = vehicleData.immobilized;

		// Apply the immobilized state
		Rigidbody[] axBodies = GetComponentsInChildren<Rigidbody>(true);
		// Applies the immobilized flag as Immobilize does, but also skips a SkyBridge's body named
		// Joint0 and leaves action targeting alone.
		SkyBridge xSkyBridge = GetComponent<SkyBridge>();
		if(axBodies != null)
		{
			foreach(Rigidbody xRigidBody in axBodies)
			{
				if(xSkyBridge != null && xRigidBody.name == "Joint0") { continue; }
				if(xRigidBody.GetComponent<VehicleCollisionAvoidanceHelper>() != null) { continue; }
				xRigidBody.isKinematic = immobilized;
			}
		}
		foreach(Wheel xWheel in m_axWheel)
		{
			xWheel.m_bUpdate = immobilized == false;
			if(immobilized == false)
			{
				xWheel.enabled = true;
				xWheel.GetComponent<WheelCollider>().enabled = true;
			}
		}

		if(m_xActionPoint == null) { m_xActionPoint = GetComponentInChildren<ActionPoint>(); }
		if(m_xActionPoint != null) { m_xActionPoint.Show(vehicleData.actionPointShowing); }

		// Restore the switches
		if(m_axVehicleSwitch == null || m_axVehicleSwitch.Length == 0) { m_axVehicleSwitch = GetComponentsInChildren<VehicleSwitch>(); }
		if(m_axVehicleSwitch != null && vehicleData.vehicleSwitch != null)
		{
			foreach(VehicleSwitch xSwitch in m_axVehicleSwitch)
			{
				// Switches use the same key rule as cargo.
				string sKey = string.IsNullOrEmpty(xSwitch.m_sSourceGuid) ? xSwitch.m_xLinkId.m_sId : xSwitch.m_sSourceGuid;
				for(int i = 0; i < vehicleData.vehicleSwitch.Count; i++)
				{
					if(vehicleData.vehicleSwitch[i].sourceGuid != sKey) { continue; }
					xSwitch.LoadData(vehicleData.vehicleSwitch[i]);
					break;
				}
			}
		}

		if(vehicleCharacter != null) { vehicleCharacter.LoadData(vehicleData.vehicleCharacter); }

		// Start checks this and skips recomputing what was just restored.
		loaded = true;
	}

	/// <summary>
	/// Passes the game state to the game vehicle, the AI and each matched switch after LoadData;
	/// switches are matched by the same key rule and need m_axVehicleSwitch already filled.
	/// </summary>
	public void LinkData(TGameState gameState, VehicleData vehicleData)
	{
		m_xGameVehicle.LinkData(gameState, vehicleData.gameVehicleData);
		if(m_xAIVehicle != null) { m_xAIVehicle.LinkData(gameState, vehicleData.aiVehicle); }

		if(m_axVehicleSwitch != null && vehicleData.vehicleSwitch != null)
		{
			foreach(VehicleSwitch xSwitch in m_axVehicleSwitch)
			{
				string sKey = string.IsNullOrEmpty(xSwitch.m_sSourceGuid) ? xSwitch.m_xLinkId.m_sId : xSwitch.m_sSourceGuid;
				for(int i = 0; i < vehicleData.vehicleSwitch.Count; i++)
				{
					if(vehicleData.vehicleSwitch[i].sourceGuid != sKey) { continue; }
					xSwitch.LinkData(gameState, vehicleData.vehicleSwitch[i]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Collects the state LoadData reads back, with version 0.
	/// </summary>
	public VehicleData GetSaveData()
	{
		VehicleData xData = new VehicleData();
		xData.version = 0;
		xData.sourceGuid = m_sSourceGuid;
		xData.guid = m_xLinkId.m_sId;
		xData.active = gameObject.activeSelf;

		Vector3 vPosition = transform.localPosition;
		xData.posX = vPosition.x;
		xData.posY = vPosition.y;
		xData.posZ = vPosition.z;
		Quaternion xRotation = transform.localRotation;
		xData.qtX = xRotation.x;
		xData.qtY = xRotation.y;
		xData.qtZ = xRotation.z;
		xData.qtW = xRotation.w;

		xData.fuelConsumption = FuelConsumption.GetSaveData();
		xData.speed = m_fSpeed;
		xData.rpm = m_fRPM;
		xData.gear = m_iGear;
		xData.fuelUsage = m_fFuelUsage;
		xData.reverse = m_bReverse;
		xData.handBrake = m_fHandBrake;
		xData.prevPosX = m_vPrevPos.x;
		xData.prevPosY = m_vPrevPos.y;
		xData.prevPosZ = m_vPrevPos.z;
		xData.gameVehicleData = m_xGameVehicle.GetSaveData();
		xData.vehicleActive = m_bActive;

		xData.taskCargo = new List<TaskCargoData>();
		// If Start has not run yet, the cargo list is fetched here and all Main cargo is hidden
		// first, so such a vehicle saves its Main cargo as hidden.
		if(initialized == false)
		{
			m_axCargo = GetComponentsInChildren<TaskCargo>(true);
			CargoHideAll();
		}
		if(m_axCargo != null)
		{
			foreach(TaskCargo xCargo in m_axCargo)
			{
				xData.taskCargo.Add(xCargo.GetSaveData());
			}
		}

		// A vehicle without AI still writes an AI entry, marked with exists false.
		if(m_xAIVehicle != null)
		{
			xData.aiVehicle = m_xAIVehicle.GetSaveData();
		}
		else
		{
			xData.aiVehicle = new AIVehicleData();
			xData.aiVehicle.version = 0;
			xData.aiVehicle.exists = false;
		}

		xData.ai = m_bAI;
		xData.speedFactor = m_fSpeedFactor;
		xData.fuelConsumptionFactor = m_fFuelConsumptionFactor;
		xData.brakeFactor = m_fBrakeFactor;
		xData.reliabilityModifier = m_fReliabilityModifier;
		xData.immobilized = immobilized;
		// Saved as showing only when the action point's own GameObject is self-active.
		xData.actionPointShowing = m_xActionPoint != null && m_xActionPoint.gameObject.activeSelf;

		// The switch list stays null when the switch array is null; LoadData and LinkData skip a
		// null list.
		if(m_axVehicleSwitch != null)
		{
			xData.vehicleSwitch = new List<VehicleSwitchData>();
			foreach(VehicleSwitch xSwitch in m_axVehicleSwitch)
			{
				xData.vehicleSwitch.Add(xSwitch.GetSaveData());
			}
		}

		if(vehicleCharacter != null) { xData.vehicleCharacter = vehicleCharacter.GetSaveData(); }

		return xData;
	}

	/// <summary>
	/// Includes inactive wheels; the driving loops skip wheels that are not active in the
	/// hierarchy.
	/// </summary>
	[HideInInspector]
    public Wheel[] m_axWheel;
	[HideInInspector]
	public VehicleUpgrade[] m_axUpgrade;

	[HideInInspector]
	public AIVehicle m_xAIVehicle = null;

	[HideInInspector]
	public Rigidbody m_xBody;

	[HideInInspector]
	public VehicleEngine m_xEngine;
	
	/// <summary>
	/// Smoothed speed in km/h.
	/// </summary>
	[HideInInspector]
	public float m_fSpeed;

	[HideInInspector]
	public float m_fRPM;

	/// <summary>
	/// -1 in reverse, 0 for gear 1 near standstill, otherwise the engine gear, or 1 without an
	/// engine.
	/// </summary>
	[HideInInspector]
	public int m_iGear;

	[HideInInspector]
	public float m_fFuelUsage;

	// Is teh vheicle revesed?
	[HideInInspector]
	public bool m_bReverse;
	
	[HideInInspector]
	public float m_fHandBrake;
	
	/// <summary>
	/// Position from the previous frame for distance; it is saved, so the first frame after a load
	/// measures from it.
	/// </summary>
	Vector3 m_vPrevPos;

	[HideInInspector]
	public TaskCargo[] m_axCargo;

	[HideInInspector]
	public bool m_bAI;

    /// <summary>
    /// Shared by all vehicles; StartVehicle stops the vehicle held here before setting itself.
    /// </summary>
    public static Vehicle m_xActiveVehicle = null;
	[HideInInspector]
	public string m_sSourceGuid;
	[HideInInspector]
	public ActionArea m_xActionArea;

	[HideInInspector]
	public VehicleSwitch[] m_axVehicleSwitch;

    private float m_fSteering;
	/// <summary>
	/// Smoothed pedal value, negative for braking, written in FixedUpdate and read in Update for
	/// direction and torque.
	/// </summary>
	private float m_fAcceleration;

	/// <summary>
	/// Held pedal value; 0.1 or less means cruise is off.
	/// </summary>
	float m_fCruiseControlSpeed = 0.0f;

    /// <summary>
    ///  Makes sure you can not drive back and forth while standing still
    /// </summary>
    bool m_bCanChangeDirection;

    float m_fNextSlowUpdate = 0.0f;
	
	/// <summary>
	/// Looked up in Start or LoadData when missing, and disabled while AI drives.
	/// </summary>
	EasySuspension m_xEasySuspension;

    /// <summary>
    /// Set through SetImmobilize and saved and restored with the vehicle.
    /// </summary>
    private bool immobilized;
    private bool loaded;
	/// <summary>
	/// Set at the end of Start; GetSaveData uses it to decide whether the cargo array still needs
	/// filling.
	/// </summary>
	private bool initialized;
}

/*
 * A gate with a TemplateGate clones the template's gate setups into itself, so one authored layout
 * can serve many gates. Initialize copies the template setups and gives each clone, its action
 * areas, their callbacks and the gate's sky bridge a save-system id. The id is restored from the
 * loaded game state when a game is being loaded, and is random otherwise. It then registers these
 * objects with TSaveLoadManager and unregisters and destroys the gate's original child setups.
 * Start runs Initialize and later hands every setup in m_axGateSetup this gate and initializes it.
 * Update gives unassigned vehicle jobs to the gate's workers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AirportGate : GameBuilding
{
	/// <summary>
	/// A gate without a template is its own source: it is marked initialized so Initialize returns
	/// at once, and its authored child setups become m_axGateSetup. For objects active at scene
	/// load, Awake runs before any Start, so a templated gate finds the template's array already
	/// filled.
	/// </summary>
	private void Awake()
	{
		if (TemplateGate == null)
		{
			this.m_bInitialized = true;
			m_axGateSetup = GetComponentsInChildren<AirportGateSetup>();
		}
	}

	protected override void Start()
	{
		base.Start();
		m_xGameGate.m_xGate = this;
		// An existing camera reference is kept; one found among the children is switched off.
		if (OrbitCamera == null)
		{
			this.OrbitCamera = GetComponentInChildren<OrbitCamera>();
			if (OrbitCamera != null)
			{
				OrbitCamera.gameObject.SetActive(false);
			}
		}
		// Untemplated gates were already handled in Awake, so only templated gates clone here.
		if (TemplateGate != null)
		{
			this.Initialize();
		}
		// Deferred through DelayUpdateFrame with argument 2. It reads m_axGateSetup when it runs,
		// which for a templated gate is by then the cloned setups, and sets each setup's m_xGate
		// before calling its Initialize.
		MainGame.me.DelayUpdateFrame(() =>
		{
			AirportGateSetup[] axGateSetup = this.m_axGateSetup;
			for (int i = 0; i < axGateSetup.Length; i++)
			{
				AirportGateSetup airportGateSetup = axGateSetup[i];
				airportGateSetup.m_xGate = this;
				airportGateSetup.Initialize();
			}
		}, 2);
	}
	
	public void Initialize()
	{
		// Makes repeat calls harmless, including the call on the template below.
		if (m_bInitialized)
		{
			return;
		}
		m_bInitialized = true;
		// Captures the gate's own setups before any cloning; they serve as the filter below and
		// are destroyed at the end. Inactive setups are not included.
		AirportGateSetup[] axGateSetups = GetComponentsInChildren<AirportGateSetup>();
		// Only direct children are scanned, and the first TaskArea whose first ActionArea is a
		// sky-bridge RemoveFromGate task wins; it stays null if there is none.
		TaskArea removeFromGateTarget = null;
		for (int i = 0; i < this.transform.childCount; i++)
		{
			Transform xChild = this.transform.GetChild(i);
			TaskArea xTaskArea = xChild.GetComponent<TaskArea>();
			if (xTaskArea != null)
			{
				ActionArea[] axActionArea = xTaskArea.GetComponentsInChildren<ActionArea>();
				if (axActionArea != null && axActionArea.Length > 0 && axActionArea[0].Task == ETaskType.SkyBridge && axActionArea[0].WorkType == EAreaWorkType.RemoveFromGate)
				{
					removeFromGateTarget = xTaskArea;
					break;
				}
			}
		}
		// The template must be set up first so its m_axGateSetup is filled; a template that has
		// its own template clones from that one first.
		TemplateGate.Initialize();
		List<AirportGateSetup> axNewGateSetup = new List<AirportGateSetup>();
		AirportGateSetup[] axTemplateGateSetups = this.TemplateGate.m_axGateSetup;
		for (int iTemplateSetup = 0; iTemplateSetup < axTemplateGateSetups.Length; iTemplateSetup++)
		{
			AirportGateSetup xTemplateSetup = axTemplateGateSetups[iTemplateSetup];
			// When TemplateAllGates is false, a template setup is copied only if some existing
			// child setup has the same Plane and FlightType. For example, with one child for a
			// given plane and flight type, every template setup with that pair is copied and all
			// others are skipped; with no children, nothing is copied.
			if (!TemplateAllGates)
			{
				bool isFound = false;
				foreach (AirportGateSetup airportGateSetup in axGateSetups)
				{
					if (airportGateSetup.Plane == xTemplateSetup.Plane && airportGateSetup.FlightType == xTemplateSetup.FlightType)
					{
						isFound = true;
						break;
					}
				}
				if (!isFound)
				{
					continue;
				}
			}
			// The clone starts at the template setup's world pose with no parent; it is moved
			// under this gate below.
			AirportGateSetup newGateSetup = Instantiate(xTemplateSetup);
			if (TSaveLoadManager.HasLoadedGameState())
			{
				// Instantiate copies m_sSourceGuid, so the template's value decides the clone's;
				// an empty one falls back to the template setup's own id.
				if (string.IsNullOrEmpty(xTemplateSetup.m_sSourceGuid))
				{
					newGateSetup.m_sSourceGuid = xTemplateSetup.m_xLinkId.m_sId;
				}

				// Saved setups are keyed by source id and this gate's id, so the same template
				// setup resolves to a different record on each gate.
				if (TSaveLoadManager.LoadedGameState.TryGetLoadedAirportGateSetupData(newGateSetup.m_sSourceGuid, m_xLinkId.m_sId, out AirportGateSetupData airportGateSetupData))
				{
					newGateSetup.LoadData(airportGateSetupData);
				}
				else
				{
					// With no saved record, the clone gets a random id and will be saved afresh.
					Debug.LogWarning("Could not find AirportGateSetup for AirportGate [" + m_xLinkId.m_sId + "] and source AirportGateSetup [" + newGateSetup.m_sSourceGuid + "]", newGateSetup);
					newGateSetup.m_xLinkId = TLinkId.CreateRandomTLinkId(xTemplateSetup.m_xLinkId.m_sType);
				}
				// Stored so GetSaveData can write the owning gate as gateGuid.
				newGateSetup.m_sAirportGateGuid = m_xLinkId.m_sId;
				TSaveLoadManager.Register(newGateSetup);
				ActionArea[] gateSetupActionArea = newGateSetup.GetComponentsInChildren<ActionArea>(true);
				if (gateSetupActionArea != null)
				{
					for (int i = 0; i < gateSetupActionArea.Length; i++)
					{
						if (string.IsNullOrEmpty(gateSetupActionArea[i].m_sSourceGuid))
						{
							gateSetupActionArea[i].m_sSourceGuid = gateSetupActionArea[i].m_xLinkId.m_sId;
						}
						// Action areas are looked up under the new setup's id, so that id must
						// already be final (restored or random) before this loop.
						if (TSaveLoadManager.LoadedGameState.TryGetLoadedActionAreaData(gateSetupActionArea[i].m_sSourceGuid, newGateSetup.m_xLinkId.m_sId, out ActionAreaData actionAreaData))
						{
							gateSetupActionArea[i].m_xLinkId.m_sId = actionAreaData.guid;
						}
						else
						{
							Debug.LogWarning("Could not find ActionArea for AirportGateSetup [" + newGateSetup.m_xLinkId.m_sId + "] and source ActionArea [" + gateSetupActionArea[i].m_sSourceGuid + "]", gateSetupActionArea[i]);
							gateSetupActionArea[i].m_xLinkId = TLinkId.CreateRandomTLinkId(gateSetupActionArea[i].m_xLinkId.m_sType);
						}
						// Only sky-bridge areas that already had a RemoveFromGate target are
						// redirected to this gate's own TaskArea, which may be null.
						if (gateSetupActionArea[i].Task == ETaskType.SkyBridge && gateSetupActionArea[i].RemoveFromGate != null)
						{
							gateSetupActionArea[i].RemoveFromGate = removeFromGateTarget;
						}
						gateSetupActionArea[i].m_sAirportGateSetupGuid = newGateSetup.m_xLinkId.m_sId;
						TSaveLoadManager.Register(gateSetupActionArea[i]);
						TaskWorkCallback taskWorkCallback = gateSetupActionArea[i].GetComponent<TaskWorkCallback>();
						if (taskWorkCallback != null)
						{
							// The callback shares its action area's id so both are saved and found
							// under the same id.
							taskWorkCallback.m_xLinkId.m_sType = "TaskWorkCallback";
							taskWorkCallback.m_xLinkId.m_sId = gateSetupActionArea[i].m_xLinkId.m_sId;
							TSaveLoadManager.Register(taskWorkCallback);
						}
					}
				}
			}
			else
			{
				if (string.IsNullOrEmpty(newGateSetup.m_sSourceGuid))
				{
					newGateSetup.m_sSourceGuid = xTemplateSetup.m_xLinkId.m_sId;
				}
				newGateSetup.m_xLinkId = TLinkId.CreateRandomTLinkId(xTemplateSetup.m_xLinkId.m_sType);
				newGateSetup.m_sAirportGateGuid = m_xLinkId.m_sId;
				TSaveLoadManager.Register(newGateSetup);
				ActionArea[] newActionAreaArray = newGateSetup.GetComponentsInChildren<ActionArea>(true);
				if (newActionAreaArray != null)
				{
					for (int i = 0; i < newActionAreaArray.Length; i++)
					{
						if (string.IsNullOrEmpty(newActionAreaArray[i].m_sSourceGuid))
						{
							newActionAreaArray[i].m_sSourceGuid = newActionAreaArray[i].m_xLinkId.m_sId;
						}
						if (newActionAreaArray[i].Task == ETaskType.SkyBridge && newActionAreaArray[i].RemoveFromGate != null)
						{
							newActionAreaArray[i].RemoveFromGate = removeFromGateTarget;
						}
						// The source id was captured from the old id above; overwriting it first
						// would lose the link back to the template.
						newActionAreaArray[i].m_xLinkId = TLinkId.CreateRandomTLinkId(newActionAreaArray[i].m_xLinkId.m_sType);
						newActionAreaArray[i].m_sAirportGateSetupGuid = newGateSetup.m_xLinkId.m_sId;
						TSaveLoadManager.Register(newActionAreaArray[i]);
						TaskWorkCallback taskWorkCallback = newActionAreaArray[i].GetComponent<TaskWorkCallback>();
						if (taskWorkCallback != null)
						{
							taskWorkCallback.m_xLinkId.m_sType = "TaskWorkCallback";
							taskWorkCallback.m_xLinkId.m_sId = newActionAreaArray[i].m_xLinkId.m_sId;
							TSaveLoadManager.Register(taskWorkCallback);
						}
					}
				}
			}
			// The pose relative to the template gate is captured before reparenting and reapplied
			// as local after, so the clone keeps the template's offset relative to this gate rather than its world pose.
			Vector3 localPosition = TemplateGate.transform.InverseTransformPoint(newGateSetup.transform.position);
			Vector3 localEulerAngles = (Quaternion.Inverse(TemplateGate.transform.rotation) * newGateSetup.transform.rotation).eulerAngles;
			newGateSetup.transform.SetParent(this.transform);
			newGateSetup.transform.localPosition = localPosition;
			newGateSetup.transform.localEulerAngles = localEulerAngles;
			axNewGateSetup.Add(newGateSetup);
		}
		// The first SkyBridge under this gate, inactive ones included, is matched to saved data by
		// source id and this gate's id.
		if (TSaveLoadManager.HasLoadedGameState())
		{
			SkyBridge skyBridge = GetComponentInChildren<SkyBridge>(true);
			if (skyBridge != null)
			{
				if (string.IsNullOrEmpty(skyBridge.m_sSourceGuid))
				{
					skyBridge.m_sSourceGuid = skyBridge.m_xLinkId.m_sId;
				}
				if (TSaveLoadManager.LoadedGameState.TryGetLoadedSkyBridgeData(skyBridge.m_sSourceGuid, m_xLinkId.m_sId, out SkyBridgeData skyBridgeData))
				{
					skyBridge.m_xLinkId.m_sId = skyBridgeData.guid;
				}
				else
				{
					Debug.LogWarning("Could not find SkyBridge for AirportGate [" + m_xLinkId.m_sId + "] and source SkyBridge [" + skyBridge.m_sSourceGuid + "]", skyBridge);
					skyBridge.m_xLinkId = TLinkId.CreateRandomTLinkId(skyBridge.m_xLinkId.m_sType);
				}
				skyBridge.m_sAirportGateGuid = m_xLinkId.m_sId;
				TSaveLoadManager.Register(skyBridge);
				// The bridge's Vehicle shares the bridge's id so both resolve to the same saved
				// record.
				Vehicle skyBridgeVehicle = skyBridge.GetComponent<Vehicle>();
				if (skyBridgeVehicle != null)
				{
					skyBridgeVehicle.m_xLinkId.m_sId = skyBridge.m_xLinkId.m_sId;
					TSaveLoadManager.Register(skyBridgeVehicle);
				}
				// Only a bridge that is itself active is handed to the new setups here;
				// AirportGateSetup.Initialize also looks one up under the gate.
				if (skyBridge.gameObject.activeSelf)
				{
					foreach (AirportGateSetup newGateSetup in axNewGateSetup)
					{
						newGateSetup.m_xSkyBridge = skyBridge;
					}
				}
			}
		}
		else
		{
			SkyBridge skyBridge = GetComponentInChildren<SkyBridge>(true);
			if (skyBridge != null)
			{
				if (string.IsNullOrEmpty(skyBridge.m_sSourceGuid))
				{
					skyBridge.m_sSourceGuid = skyBridge.m_xLinkId.m_sId;
				}
				skyBridge.m_xLinkId = TLinkId.CreateRandomTLinkId(skyBridge.m_xLinkId.m_sType);
				skyBridge.m_sAirportGateGuid = m_xLinkId.m_sId;
				TSaveLoadManager.Register(skyBridge);
				Vehicle skyBridgeVehicle = skyBridge.GetComponent<Vehicle>();
				if (skyBridgeVehicle != null)
				{
					skyBridgeVehicle.m_xLinkId.m_sId = skyBridge.m_xLinkId.m_sId;
					TSaveLoadManager.Register(skyBridgeVehicle);
				}
			}
		}

		// The clones replace the array before the old setups go, so the deferred Start callback
		// initializes the clones.
		this.m_axGateSetup = axNewGateSetup.ToArray();
		// Each old setup is taken out of the save system together with its action areas,
		// callbacks, sky bridge and vehicle before its object is destroyed.
		foreach (AirportGateSetup xOldGateSetup in axGateSetups)
		{
			ActionArea[] axOldActionArea = xOldGateSetup.GetComponentsInChildren<ActionArea>(true);
			SkyBridge xOldSkyBridge = xOldGateSetup.GetComponentInChildren<SkyBridge>(true);
			if (axOldActionArea != null)
			{
				for (int i = 0; i < axOldActionArea.Length; i++)
				{
					TSaveLoadManager.Unregister(axOldActionArea[i]);
					TaskWorkCallback xCallback = axOldActionArea[i].GetComponent<TaskWorkCallback>();
					if (xCallback != null)
					{
						TSaveLoadManager.Unregister(xCallback);
					}
				}
			}
			if (xOldSkyBridge != null)
			{
				TSaveLoadManager.Unregister(xOldSkyBridge);
				Vehicle xOldVehicle = xOldSkyBridge.GetComponent<Vehicle>();
				if (xOldVehicle != null)
				{
					TSaveLoadManager.Unregister(xOldVehicle);
				}
			}
			TSaveLoadManager.Unregister(xOldGateSetup);
			UnityEngine.Object.Destroy(xOldGateSetup.gameObject);
		}
	}

    /// <summary>
    /// Matches on Plane.Name rather than reference and ignores FlightType. Among several matches
    /// one is picked at random; with 3 matches the index is 0, 1 or 2. Returns null when none
    /// match.
    /// </summary>
    public AirportGateSetup FindGateSetup(Plane xPlane)
	{
		List<AirportGateSetup> axMatchingSetups = new List<AirportGateSetup>();
		foreach (AirportGateSetup airportGateSetup in m_axGateSetup)
		{
			if (airportGateSetup.Plane.Name == xPlane.Name)
			{
				axMatchingSetups.Add(airportGateSetup);
			}
		}
		if (axMatchingSetups.Count == 0)
		{
			return null;
		}
		return axMatchingSetups[UnityEngine.Random.Range(0, axMatchingSetups.Count)];
	}

	/// <summary>
	/// Both worker slots are checked on their own, so a person held in both is cleared from both.
	/// </summary>
	public override void OnReleasePersonnel(TPersonnel xPersonnel)
	{
		xPersonnel.UnassignVehicleService();
		if (m_xGameGate.m_xWorker0 == xPersonnel)
		{
			m_xGameGate.m_xWorker0 = null;
		}
		if (m_xGameGate.m_xWorker1 == xPersonnel)
		{
			m_xGameGate.m_xWorker1 = null;
		}
	}

	/// <summary>
	/// Skips work unless at least one worker is available, then assigns at most one unassigned
	/// vehicle per frame.
	/// </summary>
	private void Update()
	{
		if (!m_xGameGate.isWorkerAvailable(m_xGameGate.m_xWorker0) && !m_xGameGate.isWorkerAvailable(m_xGameGate.m_xWorker1))
		{
			return;
		}
		TVehicle vehicle = m_xGameGate.VehicleUnassignedJob();
		if (vehicle != null)
		{
			m_xGameGate.AssignVehicle(vehicle);
		}
	}

	/// <summary>
	/// Returns 1, a neutral multiplier, when there is no space or the space is not under a
	/// GasStation; otherwise the gas station's active pump upgrade value.
	/// </summary>
	public static float GetUpgradeModifier(ParkingSpace xSpace)
	{
		if (xSpace == null)
		{
			return 1f;
		}
		GasStation xGasStation = xSpace.transform.GetComponentInParent<GasStation>();
		if (xGasStation == null)
		{
			return 1f;
		}
		return xGasStation.PumpUpdate.GetActiveValue();
	}

	/// <summary>
	/// Gives the offset from the first setup's origin to its plane position, in world axes. A
	/// templated gate uses its template's offset, and a gate with no setups gives zero.
	/// </summary>
	public Vector3 GetPlanePosition()
	{
		if (TemplateGate != null)
		{
			return TemplateGate.GetPlanePosition();
		}
		AirportGateSetup[] axGateSetups = transform.GetComponentsInChildren<AirportGateSetup>();
		if (axGateSetups.Length == 0)
		{
			return Vector3.zero;
		}
		return axGateSetups[0].PlanePosition.position - axGateSetups[0].transform.position;
	}

	/// <summary>
	/// Marks the plane spot at this gate's position plus the offset, using three nested spheres.
	/// </summary>
	private void OnDrawGizmos()
	{
		Vector3 planePosition = GetPlanePosition();
		Vector3 vPlanePos = transform.position + planePosition;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(vPlanePos, 0.4f);
		Gizmos.DrawSphere(vPlanePos, 0.5f);
		Gizmos.DrawSphere(vPlanePos, 0.6f);
	}

	/// <summary>
	/// The upgrades are optional and are only loaded when assigned.
	/// </summary>
	public void LoadData(AirportGateData airportGateData)
	{
		m_xLinkId.m_sId = airportGateData.guid;
		Enable = airportGateData.enable;
		m_xGameGate.LoadData(airportGateData.gameGate);
		if (PersonnelUpdate != null)
		{
			PersonnelUpdate.LoadData(airportGateData.personnelUpdate);
		}
		if (PumpUpdate != null)
		{
			PumpUpdate.LoadData(airportGateData.pumpUpdate);
		}
	}

    /// <summary>
    /// Only the TGate state has references to resolve, and it does so through gameState.
    /// </summary>
    public void LinkData(TGameState gameState, AirportGateData airportGateData)
	{
		m_xGameGate.LinkData(gameState, airportGateData.gameGate);
	}

	/// <summary>
	/// Hides the base GetSaveData; a missing upgrade is saved as default(BuildingUpgradeData).
	/// </summary>
	public new AirportGateData GetSaveData()
	{
		return new AirportGateData
		{
			version = 0,
			guid = m_xLinkId.m_sId,
			enable = Enable,
			gameGate = m_xGameGate.GetSaveData(),
			personnelUpdate = ((PersonnelUpdate != null) ? PersonnelUpdate.GetSaveData() : default(BuildingUpgradeData)),
			pumpUpdate = ((PumpUpdate != null) ? PumpUpdate.GetSaveData() : default(BuildingUpgradeData))
		};
	}

	public Agency[] Agency;

	public int RequiredPlayerLevel;

	public bool Cargo;

	public BuildingUpgrade PersonnelUpdate;

	public BuildingUpgrade PumpUpdate;

	public bool Enable = true;

	public Vector2 FlightGateDuration = new Vector2(60f, 80f);

	public Vector2 GateIdleTime = new Vector2(30f, 60f);

	public bool Passengers = true;

	public float PayModifier = 1f;

	public TGate m_xGameGate = new TGate();

	/// <summary>
	/// Filled in Awake for untemplated gates and replaced by the clones in Initialize.
	/// </summary>
	[HideInInspector]
	public AirportGateSetup[] m_axGateSetup;

	/// <summary>
	/// When null, the gate uses its own child setups instead of clones.
	/// </summary>
	public AirportGate TemplateGate;

	/// <summary>
	/// When true, every template setup is cloned whatever the gate's own children are.
	/// </summary>
	public bool TemplateAllGates = true;

	[HideInInspector]
	public TSchedule m_xShedule = new TSchedule();

	private bool m_bInitialized;
}

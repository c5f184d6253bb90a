/*
 * Keeps a registry of the live game objects (planes, vehicles, personnel, buildings, flights and
 * more) plus five manager references, and moves their state to and from a GameStateData save.
 * Saving asks each registered object for its own data and collects the results into fresh lists.
 * Loading happens in stages. LoadData clears the registry and stores the save, then objects are
 * registered through Register. Next the Load* methods push saved entries into matching registered
 * objects, or create personnel, flights and cloned vehicles and planes. Last, the Link* methods
 * look each object up again by GUID, so they must run after the matching Load*. Lists are chosen
 * by runtime type through GetListForType, and GUID lookups compare ILink ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each instance owns its own lists and manager references. CopyFrom shares object references
/// between instances rather than duplicating the objects.
/// </summary>
public class TGameState
{
	#region - SAVE TYPES -
	/// <summary>
	/// Each entry is passed to the framework's UserData.RegisterDataType by RegisterUserDataTypes.
	/// A data type left out of this array is not registered by this class.
	/// </summary>
	private static readonly Type[] SAVE_TYPES = new Type[]
	{
		typeof(PlaneData),
		typeof(VehicleData),
		typeof(GameVehicleData),
		typeof(VehicleUpgradeData),
		typeof(VehicleTaskData),
		typeof(FuelConsumptionData),
		typeof(AIVehicleData),
		typeof(GameAIVehicleData),
		typeof(NavigationLineData),
		typeof(NavigationArcData),
		typeof(NavigationObjectList),
		typeof(TaskCargoData),
		typeof(VehicleSwitchData),
		typeof(SkeletonModifierData),
		typeof(VehicleCharacterData),
		typeof(MaterialFromListData),
		typeof(PersonnelData),
		typeof(PersonnelUpgradeData),
		typeof(AICompanyData),
		typeof(AirportGateSetupData),
		typeof(ActionAreaData),
		typeof(GameActionAreaData),
		typeof(AirportGateData),
		typeof(GameGateData),
		typeof(BuildingUpgradeData),
		typeof(ServiceData),
		typeof(GameServiceData),
		typeof(GasStationData),
		typeof(GameGasStationData),
		typeof(AirstripPartData),
		typeof(SkyBridgeData),
		typeof(GameSkyBridgeData),
		typeof(ParkingData),
		typeof(ParkingSpaceData),
		typeof(FlightData),
		typeof(FlightTaskData),
		typeof(TaskData),
		typeof(TaskWorkCallbackData),
		typeof(TaskWorkBaggageLoaderData),
		typeof(LoaderTaskData),
		typeof(FlightManagerData),
		typeof(PersonnelManagerData),
		typeof(VehicleManagerData),
		typeof(TutorialManagerData),
		typeof(TutorialData),
		typeof(GameGoalsTutorialData),
		typeof(ControlsTutorialData),
		typeof(HQTutorialData),
		typeof(TasksTutorialData),
		typeof(PersonnelTutorialData),
		typeof(TaskTypeTutorialData),
		typeof(VehicleTutorialData),
		typeof(GameStateData)
	};
	#endregion

	#region - STATIC METHODS -
	/// <summary>
	/// Registers GameStateData first and then every entry of SAVE_TYPES. It is static, so it needs
	/// no TGameState instance and can run before any exists.
	/// </summary>
	public static void RegisterUserDataTypes()
	{
		Ralleno.Framework20.UserData.RegisterDataType(typeof(GameStateData));
		for (int i = 0; i < SAVE_TYPES.Length; ++i) { Ralleno.Framework20.UserData.RegisterDataType(SAVE_TYPES[i]); }
	}
	#endregion

	#region - MEMBER VARIABLES -
	/// <summary>
	/// One list per kind of registered object. GetListForType maps a runtime type to one of these
	/// lists, and Register, Unregister, GetItemForGuid, Clear, CopyFrom and GetSaveData all work
	/// through them.
	/// </summary>
	private List<Plane> planes = new List<Plane>();
	private List<Vehicle> vehicles = new List<Vehicle>();
	private List<AIVehicle> aiVehicles = new List<AIVehicle>();

	private List<TPersonnel> personnel = new List<TPersonnel>();
	private List<AICompany> aiCompanies = new List<AICompany>();
	private List<Agency> agencies = new List<Agency>();

	private List<AirportGateSetup> gateSetups = new List<AirportGateSetup>();
	private List<Airstrip> airstrips = new List<Airstrip>();
	private List<AirstripPart> airstripParts = new List<AirstripPart>();
	private List<ActionArea> actionAreas = new List<ActionArea>();

	private List<TaskWorkCallback> taskWorkCallbacks = new List<TaskWorkCallback>();

	private List<SkyBridge> skybridges = new List<SkyBridge>();
	private List<Parking> parking = new List<Parking>();
	private List<ParkingSpace> parkingSpaces = new List<ParkingSpace>();
	private List<GameBuilding> gameBuildings = new List<GameBuilding>();

	private List<TFlight> flights = new List<TFlight>();
	private List<TFlightTask> flightTasks = new List<TFlightTask>();

	/// <summary>
	/// Single references to the managers. Register sets them only when its generic argument is
	/// exactly the manager type, and GetSaveData writes their data only when they are non-null.
	/// </summary>
	private MainGame mainGame;
	private FlightManager flightManager;
	private PersonnelManager personnelManager;
	private VehicleManager vehicleManager;
	private TutorialManager tutorialManager;

	/// <summary>
	/// Set by LoadData and not reset by Clear. Every Load*, Link* and TryGet* method keeps reading
	/// the same save until LoadData is called again.
	/// </summary>
	private bool hasLoadedGameState = false;
	/// <summary>
	/// The save passed to LoadData. It is read only while hasLoadedGameState is true, so its
	/// default value is never dereferenced.
	/// </summary>
	private GameStateData loadedGameState = default;
	#endregion

	#region - ADD AND REMOVE -
	/// <summary>
	/// Managers are matched by the compile-time type argument T, not the runtime type.
	/// Register&lt;MainGame&gt;(x) replaces mainGame even when x is null, while a manager passed as
	/// a base-class type falls through to the list lookup. Everything else goes into the list for
	/// its runtime type, skipping objects already in it.
	/// </summary>
	public void Register<T>(T item)
	{
		if (typeof(T) == typeof(MainGame))
		{ mainGame = item as MainGame; return; }
		else if (typeof(T) == typeof(FlightManager))
		{ flightManager = item as FlightManager; return; }
		else if (typeof(T) == typeof(PersonnelManager))
		{ personnelManager = item as PersonnelManager; return; }
		else if (typeof(T) == typeof(VehicleManager))
		{ vehicleManager = item as VehicleManager; return; }
		else if (typeof(T) == typeof(TutorialManager))
		{ tutorialManager = item as TutorialManager; return; }

		// Null is dropped only after the manager checks, so a null argument typed as a manager
		// still clears that slot.
		if (item == null)
		{ return; }

		// Uses item.GetType(), so a subclass lands in the list of its first matching base in
		// GetListForType's order. A type that matches no entry gives null, and the item is ignored
		// without a message.
		IList list = GetListForType(item.GetType());
		if (list != null)
		{
			// Reference membership is checked first, so registering the same object twice is
			// silent. A different object carrying an id already in use is rejected below with an
			// error.
			if (list.Contains(item) == false)
			{
				bool invalid = false;
				string debugMessage = string.Empty;

				// Only ILink objects get the GUID checks; other objects are added after the
				// Contains check alone.
				if (item is ILink)
				{
					ILink link = item as ILink;
					// An empty id is rejected before the uniqueness scan. Such objects never enter
					// the list and so can never be found by GetItemForGuid.
					if (string.IsNullOrEmpty(link.GetId().m_sId) == true)
					{
						invalid = true;
						debugMessage = ("Trying to add new [" + item.GetType() + "] with empty GUID");
					}

					if (invalid == false)
					{
						// Compares against each entry's id by casting it to ILink. For example,
						// adding a second vehicle with id "v1" while one with "v1" is listed logs
						// the non-unique error and leaves the list unchanged.
						for (int i = 0; i < list.Count; ++i)
						{
							if (((ILink)list[i]).GetId().m_sId == link.GetId().m_sId)
							{
								invalid = true;
								debugMessage = ("Trying to add new [" + item.GetType() + "] with non-unique GUID [" + link.GetId().m_sId + "]");
								break;
							}
						}
					}
				}

				if (invalid == false)
				{ list.Add(item); }
				else if (string.IsNullOrEmpty(debugMessage) == false)
				{
					// Passing the Unity object as log context lets the editor highlight it when
					// the error entry is selected.
					if (item is UnityEngine.Object) { Debug.LogError(debugMessage, item as UnityEngine.Object); }
					else { Debug.LogError(debugMessage); }
				}
			}
		}
	}

	/// <summary>
	/// Reverses Register. Managers are matched by Equals on the stored reference, not by type, so
	/// an item equal to a stored manager clears that slot and stops there. Otherwise the item is
	/// removed from its runtime type's list if present; unknown or unlisted items are ignored.
	/// </summary>
	public void Unregister<T>(T item)
	{
		if (mainGame != null && mainGame.Equals(item))
		{ mainGame = null; return; }
		else if (flightManager != null && flightManager.Equals(item))
		{ flightManager = null; return; }
		else if (personnelManager != null && personnelManager.Equals(item))
		{ personnelManager = null; return; }
		else if (vehicleManager != null && vehicleManager.Equals(item))
		{ vehicleManager = null; return; }
		else if (tutorialManager != null && tutorialManager.Equals(item))
		{ tutorialManager = null; return; }

		// Reached only when the item is not one of the stored managers.
		if (item == null)
		{ return; }

		IList list = GetListForType(item.GetType());
		if (list != null)
		{
			if (list.Contains(item) == true)
			{ list.Remove(item); }
		}
	}
	#endregion

	#region - LOADING -
	/// <summary>
	/// True from the first LoadData call onwards, because Clear does not reset it.
	/// </summary>
	public bool HasLoadedData()
	{ return hasLoadedGameState; }

	/// <summary>
	/// Finds a registered ILink object by id in the list chosen by typeof(T), so asking for
	/// GameBuilding searches the shared building list including its subclasses. The first match
	/// wins. A null or empty guid returns defaultValue silently, while a non-empty guid with no
	/// match logs an error before returning defaultValue.
	/// </summary>
	public T GetItemForGuid<T>(string guid, T defaultValue = default(T))
	{
		if (string.IsNullOrEmpty(guid) == false)
		{
			IList list = GetListForType(typeof(T));
			if (list != null)
			{
				for (int i = 0; i < list.Count; ++i)
				{ if ((list[i] is ILink) && ((list[i] as ILink).GetId().m_sId == guid)) { return (T)list[i]; } }
			}
			Debug.LogError("Could not find [" + typeof(T) + "] for GUID [" + guid + "]");
		}

		return defaultValue;
	}

	/// <summary>
	/// Looks up a saved gate setup by source and/or parent gate. With only sourceGuid it matches
	/// entries whose gateGuid is empty and whose sourceGuid is equal. With only airportGateGuid it
	/// matches entries whose sourceGuid is empty and whose gateGuid is equal. With both, both must
	/// be equal. Example: source "s" with an empty gate matches {source "s", gate ""} but not
	/// {source "s", gate "g"}. Both empty, no loaded save or a null list returns false.
	/// </summary>
	public bool TryGetLoadedAirportGateSetupData(string sourceGuid, string airportGateGuid, out AirportGateSetupData gateSetupData)
	{
		if (hasLoadedGameState == true && loadedGameState.gateSetups != null && (string.IsNullOrEmpty(sourceGuid) == false || string.IsNullOrEmpty(airportGateGuid) == false))
		{
			for (int i = 0; i < loadedGameState.gateSetups.Count; ++i)
			{
				if (string.IsNullOrEmpty(airportGateGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.gateSetups[i].gateGuid) == true &&
						loadedGameState.gateSetups[i].sourceGuid == sourceGuid)
					{ gateSetupData = loadedGameState.gateSetups[i]; return true; }
				}
				else if (string.IsNullOrEmpty(sourceGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.gateSetups[i].sourceGuid) == true &&
						loadedGameState.gateSetups[i].gateGuid == airportGateGuid)
					{ gateSetupData = loadedGameState.gateSetups[i]; return true; }
				}
				else
				{
					if (loadedGameState.gateSetups[i].sourceGuid == sourceGuid &&
						loadedGameState.gateSetups[i].gateGuid == airportGateGuid)
					{ gateSetupData = loadedGameState.gateSetups[i]; return true; }
				}
			}
		}

		// On failure the out value is a newly constructed instance rather than anything taken from
		// the save.
		gateSetupData = new AirportGateSetupData();
		return false;
	}

	/// <summary>
	/// Uses the same three matching modes as TryGetLoadedAirportGateSetupData, keyed on the area's
	/// source GUID and its parent gate setup's GUID.
	/// </summary>
	public bool TryGetLoadedActionAreaData(string sourceGuid, string airportGateSetupGuid, out ActionAreaData actionAreaData)
	{
		if (hasLoadedGameState == true && loadedGameState.actionAreas != null && (string.IsNullOrEmpty(sourceGuid) == false || string.IsNullOrEmpty(airportGateSetupGuid) == false))
		{
			for (int i = 0; i < loadedGameState.actionAreas.Count; ++i)
			{
				if (string.IsNullOrEmpty(airportGateSetupGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.actionAreas[i].gateSetupGuid) == true &&
						loadedGameState.actionAreas[i].sourceGuid == sourceGuid)
					{ actionAreaData = loadedGameState.actionAreas[i]; return true; }
				}
				else if (string.IsNullOrEmpty(sourceGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.actionAreas[i].sourceGuid) == true &&
						loadedGameState.actionAreas[i].gateSetupGuid == airportGateSetupGuid)
					{ actionAreaData = loadedGameState.actionAreas[i]; return true; }
				}
				else
				{
					if (loadedGameState.actionAreas[i].sourceGuid == sourceGuid &&
						loadedGameState.actionAreas[i].gateSetupGuid == airportGateSetupGuid)
					{ actionAreaData = loadedGameState.actionAreas[i]; return true; }
				}
			}
		}

		actionAreaData = new ActionAreaData();
		return false;
	}

	/// <summary>
	/// Uses the same matching as the gate setup lookup, applied to saved sky bridges and keyed on
	/// source and parent gate GUIDs.
	/// </summary>
	public bool TryGetLoadedSkyBridgeData(string sourceGuid, string airportGateGuid, out SkyBridgeData skyBridgeData)
	{
		if (hasLoadedGameState == true && loadedGameState.skybridges != null && (string.IsNullOrEmpty(sourceGuid) == false || string.IsNullOrEmpty(airportGateGuid) == false))
		{
			for (int i = 0; i < loadedGameState.skybridges.Count; ++i)
			{
				if (string.IsNullOrEmpty(airportGateGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.skybridges[i].gateGuid) == true &&
						loadedGameState.skybridges[i].sourceGuid == sourceGuid)
					{ skyBridgeData = loadedGameState.skybridges[i]; return true; }
				}
				else if (string.IsNullOrEmpty(sourceGuid) == true)
				{
					if (string.IsNullOrEmpty(loadedGameState.skybridges[i].sourceGuid) == true &&
						loadedGameState.skybridges[i].gateGuid == airportGateGuid)
					{ skyBridgeData = loadedGameState.skybridges[i]; return true; }
				}
				else
				{
					if (loadedGameState.skybridges[i].sourceGuid == sourceGuid &&
						loadedGameState.skybridges[i].gateGuid == airportGateGuid)
					{ skyBridgeData = loadedGameState.skybridges[i]; return true; }
				}
			}
		}

		skyBridgeData = new SkyBridgeData();
		return false;
	}

	/// <summary>
	/// Returns true whenever a save is loaded and hands back its mainGame field as stored, even if
	/// that field was left unset when saving. It returns false only before any LoadData.
	/// </summary>
	public bool TryGetMainGameData(out MainGameData mainGameData)
	{
		if (hasLoadedGameState == true)
		{ mainGameData = loadedGameState.mainGame; return true; }

		mainGameData = new MainGameData();
		return false;
	}

	/// <summary>
	/// Follows the same pattern as TryGetMainGameData; the remaining manager getters below do the
	/// same for their own fields.
	/// </summary>
	public bool TryGetFlightManagerData(out FlightManagerData flightManagerData)
	{
		if (hasLoadedGameState == true)
		{ flightManagerData = loadedGameState.flightManager; return true; }

		flightManagerData = new FlightManagerData();
		return false;
	}

	public bool TryGetPersonnelManagerData(out PersonnelManagerData personnelManagerData)
	{
		if (hasLoadedGameState == true)
		{ personnelManagerData = loadedGameState.personnelManager; return true; }

		personnelManagerData = new PersonnelManagerData();
		return false;
	}

	public bool TryGetVehicleManagerData(out VehicleManagerData vehicleManagerData)
	{
		if (hasLoadedGameState == true)
		{ vehicleManagerData = loadedGameState.vehicleManager; return true; }

		vehicleManagerData = new VehicleManagerData();
		return false;
	}

	public bool TryGetTutorialManagerData(out TutorialManagerData tutorialManagerData)
	{
		if (hasLoadedGameState == true)
		{ tutorialManagerData = loadedGameState.tutorialManager; return true; }

		tutorialManagerData = new TutorialManagerData();
		return false;
	}

	/// <summary>
	/// Finds saved AI company data by exact GUID, and the first match wins. An empty guid, no
	/// loaded save or a null list returns false.
	/// </summary>
	public bool TryGetAICompany(string guid, out AICompanyData aiCompanyData)
	{
		if (string.IsNullOrEmpty(guid) == false && hasLoadedGameState == true && loadedGameState.aiCompanies != null)
		{
			for (int i = 0; i < loadedGameState.aiCompanies.Count; ++i)
			{ if (loadedGameState.aiCompanies[i].guid == guid) { aiCompanyData = loadedGameState.aiCompanies[i]; return true; } }
		}

		aiCompanyData = new AICompanyData();
		return false;
	}

	/// <summary>
	/// Pushes saved data into action areas that must already be registered; none are created here.
	/// Missing ones are logged and skipped, and the method still returns true whenever a save with
	/// an action area list is loaded.
	/// </summary>
	public bool LoadActionAreas()
	{
		if (hasLoadedGameState == true && loadedGameState.actionAreas != null)
		{
			for (int i = 0; i < loadedGameState.actionAreas.Count; ++i)
			{
				ActionArea actionArea = GetItemForGuid<ActionArea>(loadedGameState.actionAreas[i].guid);
				if (actionArea != null)
				{ actionArea.LoadData(loadedGameState.actionAreas[i]); }
				else
				{ Debug.LogError("Could not find registered ActionArea [" + loadedGameState.actionAreas[i].guid + "] to load"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the same GUID lookup as LoadActionAreas, so an area missing there is reported again
	/// here. LinkData receives this state together with the saved entry.
	/// </summary>
	public bool LinkActionAreas()
	{
		if (hasLoadedGameState == true && loadedGameState.actionAreas != null)
		{
			for (int i = 0; i < loadedGameState.actionAreas.Count; ++i)
			{
				ActionArea actionArea = GetItemForGuid<ActionArea>(loadedGameState.actionAreas[i].guid);
				if (actionArea != null)
				{ actionArea.LinkData(this, loadedGameState.actionAreas[i]); }
				else
				{ Debug.LogError("Could not find registered ActionArea [" + loadedGameState.actionAreas[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates a new TPersonnel for every saved entry and adds it straight to the list, bypassing
	/// Register and its GUID checks. It should therefore run once per LoadData; a second call adds
	/// a second copy of each person.
	/// </summary>
	public bool LoadPersonnel()
	{
		if (hasLoadedGameState == true && loadedGameState.personnel != null)
		{
			for (int i = 0; i < loadedGameState.personnel.Count; ++i)
			{
				TPersonnel personnel = new TPersonnel();
				personnel.LoadData(loadedGameState.personnel[i]);

				this.personnel.Add(personnel);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Must follow LoadPersonnel. LoadData cleared the list, so before that step the lookups find
	/// only people registered by other means and log errors for the rest.
	/// </summary>
	public bool LinkPersonnel()
	{
		if (hasLoadedGameState == true && loadedGameState.personnel != null)
		{
			for (int i = 0; i < loadedGameState.personnel.Count; ++i)
			{
				TPersonnel personnel = GetItemForGuid<TPersonnel>(loadedGameState.personnel[i].guid);
				if (personnel != null)
				{ personnel.LinkData(this, loadedGameState.personnel[i]); }
				else
				{ Debug.LogError("Could not find registered TPersonnel [" + loadedGameState.personnel[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Restores vehicles in one of two ways. A saved entry whose guid matches a registered vehicle
	/// is loaded into that object. Otherwise, if its sourceGuid matches a registered vehicle, that
	/// vehicle is cloned, parented under the vehicle manager, loaded and added to the list. Any
	/// AIVehicle component then takes the vehicle's id and is registered.
	/// </summary>
	public bool LoadVehicles()
	{
		if (hasLoadedGameState == true && loadedGameState.vehicles != null)
		{
			for (int i = 0; i < loadedGameState.vehicles.Count; ++i)
			{
				VehicleData vehicleData = loadedGameState.vehicles[i];

				Vehicle registeredVehicle = null;
				Vehicle sourceVehicle = null;

				// Finds both candidates in one pass. The loop ends early by setting j to Count
				// once the registered vehicle is found and the source is either not needed or also
				// found. With an empty sourceGuid, for example, it stops at the first guid match.
				for (int j = 0; j < vehicles.Count; ++j)
				{
					if (registeredVehicle == null && vehicles[j].m_xLinkId.m_sId == vehicleData.guid)
					{ registeredVehicle = vehicles[j]; }
					if (sourceVehicle == null && string.IsNullOrEmpty(vehicleData.sourceGuid) == false && vehicles[j].m_xLinkId.m_sId == vehicleData.sourceGuid)
					{ sourceVehicle = vehicles[j]; }

					if (registeredVehicle != null && (string.IsNullOrEmpty(vehicleData.sourceGuid) == true || sourceVehicle != null))
					{ j = vehicles.Count; }
				}

				// When neither is found, nothing is added for this entry beyond the error.
				if (registeredVehicle == null && sourceVehicle == null)
				{ Debug.LogError("Could not load Vehicle [" + vehicleData.guid + "] with source [" + vehicleData.sourceGuid + "]"); }
				// When both are found, the registered object wins and no clone is made; only a
				// warning is logged.
				if (registeredVehicle != null && sourceVehicle != null)
				{ Debug.LogWarning("Vehicle [" + vehicleData.guid + "] already registered, but has a source Vehicle [" + vehicleData.sourceGuid + "]", registeredVehicle); }

				if (registeredVehicle != null)
				{
					registeredVehicle.LoadData(vehicleData);
					if (vehicles.Contains(registeredVehicle) == false) { vehicles.Add(registeredVehicle); }

					AIVehicle aiVehicle = registeredVehicle.GetComponent<AIVehicle>();
					if (aiVehicle != null)
					{
						// The id is copied before Register so the AIVehicle's GUID check and later
						// GetItemForGuid<AIVehicle> calls use the vehicle's id. If that id is
						// already in aiVehicles, Register logs a non-unique error and skips it.
						aiVehicle.m_xLinkId.m_sId = registeredVehicle.m_xLinkId.m_sId;
						Register(aiVehicle);
					}
				}
				else if (sourceVehicle != null)
				{
					// The clone starts as a copy of the source vehicle. It is added to vehicles
					// directly further down, bypassing Register's GUID checks.
					Vehicle vehicle = GameObject.Instantiate(sourceVehicle);
					if (vehicleManager != null)
					{ vehicle.transform.SetParent(vehicleManager.transform); }
					else
					{ Debug.LogWarning("Could not parent new Vehicle to null VehicleManager", vehicle); }

					vehicle.LoadData(vehicleData);
					// The name is built after LoadData, so it uses the plate as it stands once the
					// saved entry is applied. For example, source "Tug" with plate " AB12 " gives
					// "Tug AB12".
					vehicle.name = sourceVehicle.name + " " + vehicle.m_xGameVehicle.m_sLicensePlate.Trim();
					vehicles.Add(vehicle);

					AIVehicle aiVehicle = vehicle.GetComponent<AIVehicle>();
					if (aiVehicle != null)
					{
						aiVehicle.m_xLinkId.m_sId = vehicle.m_xLinkId.m_sId;
						Register(aiVehicle);
					}
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Must run after LoadVehicles so that clones made there are in the list when each saved guid
	/// is looked up.
	/// </summary>
	public bool LinkVehicles()
	{
		if (hasLoadedGameState == true && loadedGameState.vehicles != null)
		{
			for (int i = 0; i < loadedGameState.vehicles.Count; ++i)
			{
				Vehicle vehicle = GetItemForGuid<Vehicle>(loadedGameState.vehicles[i].guid);
				if (vehicle != null)
				{ vehicle.LinkData(this, loadedGameState.vehicles[i]); }
				else
				{ Debug.LogError("Could not find registered Vehicle [" + loadedGameState.vehicles[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the same two-way restore as LoadVehicles for planes: load into a registered plane with
	/// the saved guid, or else clone a registered source plane. Clones here are not re-parented or
	/// renamed.
	/// </summary>
	public bool LoadPlanes()
	{
		if (hasLoadedGameState == true && loadedGameState.planes != null)
		{
			for (int i = 0; i < loadedGameState.planes.Count; ++i)
			{
				PlaneData planeData = loadedGameState.planes[i];

				Plane registeredPlane = null;
				Plane sourcePlane = null;

				// Uses the same early-exit search as in LoadVehicles.
				for (int j = 0; j < planes.Count; ++j)
				{
					if (registeredPlane == null && planes[j].m_xLinkId.m_sId == planeData.guid)
					{ registeredPlane = planes[j]; }
					if (sourcePlane == null && string.IsNullOrEmpty(planeData.sourceGuid) == false && planes[j].m_xLinkId.m_sId == planeData.sourceGuid)
					{ sourcePlane = planes[j]; }

					if (registeredPlane != null && (string.IsNullOrEmpty(planeData.sourceGuid) == true || sourcePlane != null))
					{ j = planes.Count; }
				}

				if (registeredPlane == null && sourcePlane == null)
				{ Debug.LogError("Could not load Plane [" + planeData.guid + "] with source [" + planeData.sourceGuid + "]"); }
				if (registeredPlane != null && sourcePlane != null)
				{ Debug.LogWarning("Plane [" + planeData.guid + "] already registered, but has a source Plane [" + planeData.sourceGuid + "]", registeredPlane); }

				if (registeredPlane != null)
				{
					registeredPlane.LoadData(planeData);
					if (planes.Contains(registeredPlane) == false) { planes.Add(registeredPlane); }

					AIVehicle aiVehicle = registeredPlane.GetComponent<AIVehicle>();
					if (aiVehicle != null)
					{
						aiVehicle.m_xLinkId.m_sId = registeredPlane.m_xLinkId.m_sId;
						Register(aiVehicle);
					}
				}
				else if (sourcePlane != null)
				{
					Plane plane = GameObject.Instantiate(sourcePlane);
					plane.LoadData(planeData);
					planes.Add(plane);

					AIVehicle aiVehicle = plane.GetComponent<AIVehicle>();
					if (aiVehicle != null)
					{
						aiVehicle.m_xLinkId.m_sId = plane.m_xLinkId.m_sId;
						Register(aiVehicle);
					}
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Must run after LoadPlanes so that clones created there can be found.
	/// </summary>
	public bool LinkPlanes()
	{
		if (hasLoadedGameState == true && loadedGameState.planes != null)
		{
			for (int i = 0; i < loadedGameState.planes.Count; ++i)
			{
				Plane plane = GetItemForGuid<Plane>(loadedGameState.planes[i].guid);
				if (plane != null)
				{ plane.LinkData(this, loadedGameState.planes[i]); }
				else
				{ Debug.LogError("Could not find registered Plane [" + loadedGameState.planes[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates a TFlight per saved entry and adds it directly, as LoadPersonnel does. Its LoadData
	/// also receives this state.
	/// </summary>
	public bool LoadFlights()
	{
		if (hasLoadedGameState == true && loadedGameState.flights != null)
		{
			for (int i = 0; i < loadedGameState.flights.Count; ++i)
			{
				TFlight flight = new TFlight();
				flight.LoadData(this, loadedGameState.flights[i]);

				flights.Add(flight);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Must follow LoadFlights, because only then do the saved flights exist in the list.
	/// </summary>
	public bool LinkFlights()
	{
		if (hasLoadedGameState == true && loadedGameState.flights != null)
		{
			for (int i = 0; i < loadedGameState.flights.Count; ++i)
			{
				TFlight flight = GetItemForGuid<TFlight>(loadedGameState.flights[i].guid);
				if (flight != null)
				{ flight.LinkData(this, loadedGameState.flights[i]); }
				else
				{ Debug.LogError("Could not find registered TFlight [" + loadedGameState.flights[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Sky bridges, parking, parking spaces, airstrip parts and task work callbacks are only
	/// restored into objects already registered; none are created.
	/// </summary>
	public bool LoadSkyBridges()
	{
		if (hasLoadedGameState == true && loadedGameState.skybridges != null)
		{
			for (int i = 0; i < loadedGameState.skybridges.Count; ++i)
			{
				SkyBridge skyBridge = GetItemForGuid<SkyBridge>(loadedGameState.skybridges[i].guid);
				if (skyBridge != null)
				{ skyBridge.LoadData(loadedGameState.skybridges[i]); }
				else
				{ Debug.LogError("Could not find SkyBridge [" + loadedGameState.skybridges[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkSkyBridges()
	{
		if (hasLoadedGameState == true && loadedGameState.skybridges != null)
		{
			for (int i = 0; i < loadedGameState.skybridges.Count; ++i)
			{
				SkyBridge skyBridge = GetItemForGuid<SkyBridge>(loadedGameState.skybridges[i].guid);
				if (skyBridge != null)
				{ skyBridge.LinkData(this, loadedGameState.skybridges[i]); }
				else
				{ Debug.LogError("Could not find SkyBridge [" + loadedGameState.skybridges[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LoadParking()
	{
		if (hasLoadedGameState == true && loadedGameState.parking != null)
		{
			for (int i = 0; i < loadedGameState.parking.Count; ++i)
			{
				Parking parking = GetItemForGuid<Parking>(loadedGameState.parking[i].guid);
				if (parking != null)
				{ parking.LoadData(loadedGameState.parking[i]); }
				else
				{ Debug.LogError("Could not find Parking [" + loadedGameState.parking[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LoadParkingSpaces()
	{
		if (hasLoadedGameState == true && loadedGameState.parkingSpaces != null)
		{
			for (int i = 0; i < loadedGameState.parkingSpaces.Count; ++i)
			{
				ParkingSpace parkingSpace = GetItemForGuid<ParkingSpace>(loadedGameState.parkingSpaces[i].guid);
				if (parkingSpace != null)
				{ parkingSpace.LoadData(loadedGameState.parkingSpaces[i]); }
				else
				{ Debug.LogError("Could not find ParkingSpace [" + loadedGameState.parkingSpaces[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkParkingSpaces()
	{
		if (hasLoadedGameState == true && loadedGameState.parkingSpaces != null)
		{
			for (int i = 0; i < loadedGameState.parkingSpaces.Count; ++i)
			{
				ParkingSpace parkingSpace = GetItemForGuid<ParkingSpace>(loadedGameState.parkingSpaces[i].guid);
				if (parkingSpace != null)
				{ parkingSpace.LinkData(this, loadedGameState.parkingSpaces[i]); }
				else
				{ Debug.LogError("Could not find ParkingSpace [" + loadedGameState.parkingSpaces[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Gates, services and gas stations share the gameBuildings list, so the lookup goes through
	/// GameBuilding and then checks the runtime type. An id belonging to a different kind of
	/// building is logged rather than loaded with the wrong data.
	/// </summary>
	public bool LoadAirportGates()
	{
		if (hasLoadedGameState == true && loadedGameState.airportGates != null)
		{
			for (int i = 0; i < loadedGameState.airportGates.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.airportGates[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is AirportGate)
					{ (gameBuilding as AirportGate).LoadData(loadedGameState.airportGates[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.airportGates[i].guid + "] is [" +gameBuilding.GetType() + "], not an AirportGate", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find AirportGate [" + loadedGameState.airportGates[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Applies the same type check as LoadAirportGates before handing the saved entry to LinkData.
	/// </summary>
	public bool LinkAirportGates()
	{
		if (hasLoadedGameState == true && loadedGameState.airportGates != null)
		{
			for (int i = 0; i < loadedGameState.airportGates.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.airportGates[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is AirportGate)
					{ (gameBuilding as AirportGate).LinkData(this, loadedGameState.airportGates[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.airportGates[i].guid + "] is [" + gameBuilding.GetType() + "], not an AirportGate", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find AirportGate [" + loadedGameState.airportGates[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Follows the same pattern as the gate loader, for Service entries.
	/// </summary>
	public bool LoadServices()
	{
		if (hasLoadedGameState == true && loadedGameState.services != null)
		{
			for (int i = 0; i < loadedGameState.services.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.services[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is Service)
					{ (gameBuilding as Service).LoadData(loadedGameState.services[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.services[i].guid + "] is [" + gameBuilding.GetType() + "], not an Service", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find Service [" + loadedGameState.services[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkServices()
	{
		if (hasLoadedGameState == true && loadedGameState.services != null)
		{
			for (int i = 0; i < loadedGameState.services.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.services[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is Service)
					{ (gameBuilding as Service).LinkData(this, loadedGameState.services[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.services[i].guid + "] is [" + gameBuilding.GetType() + "], not an Service", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find Service [" + loadedGameState.services[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Follows the same pattern as the gate loader, for GasStation entries.
	/// </summary>
	public bool LoadGasStations()
	{
		if (hasLoadedGameState == true && loadedGameState.gasStations != null)
		{
			for (int i = 0; i < loadedGameState.gasStations.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.gasStations[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is GasStation)
					{ (gameBuilding as GasStation).LoadData(loadedGameState.gasStations[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.gasStations[i].guid + "] is [" + gameBuilding.GetType() + "], not an GasStation", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find GasStation [" + loadedGameState.gasStations[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkGasStations()
	{
		if (hasLoadedGameState == true && loadedGameState.gasStations != null)
		{
			for (int i = 0; i < loadedGameState.gasStations.Count; ++i)
			{
				GameBuilding gameBuilding = GetItemForGuid<GameBuilding>(loadedGameState.gasStations[i].guid);
				if (gameBuilding != null)
				{
					if (gameBuilding is GasStation)
					{ (gameBuilding as GasStation).LinkData(this, loadedGameState.gasStations[i]); }
					else
					{ Debug.LogError("GameBuilding [" + loadedGameState.gasStations[i].guid + "] is [" + gameBuilding.GetType() + "], not an GasStation", gameBuilding); }
				}
				else
				{ Debug.LogError("Could not find GasStation [" + loadedGameState.gasStations[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LoadAirstripParts()
	{
		if (hasLoadedGameState == true && loadedGameState.airstripParts != null)
		{
			for (int i = 0; i < loadedGameState.airstripParts.Count; ++i)
			{
				AirstripPart airstripPart = GetItemForGuid<AirstripPart>(loadedGameState.airstripParts[i].guid);
				if (airstripPart != null)
				{ airstripPart.LoadData(loadedGameState.airstripParts[i]); }
				else
				{ Debug.LogError("Could not find AirstirpPart [" + loadedGameState.airstripParts[i].guid + "] to load, not registered!"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkAirstripParts()
	{
		if (hasLoadedGameState == true && loadedGameState.airstripParts != null)
		{
			for (int i = 0; i < loadedGameState.airstripParts.Count; ++i)
			{
				AirstripPart airstripPart = GetItemForGuid<AirstripPart>(loadedGameState.airstripParts[i].guid);
				if (airstripPart != null)
				{ airstripPart.LinkData(this, loadedGameState.airstripParts[i]); }
				else
				{ Debug.LogError("Could not find AirstirpPart [" + loadedGameState.airstripParts[i].guid + "] to link, not registered!"); }
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Like the sky bridge loaders, this only fills callbacks that are already registered.
	/// </summary>
	public bool LoadTaskWorkCallbacks()
	{
		if (hasLoadedGameState == true && loadedGameState.taskWorkCallbacks != null)
		{
			for (int i = 0; i < loadedGameState.taskWorkCallbacks.Count; ++i)
			{
				TaskWorkCallback taskWorkCallback = GetItemForGuid<TaskWorkCallback>(loadedGameState.taskWorkCallbacks[i].guid);
				if (taskWorkCallback != null)
				{ taskWorkCallback.LoadData(loadedGameState.taskWorkCallbacks[i]); }
				else
				{ Debug.LogError("Could not find registered TaskWorkCallback [" + loadedGameState.taskWorkCallbacks[i].guid + "] to load"); }
			}

			return true;
		}

		return false;
	}

	public bool LinkTaskWorkCallbacks()
	{
		if (hasLoadedGameState == true && loadedGameState.taskWorkCallbacks != null)
		{
			for (int i = 0; i < loadedGameState.taskWorkCallbacks.Count; ++i)
			{
				TaskWorkCallback taskWorkCallback = GetItemForGuid<TaskWorkCallback>(loadedGameState.taskWorkCallbacks[i].guid);
				if (taskWorkCallback != null)
				{ taskWorkCallback.LinkData(this, loadedGameState.taskWorkCallbacks[i]); }
				else
				{ Debug.LogError("Could not find registered TaskWorkCallback [" + loadedGameState.taskWorkCallbacks[i].guid + "]"); }
			}

			return true;
		}

		return false;
	}
	#endregion

	#region - CLEAR -
	/// <summary>
	/// Drops every registration and manager reference but keeps the loaded save and
	/// hasLoadedGameState, so Load*, Link* and TryGet* still see the last save. The objects
	/// themselves are untouched; only this registry forgets them.
	/// </summary>
	public void Clear()
	{
		planes.Clear();
		vehicles.Clear();
		aiVehicles.Clear();

		personnel.Clear();
		aiCompanies.Clear();
		agencies.Clear();

		gateSetups.Clear();
		airstrips.Clear();
		airstripParts.Clear();
		actionAreas.Clear();

		taskWorkCallbacks.Clear();

		skybridges.Clear();
		parking.Clear();
		parkingSpaces.Clear();
		gameBuildings.Clear();

		flights.Clear();
		flightTasks.Clear();

		mainGame = null;
		flightManager = null;
		personnelManager = null;
		vehicleManager = null;
		tutorialManager = null;
	}
	#endregion

	#region - LOADING AND SAVING -
	/// <summary>
	/// Starts a load by clearing the registry and then storing the save. Because registrations are
	/// wiped, anything registered before this call must register again before the Load* and Link*
	/// methods can find it. It always returns true.
	/// </summary>
	public bool LoadData(GameStateData gameStateData)
	{
		Clear();

		loadedGameState = gameStateData;
		hasLoadedGameState = true;

		return true;
	}

	/// <summary>
	/// The public save entry point; it uses the overload without the duplicate warnings.
	/// </summary>
	public GameStateData GetSaveData()
	{ return GetSaveData(false); }

	/// <summary>
	/// Copies another state's registrations into this one. Additive mode appends only objects not
	/// already present, by reference, and keeps existing ones; otherwise each list is replaced. The
	/// loaded save and hasLoadedGameState are not copied, and objects end up shared between both
	/// states.
	/// </summary>
	public void CopyFrom(TGameState gameState, bool additive = false)
	{
		if (additive == true)
		{
			foreach (Plane item in gameState.planes)
			{ if (planes.Contains(item) == false) { planes.Add(item); } }

			foreach (Vehicle item in gameState.vehicles)
			{ if (vehicles.Contains(item) == false) { vehicles.Add(item); } }

			foreach (AIVehicle item in gameState.aiVehicles)
			{ if (aiVehicles.Contains(item) == false) { aiVehicles.Add(item); } }

			foreach (TPersonnel item in gameState.personnel)
			{ if (personnel.Contains(item) == false) { personnel.Add(item); } }

			foreach (AICompany item in gameState.aiCompanies)
			{ if (aiCompanies.Contains(item) == false) { aiCompanies.Add(item); } }

			foreach (Agency item in gameState.agencies)
			{ if (agencies.Contains(item) == false) { agencies.Add(item); } }

			foreach (AirportGateSetup item in gameState.gateSetups)
			{ if (gateSetups.Contains(item) == false) { gateSetups.Add(item); } }

			foreach (Airstrip item in gameState.airstrips)
			{ if (airstrips.Contains(item) == false) { airstrips.Add(item); } }

			foreach (AirstripPart item in gameState.airstripParts)
			{ if (airstripParts.Contains(item) == false) { airstripParts.Add(item); } }

			foreach (ActionArea item in gameState.actionAreas)
			{ if (actionAreas.Contains(item) == false) { actionAreas.Add(item); } }

			foreach (TaskWorkCallback item in gameState.taskWorkCallbacks)
			{ if (taskWorkCallbacks.Contains(item) == false) { taskWorkCallbacks.Add(item); } }

			foreach (SkyBridge item in gameState.skybridges)
			{ if (skybridges.Contains(item) == false) { skybridges.Add(item); } }

			foreach (Parking item in gameState.parking)
			{ if (parking.Contains(item) == false) { parking.Add(item); } }

			foreach (ParkingSpace item in gameState.parkingSpaces)
			{ if (parkingSpaces.Contains(item) == false) { parkingSpaces.Add(item); } }

			foreach (GameBuilding item in gameState.gameBuildings)
			{ if (gameBuildings.Contains(item) == false) { gameBuildings.Add(item); } }

			foreach (TFlight item in gameState.flights)
			{ if (flights.Contains(item) == false) { flights.Add(item); } }

			foreach (TFlightTask item in gameState.flightTasks)
			{ if (flightTasks.Contains(item) == false) { flightTasks.Add(item); } }
		}
		else
		{
			planes.Clear();
			foreach (Plane item in gameState.planes)
			{ planes.Add(item); }

			vehicles.Clear();
			foreach (Vehicle item in gameState.vehicles)
			{ vehicles.Add(item); }

			aiVehicles.Clear();
			foreach (AIVehicle item in gameState.aiVehicles)
			{ aiVehicles.Add(item); }

			personnel.Clear();
			foreach (TPersonnel item in gameState.personnel)
			{ personnel.Add(item); }

			aiCompanies.Clear();
			foreach (AICompany item in gameState.aiCompanies)
			{ aiCompanies.Add(item); }

			agencies.Clear();
			foreach (Agency item in gameState.agencies)
			{ agencies.Add(item); }

			gateSetups.Clear();
			foreach (AirportGateSetup item in gameState.gateSetups)
			{ gateSetups.Add(item); }

			airstrips.Clear();
			foreach (Airstrip item in gameState.airstrips)
			{ airstrips.Add(item); }

			airstripParts.Clear();
			foreach (AirstripPart item in gameState.airstripParts)
			{ airstripParts.Add(item); }

			actionAreas.Clear();
			foreach (ActionArea item in gameState.actionAreas)
			{ actionAreas.Add(item); }

			taskWorkCallbacks.Clear();
			foreach (TaskWorkCallback item in gameState.taskWorkCallbacks)
			{ taskWorkCallbacks.Add(item); }

			skybridges.Clear();
			foreach (SkyBridge item in gameState.skybridges)
			{ skybridges.Add(item); }

			parking.Clear();
			foreach (Parking item in gameState.parking)
			{ parking.Add(item); }

			parkingSpaces.Clear();
			foreach (ParkingSpace item in gameState.parkingSpaces)
			{ parkingSpaces.Add(item); }

			gameBuildings.Clear();
			foreach (GameBuilding item in gameState.gameBuildings)
			{ gameBuildings.Add(item); }

			flights.Clear();
			foreach (TFlight item in gameState.flights)
			{ flights.Add(item); }

			flightTasks.Clear();
			foreach (TFlightTask item in gameState.flightTasks)
			{ flightTasks.Add(item); }
		}

		// Managers are taken from the source even in additive mode, so a null manager there clears
		// the one here.
		mainGame = gameState.mainGame;
		flightManager = gameState.flightManager;
		personnelManager = gameState.personnelManager;
		vehicleManager = gameState.vehicleManager;
		tutorialManager = gameState.tutorialManager;
	}

	/// <summary>
	/// Builds a new save from the current registry, one data list per registered list, asking each
	/// object for its own data. aiVehicles, agencies, airstrips and flightTasks are not written
	/// here. With debugCheck set, gate setups and action areas are also checked for repeated parent
	/// and source pairs.
	/// </summary>
	private GameStateData GetSaveData(bool debugCheck)
	{
		GameStateData gameStateData = new GameStateData();

		gameStateData.planes = new List<PlaneData>();
		foreach (Plane plane in planes)
		{ gameStateData.planes.Add(plane.GetSaveData()); }

		gameStateData.vehicles = new List<VehicleData>();
		foreach (Vehicle vehicle in vehicles)
		{ gameStateData.vehicles.Add(vehicle.GetSaveData()); }

		gameStateData.personnel = new List<PersonnelData>();
		foreach (TPersonnel prsnl in personnel)
		{ gameStateData.personnel.Add(prsnl.GetSaveData()); }

		gameStateData.aiCompanies = new List<AICompanyData>();
		foreach (AICompany aiCompany in aiCompanies)
		{ gameStateData.aiCompanies.Add(aiCompany.GetSaveData()); }

		gameStateData.gateSetups = new List<AirportGateSetupData>();
		if (debugCheck == true)
		{
			List<string> gateIds = new List<string>();

			foreach (AirportGateSetup gateSetup in gateSetups)
			{
				AirportGateSetupData gateSetupData = gateSetup.GetSaveData();

				// The key is the parent gate GUID followed by the source GUID, with null treated
				// as empty; gate "g1" and source "s1" give "g1s1". Entries with both empty are not
				// checked, and a duplicate only warns while the entry is still saved.
				string combinedId = (gateSetupData.gateGuid != null ? gateSetupData.gateGuid : string.Empty)
									+ (gateSetupData.sourceGuid != null ? gateSetupData.sourceGuid : string.Empty);

				if (string.IsNullOrEmpty(combinedId) == false)
				{
					foreach (string gateId in gateIds)
					{
						if (gateId == combinedId) { Debug.LogWarning("Trying to save AirportGateSetup with duplicate parent AirportGate and source AirportGateSetup ["
							+ gateSetupData.guid + "]"); break; }
					}

					gateIds.Add(combinedId);
				}

				gameStateData.gateSetups.Add(gateSetupData);
			}
		}
		else
		{
			foreach (AirportGateSetup gateSetup in gateSetups)
			{ gameStateData.gateSetups.Add(gateSetup.GetSaveData()); }
		}

		gameStateData.actionAreas = new List<ActionAreaData>();
		if (debugCheck == true)
		{
			List<string> actionIds = new List<string>();
			foreach (ActionArea actionArea in actionAreas)
			{
				ActionAreaData actionData = actionArea.GetSaveData();

				// Uses the same key scheme as gate setups, built from the parent gate setup GUID
				// and the source GUID.
				string combinedId = (actionData.gateSetupGuid != null ? actionData.gateSetupGuid : string.Empty)
									+ (actionData.sourceGuid != null ? actionData.sourceGuid : string.Empty);

				if (string.IsNullOrEmpty(combinedId) == false)
				{
					foreach (string actionId in actionIds)
					{
						if (actionId == combinedId) { Debug.LogWarning("Trying to save ActionArea with duplicate parent AirportGateSetup and source ActionArea ["
							+ actionData.guid + "]"); break; }
					}

					actionIds.Add(combinedId);
				}

				gameStateData.actionAreas.Add(actionData);
			}
		}
		else
		{
			foreach (ActionArea actionArea in actionAreas)
			{ gameStateData.actionAreas.Add(actionArea.GetSaveData()); }
		}

		gameStateData.taskWorkCallbacks = new List<TaskWorkCallbackData>();
		foreach (TaskWorkCallback taskWorkCallback in taskWorkCallbacks)
		{ gameStateData.taskWorkCallbacks.Add(taskWorkCallback.GetSaveData()); }

		gameStateData.skybridges = new List<SkyBridgeData>();
		foreach (SkyBridge skybridge in skybridges)
		{ gameStateData.skybridges.Add(skybridge.GetSaveData()); }

		gameStateData.parking = new List<ParkingData>();
		foreach (Parking parkingItem in parking)
		{ gameStateData.parking.Add(parkingItem.GetSaveData()); }

		gameStateData.parkingSpaces = new List<ParkingSpaceData>();
		foreach (ParkingSpace parkingSpace in parkingSpaces)
		{ gameStateData.parkingSpaces.Add(parkingSpace.GetSaveData()); }

		gameStateData.airportGates = new List<AirportGateData>();
		gameStateData.services = new List<ServiceData>();
		gameStateData.gasStations = new List<GasStationData>();
		// Buildings are split by runtime type into the three saved lists, tested in this order. A
		// building that is none of the three is not saved.
		foreach (GameBuilding gameBuilding in gameBuildings)
		{
			if (gameBuilding is AirportGate)
			{ gameStateData.airportGates.Add((gameBuilding as AirportGate).GetSaveData()); }
			else if (gameBuilding is Service)
			{ gameStateData.services.Add((gameBuilding as Service).GetSaveData()); }
			else if (gameBuilding is GasStation)
			{ gameStateData.gasStations.Add((gameBuilding as GasStation).GetSaveData()); }
		}

		gameStateData.airstripParts = new List<AirstripPartData>();
		foreach (AirstripPart airstripPart in airstripParts)
		{ gameStateData.airstripParts.Add(airstripPart.GetSaveData()); }

		gameStateData.flights = new List<FlightData>();
		foreach (TFlight flight in flights)
		{ gameStateData.flights.Add(flight.GetSaveData()); }

		// Manager data is written only for managers currently set. An unset manager leaves that
		// field at the GameStateData default, which the TryGet manager methods still return after
		// loading.
		if (mainGame != null) { gameStateData.mainGame = mainGame.GetSaveData(); }
		if (flightManager != null) { gameStateData.flightManager = flightManager.GetSaveData(); }
		if (personnelManager != null) { gameStateData.personnelManager = personnelManager.GetSaveData(); }
		if (vehicleManager != null) { gameStateData.vehicleManager = vehicleManager.GetSaveData(); }
		if (tutorialManager != null) { gameStateData.tutorialManager = tutorialManager.GetSaveData(); }

		return gameStateData;
	}
	#endregion

	#region - HELPER FUNCTIONS -
	/// <summary>
	/// Tests each listed class in order and returns the first list whose class equals the type or
	/// is one of its base classes; this order decides where a type deriving from several listed
	/// classes goes. For unknown types it returns null, so Register and Unregister ignore the item
	/// and GetItemForGuid reports it as not found.
	/// </summary>
	private IList GetListForType(Type type)
	{
		if (TypeIsOfType(type, typeof(Plane)) == true)
		{ return planes; }
		else if (TypeIsOfType(type, typeof(Vehicle)) == true)
		{ return vehicles; }
		else if (TypeIsOfType(type, typeof(AIVehicle)) == true)
		{ return aiVehicles; }
		else if (TypeIsOfType(type, typeof(TPersonnel)) == true)
		{ return personnel; }
		else if (TypeIsOfType(type, typeof(AICompany)) == true)
		{ return aiCompanies; }
		else if (TypeIsOfType(type, typeof(Agency)) == true)
		{ return agencies; }
		else if (TypeIsOfType(type, typeof(AirportGateSetup)) == true)
		{ return gateSetups; }
		else if (TypeIsOfType(type, typeof(Airstrip)) == true)
		{ return airstrips; }
		else if (TypeIsOfType(type, typeof(AirstripPart)) == true)
		{ return airstripParts; }
		else if (TypeIsOfType(type, typeof(ActionArea)) == true)
		{ return actionAreas; }
		else if (TypeIsOfType(type, typeof(TaskWorkCallback)) == true)
		{ return taskWorkCallbacks; }
		else if (TypeIsOfType(type, typeof(SkyBridge)) == true)
		{ return skybridges; }
		else if (TypeIsOfType(type, typeof(Parking)) == true)
		{ return parking; }
		else if (TypeIsOfType(type, typeof(ParkingSpace)) == true)
		{ return parkingSpaces; }
		else if (TypeIsOfType(type, typeof(GameBuilding)) == true)
		{ return gameBuildings; }
		else if (TypeIsOfType(type, typeof(TFlight)) == true)
		{ return flights; }
		else if (TypeIsOfType(type, typeof(TFlightTask)) == true)
		{ return flightTasks; }

		return null;
	}

	/// <summary>
	/// True for the same type or a class deriving from checkType. IsSubclassOf ignores interfaces,
	/// so an interface checkType matches only itself, and null on either side gives false.
	/// </summary>
	private bool TypeIsOfType(Type type, Type checkType)
	{
		if (type == null || checkType == null) { return false; }

		return type == checkType || type.IsSubclassOf(checkType);
	}
	#endregion
}

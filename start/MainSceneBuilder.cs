// Builder of the scene "MainScene" (Unity's part: the scene file): its root objects with the game's
// root behaviours and the inspector references between them. The airport world (gates, airstrips,
// roads, planes, vehicle templates, action areas) is scene content and is not written here.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Build is the scene builder registered for "MainScene" by ConsoleHost.Boot. The helpers below it
/// create the objects (Add), the buildings with their cameras and parkings (Building), the
/// two-level upgrade tracks (Upgrade) and the private field values (SetField).
/// </summary>
public static class MainSceneBuilder
{
	public static void Build()
	{
		// Game camera and the spots it can be put at.
		Camera xCamera = Add<Camera>("Main Camera", null);
		CameraSpot xFreeCamera = Add<CameraSpot>("FreeCamera", null);
		// Starts inactive. Main.FreeCamera below keeps the reference, so it can be turned on later
		// without a scene search.
		xFreeCamera.gameObject.SetActive(false);
		VehicleCamera xVehicleCamera = Add<VehicleCamera>("VehicleCamera", null);
		// The vehicle camera is itself a camera spot, so it carries both components on one object.
		xVehicleCamera.gameObject.AddComponent<CameraSpot>();
		// Handed to MainGame.Game.timeOfDaySky further down.
		TOD_Sky xSky = Add<TOD_Sky>("Sky", null);
		Add<GameEnvironment>("GameEnvironment", null);
		Add<VehicleCollisionAvoidance>("VehicleCollisionAvoidance", null);

		// Forms: one view per FormManager field, Resources/Forms/<class>.layout, under the forms canvas.
		FormManager xForms = Add<FormManager>("Forms", null, true);
		// Collects the CanvasGroup of each form view that has one; they become
		// MainGame.uiCanvasGroups.
		var axCanvasGroup = new List<CanvasGroup>();
		// Each public instance field of FormManager needs a view at Resources/Forms/<field type
		// name>, since the loaded view goes straight into Instantiate.
		foreach (FieldInfo xField in typeof(FormManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			GameObject xView = Resources.Load<GameObject>("Forms/" + xField.FieldType.Name);
			GameObject xForm = UnityEngine.Object.Instantiate(xView);
			// Drops Unity's "(Clone)" suffix, so the form keeps the view's name, which
			// ConsoleHost.Show prints.
			xForm.name = xView.name;
			// Passing false keeps the view's local layout relative to the forms canvas instead of
			// its world placement.
			xForm.transform.SetParent(xForms.transform, false);
			// The field receives the component of its own type from the instance; a view without
			// that component leaves the field null.
			xField.SetValue(xForms, xForm.GetComponent(xField.FieldType));
			if (xForm.GetComponent<CanvasGroup>() != null) { axCanvasGroup.Add(xForm.GetComponent<CanvasGroup>()); }
		}

		// HUD: driving gauges with the switch panel, the minimap, the fade.
		Transform xHUD = Add<RectTransform>("HUD", null, true);
		VehicleHud xVehicleHud = Add<VehicleHud>("VehicleHud", xHUD, true);
		xVehicleHud.gameObject.SetActive(false);
		Add<TextMeshProUGUI>("textSpeed", xVehicleHud.transform, true);
		Add<TextMeshProUGUI>("textGear", xVehicleHud.transform, true);
		Add<Slider>("sliderFuel", xVehicleHud.transform, true);
		Add<Slider>("sliderTemp", xVehicleHud.transform, true);
		// VehicleSwitchBoard.Show hands its child buttons out in pairs, one per pole of a switch
		// with an input, so these four buttons serve at most two such switches and hide the rest.
		xVehicleHud.SwitchBoard = Add<VehicleSwitchBoard>("SwitchBoard", xVehicleHud.transform, true);
		xVehicleHud.SwitchBoard.gameObject.SetActive(false);
		for (int i = 1; i <= 4; i++)
		{
			Button xSwitch = Add<Button>("btnSwitch" + i, xVehicleHud.SwitchBoard.transform, true);
			Add<Ralleno.UI.HelpIcon>("helpIcon", xSwitch.transform, true);
			Add<Image>("imageIcon", xSwitch.transform, true);
		}
		Map xMap = Add<Map>("Map", xHUD, true);
		xMap.gameObject.SetActive(false);
		xMap.MapHolder = Add<Image>("MapHolder", xMap.transform, true).rectTransform;
		// Pivot (0,1) anchors the map image at its top-left corner.
		xMap.MapHolder.pivot = new Vector2(0, 1);
		// Three item layers under the map image; their creation order here also sets their sibling
		// order.
		xMap.m_xItemsBottom = Add<RectTransform>("ItemsBottom", xMap.MapHolder, true);
		xMap.m_xItemsNormal = Add<RectTransform>("ItemsNormal", xMap.MapHolder, true);
		xMap.m_xItemsTop = Add<RectTransform>("ItemsTop", xMap.MapHolder, true);
		GameFadein xFadein = Add<GameFadein>("GameFadein", xHUD, true);
		// The fade-out clip ends with its animation event.
		xFadein.GetComponent<Animator>().AddClipEvent("Fadeout", 1.0f, "OnFadeOutComplete");

		Main xMain = Add<Main>("Main", null);
		xMain.GameCamera = xCamera;
		xMain.Administration = xForms.formAdministration;
		xMain.FreeCamera = xFreeCamera;
		// A new object has scale 1, which matches the marker's default Size of 0.5 half-extents
		// times 2.
		xMain.ParkingSpotMarker = Add<VisualSizeMarker>("ParkingSpotMarker", null).gameObject;
		xMain.HUD = xHUD;
		xMain.Forms = xForms.transform;

		// The game and its buildings (their parkings are found among MainGame's children).
		MainGame xGame = Add<MainGame>("MainGame", null);
		xGame.Game.timeOfDaySky = xSky;
		// Starting money of a new game.
		xGame.Game.Money = 50000;
		xGame.Map = xMap;
		xMap.Calibration1 = Add<MapCalibration>("MapCalibration1", xGame.transform);
		xMap.Calibration2 = Add<MapCalibration>("MapCalibration2", xGame.transform);
		// The second calibration point puts world (1000,0,1000) on image position (1000,1000); the
		// first stays at the world origin with its own image position.
		xMap.Calibration2.transform.position = new Vector3(1000, 0, 1000);
		xMap.Calibration2.ImagePosition = new Vector2(1000, 1000);
		xGame.VehicleCamera = xVehicleCamera;
		xGame.RoadNavigation = Add<RoadNavigation>("RoadNavigation", xGame.transform);
		// The same navigation component type serves both road and plane routes as separate
		// instances.
		xGame.PlaneNavigation = Add<RoadNavigation>("PlaneNavigation", xGame.transform);
		xGame.HideOnStart = Add<Transform>("HideOnStart", xGame.transform);
		xGame.tasksActionAreas = Add<Transform>("TasksActionAreas", xGame.transform);
		xGame.gatesActionAreas = Add<Transform>("GatesActionAreas", xGame.transform);
		// Holders of the navigation, people and fuel paths, each with the material its paths copy.
		foreach (string sPath in new string[] { "NavigationPath", "PeoplePath", "FuelPath" })
			Add<Skidmarks>(sPath, xGame.transform).skidmarksMaterial = new Material();
		// The building's link id is its name "Service", and its parking gets the id "Service
		// Parking".
		xGame.Service = Building<Service>("Service", xGame.transform, EParkingUsage.Service);
		xGame.Service.PersonnelUpdate = Upgrade("Worker", xGame.Service.transform, 1, 1);
		xGame.Service.WorkshopUpdate = Upgrade("Workshop", xGame.Service.transform, 2, 3);
		// Lift levels give time factors 0.75 and then 0.5; the workshop's 2 and 3 are counts.
		xGame.Service.LiftUpdate = Upgrade("Lift", xGame.Service.transform, 0.75f, 0.5f);
		GasStation xGasStation = Building<GasStation>("GasStation", xGame.transform, EParkingUsage.GasStation);
		xGasStation.PersonnelUpdate = Upgrade("Worker", xGasStation.transform, 1, 1);
		xGasStation.PumpUpdate = Upgrade("Pump", xGasStation.transform, 0.75f, 0.5f);
		xGame.GasStation = xGasStation;
		// A null usage gives Home no parking.
		xGame.Home = Building<GameBuilding>("Home", xGame.transform, null);
		xGame.Parking = Building<GameBuilding>("Parking", xGame.transform, EParkingUsage.User);
		// Empty arrays rather than null, for code that reads these lists.
		xGame.AICompany = new AICompany[0];
		xGame.InitializeOrder = new Initialize[0];
		xGame.uiCanvasGroups = axCanvasGroup.ToArray();
		xGame.gameFadein = xFadein;

		// Managers.
		FlightManager xFlights = Add<FlightManager>("FlightManager", null);
		xFlights.Planes = new Plane[0];
		xFlights.GateRoot = Add<Transform>("Gates", xFlights.transform).gameObject;
		xFlights.AirstripPartRoot = Add<Transform>("Airstrips", xFlights.transform).gameObject;
		xFlights.AgencyRoot = Add<Transform>("Agencies", xFlights.transform).gameObject;
		PersonnelManager xPersonnel = Add<PersonnelManager>("PersonnelManager", null);
		// Newline-separated name lists.
		xPersonnel.Names = "Anna\nBen\nClara\nDavid\nEmma\nFelix\nHanna\nJonas\nLaura\nLukas\nMarie\nPaul\nSarah\nTim";
		xPersonnel.SecondNames = "Bauer\nBecker\nFischer\nHoffmann\nKlein\nKoch\nMeyer\nRichter\nSchmidt\nSchneider\nWagner\nWeber\nWolf";
		VehicleManager xVehicles = Add<VehicleManager>("VehicleManager", null);
		xVehicles.Vehicles = new List<Vehicle>();
		xVehicles.LicensPlateCities = "B\nF\nHH\nK\nM\nS";

		// Tutorials, in hint priority; one TaskTypeTutorial per task type (looked up by type).
		TutorialManager xTutorials = Add<TutorialManager>("TutorialManager", null);
		var axTutorial = new List<Tutorial>();
		foreach (Type xType in new[] { typeof(WelcomeTutorial), typeof(GameGoalsTutorial), typeof(ControlsTutorial), typeof(HQTutorial),
			typeof(PersonnelTutorial), typeof(VehicleTutorial), typeof(TasksTutorial), typeof(FlightCompleteTutorial) })
		{
			// Each tutorial gets a fresh child object named after its type and a component of that
			// type.
			axTutorial.Add((Tutorial)Add<Transform>(xType.Name, xTutorials.transform).gameObject.AddComponent(xType));
		}
		// One TaskTypeTutorial per ETaskType value; its private taskType field is set through
		// reflection.
		foreach (ETaskType eType in Enum.GetValues(typeof(ETaskType)))
		{
			TaskTypeTutorial xTutorial = Add<TaskTypeTutorial>("TaskTypeTutorial " + eType, xTutorials.transform);
			SetField(xTutorial, "taskType", eType);
			axTutorial.Add(xTutorial);
		}
		// Link ids pair "Tutorial" with the object name, e.g. "WelcomeTutorial" or
		// "TaskTypeTutorial " plus the task type.
		foreach (Tutorial xTutorial in axTutorial) { xTutorial.SetId(new TLinkId("Tutorial", xTutorial.name)); }
		SetField(xTutorials, "tutorials", axTutorial.ToArray());
	}

	//----------------------------------------------------------
	static T Add<T>(string sName, Transform xParent, bool bRect = false) where T : Component
	{
		// With a null parent the object stays at the scene root.
		GameObject xObject = new GameObject(sName);
		// Adding RectTransform replaces the object's Transform, and it must happen before
		// parenting so UI objects get a rect.
		if (bRect) { xObject.AddComponent<RectTransform>(); }
		xObject.transform.SetParent(xParent, false);
		// Returns an existing component first, so T of Transform or RectTransform yields the one
		// the object already has instead of adding a second.
		return xObject.GetComponent<T>() ?? xObject.AddComponent<T>();
	}

	// A building seen through its orbit camera, with its parking; its link id is its name.
	static T Building<T>(string sName, Transform xParent, EParkingUsage? eParking) where T : GameBuilding
	{
		T xBuilding = Add<T>(sName, xParent);
		xBuilding.m_xLinkId.m_sId = sName;
		xBuilding.OrbitCamera = Add<OrbitCamera>("OrbitCamera", xBuilding.transform);
		// Every building camera starts tilted 60 degrees about x.
		xBuilding.OrbitCamera.Orientation = new Vector3(60, 0, 0);
		Add<CameraSpot>("CameraSpot", xBuilding.OrbitCamera.transform);
		if (eParking != null)
		{
			xBuilding.Parking = Add<Parking>(sName + " Parking", xBuilding.transform);
			xBuilding.Parking.Usage = eParking.Value;
			xBuilding.Parking.m_xLinkId.m_sId = xBuilding.Parking.name;
		}
		return xBuilding;
	}

	// An upgrade track of two levels: the value (time factor or count) each level gives.
	static BuildingUpgrade Upgrade(string sName, Transform xParent, float fValue1, float fValue2)
	{
		BuildingUpgrade xUpgrade = Add<BuildingUpgrade>(sName, xParent);
		// Every track costs 10000 for level 1 and 20000 for level 2.
		xUpgrade.Level = new[] { new TBuildingUpgradeLevel { Value = fValue1, Price = 10000 }, new TBuildingUpgradeLevel { Value = fValue2, Price = 20000 } };
		return xUpgrade;
	}

	// Private inspector fields ([SerializeField]).
	static void SetField(object xTarget, string sField, object xValue)
	{
		// sField must name a non-public instance field declared on the target's runtime type;
		// otherwise GetField returns null and the SetValue call throws.
		xTarget.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(xTarget, xValue);
	}
}

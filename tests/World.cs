using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The airport's world objects as the main scene holds them (the start's scene has none). Called
/// while "MainScene" is built (NewGame), so all exists before Awake/Start and the game's own start
/// (FlightManager.Start, MainGame.StartNewGame...) picks it up.
/// </summary>
public static class World
{
	/// <summary>Menu (tutorials off), then New Game with xBuild adding the world to the main scene; until the flight setup shows.</summary>
	public static ConsoleHost NewGame(Action xBuild, string sDataFolder = null)
	{
		ConsoleHost xHost = Boot.Menu(sDataFolder);
		SceneManager.RegisterScene("MainScene", () => { MainSceneBuilder.Build(); xBuild(); });
		MainOptionsManager.me.m_xOptions.m_bTutorials = false;	// as set on the options page
		Assert.True(xHost.Click("NewGame"));
		Boot.Until(xHost, () => FormManager.me != null && FormManager.me.formFlightsSetup.isShown(), 300);
		return xHost;
	}

	/// <summary>
	/// Taxiways (gate spur, way to the airstrips, push-back way), two airstrips, gate "A1" with a Bus
	/// (arrival, departure) and a BaggageTransport (arrival) area south of a one-way road loop with the
	/// user parking and the AI companies north of it; templates of the plane and starting vehicles.
	/// </summary>
	public static AirportGate Airport()
	{
		Roads(MainGame.me.PlaneNavigation, false,
			new[] { new Vector3(0, 0, 0), new Vector3(0, 0, -60) },
			new[] { new Vector3(0, 0, -60), new Vector3(100, 0, -60), new Vector3(200, 0, -60) },
			new[] { new Vector3(0, 0, -60), new Vector3(-100, 0, -60) });
		Roads(MainGame.me.RoadNavigation, true,
			Line(new Vector3(100, 0, 60), new Vector3(-100, 0, 60)),
			Line(new Vector3(-100, 0, 60), new Vector3(-100, 0, 20)),
			Line(new Vector3(-100, 0, 20), new Vector3(100, 0, 20)),
			Line(new Vector3(100, 0, 20), new Vector3(100, 0, 60)));
		Airstrip(new Vector3(210, 0, -60), new Vector3(-1, 0, 0), EFlightDirection.Arrival);
		Airstrip(new Vector3(220, 0, -60), Vector3.right, EFlightDirection.Departure);
		RemoveFromGate(new Vector3(0, 0, 40));
		AirportGate xGate = Gate("A1", Vector3.zero, new Vector3(0, 0, -1), PlaneTemplate("Jet"), Agency("AB", "Berlin\nParis"));
		Area(xGate, ETaskType.Bus, new Vector3(10, 0, 10), true, true);
		Area(xGate, ETaskType.BaggageTransport, new Vector3(-20, 0, 10), true, false);
		foreach (ETaskType eTask in new[] { ETaskType.Bus, ETaskType.BaggageTransport, ETaskType.FuelTransport })
			VehicleTemplate(eTask);
		ParkingSpaces(MainGame.me.Parking.Parking, new Vector3(-10, 0, 70), 6);
		AICompany(new Vector3(-70, 0, 70), AICompany(new Vector3(50, 0, 70), null));
		return xGate;
	}

	/// <summary>Road points from a to b, at most 25 units apart.</summary>
	static Vector3[] Line(Vector3 a, Vector3 b)
	{
		int n = Mathf.CeilToInt((b - a).magnitude / 25f);
		return Enumerable.Range(0, n + 1).Select(i => a + (b - a) * ((float)i / n)).ToArray();
	}

	//----------------------------------------------------------
	static T Add<T>(string sName, Transform xParent, Vector3 vPos) where T : Component
	{
		GameObject xObject = new GameObject(sName);
		xObject.transform.SetParent(xParent, false);
		xObject.transform.position = vPos;
		return xObject.GetComponent<T>() ?? xObject.AddComponent<T>();
	}

	static Transform Child(string sName, Transform xParent, Vector3 vLocal)
	{
		Transform x = new GameObject(sName).transform;
		x.SetParent(xParent, false);
		x.localPosition = vLocal;
		return x;
	}

	static void Marker(Component xArea) => Child("Marker", xArea.transform, Vector3.zero).gameObject.AddComponent<VisualSizeMarker>();

	/// <summary>Road sections under the navigation; sections sharing an end point meet at an intersection there.</summary>
	public static RoadSection[] Roads(RoadNavigation xNavigation, bool bOneWay, params Vector3[][] aavSection)
	{
		var dIntersection = new Dictionary<Vector3, RoadIntersection>();
		RoadIntersection At(Vector3 v)
		{
			int iUses = 0;
			foreach (Vector3[] av in aavSection) { if (av[0] == v) iUses++; if (av[av.Length - 1] == v) iUses++; }
			if (iUses < 2) return null;
			if (!dIntersection.TryGetValue(v, out RoadIntersection x))
				dIntersection[v] = x = Add<RoadIntersection>("Intersection", xNavigation.transform, v);
			return x;
		}
		var axSection = new List<RoadSection>();
		foreach (Vector3[] avPoint in aavSection)
		{
			RoadSection xSection = Add<RoadSection>("RoadSection", xNavigation.transform, avPoint[0]);
			xSection.SpeedLimit = 30;
			xSection.OneWay = bOneWay;
			foreach (Vector3 v in avPoint)
				Add<RoadPoint>("RoadPoint", xSection.transform, v);
			xSection.Intersection0 = At(avPoint[0]);
			xSection.Intersection1 = At(avPoint[avPoint.Length - 1]);
			if (xSection.Intersection0 != null) xSection.Intersection0.RoadSections.Add(xSection);
			if (xSection.Intersection1 != null) xSection.Intersection1.RoadSections.Add(xSection);
			axSection.Add(xSection);
		}
		return axSection.ToArray();
	}

	public static Agency Agency(string sLetters, string sDestinations)
	{
		Agency xAgency = Add<Agency>("Agency " + sLetters, FlightManager.me.AgencyRoot.transform, Vector3.zero);
		xAgency.FlightLetters = sLetters;
		xAgency.Destinations = sDestinations;
		xAgency.m_xLinkId.m_sId = xAgency.name;
		return xAgency;
	}

	/// <summary>An airstrip of one part (planes land or take off along vForward) under the airstrip root.</summary>
	public static AirstripPart Airstrip(Vector3 vPos, Vector3 vForward, EFlightDirection eType)
	{
		Airstrip xAirstrip = Add<Airstrip>("Airstrip " + eType, FlightManager.me.AirstripPartRoot.transform, vPos);
		AirstripPart xPart = Add<AirstripPart>("Part", xAirstrip.transform, vPos);
		xPart.transform.forward = vForward;
		xPart.Type = eType;
		xAirstrip.m_xLinkId.m_sId = xAirstrip.name;
		xPart.m_xLinkId.m_sId = xAirstrip.name + " part";
		return xPart;
	}

	/// <summary>A plane template (its AI drives it over the plane navigation) under MainGame.HideOnStart.</summary>
	public static Plane PlaneTemplate(string sName, EPlaneSize eSize = EPlaneSize.Medium)
	{
		GameObject xObject = new GameObject(sName);
		xObject.transform.SetParent(MainGame.me.HideOnStart, false);
		Plane xPlane = xObject.AddComponent<Plane>();
		AIVehicle xAI = xObject.AddComponent<AIVehicle>();
		xAI.Navigation = MainGame.me.PlaneNavigation;
		xAI.AxisFront = Child("AxisFront", xObject.transform, new Vector3(0, 0, 5));
		xAI.AxisRear = Child("AxisRear", xObject.transform, new Vector3(0, 0, -5));
		xAI.MinTurningRadius = 10;
		xAI.Trailers = new AIVehicle.Trailer[0];
		Child("FrontWheels", xObject.transform, new Vector3(0, 0, 5));
		xPlane.Name = sName;
		xPlane.PlaneSize = eSize;
		xPlane.m_xLinkId.m_sId = sName;
		FlightManager.me.Planes = FlightManager.me.Planes.Append(xPlane).ToArray();
		return xPlane;
	}

	/// <summary>
	/// A gate under FlightManager's gate root: a box collider of 30 units, its orbit camera and one stand
	/// setup for the plane (passengers) with the plane parked at vPos facing vPlaneForward.
	/// </summary>
	public static AirportGate Gate(string sName, Vector3 vPos, Vector3 vPlaneForward, Plane xPlane, params Agency[] axAgency)
	{
		GameObject xObject = new GameObject(sName);
		xObject.transform.SetParent(FlightManager.me.GateRoot.transform, false);
		xObject.transform.position = vPos;
		AirportGateSetup xSetup = Add<AirportGateSetup>("Setup " + xPlane.Name, xObject.transform, vPos);
		xSetup.Plane = xPlane;
		xSetup.FlightType = EFlightType.Passengers;
		xSetup.PlanePosition = Child("PlanePosition", xSetup.transform, Vector3.zero);
		xSetup.PlanePosition.forward = vPlaneForward;
		xSetup.m_xLinkId.m_sId = sName + " setup";
		OrbitCamera xCamera = Add<OrbitCamera>("OrbitCamera", xObject.transform, vPos);
		Add<CameraSpot>("CameraSpot", xCamera.transform, vPos);
		BoxCollider xBox = xObject.AddComponent<BoxCollider>();
		typeof(BoxCollider).GetField("m_size", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(xBox, new Vector3(30, 10, 30));
		AirportGate xGate = xObject.AddComponent<AirportGate>();
		xGate.Agency = axAgency;
		xGate.m_xLinkId.m_sId = sName;
		return xGate;
	}

	/// <summary>
	/// An action area of the gate's setup, parked in along the road (+x), with its marker and an
	/// EnterPoint 10 units before it; time-based work of 20..30 s once the plane is at the gate.
	/// </summary>
	public static ActionArea Area(AirportGate xGate, ETaskType eTask, Vector3 vPos, bool bArrival, bool bDeparture)
	{
		AirportGateSetup xSetup = xGate.GetComponentInChildren<AirportGateSetup>();
		ActionArea xArea = Add<ActionArea>("Action" + eTask, xSetup.transform, vPos);
		xArea.transform.forward = Vector3.right;
		Child("EnterPoint", xArea.transform, new Vector3(0, 0, -10));
		Marker(xArea);
		xArea.Task = eTask;
		xArea.Arrival = bArrival;
		xArea.Departure = bDeparture;
		xArea.WorkTime = new Vector2(20, 30);
		xArea.m_xLinkId.m_sId = xGate.name + " " + eTask;
		return xArea;
	}

	/// <summary>
	/// A sky bridge of the gate at vBase: tunnel with two extensions, drive body (bogie, cabin) 6 units
	/// along +x, the cabin's action point 2 further; its SkyBridge area (arrival, departure) with the
	/// door target at vTarget, and its RemoveFromGate area where the drive body rests.
	/// </summary>
	public static SkyBridge SkyBridge(AirportGate xGate, Vector3 vBase, Vector3 vTarget)
	{
		GameObject xObject = new GameObject("SkyBridge");
		xObject.transform.SetParent(xGate.transform, false);
		xObject.transform.position = vBase;
		SkeletonModifier Joint(string sName, Transform xParent, ESkeletonModifierType eType, Vector3 vLocal)
		{
			SkeletonModifier x = Child(sName, xParent, vLocal).gameObject.AddComponent<SkeletonModifier>();
			x.Modifier = eType;
			x.m_xLinkId.m_sId = xGate.name + " bridge " + sName;
			return x;
		}
		SkeletonModifier xRotate = Joint("Rotate", xObject.transform, ESkeletonModifierType.RotateY, Vector3.zero);
		SkeletonModifier xNivelate = Joint("Nivelate", xRotate.transform, ESkeletonModifierType.RotateX, Vector3.zero);
		Transform xBridge = Child("Bridge", xNivelate.transform, Vector3.zero);
		xBridge.gameObject.AddComponent<ConfigurableJoint>();
		SkeletonModifier xExtension1 = Joint("Extension1", xBridge, ESkeletonModifierType.MoveX, new Vector3(2, 0, 0));
		SkeletonModifier xExtension2 = Joint("Extension2", xExtension1.transform, ESkeletonModifierType.MoveX, new Vector3(2, 0, 0));
		Transform xBody = Child("BodyDrive", xObject.transform, new Vector3(6, 0, 0));
		xBody.gameObject.AddComponent<Rigidbody>();
		SkeletonModifier xDrive = Joint("Drive", xBody, ESkeletonModifierType.RotateY, Vector3.zero);
		SkeletonModifier xSteering = Joint("Steering", xDrive.transform, ESkeletonModifierType.RotateY, Vector3.zero);
		SkeletonModifier xWheels = Joint("Wheels", xSteering.transform, ESkeletonModifierType.RotateX, Vector3.zero);
		xWheels.gameObject.AddComponent<WheelCollider>();
		SkeletonModifier xCabin = Joint("Plane", xBody, ESkeletonModifierType.RotateY, Vector3.zero);
		Child("ActionPoint", xCabin.transform, new Vector3(2, 0, 0)).gameObject.AddComponent<ActionPoint>();
		OrbitCamera xCamera = Add<OrbitCamera>("OrbitCamera", xObject.transform, vBase);
		Add<CameraSpot>("CameraSpot", xCamera.transform, vBase);
		Vehicle xVehicle = xObject.AddComponent<Vehicle>();
		xVehicle.m_xGameVehicle.TaskType = ETaskType.SkyBridge;
		xVehicle.m_xLinkId.m_sId = xGate.name + " bridge";
		SkyBridge xSkyBridge = xObject.AddComponent<SkyBridge>();
		xSkyBridge.Rotate = xRotate; xSkyBridge.Nivelate = xNivelate; xSkyBridge.Extension1 = xExtension1; xSkyBridge.Extension2 = xExtension2;
		xSkyBridge.Drive = xDrive; xSkyBridge.Steering = xSteering; xSkyBridge.Wheels = xWheels; xSkyBridge.Plane = xCabin;
		xSkyBridge.m_xLinkId.m_sId = xGate.name + " bridge";

		TaskArea xRest = Add<TaskArea>("SkyBridgeRemoveFromGate", xGate.transform, xBody.position);
		ActionArea xRestArea = Add<ActionArea>("ActionSkyBridgeRemoveFromGate", xRest.transform, xBody.position);
		Marker(xRestArea);
		xRestArea.Task = ETaskType.SkyBridge;
		xRestArea.WorkType = EAreaWorkType.RemoveFromGate;
		xRestArea.m_xLinkId.m_sId = xGate.name + " bridge rest";
		ActionArea xArea = Area(xGate, ETaskType.SkyBridge, vTarget, true, true);
		Child("Target", xArea.transform, Vector3.zero).gameObject.AddComponent<ActionTarget>();
		xArea.RemoveFromGate = xRest;
		return xSkyBridge;
	}

	/// <summary>FlightManager.AreaRemoveFromGate: where a vehicle leaves a gate after its task.</summary>
	public static TaskArea RemoveFromGate(Vector3 vPos)
	{
		TaskArea xTaskArea = Add<TaskArea>("RemoveFromGate", MainGame.me.gatesActionAreas, vPos);
		ActionArea xArea = Add<ActionArea>("ActionRemoveFromGate", xTaskArea.transform, vPos);
		Marker(xArea);
		xArea.Task = ETaskType.RemoveFromGate;
		xArea.WorkType = EAreaWorkType.RemoveFromGate;
		xArea.m_xLinkId.m_sId = xArea.name;
		FlightManager.me.AreaRemoveFromGate = xTaskArea;
		return xTaskArea;
	}

	/// <summary>A vehicle template (AI-drivable over the road navigation) in VehicleManager.Vehicles, under HideOnStart.</summary>
	public static Vehicle VehicleTemplate(ETaskType eTask, EVehicleType eType = EVehicleType.Car, EVehicleSize eSize = EVehicleSize.Medium)
	{
		GameObject xObject = new GameObject(eTask + " " + eType);
		xObject.transform.SetParent(MainGame.me.HideOnStart, false);
		xObject.AddComponent<Rigidbody>();
		Child("ParkingPosition", xObject.transform, Vector3.zero);
		Child("CamLookAtTarget", xObject.transform, new Vector3(0, 1, 0));
		Transform xWheel = Child("Wheel", xObject.transform, new Vector3(1, 0, 1.5f));
		xWheel.gameObject.AddComponent<WheelCollider>();
		xWheel.gameObject.AddComponent<Wheel>();
		AIVehicle xAI = xObject.AddComponent<AIVehicle>();
		xAI.Navigation = MainGame.me.RoadNavigation;
		xAI.m_xLinkId.m_sId = xObject.name;
		xAI.AxisFront = Child("AxisFront", xObject.transform, new Vector3(0, 0, 1.5f));
		xAI.AxisRear = Child("AxisRear", xObject.transform, new Vector3(0, 0, -1.5f));
		xAI.Trailers = new AIVehicle.Trailer[0];
		Vehicle xVehicle = xObject.AddComponent<Vehicle>();
		xVehicle.m_xGameVehicle.TaskType = eTask;
		xVehicle.m_xGameVehicle.VehicleType = eType;
		xVehicle.m_xGameVehicle.VehicleSize = eSize;
		xVehicle.VehicleHud = UnityEngine.Object.FindObjectOfType<Main>().HUD.Find("VehicleHud").GetComponent<VehicleHud>();
		xVehicle.m_xLinkId.m_sId = xObject.name;
		VehicleManager.me.Vehicles.Add(xVehicle);
		return xVehicle;
	}

	/// <summary>iCount spaces in a row (along +x, 5 apart) in the parking, parked in along -x.</summary>
	public static ParkingSpace[] ParkingSpaces(Parking xParking, Vector3 vPos, int iCount, EVehicleSize eSize = EVehicleSize.Medium)
	{
		var axSpace = new ParkingSpace[iCount];
		for (int i = 0; i < iCount; i++)
		{
			axSpace[i] = Add<ParkingSpace>("Space" + i, xParking.transform, vPos + new Vector3(5 * i, 0, 0));
			axSpace[i].transform.forward = new Vector3(-1, 0, 0);
			axSpace[i].Size = eSize;
			axSpace[i].Function = EParkingSpaceFunction.Parking;
			axSpace[i].m_xLinkId.m_sId = xParking.m_xLinkId.m_sId + " " + i;
		}
		return axSpace;
	}

	/// <summary>
	/// An AI company with three parking spaces at vPos, in MainGame.AICompany and InitializeOrder. With
	/// no return company it is a return company (AIReturn parking), otherwise it sends its vehicles there.
	/// </summary>
	public static AICompany AICompany(Vector3 vPos, AICompany xReturn)
	{
		AICompany xCompany = Add<AICompany>(xReturn == null ? "AIReturnCompany" : "AICompany", MainGame.me.transform, vPos);
		xCompany.m_xLinkId.m_sId = xCompany.name;
		xCompany.Parking = Add<Parking>("Parking", xCompany.transform, vPos);
		xCompany.Parking.Usage = xReturn == null ? EParkingUsage.AIReturn : EParkingUsage.AI;
		xCompany.Parking.m_xLinkId.m_sId = xCompany.name + " parking";
		ParkingSpaces(xCompany.Parking, vPos, 3);
		typeof(AICompany).GetField("returnCompany", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(xCompany, xReturn);
		MainGame.me.AICompany = MainGame.me.AICompany.Append(xCompany).ToArray();
		MainGame.me.InitializeOrder = MainGame.me.InitializeOrder.Append(xCompany).ToArray();
		return xCompany;
	}
}

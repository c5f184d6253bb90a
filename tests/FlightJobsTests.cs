/*
 * Runs whole flight-and-task scenarios through the game's own code and the console host. Each test
 * starts a new game via World.NewGame with one airport gate, which a setup callback can extend. It
 * then accepts the day's flights and moves the game clock, running frames at top speed until some
 * state is reached. The helpers are layered: StartDocked calls Start, then AcceptSetup, then Dock.
 * Buttons are pressed the way a player would press them: the setup's accept button, a dialog's OK,
 * a task row in the gate form, a row in the vehicle list. Statistics and the game-over flag are
 * private, so they are read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Flights and tasks (J-22..J-32, J-57..J-61) at World.Airport, run through the game's own code.</summary>
public class FlightJobsTests
{
	/// <summary>
	/// Each of these three properties reads its singleton again on every access, so it always
	/// refers to the game that the current test created.
	/// </summary>
	static TGame Game => MainGame.me.Game;
	static FlightManager Flights => FlightManager.me;
	static FormManager Forms => FormManager.me;
	/// <summary>
	/// Start assigns this inside its world-building lambda. It is static, so it keeps the previous
	/// test's gate until the next Start replaces it.
	/// </summary>
	static AirportGate s_xGate;
	ConsoleHost m_xHost;

	/// <summary>
	/// The xMore callback runs after World.Airport has built the gate, so it can add areas,
	/// templates or other gates to it. Two frames follow because work queued with Platform.Queue
	/// only runs on a frame after the one that queued it.
	/// </summary>
	void Start(Action<AirportGate> xMore = null)
	{
		m_xHost = World.NewGame(() => { s_xGate = World.Airport(); xMore?.Invoke(s_xGate); });
		m_xHost.Frames(2);
	}

	/// <summary>New game, today's flights accepted, the user's arrival landed and docked at the gate.</summary>
	TFlight StartDocked(Action<AirportGate> xMore = null)
	{
		Start(xMore);
		AcceptSetup();
		// Dock waits for this flight's status to reach Arrived, so it must be an arrival; First
		// throws if the user has no arrival.
		TFlight xFlight = Flights.m_axUserFlight.First(x => x.m_eDirection == EFlightDirection.Arrival);
		Dock(xFlight);
		return xFlight;
	}

	/// <summary>
	/// Clicking Accept opens a message dialog. Confirm asserts that the dialog has an OK button, so
	/// AcceptSetup fails the test if no dialog appears.
	/// </summary>
	void AcceptSetup()
	{
		Forms.formFlightsSetup.transform.FindDeepChild<Button>("btnAccept").onClick.Invoke();
		m_xHost.Frames(2);
		Confirm();
	}

	/// <summary>The dialog's OK (btnOK2 when it is the only button).</summary>
	void Confirm()
	{
		// Click returns false when no active, interactable button has that name, so btnOK2 is
		// tried only when btnOK is absent.
		Assert.True(m_xHost.Click("btnOK") || m_xHost.Click("btnOK2"));
		m_xHost.Frames(2);
	}

	/// <summary>Frames at the top game speed (a user task's activation pauses the game) until the condition holds.</summary>
	void RunUntil(Func<bool> fCondition)
	{
		// Game speed is set again on every frame, because the game can pause itself in the middle
		// of a run. After 3000 frames the assert fails and its message reports the game time
		// reached.
		for (int i = 0; i < 3000 && !fCondition(); i++)
		{
			if (Game.m_eGameSpeed != EGameSpeed.TimeX20) Game.SetGameSpeed(EGameSpeed.TimeX20);
			m_xHost.Frames(1);
		}
		Assert.True(fCondition(), "not reached by " + Game.Time);
	}

	/// <summary>The clock is put just before the flight may land; it lands and docks.</summary>
	void Dock(TFlight xFlight)
	{
		// The wait uses >=, so it relies on the EFlightStatus enum listing Arrived before the
		// statuses that follow it.
		Game.Time = xFlight.m_xTime.AddMinutes(-16);
		RunUntil(() => xFlight.m_eFlightStatus >= EFlightStatus.Arrived);
	}

	/// <summary>In the flight setup the preselected pair is given back and the day's second pair taken.</summary>
	TFlight ChooseSecondPair()
	{
		// The rows are matched to m_axAvailableFlight by index, so the list must show one row per
		// available flight, in the same order. ElementAt(1) throws if fewer than two arrivals are
		// available.
		ListAdapterUserFlightReferences[] axRow = Forms.formFlightsSetup.GetComponentsInChildren<ListAdapterUserFlightReferences>();
		List<TFlight> axAvailable = Flights.m_axAvailableFlight;
		TFlight xUser = axAvailable.Where(x => x.m_eDirection == EFlightDirection.Arrival).ElementAt(1);
		// Accept is clicked only where a flight's handled flag differs from the wanted one.
		// Suppose the first pair is handled and the second pair is not: the four rows of those two
		// pairs are each clicked once, and no other row is clicked.
		for (int i = 0; i < axRow.Length; i++)
			if (axAvailable[i].m_bUserHandled != (axAvailable[i] == xUser || axAvailable[i] == xUser.m_xOtherFlight))
				axRow[i].buttonAccept.onClick.Invoke();
		AcceptSetup();
		return xUser;
	}

	/// <summary>A secondary Cattering area after the Baggage one, and the Cattering vehicle.</summary>
	static void AddSecondary(AirportGate xGate)
	{
		// Marking the area secondary ties its task to the Baggage task as its primary, which J30
		// asserts.
		World.Area(xGate, ETaskType.Cattering, new Vector3(-20, 0, -20), true, false).SecondaryTask = true;
		World.VehicleTemplate(ETaskType.Cattering);
	}

	/// <summary>
	/// First throws if the flight has no task in an area of that type.
	/// </summary>
	static TFlightTask Task(TFlight xFlight, ETaskType eTask) => xFlight.m_axTask.First(x => x.m_xArea.Task == eTask);
	static TVehicle Owned(ETaskType eTask) => VehicleManager.me.m_axVehicle.First(x => x.TaskType == eTask);
	/// <summary>
	/// GetSaveData is called again on each read, so the list always reflects the ledger's current
	/// entries.
	/// </summary>
	static List<Ledger.FinancialTransaction> LedgerEntries => MainGame.me.ledger.GetSaveData().transactions;
	/// <summary>
	/// GetField only finds non-public instance fields declared on the runtime type itself. An
	/// unknown name gives null, and GetValue on that null throws NullReferenceException.
	/// </summary>
	static object Private(object x, string sField) => x.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(x);

	/// <summary>The gate form opened on the task's flight (as the flight list does), the task row's button clicked.</summary>
	void ClickTask(TFlightTask xTask, string sButton)
	{
		// Activating the gate camera opens the gate form on this flight. The frames let the task
		// rows build before one of their buttons is looked up.
		MainGame.me.ActivateGateCamera(xTask.m_xFlight);
		m_xHost.Frames(2);
		Button xButton = xTask.m_xUIObject.transform.FindDeepChild<Button>(sButton);
		Assert.True(xButton.gameObject.activeInHierarchy, sButton + " not offered for " + xTask);
		xButton.onClick.Invoke();
		m_xHost.Frames(2);
	}

	void BuyTask(TFlightTask xTask)
	{
		// Confirm asserts that an OK button exists, so the purchase must show a dialog even when
		// it is refused, as in J29.
		ClickTask(xTask, "btnBuy");
		Confirm();
	}

	/// <summary>The vehicle is chosen in the gate form's vehicle list (btnVehicle, then its row).</summary>
	void AssignVehicle(TFlightTask xTask, TVehicle xVehicle)
	{
		ClickTask(xTask, "btnVehicle");
		// The row is found by its license plate text, compared with the vehicle's trimmed plate.
		// The ?. skips buttons that have no plate label, and First throws if no row matches.
		Forms.formListSelect.GetComponentsInChildren<Button>().First(x => x.transform.FindDeepChild<TMPro.TextMeshProUGUI>("textLicensePlate")?.text == xVehicle.m_sLicensePlate.Trim()).onClick.Invoke();
		m_xHost.Frames(2);
	}

	/// <summary>No physics: the player's driving is stood in for by putting the vehicle where it stops.</summary>
	static void ParkIn(TVehicle xVehicle, Transform xAt)
	{
		xVehicle.m_xVehicle.transform.position = xAt.position;
		xVehicle.m_xVehicle.transform.rotation = xAt.rotation;
	}

	//----------------------------------------------------------
	[Fact]
	public void J22_FlightXPRaisesTheLevelWhichUnlocksServiceAndMoreFlights()
	{
		TFlight xFlight = StartDocked();
		// Level 2 with 3500 XP. Buying tasks gives no XP (J29), but completing the flight adds 500
		// (J59), which reaches the expected 4000 at level 3.
		Game.Level = 2;
		Game.XP = 3500;
		Assert.False(MainGame.me.Service.m_bEnable);
		// The loop runs over a copy, so it is unaffected if buying changes the task list.
		foreach (TFlightTask xTask in xFlight.m_axTask.ToArray())
			BuyTask(xTask);
		Assert.Equal((4000, 3), (Game.XP, Game.Level));
		Assert.Contains("textLevel: Level 3", Boot.Screen(m_xHost));
		Assert.True(MainGame.me.Service.m_bEnable && Forms.formAdministration.m_xBtnService.interactable);
		// The clock is set to 21:54 so the next day, with its flight setup, comes within a few
		// frames.
		Game.Time = Game.Time.Date.AddHours(21.9);
		RunUntil(() => Forms.formFlightsSetup.isShown() && Game.day == 1);
		// Level 3 allows four user flights, the same row as in the quota test.
		Assert.Equal(4, Flights.m_axUserFlight.Count);

		// From level 9 the next threshold equals the last one: the bar stays full.
		(Game.Level, Game.XP) = (9, 900000);
		Assert.Equal(1f, Game.GetLevelProgress());
	}

	[Fact]
	public void J23_TheDayScheduleGivesTheGatePairedFlightsFrom6To20()
	{
		// A follow-me area listed first (under the stand's plane position), and a taxi point at each airstrip.
		// Gate B1's big plane has no airstrip: that gate gets no flights.
		Start(xGate =>
		{
			// The area sits under the stand's plane position and is set up first, so FollowMe
			// becomes the arrival's first task.
			World.Area(xGate, ETaskType.FollowMe, new Vector3(30, 0, 10), true, false).transform.SetParent(xGate.GetComponentInChildren<AirportGateSetup>().PlanePosition);
			foreach (AirstripPart xPart in UnityEngine.Object.FindObjectsOfType<AirstripPart>())
				new GameObject("Taxi").transform.SetParent(xPart.transform);
			World.Gate("B1", new Vector3(0, 0, -300), new Vector3(0, 0, -1), World.PlaneTemplate("Freighter", EPlaneSize.Big), xGate.Agency);
		});
		TFlight xPrevious = null;
		foreach (TFlight xArrival in Flights.m_axFlight.Where(x => x.m_eDirection == EFlightDirection.Arrival))
		{
			TFlight xDeparture = xArrival.m_xOtherFlight;
			Assert.Equal((xArrival, EFlightDirection.Departure, xArrival.m_sName, xArrival.m_xPlane, s_xGate),
				(xDeparture.m_xOtherFlight, xDeparture.m_eDirection, xDeparture.m_sName, xDeparture.m_xPlane, xArrival.m_xGateSetup.m_xGate));
			// Arrivals fall on quarter hours between 06:00 and 19:59. Each departure leaves 60 to
			// 75 minutes after its arrival.
			Assert.Equal(0, xArrival.m_xTime.Minute % 15);
			Assert.InRange(xArrival.m_xTime.TimeOfDay.TotalHours, 6, 19.99);
			Assert.InRange((xDeparture.m_xTime - xArrival.m_xTime).TotalMinutes, 60, 75);
			// The gap is measured from the previous departure. For example, after a departure at
			// 08:15 the next arrival must come between 08:45 and 09:15. For the first arrival
			// xPrevious is null, so the flight is compared with itself and the gap is 0.
			Assert.InRange((xArrival.m_xTime - (xPrevious ?? xArrival).m_xTime).TotalMinutes, xPrevious == null ? 0 : 30, 60);
			xPrevious = xDeparture;
			Assert.Equal(new[] { ETaskType.FollowMe, ETaskType.Bus, ETaskType.BaggageTransport }, xArrival.m_axTask.Select(x => x.m_xArea.Task));
			// For each arrival task, this is the tag of its main step. Only the FollowMe task
			// taxis the plane.
			Assert.Equal(new[] { ETaskTag.PlaneTaxi, ETaskTag.None, ETaskTag.None }, xArrival.m_axTask.Select(x => x.m_axTask.First(t => t.m_bMainTask).m_eTag));
			Assert.True(xArrival.m_bTaxiTask);
			Assert.Equal(new[] { ETaskType.Bus }, xDeparture.m_axTask.Select(x => x.m_xArea.Task));
		}
		// At least seven arrival/departure pairs, all at gate A1, because B1 gets none.
		Assert.True(Flights.m_axFlight.Count >= 14);
		Assert.Equal(2, Flights.m_axUserFlight.Count);
		Assert.Same(Flights.m_axUserFlight[0].m_xOtherFlight, Flights.m_axUserFlight[1]);
	}

	[Fact]
	public void J24_ChoosingTodaysFlightsKeepsToTheQuota()
	{
		Start();
		ListAdapterUserFlightReferences[] axRow = Forms.formFlightsSetup.GetComponentsInChildren<ListAdapterUserFlightReferences>();
		Assert.Equal(Flights.m_axAvailableFlight.Count, axRow.Length);
		Assert.Contains("textNumFlights: 2/2", Boot.Screen(m_xHost));
		// The first available flight that the user does not handle is added, which goes over the
		// quota of two.
		int iExtra = Flights.m_axAvailableFlight.FindIndex(x => !x.m_bUserHandled);
		axRow[iExtra].buttonAccept.onClick.Invoke();
		Assert.True(Flights.m_axAvailableFlight[iExtra].m_bUserHandled);
		Assert.Contains("textNumFlights: 3/2", Boot.Screen(m_xHost));
		Forms.formFlightsSetup.transform.FindDeepChild<Button>("btnAccept").onClick.Invoke();
		m_xHost.Frames(2);
		// The setup is refused with this message, and the form stays open so the choice can be
		// corrected.
		Assert.Contains("textMessage: You can manage at most 2 flights today.", Boot.Screen(m_xHost));
		Confirm();
		Assert.True(Forms.formFlightsSetup.isShown());
		axRow[iExtra].buttonAccept.onClick.Invoke();
		AcceptSetup();
		Assert.Equal(2, Flights.m_axUserFlight.Count);
		Assert.False(Forms.formFlightsSetup.isShown());
		Assert.Equal(EAdminGroup.HQ, Forms.formAdministration.SelectedGroup);
		// Three tasks: the arrival's two (J59 buys two) plus the departure's Bus task.
		Assert.Equal((2, 3), ((int)Private(Statistics.Instance, "dayFlightCount"), (int)Private(Statistics.Instance, "dayTaskCount")));
		// The next-day request asks for confirmation. The new day then brings a fresh
		// preselection, which Cancel followed by OK turns down entirely.
		m_xHost.Execute("press GameNextDay");
		Confirm();
		Boot.Until(m_xHost, () => Game.day == 1 && Forms.formFlightsSetup.isShown(), 300);
		Assert.NotEmpty(Flights.m_axUserFlight);
		m_xHost.Frames(30);
		m_xHost.Execute("press Cancel");
		Confirm();
		Assert.Empty(Flights.m_axUserFlight);
		Assert.DoesNotContain(Flights.m_axAvailableFlight, x => x.m_bUserHandled);
	}

	[Fact]
	public void J25_TheFlightListOpensTheGateFormAndItsCamera()
	{
		Start();
		AcceptSetup();
		Assert.True(m_xHost.Click("btnTasks"));
		m_xHost.Frames(2);
		Assert.Equal(new[] { "EFlightStatus.InAir", "EFlightStatus.InAir" }, Forms.formTaskFlightList.GetComponentsInChildren<ListAdapterFlightReferences>().Select(x => x.textStatus.text));
		ListAdapterFlightShortReferences[] axRow = Forms.formFlightList.GetComponentsInChildren<ListAdapterFlightShortReferences>();
		Assert.Equal(Flights.m_axFlight.Count, axRow.Length);
		// Row order follows m_axFlight, so row 3 opens m_axFlight[3].
		axRow[3].GetComponent<Button>().onClick.Invoke();
		m_xHost.Frames(2);
		Assert.True(Forms.formGate.isShown());
		Assert.Same(Flights.m_axFlight[3], Forms.formGate.m_xFlight);
		Assert.Same(s_xGate, GameBuilding.m_xActiveBuilding);
		Assert.True(s_xGate.OrbitCamera.gameObject.activeSelf);
		Assert.Contains("textName: Gate.Label A1", Boot.Screen(m_xHost));
		// The task badges of a user flight follow the clock: both waiting tasks past their end.
		TFlight xUser = Flights.m_axUserFlight.First(x => x.m_eDirection == EFlightDirection.Arrival);
		Dock(xUser);
		m_xHost.Frames(70);                     // the row drawn once more after docking (the list refreshes each second)
		Game.Time = Game.Time.AddMinutes(40);
		m_xHost.Frames(70);
		// The row is picked by the flight's index in m_axFlight. The badge shows the VeryLate
		// colour and the count 2, for the user's two waiting tasks.
		Image xBadge = Forms.formFlightList.GetComponentsInChildren<ListAdapterFlightShortReferences>()[Flights.m_axFlight.IndexOf(xUser)].ImageTaskInfo[0];
		Assert.Equal((TFlightTask.GetColor(EFlightTaskTimeStatus.VeryLate, true), "2"), (xBadge.color, xBadge.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
	}

	[Fact]
	public void J26_APlaneLandsDocksBoardsAndLeavesAlongTheTaxiways()
	{
		TFlight xArrival = StartDocked(), xDeparture = xArrival.m_xOtherFlight;
		Plane xPlane = xArrival.m_xPlane;
		// The docked plane stands at the gate's plane position, and the gate holds it as its
		// plane.
		Assert.Equal(new Vector3(0, 0, -5), xPlane.transform.position);
		Assert.Same(xPlane, s_xGate.m_xGameGate.m_xPlane);
		foreach (TFlightTask xTask in xArrival.m_axTask.ToArray())
			BuyTask(xTask);
		// Buying both tasks completes the arrival, and the same plane continues as the departure,
		// which starts boarding.
		Assert.Equal((EFlightStatus.Completed, EFlightStatus.Boarding), (xArrival.m_eFlightStatus, xDeparture.m_eFlightStatus));
		Assert.Same(xDeparture, xPlane.currentFlight);
		RunUntil(() => Task(xDeparture, ETaskType.Bus).m_bActive);
		BuyTask(Task(xDeparture, ETaskType.Bus));
		float fMinX = 0;
		// The lowest x is tracked on every frame, because the pushback behind the gate lasts only
		// part of the run.
		RunUntil(() => { fMinX = Math.Min(fMinX, xPlane.transform.position.x); return xDeparture.m_ePlaneState == EPlaneState.TakingOff; });
		Assert.True(fMinX < -50, "pushed back onto the taxiway behind the gate");
		Assert.InRange(xPlane.transform.position.x, 190, 230);
		RunUntil(() => !Flights.m_axFlight.Contains(xArrival) && !Flights.m_axFlight.Contains(xDeparture));
		// Unity's bool conversion is false for a destroyed object, so this asserts the plane was
		// removed. The gate is then free for a new plane.
		Assert.False(xPlane);
		Assert.True(s_xGate.m_xGameGate.CanAssignPlane());
	}

	[Fact]
	public void J27_AVehicleIsAssignedToATaskFromTheGateForm()
	{
		TFlight xFlight = StartDocked();
		TVehicle xBus = Owned(ETaskType.Bus), xBaggage = Owned(ETaskType.BaggageTransport);
		AssignVehicle(Task(xFlight, ETaskType.Bus), xBus);
		Assert.Same(xBus.m_xVehicle, Task(xFlight, ETaskType.Bus).m_xVehicle);
		Assert.Same(Task(xFlight, ETaskType.Bus), xBus.m_xTask.m_xFlightTask);
		// The bus has no driver assigned, so its task is the player's and not AI-run.
		Assert.False(Task(xFlight, ETaskType.Bus).m_bAI);
		// The player left it facing north, the road straight behind it: it turns round on a circle.
		xBaggage.m_xVehicle.transform.position = new Vector3(0, 0, 70);
		xBaggage.m_xVehicle.transform.forward = Vector3.forward;
		// Giving the vehicle a driver before assigning it makes its task AI-run, as the next
		// assert checks.
		xBaggage.AssignVehicleDriving(PersonnelManager.me.m_axAvailable[0]);
		TFlightTask xTask = Task(xFlight, ETaskType.BaggageTransport);
		AssignVehicle(xTask, xBaggage);
		Assert.True(xTask.m_bAI);
		TNavigationPiece[] axPath = xBaggage.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_axPath;
		// Each path piece must start in the direction the previous one ended, with a dot product
		// above 0.99, so the turn on the circle joins without a kink.
		Assert.All(Enumerable.Range(1, axPath.Length - 1), i => Assert.True(Vector3.Dot(axPath[i - 1].TangentEnd(), axPath[i].Tangent(0)) > 0.99f, "kink at " + axPath[i].PositionStart()));
		RunUntil(() => xTask.GetActiveTask().m_eStatus >= ETaskStatus.PerformingTask);
		Assert.True((xBaggage.m_xVehicle.transform.position - xTask.m_xArea.transform.position).magnitude < 2);
	}

	/// <summary>A baggage-loader area whose work is run by TaskWorkBaggageLoader, and the loader with its lift switches.</summary>
	static void AddLoader(AirportGate xGate)
	{
		ActionArea xArea = World.Area(xGate, ETaskType.BaggageLoader, new Vector3(-20, 0, -20), true, false);
		xArea.WorkType = EAreaWorkType.SpecialCallback;
		new GameObject("Loader").AddComponent<TaskWorkBaggageLoader>().transform.SetParent(xArea.transform, false);
		Vehicle xLoader = World.VehicleTemplate(ETaskType.BaggageLoader);
		foreach (var (sName, eInput) in new[] { ("LiftLimit", ESwitchActionInput.Operation0Vertical), ("Lift", ESwitchActionInput.Operation1Vertical) })
		{
			SkeletonModifier xSwitch = new GameObject(sName).AddComponent<SkeletonModifier>();
			xSwitch.transform.SetParent(xLoader.transform, false);
			(xSwitch.ActionInput, xSwitch.Modifier, xSwitch.ValueMax, xSwitch.m_xLinkId.m_sId) = (eInput, ESkeletonModifierType.MoveY, 1.2f, sName);
		}
	}

	[Fact]
	public void J28_TheVehicleOfATaskIsDrivenAndOperatedFromTheGateForm()
	{
		TFlight xFlight = StartDocked(AddLoader);
		TVehicle xLoader = VehicleManager.me.m_axAvailable.First(x => x.TaskType == ETaskType.BaggageLoader);
		// The loader is rented into a user parking space. It must be rented first so that the
		// vehicle list offers it.
		VehicleManager.me.VehicleRent(xLoader, MainGame.me.FindParkingSpace(xLoader.VehicleSize, EParkingUsage.User));
		TFlightTask xTask = Task(xFlight, ETaskType.BaggageLoader);
		AssignVehicle(xTask, xLoader);
		ClickTask(xTask, "btnDrive");
		Assert.Same(xLoader.m_xVehicle, Vehicle.m_xActiveVehicle);
		Assert.True(xLoader.m_xVehicle.m_bActive && !xLoader.m_xVehicle.m_xBody.isKinematic);
		Assert.Equal(EAdminGroup.Driving, Forms.formAdministration.SelectedGroup);
		ParkIn(xLoader, xTask.GetActiveArea().transform);
		var xWork = (TaskWorkBaggageLoader)xTask.m_xArea.m_xTaskWork;
		RunUntil(() => xWork.isActiveOperate());
		ClickTask(xTask, "btnOperate");
		Assert.True(xLoader.m_bActiveForOperateOnly && xLoader.m_xVehicle.m_bActive);
		// The player works the lift (VehicleOperation1) up or down as the loader's step asks; a timed
		// step brings the gate form back, from which Operate is clicked again.
		Rewired.Player xInput = Rewired.ReInput.players.GetPlayer(0);
		RunUntil(() =>
		{
			// A timed step hands the vehicle back to the gate form, so Operate is clicked again
			// whenever the loader is waiting but not active.
			if (xWork.isActiveOperate() && Vehicle.m_xActiveVehicle != xLoader.m_xVehicle)
				ClickTask(xTask, "btnOperate");
			// The lift goes down only when the loader's next step is MoveLiftDown; otherwise it
			// goes up.
			xInput.SetAxis("VehicleOperation1", xWork.m_axTask.Count > 0 && xWork.m_axTask[0].m_eTask == ELoaderTask.MoveLiftDown ? -1 : 1);
			return xTask.m_iActiveTask > 0;
		});
		xInput.SetAxis("VehicleOperation1", 0);
		Assert.Empty(xWork.m_axTask);
	}

	[Fact]
	public void J29_BuyingATaskPaysForItWithoutXP()
	{
		TFlight xFlight = StartDocked();
		TFlightTask xTask = Task(xFlight, ETaskType.Bus);
		// One unit short of the price. The refusal leaves money and the task unchanged; the
		// compare uses 3 decimal places because Money is compared as a double.
		Game.Money = xTask.m_iCost - 1;
		BuyTask(xTask);                         // short of the price: refused, the task stays open
		Assert.False(xTask.m_bCompleted);
		Assert.Equal(xTask.m_iCost - 1, Game.Money, 3);
		Game.Money = xTask.m_iCost;
		BuyTask(xTask);                         // the whole balance may be spent
		Assert.True(xTask.m_bCompleted && !xFlight.m_bTasksCompleted);
		Assert.Equal(0, Game.Money, 3);
		Assert.Equal(0, Game.XP);
		Assert.Equal(("TaskBought", -xTask.m_iCost), (LedgerEntries.Last().action, LedgerEntries.Last().money));
	}

	[Fact]
	public void J30_ASecondaryTaskIsCanceledFromTheGateForm()
	{
		TFlight xFlight = StartDocked(AddSecondary);
		TFlightTask xTask = Task(xFlight, ETaskType.Cattering);
		// The secondary task's primary is the Baggage task, whose vehicle has to start first.
		Assert.Same(Task(xFlight, ETaskType.BaggageTransport), xTask.m_xPrimaryTask);
		AssignVehicle(xTask.m_xPrimaryTask, Owned(ETaskType.BaggageTransport));
		RunUntil(() => xTask.m_bActive);
		// A secondary task cannot be bought: its row hides Buy and offers Cancel.
		Assert.False(xTask.m_xUIObject.transform.FindDeepChild<Button>("btnBuy").gameObject.activeSelf);
		ClickTask(xTask, "btnCancel");
		Assert.True(xTask.m_bCanceled && xTask.m_bCompleted);
		Assert.DoesNotContain(xTask, Forms.formGate.m_axTask);
		Assert.Equal(1, xFlight.m_iLastTaskDone);
	}

	[Fact]
	public void J31_TheSkyBridgeIsDockedByTheAIAndByThePlayer()
	{
		SkyBridge xBridge = null;
		Start(xGate => xBridge = World.SkyBridge(xGate, new Vector3(-30, 0, -2), new Vector3(-8, 0, -2)));
		// Taking the second pair leaves the first arrival, m_axFlight[0], to the AI, so that
		// flight docks first.
		TFlight xUser = ChooseSecondPair(), xAI = Flights.m_axFlight[0];
		Dock(xAI);
		TFlightTask xAITask = Task(xAI, ETaskType.SkyBridge);
		RunUntil(() => xAITask.m_xSkyBridge == xBridge && xBridge.m_xGameSkyBridge.m_bAI);
		// The bridge's length at rest. The maximum is tracked because the bridge retracts before
		// the task completes.
		float fRest = xBridge.m_xGameSkyBridge.m_fExtendedLength, fMax = fRest;
		RunUntil(() => { fMax = Math.Max(fMax, xBridge.m_xGameSkyBridge.m_fExtendedLength); return xAITask.m_bCompleted; });
		Assert.True(fMax > fRest + 1 && xBridge.m_xGameSkyBridge.m_bDone, "extended to the plane and back");

		Dock(xUser);
		TFlightTask xTask = Task(xUser, ETaskType.SkyBridge);
		Transform xBody = xBridge.m_xBodyDrive.transform;
		Vector3 vRest = xBody.position;
		RunUntil(() => xTask.m_bActive);
		ClickTask(xTask, "btnDrive");
		Assert.Same(xBridge, SkyBridge.m_xActiveJetBridge);
		Assert.Equal(EAdminGroup.Driving, Forms.formAdministration.SelectedGroup);
		// No physics: driving is stood in for by moving the drive body until the bridge's action
		// point is on the plane's door target, and later back to its rest place.
		xBody.position += xTask.GetActiveArea().m_xActionTarget.transform.position - xBridge.m_xActionPoint.transform.position;
		m_xHost.Frames(2);
		// Reaching the door target ends the driving: the step becomes ready and the active bridge
		// is cleared.
		Assert.True(xTask.GetActiveTask().m_eStatus >= ETaskStatus.ReadyToPerformTask);
		Assert.Null(SkyBridge.m_xActiveJetBridge);
		RunUntil(() => xTask.m_iActiveTask == 1 && xTask.GetActiveTask().m_eStatus == ETaskStatus.Active);
		ClickTask(xTask, "btnDrive");
		// The drive body goes back to its recorded rest position, which ends the second step.
		xBody.position = vRest;
		RunUntil(() => xTask.m_bCompleted);
		Assert.Equal(100, Game.XP);
	}

	[Fact]
	public void J32_APlayerDrivenTaskRunsItsStepsAndRewards()
	{
		TFlight xFlight = StartDocked();
		TVehicle xBus = Owned(ETaskType.Bus);
		TFlightTask xTask = Task(xFlight, ETaskType.Bus);
		AssignVehicle(xTask, xBus);
		ClickTask(xTask, "btnDrive");
		// Parking at the active area starts the task's first step within two frames.
		ParkIn(xBus, xTask.GetActiveArea().transform);
		m_xHost.Frames(2);
		Assert.Equal(ETaskStatus.PerformingTask, xTask.GetActiveTask().m_eStatus);
		RunUntil(() => xTask.m_iActiveTask == 1 && xTask.GetActiveTask().m_eStatus == ETaskStatus.Active);
		// The second step ends when the bus is removed from the gate at this area.
		ParkIn(xBus, FlightManager.me.AreaRemoveFromGate.transform);
		RunUntil(() => xTask.m_bCompleted);
		// The task gives 100 XP to the game and 50 to the player's own personnel record.
		Assert.Equal((100, 50), (Game.XP, PersonnelManager.me.m_xPlayer.m_iXP));
		Assert.Equal(("TaskComplete", xBus.m_sLicensePlate), (LedgerEntries.Last().action, LedgerEntries.Last().vehicleName));
		Assert.Contains("textMessage: Task completed", Boot.Screen(m_xHost));
	}

	[Fact]
	public void J57_AIFlightsAreServedByAICompanyVehicles()
	{
		Start();
		AcceptSetup();
		// This is the first flight the user does not handle. The company checked is the first that
		// is not returning.
		TFlight xArrival = Flights.m_axFlight.First(x => !x.m_bUserHandled), xDeparture = xArrival.m_xOtherFlight;
		AICompany xCompany = MainGame.me.AICompany.First(x => !x.IsAIReturn());
		double fMoney = Game.Money;
		Dock(xArrival);
		RunUntil(() => xCompany.m_axVehicle.Count == 2);
		TFlightTask xTask = Task(xArrival, ETaskType.Bus);
		Vehicle xBus = xTask.m_xVehicle;
		Assert.True(xTask.m_bAI && xBus.m_xGameVehicle.TaskType == ETaskType.Bus);
		RunUntil(() => xTask.GetActiveTask().m_eStatus == ETaskStatus.PerformingTask);
		Assert.True((xBus.transform.position - xTask.m_xArea.transform.position).magnitude < 2);
		RunUntil(() => !Flights.m_axFlight.Contains(xDeparture));
		Assert.True(xArrival.m_axTask.Concat(xDeparture.m_axTask).All(x => x.m_bCompleted && x.m_bAI));
		Assert.Empty(xCompany.m_axVehicle);
		Assert.False(xBus);
		// AI-served flights change neither money nor XP.
		Assert.Equal((fMoney, 0), (Game.Money, Game.XP));
	}

	[Fact]
	public void J58_SkippingAllFlightsWithNothingLeftToDoIsGameOver()
	{
		Start();
		// No money and every vehicle due for rent, so skipping all flights leaves nothing to do.
		Game.Money = 0;
		foreach (TVehicle xVehicle in VehicleManager.me.m_axVehicle)
			xVehicle.m_eStatus = EVehicleStatus.RentDue;
		m_xHost.Execute("press Cancel");
		Confirm();
		Assert.Contains("textTitle: Game Over", Boot.Screen(m_xHost));
		Confirm();
		// After Game Over the game closes, so FlightManager.me becomes null and the menu has
		// nothing to continue.
		Boot.Until(m_xHost, () => MainGameMenu.me.MainMenu.m_bVisible && FlightManager.me == null, 200);
		Assert.False(MainGameMenu.me.MainMenu.FindPage("Page_Main").FindButton("Continue").Enabled, "no game runs and no save exists");
	}

	[Fact]
	public void J59_TheLedgerRecordsBoughtTasksAndTheCompletedFlight()
	{
		TFlight xFlight = StartDocked();
		foreach (TFlightTask xTask in xFlight.m_axTask.ToArray())
			BuyTask(xTask);
		Ledger.FinancialTransaction xEntry = LedgerEntries.Last();
		Assert.Equal(new[] { "TaskBought", "TaskBought", "FlightComplete" }, LedgerEntries.Select(x => x.action));
		// The flight entry carries the flight's pay and 500 XP. Its running total equals the money
		// left after both purchases.
		Assert.Equal((xFlight.m_fPay, 500, xFlight.m_sName, Game.Money), (xEntry.money, xEntry.xp, xEntry.flightName, xEntry.totalMoney));
		Assert.Equal(3, MainGame.me.GetSaveData().financialHistory.transactions.Count);
	}

	[Fact]
	public void J60_TasksOfHiredDriversCountInTheStatisticsAndUnlockAchievements()
	{
		TFlight xFlight = StartDocked();
		double fMoney = Game.Money;
		TPersonnel[] axDriver = PersonnelManager.me.m_axAvailable.Take(2).ToArray();
		int[] aiDriverXP = axDriver.Select(x => x.m_iXP).ToArray();
		for (int i = 0; i < 2; i++)
		{
			TVehicle xVehicle = Owned(xFlight.m_axTask[i].m_xArea.Task);
			// Tasks 0 and 1 each get an owned vehicle of their type with a hired driver, so both
			// run as AI tasks.
			xVehicle.AssignVehicleDriving(axDriver[i]);
			AssignVehicle(xFlight.m_axTask[i], xVehicle);
		}
		RunUntil(() => xFlight.m_bTasksCompleted);
		Assert.Equal((2, 1), ((int)Private(Statistics.Instance, "dayAITasksCompleted"), (int)Private(Statistics.Instance, "dayFlightCompleteCount")));
		Assert.Equal(aiDriverXP.Select(x => x + 100), axDriver.Select(x => x.m_iXP));
		// Each AI task gives 100 game XP and the flight gives 500, 700 in all. The player record
		// gets 50 per task plus 250, 350 in all. Money rises only by the pay, since nothing was
		// bought.
		Assert.Equal((2 * 100 + 500, 2 * 50 + 250), (Game.XP, PersonnelManager.me.m_xPlayer.m_iXP));
		Assert.Equal(fMoney + xFlight.m_fPay, Game.Money, 3);
		var axUnlocked = new List<Ralleno.Framework20.AchievementData>();
		// LoadAchievements fills the list at once from the profile's file, and the sort makes the
		// compare independent of unlock order.
		Ralleno.Framework20.Achievements.LoadAchievements((Ralleno.Framework20.Profiles.Profile)Private(Statistics.Instance, "profile"), axUnlocked);
		Assert.Equal(new[] { "HiredWorker", "RentedVehicle" }, axUnlocked.Select(x => x.id).OrderBy(x => x));
	}

	[Fact]
	public void J61_TheDayEndIsRemindedAndTheNewDayAnnounced()
	{
		Start();
		AcceptSetup();
		// 20.99 hours is about 20:59. RunUntil stops as soon as the hour reaches 21, before it can
		// force the speed again, so the reminder's pause can be checked.
		Game.Time = Game.Time.Date.AddHours(20.99);
		RunUntil(() => Game.Time.Hour == 21);
		m_xHost.Frames(2);
		Assert.Contains("textMessage: ReminderEndDay", Boot.Screen(m_xHost));
		Assert.Equal(EGameSpeed.Pause, Game.m_eGameSpeed);
		Confirm();
		RunUntil(() => Forms.formFlightsSetup.isShown() && Game.day == 1);
		m_xHost.Frames(30);
		AcceptSetup();
		Assert.Contains("FormAnimatedMessage: Start new day", Boot.Screen(m_xHost));
		m_xHost.Frames(100);
		Assert.DoesNotContain("FormAnimatedMessage", Boot.Screen(m_xHost));
	}

	//----------------------------------------------------------
	[Fact]
	public void UserFlightQuotaFollowsTheLevelAndGateLevel()
	{
		Start(xGate =>
		{
			AirportGate xGate6 = World.Gate("B1", new Vector3(0, 0, -300), new Vector3(0, 0, -1), Flights.Planes[0], xGate.Agency);
			xGate6.RequiredPlayerLevel = 6;
			World.Area(xGate6, ETaskType.Bus, new Vector3(10, 0, -290), true, true);
		});
		// Level, expected user flights, and gates used. From level 7 the level-6 gate B1 opens, so
		// the available flights span two gates.
		foreach (var (iLevel, iUser, iGates) in new[] { (2, 2, 1), (3, 4, 1), (5, 6, 1), (7, 8, 2), (9, 12, 2) })
		{
			Game.Level = iLevel;
			Flights.CreateFlights();
			Assert.Equal(iUser, Flights.m_axUserFlight.Count);
			Assert.Equal(iUser, Flights.m_axFlight.Count(x => x.m_bUserHandled));
			Assert.Equal(iGates, Flights.m_axAvailableFlight.Select(x => x.m_xGateSetup.m_xGate).Distinct().Count());
		}
	}

	[Fact]
	public void TaskPricesShareThePayAndDoubleForATaskWithASecondary()
	{
		Start(AddSecondary);
		Assert.Contains(Flights.m_axFlight, x => x.m_eDirection == EFlightDirection.Arrival);
		foreach (TFlight xFlight in Flights.m_axFlight.Where(x => x.m_eDirection == EFlightDirection.Arrival))
		{
			// Each task's share is a third of the pay, rounded up to hundreds: a pay of 1200 gives
			// 400. The Baggage task, which the Cattering secondary follows, costs double, giving
			// 400, 800, 400.
			int iBase = (int)Math.Ceiling(xFlight.m_fPay / 3 / 100) * 100;
			Assert.Equal(new[] { iBase, 2 * iBase, iBase }, xFlight.m_axTask.Select(x => x.m_iCost));
		}
	}

	[Fact]
	public void LateFlightsAreCanceledOrRemoved()
	{
		Start();
		// The user takes the second pair, and xLast is the second-to-last flight in the list.
		TFlight xUser = ChooseSecondPair(), xLast = Flights.m_axFlight[Flights.m_axFlight.Count - 2];
		Dock(xUser);
		// Two hours and one minute after the arrival time, the docked user pair is removed and its
		// plane destroyed.
		Game.Time = xUser.m_xTime.AddMinutes(121);
		m_xHost.Frames(2);
		Assert.DoesNotContain(xUser, Flights.m_axFlight);
		Assert.DoesNotContain(xUser.m_xOtherFlight, Flights.m_axFlight);
		Assert.Empty(Flights.m_axUserFlight);
		Assert.False(xUser.m_xPlane);
		// The later flight is canceled together with its partner, without being removed.
		Game.Time = xLast.m_xTime.AddMinutes(61);
		m_xHost.Frames(1);
		Assert.Equal((EFlightStatus.Canceled, EFlightStatus.Canceled), (xLast.m_eFlightStatus, xLast.m_xOtherFlight.m_eFlightStatus));
	}

	[Fact]
	public void GameOverOnlyWhenNothingAffordableOrDrivableIsLeft()
	{
		Start();
		AcceptSetup();
		TFlightTask xTask = Task(Flights.m_axUserFlight[0], ETaskType.Bus);
		Game.Money = xTask.m_iCost;
		foreach (TVehicle xVehicle in VehicleManager.me.m_axVehicle.Where(x => x.TaskType != ETaskType.Bus))
			xVehicle.m_eStatus = EVehicleStatus.RentDue;
		MainGame.me.CheckGameOver();
		// With the bus task's price in hand and the bus still usable, the game is not over.
		Assert.False((bool)Private(MainGame.me, "gameOver"));	// the open task can be bought
		Game.Money = 0;
		MainGame.me.CheckGameOver();
		Assert.False((bool)Private(MainGame.me, "gameOver"));	// the rented bus can do the open Bus task
		Owned(ETaskType.Bus).m_eStatus = EVehicleStatus.RentDue;
		Flights.m_axUserFlight.ForEach(x => x.m_bTasksCompleted = true);
		MainGame.me.CheckGameOver();
		// With every user flight's tasks done, nothing is open today, so the check does not end
		// the game.
		Assert.False((bool)Private(MainGame.me, "gameOver"));	// no open flights: checked again tomorrow
		Flights.m_axUserFlight.ForEach(x => x.m_bTasksCompleted = false);
		MainGame.me.CheckGameOver();
		// Tasks are open again, and there is neither money nor a usable vehicle, so the flag is
		// set. The Game Over dialog appears on the next frames.
		Assert.True((bool)Private(MainGame.me, "gameOver"));
		m_xHost.Frames(2);
		Assert.Contains("textTitle: Game Over", Boot.Screen(m_xHost));
	}

	[Fact]
	public void TheLedgerKeepsTheLast100Entries()
	{
		Ledger xLedger = new Ledger();
		xLedger.SetGame(new TGame());
		TFlight xFlight = new TFlight();
		// 105 flight entries, F0 to F104, go into a ledger built without a running game.
		for (int i = 0; i < 105; i++)
		{
			xFlight.m_sName = "F" + i;
			xLedger.CompleteFlight(xFlight, i, 500);
		}
		List<Ledger.FinancialTransaction> axEntry = xLedger.GetSaveData().transactions;
		// Only 100 entries are kept, and the oldest are dropped: the first five go, leaving F5 to
		// F104.
		Assert.Equal((100, "F5", "F104"), (axEntry.Count, axEntry[0].flightName, axEntry[99].flightName));
	}
}

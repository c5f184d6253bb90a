/*
 * xUnit tests that play the game through a ConsoleHost and then check forms, tutorial state,
 * managers and the rendered screen text. The host is driven by button clicks by name, by console
 * "press" and "key" commands, and by stepping frames. Setup helpers build on each other: NewGame
 * boots the menu, can register a main scene built on the airport, sets the tutorial option and
 * starts a game. ToControls, ToHQ and GateOpen then walk the tutorial chain, while Drive and
 * Running start with tutorials off. Each helper expects the forms the previous step left on
 * screen, so the order of clicks and the frame waits between them are part of each setup.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Tutorials, cheats, focus, tooltips, minimap, pointer, sound, transitions, cosmetics (J-62..J-79).</summary>
public class PresentationJobsTests
{
	// New game, tutorials on or off, xWorld (after World's airport) building more of the main scene.
	static ConsoleHost NewGame(bool bTutorials, Action xWorld = null)
	{
		// Every game starts from the booted menu, so each test begins from the same state.
		ConsoleHost xHost = Boot.Menu();
		// A scene is registered only when xWorld is given. Its builder runs
		// MainSceneBuilder.Build, then World.Airport, then xWorld, so xWorld can add to a scene
		// whose airport already exists.
		if (xWorld != null)
			UnityEngine.SceneManagement.SceneManager.RegisterScene("MainScene", () => { MainSceneBuilder.Build(); World.Airport(); xWorld(); });
		// The option is set before NewGame is clicked so the new game starts with it.
		MainOptionsManager.me.m_xOptions.m_bTutorials = bTutorials;
		Assert.True(xHost.Click("NewGame"));
		// With tutorials on, the welcome tutorial comes before flight setup (J62 checks this).
		// With tutorials off, flight setup shows at once, so either form ends the wait, with a
		// limit of 300.
		Boot.Until(xHost, () => FormManager.me != null && (FormManager.me.formTutorial.isShown() || FormManager.me.formFlightsSetup.isShown()), 300);
		xHost.Frames(2);
		return xHost;
	}

	/// <summary>
	/// Each name must match an active button, and the assert message names the one that failed.
	/// Five frames after each click let the next button appear before it is clicked.
	/// </summary>
	static void Click(ConsoleHost xHost, params string[] asName)
	{
		foreach (string sName in asName)
		{
			Assert.True(xHost.Click(sName), "no active button " + sName);
			xHost.Frames(5);
		}
	}

	/// <summary>
	/// Sends an input action through the console "press" command and lets one frame handle it.
	/// </summary>
	static void Press(ConsoleHost xHost, string sAction)
	{
		xHost.Execute("press " + sAction);
		xHost.Frames(1);
	}

	/// <summary>
	/// Picks the first active button with any child text equal to sText, compared exactly, and
	/// invokes its onClick directly. First throws when no row matches.
	/// </summary>
	static void ClickRow(ConsoleHost xHost, string sText)
	{
		Object.FindObjectsOfType<Button>().First(x => x.gameObject.activeInHierarchy
			&& x.GetComponentsInChildren<TMP_Text>().Any(xText => xText.text == sText)).onClick.Invoke();
		xHost.Frames(5);
	}

	static bool Showing(Tutorial xTutorial) => FormManager.me.formTutorial.isShowing(xTutorial);
	static bool Showing<T>() where T : Tutorial => Showing(TutorialManager.GetTutorial<T>());
	static string Screen(ConsoleHost xHost) => Boot.Screen(xHost);

	// Welcome: yes, goals: OK, the day's flights accepted: the controls tutorial runs.
	static ConsoleHost ToControls(Action xWorld = null)
	{
		// Tutorials on: welcome is answered yes, game goals OK, then flight setup is accepted and
		// confirmed. "btnOk" and "btnOK" are different button names as the click targets stand.
		ConsoleHost xHost = NewGame(true, xWorld);
		Click(xHost, "btnYes", "btnOk", "btnAccept", "btnOK");
		xHost.Frames(5);
		return xHost;
	}

	// Controls done (time speed, group switch), the HQ tutorial started at the HQ.
	static ConsoleHost ToHQ(Action xWorld = null)
	{
		ConsoleHost xHost = ToControls(xWorld);
		// Raising the game speed finishes the time part of the controls tutorial; switching to the
		// Tasks group finishes the rest (see J64).
		Press(xHost, "GameSpeedUp");
		Click(xHost, "btnTasks");
		xHost.Frames(10);
		// Going to the HQ is what starts the HQ tutorial.
		Click(xHost, "btnHome");
		return xHost;
	}

	// The earliest candidate hired from the open candidate list, the list closed.
	static TPersonnel Hire(ConsoleHost xHost)
	{
		// The candidate with the earliest m_xDate is taken. OrderBy is stable, so ties keep list
		// order, and First throws on an empty list.
		TPersonnel xPersonnel = PersonnelManager.me.m_axAvailable.OrderBy(x => x.m_xDate).First();
		ClickRow(xHost, xPersonnel.m_sName);
		// The hire action, then its confirmation.
		Click(xHost, "btnAction1", "btnOK");
		// The list is closed only after the hire, because the HQ tutorial refuses a close before
		// one (J65).
		FormManager.me.formList.OnCloseClick();
		xHost.Frames(10);
		return xPersonnel;
	}

	// Next Day (confirmed if flights are open), then the new day's flight setup accepted.
	static void NextDay(ConsoleHost xHost)
	{
		// The current day is kept so the wait below can require exactly one more day.
		int iDay = MainGame.me.Game.day;
		Press(xHost, "GameNextDay");
		// A query shows when flights are still open, and it must be confirmed before the day can
		// change.
		if (FormManager.me.formQuery.isShown())
			Click(xHost, "btnOK");
		Boot.Until(xHost, () => MainGame.me.Game.day == iDay + 1 && FormManager.me.formFlightsSetup.isShown(), 300);
		xHost.Frames(10);
		// The new day's flight setup must be accepted before the game goes on, as on the first
		// day.
		Click(xHost, "btnAccept", "btnOK");
		xHost.Frames(10);
	}

	// Tutorials on at the airport: HQ tutorial done, Tasks tutorial until a task waits; then the
	// user flight's row opens its gate.
	static ConsoleHost GateOpen()
	{
		// An empty xWorld still registers the airport scene, which the gate and flights need.
		ConsoleHost xHost = ToHQ(() => { });
		// The HQ tutorial wants both lists seen before the hire ends it.
		Click(xHost, "btnAvailableVehicles", "btnAvailablePersonnel");
		Hire(xHost);
		Click(xHost, "btnTasks");
		Assert.True(Showing<TasksTutorial>());
		// Jumps to the next game event. The wait then lasts until the tasks tutorial's description
		// ends with "opengate", with a limit of 3000.
		Press(xHost, "GameNextEvent");
		Boot.Until(xHost, () => FormManager.me.formTutorial.transform.FindDeepChild<TMP_Text>("textDescription").text.EndsWith("opengate"), 3000);
		Assert.False(TutorialManager.TutorialComplete<TasksTutorial>());
		// The first flight reference row in the task flight list is clicked directly to open that
		// flight's gate.
		FormManager.me.formTaskFlightList.GetComponentsInChildren<ListAdapterFlightReferences>()[0].GetComponent<Button>().onClick.Invoke();
		xHost.Frames(10);
		Assert.True(FormManager.me.formGate.isShown());
		return xHost;
	}

	// Tutorials off at the airport, flight setup accepted, the Bus driven from the HQ list.
	static Vehicle Drive(out ConsoleHost xHost, Action xWorld = null)
	{
		// xWorld defaults to an empty action so the airport scene is always built here.
		xHost = NewGame(false, xWorld ?? (() => { }));
		Click(xHost, "btnAccept", "btnOK");
		xHost.Frames(10);
		Click(xHost, "btnHome", "btnVehicles");
		// The first vehicle with the Bus task type is chosen; First throws if none exists.
		TVehicle xVehicle = VehicleManager.me.m_axVehicle.First(x => x.TaskType == ETaskType.Bus);
		// The plate is trimmed before ClickRow's exact text comparison.
		ClickRow(xHost, xVehicle.m_sLicensePlate.Trim());
		Click(xHost, "btnAction1");
		return xVehicle.m_xVehicle;
	}

	// Tutorials off, the day's flight setup accepted, the clock running at x1 in the HQ.
	static ConsoleHost Running()
	{
		// No xWorld, so no main scene is registered here.
		ConsoleHost xHost = NewGame(false);
		Click(xHost, "btnAccept", "btnOK");
		Press(xHost, "GameSpeedUp");
		return xHost;
	}

	/// <summary>
	/// Creates a child UI object with a RectTransform and parents it without keeping world
	/// position. It returns the T that is already there or adds one, so Add&lt;RectTransform&gt;
	/// returns the transform just added.
	/// </summary>
	static T Add<T>(string sName, Transform xParent) where T : Component
	{
		GameObject xObject = new GameObject(sName);
		xObject.AddComponent<RectTransform>();
		xObject.transform.SetParent(xParent, false);
		return xObject.GetComponent<T>() ?? xObject.AddComponent<T>();
	}

	// On the HUD, with its arrow and distance text (inspector fields).
	static ObjectivePointer Pointer()
	{
		RectTransform xObject = Add<RectTransform>("ObjectivePointer", Main.me.HUD);
		// The object stays inactive while its fields are filled. Unity runs Awake and OnEnable of
		// the added pointer only on activation, so they see both fields set.
		xObject.gameObject.SetActive(false);
		ObjectivePointer xPointer = xObject.gameObject.AddComponent<ObjectivePointer>();
		// The Image goes to the private field arrowImage and the text to distanceText, both set by
		// reflection on non-public instance fields.
		foreach (Component x in new Component[] { Add<Image>("Arrow", xObject), Add<TextMeshProUGUI>("Distance", xObject) })
			typeof(ObjectivePointer).GetField(x is Image ? "arrowImage" : "distanceText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(xPointer, x);
		xObject.gameObject.SetActive(true);
		return xPointer;
	}

	//----------------------------------------------------------
	[Fact]
	public void J62_WelcomeYesKeepsTutorialsAndShowsGoals()
	{
		ConsoleHost xHost = NewGame(true);
		Assert.True(Showing<WelcomeTutorial>());
		Assert.Contains("textTopic: tutorial_welcome_title", Screen(xHost));
		Assert.False(FormManager.me.formFlightsSetup.isShown());

		Click(xHost, "btnYes");
		Assert.True(MainOptionsManager.me.m_xOptions.m_bTutorials);
		Assert.True(TutorialManager.TutorialComplete<WelcomeTutorial>());
		Assert.True(Showing<GameGoalsTutorial>());
		// A tutorial without buttons shown in its place, then hidden: the form keeps no focus.
		FormManager.me.formTutorial.Show(TutorialManager.GetTutorial<ControlsTutorial>());
		FormManager.me.formTutorial.Hide();
		Assert.NotSame(FormManager.me.formTutorial, TInput.m_xFocusManager.m_xActiveInputFocus);
	}

	[Fact]
	public void J63_GameGoalsStaysBesideFlightSetupThenHandsOnToControls()
	{
		ConsoleHost xHost = NewGame(true);
		Click(xHost, "btnYes", "btnOk");
		Assert.True(FormManager.me.formFlightsSetup.isShown());
		Assert.True(Showing<GameGoalsTutorial>());
		Assert.Contains("textTopic: tutorial_gamegoals_title2", Screen(xHost));

		Click(xHost, "btnAccept", "btnOK");
		xHost.Frames(5);
		Assert.True(TutorialManager.TutorialComplete<GameGoalsTutorial>());
		Assert.True(Showing<ControlsTutorial>());
	}

	[Fact]
	public void J64_ControlsTutorialEndsAfterSpeedAndGroupSwitch()
	{
		ConsoleHost xHost = ToControls();
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
		// The gas station button stays locked while the controls tutorial runs and is unlocked
		// when it ends (checked again below).
		Assert.False(FormManager.me.formAdministration.m_xBtnGasStation.interactable);
		Press(xHost, "GameNextDay");            // locked while it runs
		Assert.False(FormManager.me.formQuery.isShown());

		Press(xHost, "GameSpeedUp");
		Assert.Contains("textDescription: tutorial_controls_description_timedone", Screen(xHost));
		Click(xHost, "btnTasks");
		Assert.True(TutorialManager.TutorialComplete<ControlsTutorial>());
		Assert.False(FormManager.me.formTutorial.isShown());
		Assert.True(FormManager.me.formAdministration.m_xBtnGasStation.interactable);
		// Away from the HQ, the hint points there.
		Assert.Contains("textSubject: tutorial_hq_title", Screen(xHost));
	}

	[Fact]
	public void J65_HQTutorialWalksListsAndHiring()
	{
		ConsoleHost xHost = ToHQ();
		Assert.True(Showing<HQTutorial>() && !FormManager.me.formAdministration.IsActive);
		Click(xHost, "btnAvailableVehicles");
		Assert.Contains("textDescription: tutorial_hq_description_vehicle", Screen(xHost));
		Click(xHost, "btnAvailablePersonnel");
		Assert.Contains("textDescription: tutorial_hq_description_personnel", Screen(xHost));
		FormManager.me.formList.OnCloseClick();  // not before a hire
		xHost.Frames(1);
		Assert.True(FormManager.me.formList.isShown());

		Hire(xHost);
		Assert.True(TutorialManager.TutorialComplete<HQTutorial>() && FormManager.me.formAdministration.IsActive);
		Assert.False(FormManager.me.formTutorial.isShown());
	}

	[Fact]
	public void J66_PersonnelTutorialOnceStaffWorks()
	{
		ConsoleHost xHost = ToHQ();
		Click(xHost, "btnAvailableVehicles", "btnAvailablePersonnel");
		TPersonnel xPersonnel = Hire(xHost);
		// Up to 14 day changes, stopping early once the hired person is working.
		for (int i = 0; i < 14 && xPersonnel.m_eMode != EPersonnelMode.Working; i++)
			NextDay(xHost);
		Assert.True(Showing<PersonnelTutorial>());

		Click(xHost, "btnPersonnel");
		Assert.Contains("textDescription: tutorial_personnel_description_list", Screen(xHost));
		// The upgrade count is kept to see that opening the person adds one.
		int iUpgrades = xPersonnel.m_iAvailableUpgrade;
		ClickRow(xHost, xPersonnel.m_sName);
		// One skill level is taken away to be bought back.
		Assert.Equal(iUpgrades + 1, xPersonnel.m_iAvailableUpgrade);
		Assert.Contains("textDescription: tutorial_personnel_description_personnel", Screen(xHost));
		// The first active, interactable upgrade button is invoked directly, since several forms
		// may hold one with that name.
		Object.FindObjectsOfType<Button>().First(x => x.name == "btnUpgrade" && x.gameObject.activeInHierarchy && x.interactable).onClick.Invoke();
		xHost.Frames(5);
		Click(xHost, "btnOK");
		Assert.Contains("textDescription: tutorial_personnel_description_complete", Screen(xHost));
		FormManager.me.formPersonnelProperties.OnCloseClick();
		xHost.Frames(10);
		Assert.True(TutorialManager.TutorialComplete<PersonnelTutorial>());
	}

	[Fact]
	public void J67_VehicleTutorialFromDayTwo()
	{
		ConsoleHost xHost = NewGame(true, () => { });
		// Answering no at welcome turns tutorials off, so the later days pass without tutorials
		// until they are switched back on.
		Click(xHost, "btnNo", "btnAccept", "btnOK");
		NextDay(xHost);
		NextDay(xHost);
		TutorialManager.SetTutorialsActive(true);   // switched back on in the options
		xHost.Frames(2);
		Assert.True(Showing<VehicleTutorial>());

		Click(xHost, "btnVehicles");
		Assert.Contains("textDescription: tutorial_vehicle_description_list", Screen(xHost));
		ClickRow(xHost, VehicleManager.me.m_axVehicle[0].m_sLicensePlate.Trim());
		Assert.Contains("textDescription: tutorial_vehicle_description_vehicle", Screen(xHost));
		FormManager.me.formVehicleProperties.OnCloseClick();
		xHost.Frames(10);
		Assert.True(TutorialManager.TutorialComplete<VehicleTutorial>() && !FormManager.me.formTutorial.isShown());
	}

	[Fact]
	public void J68_TasksTutorialWaitsForTaskThenGate()
	{
		GateOpen();
		Assert.True(TutorialManager.TutorialComplete<TasksTutorial>() && FormManager.me.formAdministration.IsActive);
	}

	[Fact]
	public void J69_TaskTypeTutorialFollowsTheSelectedTask()
	{
		ConsoleHost xHost = GateOpen();
		// The Bus task type tutorial is fetched, since the gate's selected task is checked to be a
		// Bus task.
		TaskTypeTutorial xBus = TutorialManager.GetTaskTypeTutorial(ETaskType.Bus);
		Assert.Equal(ETaskType.Bus, FormManager.me.formGate.GetSelectedTask().m_xArea.Task);
		Assert.True(Showing(xBus));
		Assert.Contains("textDescription: tutorial_tasktype_description_Bus", Screen(xHost));

		Click(xHost, "btnVehicle");
		// Picks the first active entry in the selection list.
		FormManager.me.formListSelect.GetComponentsInChildren<Button>().First(x => x.gameObject.activeInHierarchy).onClick.Invoke();
		xHost.Frames(10);
		Assert.Contains("textDescription: tutorial_tasktype_description_Bus_vehicle", Screen(xHost));

		Click(xHost, "btnBuy", "btnOK");        // the task bought done
		Assert.True(xBus.Complete());
		Assert.False(FormManager.me.formTutorial.isShown());
	}

	[Fact]
	public void J70_FlightCompleteNoticePausesUntilOk()
	{
		ConsoleHost xHost = GateOpen();
		// Two buy and confirm pairs; after them the flight counts as complete.
		Click(xHost, "btnBuy", "btnOK", "btnBuy", "btnOK");
		xHost.Frames(10);
		Assert.True(Showing<FlightCompleteTutorial>() && !FormManager.me.formAdministration.IsActive);
		// The speed-up is ignored while the notice shows, so the game stays paused.
		Press(xHost, "GameSpeedUp");
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);

		Click(xHost, "btnOk");
		Assert.True(TutorialManager.TutorialComplete<FlightCompleteTutorial>() && FormManager.me.formAdministration.IsActive);
	}

	//----------------------------------------------------------
	[Fact]
	public void J71_CheatKeysNeedLeftAlt()
	{
		// The cheat keys below exist only in a cheat build.
		Assert.True(Ralleno.Build.Utilities.isCheatBuild);
		ConsoleHost xHost = NewGame(false, () => { });
		Click(xHost, "btnAccept", "btnOK");
		int iFlights = FlightManager.me.m_axFlight.Count;
		// With left Alt held, Y adds one flight.
		xHost.Execute("key LeftAlt+Y");
		Assert.Equal(iFlights + 1, FlightManager.me.m_axFlight.Count);
		double fMoney = MainGame.me.Game.Money;
		// Without left Alt, P does nothing to the money.
		xHost.Execute("key P");
		Assert.Equal(fMoney, MainGame.me.Game.Money);
		xHost.Execute("key LeftAlt+P");
		// With left Alt, P adds 500000 and shows a notice of it.
		Assert.Equal(fMoney + 500000, MainGame.me.Game.Money);
		Assert.Contains("You received $500,000", Boot.Screen(xHost));
		// F2 hides both the HUD and the forms.
		xHost.Execute("key F2");
		Assert.False(Main.me.HUD.gameObject.activeSelf || Main.me.Forms.gameObject.activeSelf);
	}

	[Fact]
	public void J72_VehicleResetPutsTheDrivenVehicleBackUpright()
	{
		Vehicle xVehicle = Drive(out ConsoleHost xHost);
		Assert.Same(xVehicle, Vehicle.m_xActiveVehicle);
		// The vehicle is lifted and tilted. The heading of 100 degrees is nearer 90 than 135, so
		// the reset snaps it to 90.
		xVehicle.transform.position = new Vector3(-50, 5, 40);
		xVehicle.transform.rotation = Quaternion.Euler(80, 100, 0);
		Press(xHost, "VehicleReset");
		// On the ground (none here: probe height 1) plus 0.5, upright, heading snapped to 45 degrees.
		Assert.Equal(new Vector3(-50, 1.5f, 40), xVehicle.transform.position);
		Assert.Equal(90f, xVehicle.transform.eulerAngles.y, 2);
		Assert.Equal(0f, Vector3.Angle(Vector3.up, xVehicle.transform.up), 1);
	}

	[Fact]
	public void J73_FocusMovesWithNavigationActions()
	{
		ConsoleHost xHost = Running();
		Assert.Same(FormManager.me.formHQ, TInput.m_xFocusManager.m_xActiveInputFocus);
		Assert.Equal("btnVehicles", EventSystem.current.currentSelectedGameObject.name);
		Press(xHost, "Down");
		Assert.Equal("btnPersonnel", EventSystem.current.currentSelectedGameObject.name);
		Press(xHost, "Action");
		xHost.Frames(10);
		Assert.Same(FormManager.me.formList, TInput.m_xFocusManager.m_xActiveInputFocus);
		Assert.Contains("textTitle: Personnel", Screen(xHost));
		// With the list below the HQ panel, Up finds the HQ panel and Down finds nothing.
		FormManager.me.formList.transform.position = FormManager.me.formHQ.transform.position + Vector3.down * 100;
		Assert.Same(FormManager.me.formHQ, TInput.m_xFocusManager.FindFocus(EInputAction.Up));
		Assert.Null(TInput.m_xFocusManager.FindFocus(EInputAction.Down));
		Press(xHost, "Cancel");
		xHost.Frames(10);
		Assert.False(FormManager.me.formList.isShown());
		Assert.Same(FormManager.me.formHQ, TInput.m_xFocusManager.m_xActiveInputFocus);

		// With the menu modifier held, Right goes to the next admin group.
		Rewired.ReInput.players.GetPlayer(0).SetButton("MenuModifier", true);
		Press(xHost, "Right");
		Rewired.ReInput.players.GetPlayer(0).SetButton("MenuModifier", false);
		Assert.Equal(EAdminGroup.Tasks, FormManager.me.formAdministration.SelectedGroup);
	}

	[Fact]
	public void J74_ToolTipOnPointerAndHelpTextOnSelect()
	{
		ConsoleHost xHost = Running();
		Click(xHost, "btnAvailablePersonnel");
		ClickRow(xHost, PersonnelManager.me.m_axAvailable[0].m_sName);
		// The first active tooltip with non-empty text in the person's properties form.
		ToolTip xTip = FormManager.me.formPersonnelProperties.GetComponentsInChildren<ToolTip>().First(x => x.gameObject.activeInHierarchy && x.Text != "");
		GameObject xItem = ToolTipManager.me.ToolTipItem.gameObject;
		Assert.False(xItem.activeSelf);

		// Pointer enter and exit are sent straight to the tooltip's object without moving a real
		// pointer.
		PointerEventData xData = new PointerEventData(EventSystem.current);
		ExecuteEvents.Execute(xTip.gameObject, xData, ExecuteEvents.pointerEnterHandler);
		Assert.True(xItem.activeSelf);
		Assert.Equal(LocalizationManager.L(xTip.Text), xItem.GetComponentInChildren<TMP_Text>().text);
		ExecuteEvents.Execute(xTip.gameObject, xData, ExecuteEvents.pointerExitHandler);
		Assert.False(xItem.activeSelf);

		Assert.Same(FormManager.me.formPersonnelProperties, TInput.m_xFocusManager.m_xActiveInputFocus);
		// Selecting the tooltip's object puts its localized text in the help icon. Clearing the
		// selection puts back the localized "Confirm".
		EventSystem.current.SetSelectedGameObject(xTip.gameObject);
		Assert.Equal(LocalizationManager.L(xTip.Text), ToolTipManager.me.helpIconText.text);
		EventSystem.current.SetSelectedGameObject(null);
		Assert.Equal(LocalizationManager.L("Confirm"), ToolTipManager.me.helpIconText.text);
	}

	[Fact]
	public void J75_MinimapMarksVehiclesByTheCalibrationPoints()
	{
		// A MapItem is added to every vehicle as the scene is built, so each gets a marker on the
		// map.
		Vehicle xVehicle = Drive(out ConsoleHost xHost, () => { foreach (Vehicle x in VehicleManager.me.Vehicles) x.gameObject.AddComponent<MapItem>(); });
		xHost.Frames(2);
		Map xMap = MainGame.me.Map;
		Assert.True(xMap.gameObject.activeSelf);
		// Calibration: world (0, 0, 0) is image (0, 0), world (1000, 0, 1000) is image (1000, 1000).
		Vector3 vPos = xVehicle.transform.position;
		// A marker lies within 0.01 of (x, -z, 0). A vehicle at (120, 0, 300) gives a marker at
		// (120, -300, 0) and a holder at (-120, 300).
		Assert.Contains(Enumerable.Range(0, xMap.m_xItemsNormal.childCount).Select(i => xMap.m_xItemsNormal.GetChild(i).localPosition),
			v => Vector3.Distance(v, new Vector3(vPos.x, -vPos.z, 0)) < 0.01f);
		// The holder scrolls the driver to the panel's centre.
		Assert.Equal(new Vector2(-vPos.x, vPos.z), xMap.MapHolder.anchoredPosition);
	}

	[Fact]
	public void J76_ObjectivePointerShowsDistanceToTarget()
	{
		ConsoleHost xHost = Running();
		ObjectivePointer xPointer = Pointer();
		xHost.Frames(1);
		// With no target, the arrow image is disabled.
		Assert.False(xPointer.GetComponentInChildren<Image>().enabled);

		GameObject xTarget = new GameObject("Target");
		// The target is 40 units straight ahead of the camera, so the distance text reads "40m".
		xTarget.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 40;
		xPointer.destObject = xTarget;
		xHost.Frames(1);
		Assert.True(xPointer.GetComponentInChildren<Image>().enabled);
		Assert.Equal("40m", xPointer.GetComponentInChildren<TMP_Text>().text);
	}

	[Fact]
	public void J77_MusicAndEffectsFollowOptionVolumes()
	{
		ConsoleHost xHost = Boot.Menu();
		// The looping source is taken as the music.
		AudioSource xMusic = Object.FindObjectsOfType<AudioSource>().First(x => x.loop);
		Assert.True(xMusic.isPlaying);
		Assert.Equal(0.7f, xMusic.volume, 3);
		foreach (string sButton in new[] { "Options", "Audio" })
		{
			Click(xHost, sButton);
			// After each click the test waits, with a limit of 60, until no UI transition remains,
			// so the next button is reachable.
			Boot.Until(xHost, () => UITransitionManager.me.m_axTransition.Count == 0, 60);
		}
		// Lowering main volume from 100 to 95 scales the music's 0.7 to 0.665.
		Press(xHost, "Left");                   // Main volume 100 -> 95
		xHost.Frames(1);
		Assert.Equal(0.95f * 0.7f, xMusic.volume, 3);
		Click(xHost, "_Back");
		// After Back, some non-looping source plays at 0.95, the new main volume.
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), x => !x.loop && x.isPlaying && Math.Abs(x.volume - 0.95f) < 0.001f);
	}

	[Fact]
	public void J78_FormsSlideOutAndInThenTakeInput()
	{
		ConsoleHost xHost = Running();
		Click(xHost, "btnPersonnel");
		GameObject xList = FormManager.me.formList.gameObject;
		// Closing plays a slide-out: after one frame the list is still active and in transition,
		// and after ten it is inactive.
		FormManager.me.formList.OnCloseClick();
		xHost.Frames(1);
		Assert.True(xList.activeSelf);
		Assert.True(UITransitionManager.me.isInTransition(xList));
		xHost.Frames(10);
		Assert.False(xList.activeSelf);

		// Reopening slides the list in. During the transition its CanvasGroup takes no input and
		// is not fully opaque; afterwards it is interactable at alpha 1.
		Click(xHost, "btnVehicles");
		CanvasGroup xGroup = xList.GetComponent<CanvasGroup>();
		Assert.True(UITransitionManager.me.isInTransition(xList));
		Assert.False(xGroup.interactable);
		Assert.True(xGroup.alpha < 1);
		xHost.Frames(10);
		Assert.False(UITransitionManager.me.isInTransition(xList));
		Assert.True(xGroup.interactable);
		Assert.Equal(1f, xGroup.alpha);
	}

	[Fact]
	public void J79_SkyFollowsTheClockAndDoorsOpenNearTheCamera()
	{
		ConsoleHost xHost = Running();
		MultiDoors xDoors = new GameObject("Doors").AddComponent<MultiDoors>();
		// The doors stand 20 units beside the camera so auto-open finds the camera near.
		xDoors.transform.position = Camera.current.transform.position + new Vector3(20, 0, 0);
		xDoors.Locked = false;
		xDoors.AutoOpen = true;
		Door xDoor = Add<Door>("Door", xDoors.transform);
		xDoor.OpenOffset = new Vector3(0, 3, 0);
		// An empty SubDoors array so the door moves alone.
		xDoor.SubDoors = new Door[0];
		xDoor.TransitionTime = 1;
		// Sixty frames are enough for a one-second opening at the host's frame time.
		xHost.Frames(60);

		Assert.Equal(EDoorState.Open, xDoor.m_eState);
		Assert.Equal(new Vector3(0, 3, 0), xDoor.transform.localPosition);
		DateTime xTime = MainGame.me.Game.Time;
		// The game clock as a fractional hour. For 14:00, 8 + 11.45 * (14 - 6) / 16 gives a sky
		// hour of 13.725; 6:00 gives 8.
		float fHour = xTime.Hour + xTime.Minute / 60f + xTime.Second / 3600f;
		Assert.Equal(8 + 11.45f * (fHour - 6) / 16, MainGame.me.Game.timeOfDaySky.Cycle.Hour, 3);
	}

	//----------------------------------------------------------
	// The rules the jobs rest on.
	[Fact]
	public void TutorialsSwitchedOffCompleteTheRunningOne()
	{
		ConsoleHost xHost = ToControls();
		// Switching tutorials off completes the running one and unlocks what it held.
		TutorialManager.SetTutorialsActive(false);   // as the in-game options do
		xHost.Frames(10);
		Assert.True(TutorialManager.TutorialComplete<ControlsTutorial>() && !FormManager.me.formTutorial.isShown());
		Assert.True(FormManager.me.formAdministration.m_xBtnGasStation.interactable);
		Click(xHost, "btnHome");
		// Going to the HQ afterwards starts neither the HQ tutorial nor its hint.
		Assert.False(TutorialManager.GetTutorial<HQTutorial>().IsActive() || FormManager.me.formTutorialHint.gameObject.activeSelf);
	}

	[Fact]
	public void DoorReversedMidwayTurnsBackFromWhereItIs()
	{
		ConsoleHost xHost = Running();
		Door xDoor = new GameObject("Door").AddComponent<Door>();
		xDoor.OpenOffset = new Vector3(0, 4, 0);
		xDoor.TransitionTime = 2;
		// The light is shown while the door is open or opening and hidden once it is closed.
		xDoor.ShowWhenOpen = new GameObject("Light");
		xDoor.SubDoors = new Door[0];
		xHost.Frames(1);
		Assert.False(xDoor.ShowWhenOpen.activeSelf);
		xDoor.Open();
		xHost.Frames(30);
		Assert.Equal(EDoorState.Opening, xDoor.m_eState);
		Assert.True(xDoor.ShowWhenOpen.activeSelf);
		float fHeight = xDoor.transform.localPosition.y;
		// After 30 frames of a two-second opening the door is partway up its 4-unit offset.
		Assert.InRange(fHeight, 0.5f, 3.5f);

		xDoor.Close();
		Assert.Equal(EDoorState.Closing, xDoor.m_eState);
		xHost.Frames(1);
		// After one frame of closing, the height is at most 0.2 below where it stopped, so it
		// turns back from there instead of jumping.
		Assert.InRange(xDoor.transform.localPosition.y, fHeight - 0.2f, fHeight);
		xHost.Frames(90);
		Assert.Equal(EDoorState.Closed, xDoor.m_eState);
		Assert.Equal(Vector3.zero, xDoor.transform.localPosition);
		Assert.False(xDoor.ShowWhenOpen.activeSelf);
	}

	[Fact]
	public void PlaneLiveryOfTheFlightsAgencyBeforeTheGenericOne()
	{
		// The decal material the agency livery must put on the plane.
		Material xDecal = new Material();
		NewGame(false, () =>
		{
			Plane xPlane = FlightManager.me.Planes[0];
			xPlane.gameObject.AddComponent<MeshRenderer>().materials = new[] { new Material() };
			Add<MeshRenderer>("body_decal", xPlane.transform);
			// Two liveries for passenger flights: first a generic one with no agency and no decal
			// material, then one for the first agency with xDecal.
			foreach (Agency xAgency in new[] { null, FlightManager.me.AgencyRoot.GetComponentInChildren<Agency>() })
			{
				PlaneTexture xLivery = Add<PlaneTexture>("Livery", xPlane.transform);
				xLivery.Agency = xAgency;
				xLivery.FlightType = EFlightType.Passengers;
				xLivery.Textures = new[] { new Texture2D(4, 4) };
				xLivery.bodyDecalMaterial = xAgency == null ? null : xDecal;
			}
		});
		// The first flight's plane must carry the agency livery's decal even though the generic
		// livery comes first.
		Plane xInstance = FlightManager.me.m_axFlight[0].m_xPlane;
		MeshRenderer xDecalMesh = xInstance.transform.FindDeepChild<MeshRenderer>("body_decal");
		Assert.Same(xDecal, xDecalMesh.sharedMaterial);
		Assert.True(xDecalMesh.gameObject.activeSelf);
	}

	[Fact]
	public void SkidmarkStripsFadeInSlowerThanOutAndEnd()
	{
		Host.Reset();
		Skidmarks xMarks = new GameObject("Skidmarks").AddComponent<Skidmarks>();
		TSkidmarkWheel xWheel = new TSkidmarkWheel();
		// Adds a skidmark at intensity f and returns the strip id. Traced: 0.4 (id 0), 0.8 (id 1),
		// then falling by 0.6 to 0.2 (id 2). A further drop below zero ends the strip with id -1.
		Func<float, int> Mark = f => { xWheel.AddSkidmark(xMarks, Vector3.zero, Vector3.up, f, 0.3f, 0.1f); return xWheel.m_iId; };
		Assert.Equal(0, Mark(1));
		Assert.Equal(0.4f, xWheel.m_fIntensity, 3);         // rising 4 per second
		Assert.Equal(1, Mark(1));
		Assert.Equal(2, Mark(0));
		Assert.Equal(0.2f, xWheel.m_fIntensity, 3);         // falling 6 per second
		Assert.Equal(-1, Mark(0));                          // at nothing the strip ends
	}

	[Fact]
	public void EngineSoundRunsWhileDrivenAndFadesOutAfter()
	{
		// A SoundEngine is added to every vehicle as the scene is built.
		Vehicle xVehicle = Drive(out ConsoleHost xHost, () => { foreach (Vehicle x in VehicleManager.me.Vehicles) x.gameObject.AddComponent<SoundEngine>(); });
		xHost.Frames(20);
		// The vehicle's own start, stop and run sources (a copy of its template's come first).
		AudioSource[] axSource = xVehicle.GetComponents<AudioSource>().Skip(3).ToArray();
		Assert.True(axSource[0].isPlaying);
		Assert.True(axSource[2].isPlaying);
		Assert.Equal(1f, axSource[2].volume, 3);

		// Leaving the vehicle for the HQ plays the stop sound; the run sound stops within 20
		// frames.
		Click(xHost, "btnHome");
		Assert.True(axSource[1].isPlaying);
		xHost.Frames(20);
		Assert.False(axSource[2].isPlaying);
	}

	[Fact]
	public void TutorialInProgressComesBackWithTheLoadedGame()
	{
		ConsoleHost xHost = ToHQ();
		Click(xHost, "btnAvailableVehicles");
		// Waits one frame, then until menu transitions end and the menu allows navigation, with a
		// limit of 300, before the next menu input.
		Action xSettle = () => { xHost.Frames(1); Boot.Until(xHost, () => UITransitionManager.me.m_axTransition.Count == 0 && MainGameMenu.me.MainMenu.navigationAllowed, 300); };
		Press(xHost, "Pause");
		xSettle();
		foreach (string sButton in new[] { "SavedGames", "SaveGame" }) { Assert.True(xHost.Click(sButton)); xSettle(); }
		// Saves with the selected entry, then Cancel leaves the save screen.
		Press(xHost, "Action");
		xHost.Frames(10);
		Press(xHost, "Cancel");
		xSettle();
		Assert.True(xHost.Click("LoadGame"));
		xSettle();
		// The old game is kept so the wait can tell when the loaded game replaces it.
		MainGame xOld = MainGame.me;
		Press(xHost, "Action");
		xSettle();
		Press(xHost, "Action");
		// The loaded game must be a new instance, past its start cover, with the menu hidden.
		Boot.Until(xHost, () => MainGame.me != xOld && MainGame.me != null && !MainGame.me.HideOnStart.gameObject.activeSelf && !MainGameMenu.me.MainMenu.m_bVisible, 300);
		xHost.Frames(5);

		Assert.True(Showing<HQTutorial>());
		// The vehicle list seen before the save still counts: staff list and a hire finish it.
		Click(xHost, "btnAvailablePersonnel");
		Hire(xHost);
		Assert.True(TutorialManager.TutorialComplete<HQTutorial>());
	}
}

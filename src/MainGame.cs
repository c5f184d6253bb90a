/*
 * Runs one airport-management game session: it starts a fresh game or rebuilds one from save data,
 * advances game time every frame, ends each day and decides when the game is lost. Start queues
 * StartNewGame or LoadGame four frames later. Both of those hand their remaining UI and tutorial
 * setup to actions in the delayed-action list that Update drains each frame. Update also turns
 * input into speed, pause and next-day actions, and watches the game clock to show an end-day
 * reminder at hour 21 and to call AddDay at the end hour. The remaining methods switch cameras,
 * forms and the driven vehicle, and move the session's state in and out of MainGameData for
 * saving.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MainGame : MonoBehaviour
{
	/// <summary>
	/// Set to each newly constructed instance; code inside this class also reaches the session
	/// through it, e.g. MainGame.me.ActivateHomeCamera() in the delayed actions.
	/// </summary>
	public static MainGame me;
	//--------------------------------------------------------------------
	public TGame Game = new TGame();
	public Map Map;
	public VehicleCamera VehicleCamera;
	public RoadNavigation RoadNavigation;
    public RoadNavigation PlaneNavigation;
    /// <summary>
    /// LoadGame registers the Vehicle and Plane children of this root, inactive ones included, for
    /// save lookup. Start schedules the start or load only when this is set, and deactivates it
    /// afterwards.
    /// </summary>
    public Transform HideOnStart;

	public Service			Service;
	public GameBuilding		GasStation;
	public GameBuilding		Home;
	public GameBuilding		Parking;

	/// <summary>
	/// VehicleFind searches every entry. On load, each entry must find its own save record by link
	/// id, or an error is logged.
	/// </summary>
	public AICompany[]		AICompany;
	//--------------------------------------------------------------------
	private List<IDelay> m_axDelayUpdate = new List<IDelay>();
	//--------------------------------------------------------------------
	public Initialize[] InitializeOrder;
	//--------------------------------------------------------------------
	public Transform tasksActionAreas;
	/// <summary>
	/// Searched on load for both ActionArea and SkyBridge components, inactive ones included.
	/// </summary>
	public Transform gatesActionAreas;
	/// <summary>
	/// Made non-interactive while AddDay fades out and while the pause menu is open.
	/// </summary>
	public CanvasGroup[] uiCanvasGroups;
	public GameFadein gameFadein;
	//--------------------------------------------------------------------
	[HideInInspector]
	public SceneLevel[] m_axSceneLevel;
	/// <summary>
	/// Bound to Game in Start; its history is saved and restored as MainGameData.financialHistory.
	/// </summary>
	public Ledger ledger = new Ledger();
	//--------------------------------------------------------------------
	[HideInInspector]
	public Parking[] m_axParking;
	//--------------------------------------------------------------------
	private bool m_bInitialized = false;
	//--------------------------------------------------------------------
	private System.DateTime m_xPrevTime = System.DateTime.MinValue;
	//--------------------------------------------------------------------
	public MainGame()
	{
		MainGame.me	= this;
	}

	/// <summary>
	/// Stays false until FinishNewGameStartup or FinishLoadGameStartup runs; while false, Update
	/// neither advances time nor reads speed and day controls.
	/// </summary>
	private bool gameStarted = false;
	/// <summary>
	/// Set by CheckGameOver before the game-over dialog is queued, which stops Update's speed and
	/// day inputs from then on.
	/// </summary>
	private bool gameOver = false;
	//--------------------------------------------------------------------
	private CameraSpot m_xActiveCamera = null;
	//--------------------------------------------------------------------
	private TVehicle lastVehicle = null;
	/// <summary>
	/// Vehicle that ActivateLastVehicle re-enters; ActivateVehicle sets it, DisableDrive clears it,
	/// and GetSaveData stores it by guid.
	/// </summary>
	public TVehicle m_xLastVehicle
	{
		get { return lastVehicle; }
		set { lastVehicle = value; }
	}
	/// <summary>
	/// Fallback for ActivateLastVehicle when there is no usable last vehicle; ActivateVehicle and
	/// DisableDrive clear it.
	/// </summary>
	[HideInInspector]
	public SkyBridge m_xLastJetBridge = null;

	/// <summary>
	/// Empties the vehicle, personnel and flight managers; StartNewGame and LoadGame both call it
	/// before filling those managers.
	/// </summary>
	public void Clear()
	{
		VehicleManager.me.Clear();
		PersonnelManager.me.Clear();
		FlightManager.me.Clear();
	}
	//--------------------------------------------------------------------
	public void StartNewGame()
	{
		Clear();

		PersonnelManager.me.CreatePlayer();
		VehicleManager.me.CreateAvailableVehicles();
		PersonnelManager.me.CreateAvailablePersonnel();
		FlightManager.me.CreateFlights();
		FormManager.me.formMainGameStatus.Show();

		// Keeps today's date from Game.Time but moves the clock to 06:00; e.g. 14:30 on some date
		// becomes 06:00 on the same date, and that moment is stored as GameStartTime.
		Game.Time = new System.DateTime(Game.Time.Year, Game.Time.Month, Game.Time.Day, 6, 0, 0);
		Game.day = 0;
		Game.GameStartTime = Game.Time;
		if (MainOptionsManager.me != null) {
			Game.currencyType = MainOptionsManager.me.m_xOptions.m_eCurrencyType;
		}

		// Statistics gets the day, level and money now, with a flight and task count of zero
		// because no flights have been set up yet.
		Statistics.SetDay(Game.day);
		Statistics.SetLevel(Game.Level);
		Statistics.SetMoney(Game.Money);
		Statistics.SetDayFlightCount(0, 0);

		// Gives the player one starting vehicle for each of three task types. The ?. means a
		// failed CreateVehicle adds null to the list instead of throwing, and the loop below
		// removes those entries.
		VehicleManager.me.m_axVehicle.Add(VehicleManager.me.CreateVehicle(ETaskType.BaggageTransport)?.m_xGameVehicle);
		VehicleManager.me.m_axVehicle.Add(VehicleManager.me.CreateVehicle(ETaskType.Bus)?.m_xGameVehicle);
		VehicleManager.me.m_axVehicle.Add(VehicleManager.me.CreateVehicle(ETaskType.FuelTransport)?.m_xGameVehicle);
		for ( int i=0;i<VehicleManager.me.m_axVehicle.Count;i++ )
		{
			if ( VehicleManager.me.m_axVehicle[i] == null )
			{
				// RemoveAt with i-- steps back so the element that slides into slot i is still
				// checked; e.g. with [null, bus] the bus moves to index 0 and is visited next.
				VehicleManager.me.m_axVehicle.RemoveAt(i--);
				continue;
			}
			TVehicle xVehicle = VehicleManager.me.m_axVehicle[i];
			xVehicle.m_xVehicle.gameObject.SetActive(true);
			xVehicle.m_bOwned		= true;
			xVehicle.m_bRented		= true;
			// Starting fuel is 75% to 100% of capacity; a capacity of 80 gives between 60 and 80.
			xVehicle.m_fFuel		= xVehicle.m_xVehicle.FuelCapacity * UnityEngine.Random.Range(0.75f,1.0f);
		}

		MainMusic.StartGameMusic();

		// Runs on a later frame through the delayed-action list, so the UI and camera work below
		// happens after the managers were filled above.
		DelayUpdateFrame(() => {
			
			gameFadein.fadeinAllowed = true;
			
			FormManager.me.formFlightList.RecreateAdapter();

			MainGame.me.ActivateHomeCamera();
			// Service and the gas-station button start disabled in a new game. LoadGame instead
			// enables Service from level 3, and Update turns the button on once the game has
			// started with tutorials inactive.
			Service.Enable(false);
			FormManager.me.formAdministration.m_xBtnGasStation.interactable = false;
			DisableDrive();
			foreach (TVehicle v in VehicleManager.me.m_axVehicle)
			{
				// Each starting vehicle takes the first free user space of its size, or failing
				// that a larger one; a vehicle that finds no space is skipped and left unparked.
				ParkingSpace parkingSpace = MainGame.me.FindParkingSpace(v.VehicleSize, EParkingUsage.User);
				if (parkingSpace == null) { continue; }
				parkingSpace.Park(v);
			}

			if (MainOptionsManager.me != null) {
				TutorialManager.SetTutorialsActive(MainOptionsManager.me.m_xOptions.m_bTutorials);
			}

			// With tutorials on, startup finishes either when the welcome tutorial ends while the
			// goals tutorial is not active, or when the goals tutorial shows the flight list.
			// Without tutorials it finishes at once.
			if (TutorialManager.TutorialsActive)
			{
				TutorialManager.GetTutorial<WelcomeTutorial>().onWelcomeTutorialComplete += () => {
					if (!TutorialManager.IsTutorialActive<GameGoalsTutorial>())
					{
						FinishNewGameStartup();
					}
				};

				TutorialManager.GetTutorial<GameGoalsTutorial>().onShowFlightList += () => {
					FinishNewGameStartup();
				};

				TutorialManager.StartTutorial<WelcomeTutorial>();
			}
			else
			{
				FinishNewGameStartup();
			}
		});
	}

	/// <summary>
	/// Ends new-game startup by opening the Tasks group and the flights setup form and setting
	/// gameStarted, which lets Update advance time; either tutorial handler registered above can
	/// call it.
	/// </summary>
	private void FinishNewGameStartup()
	{
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.Tasks);
		FormManager.me.formFlightsSetup.Show();
		
		gameStarted = true;
	}

	//--------------------------------------------------------------------
	public void LoadGame()
	{
        // Defaults to showing flights setup; replaced by the saved flightSetupUIShowing when main
        // game data exists.
        bool showFlightsSetup = true;

		Clear();

		// Loading works on LoadedGameState, filled from CurrentGameState here and copied back at
		// the end once every object is loaded and linked.
		TSaveLoadManager.LoadedGameState.CopyFrom(TSaveLoadManager.CurrentGameState,false);

		// Scene objects under HideOnStart, inactive ones included, are registered first so that
		// later guid lookups during loading and linking can resolve to them.
		Vehicle[] axComponents = HideOnStart.GetComponentsInChildren<Vehicle>(true);
		if ( axComponents != null )
		{
			for ( int i=0;i<axComponents.Length;i++ )
			{
				TSaveLoadManager.LoadedGameState.Register(axComponents[i]);
				// An AIVehicle on the same object takes its Vehicle's link id before it is
				// registered, so both carry the same id when registered.
				AIVehicle xAIVehicle = axComponents[i].GetComponent<AIVehicle>();
				if ( xAIVehicle != null )
				{
					xAIVehicle.m_xLinkId.m_sId = axComponents[i].m_xLinkId.m_sId;
					TSaveLoadManager.LoadedGameState.Register(xAIVehicle);
				}
			}
		}

		Plane[] axPlanes = HideOnStart.GetComponentsInChildren<Plane>(true);
		if ( axPlanes != null )
		{
			for ( int i=0;i<axPlanes.Length;i++ )
			{
				TSaveLoadManager.LoadedGameState.Register(axPlanes[i]);
				AIVehicle xAIVehicle = axPlanes[i].GetComponent<AIVehicle>();
				if ( xAIVehicle != null )
				{
					xAIVehicle.m_xLinkId.m_sId = axPlanes[i].m_xLinkId.m_sId;
					TSaveLoadManager.LoadedGameState.Register(xAIVehicle);
				}
			}
		}

		// Action areas under both the tasks and gates roots are registered, along with the sky
		// bridges under the gates root.
		ActionArea[] axActionAreas = tasksActionAreas.GetComponentsInChildren<ActionArea>(true);
		if ( axActionAreas != null )
		{
			for ( int i=0;i<axActionAreas.Length;i++ )
			{
				TSaveLoadManager.LoadedGameState.Register(axActionAreas[i]);
			}
		}

		axActionAreas = gatesActionAreas.GetComponentsInChildren<ActionArea>(true);
		if ( axActionAreas != null )
		{
			for ( int i=0;i<axActionAreas.Length;i++ )
			{
				TSaveLoadManager.LoadedGameState.Register(axActionAreas[i]);
			}
		}

		SkyBridge[] axSkyBridges = gatesActionAreas.GetComponentsInChildren<SkyBridge>(true);
		if ( axSkyBridges != null )
		{
			for ( int i=0;i<axSkyBridges.Length;i++ )
			{
				TSaveLoadManager.LoadedGameState.Register(axSkyBridges[i]);
			}
		}

		MainGameData mainGameData;
		bool hasMainGameData = false;
		// Main game data is loaded here, before the other data, but its links are resolved only
		// further down, after the vehicles and sky bridges it refers to have been loaded.
		if ( TSaveLoadManager.LoadedGameState.TryGetMainGameData(out mainGameData) ) {
			hasMainGameData = true;
			LoadData(mainGameData);
			showFlightsSetup = mainGameData.flightSetupUIShowing;
		}

		// Day, level and money come from the loaded Game. The day's flight and task counts start
		// at zero, and FinishLoadGameStartup sets real ones when it skips flights setup.
		Statistics.SetDay(Game.day);
		Statistics.SetLevel(Game.Level);
		Statistics.SetMoney(Game.Money);
		Statistics.SetDayFlightCount(0, 0);

		// Loading runs in two phases: each Load call rebuilds one kind of object from save data,
		// and the matching Link calls further down connect references between them. A link
		// therefore runs only after everything it may point at exists.
		TSaveLoadManager.LoadedGameState.LoadActionAreas();
		TSaveLoadManager.LoadedGameState.LoadAirstripParts();
		TSaveLoadManager.LoadedGameState.LoadTaskWorkCallbacks();
		TSaveLoadManager.LoadedGameState.LoadSkyBridges();
		TSaveLoadManager.LoadedGameState.LoadParking();
		TSaveLoadManager.LoadedGameState.LoadParkingSpaces();
		TSaveLoadManager.LoadedGameState.LoadAirportGates();
		TSaveLoadManager.LoadedGameState.LoadServices();
		TSaveLoadManager.LoadedGameState.LoadGasStations();
		TSaveLoadManager.LoadedGameState.LoadPersonnel();
		
		// Personnel are loaded before the personnel manager reads its own data, and the same order
		// is kept for vehicles and the vehicle manager below.
		PersonnelManagerData personnelManagerData;
		if ( TSaveLoadManager.LoadedGameState.TryGetPersonnelManagerData(out personnelManagerData) ) {
			PersonnelManager.me.LoadData(personnelManagerData);
			PersonnelManager.me.LinkData(gameState: TSaveLoadManager.LoadedGameState, personnelManagerData: personnelManagerData);
		}
		FormManager.me.formMainGameStatus.Show();

		TSaveLoadManager.LoadedGameState.LoadVehicles();
		VehicleManagerData vehicleManagerData;
		if ( TSaveLoadManager.LoadedGameState.TryGetVehicleManagerData(out vehicleManagerData) ) {
			VehicleManager.me.LoadData(vehicleManagerData);
			VehicleManager.me.LinkData(gameState: TSaveLoadManager.LoadedGameState, vehicleManagerData: vehicleManagerData);
		}

		// Each AI company looks up its save record by its own link id; a missing record is logged
		// as an error and that company is left without loaded data.
		for ( int i=0;i<this.AICompany.Length;i++ )
		{
			AICompany xAICompany = this.AICompany[i];
			AICompanyData aiCompanyData;
			if ( TSaveLoadManager.LoadedGameState.TryGetAICompany(xAICompany.m_xLinkId.m_sId, out aiCompanyData) ) {
				xAICompany.LoadData(aiCompanyData);
				xAICompany.LinkData(TSaveLoadManager.LoadedGameState, aiCompanyData);
			} else {
				Debug.LogError("Could not find save data for AICompany [" + xAICompany.m_xLinkId.m_sId + "]",xAICompany);
			}
		}

		// MainGame's own links, the last vehicle and last jet bridge, are resolved only after
		// vehicles have been loaded.
		if ( hasMainGameData ) {
			LinkData(gameState: TSaveLoadManager.LoadedGameState, mainGameData: mainGameData);
		}

		// Planes and flights load after the managers above; every Link call that follows runs
		// after all loading is complete.
		TSaveLoadManager.LoadedGameState.LoadPlanes();
		TSaveLoadManager.LoadedGameState.LoadFlights();

		TSaveLoadManager.LoadedGameState.LinkPersonnel();
		TSaveLoadManager.LoadedGameState.LinkVehicles();
		TSaveLoadManager.LoadedGameState.LinkPlanes();
		TSaveLoadManager.LoadedGameState.LinkFlights();

		// The flight manager is loaded and linked after the flights themselves have been linked.
		FlightManagerData flightManagerData;
		if ( TSaveLoadManager.LoadedGameState.TryGetFlightManagerData(out flightManagerData) ) {
			FlightManager.me.LoadData(flightManagerData);
			FlightManager.me.LinkData(TSaveLoadManager.LoadedGameState, flightManagerData);
		}

		TSaveLoadManager.LoadedGameState.LinkSkyBridges();
		TSaveLoadManager.LoadedGameState.LinkParkingSpaces();
		TSaveLoadManager.LoadedGameState.LinkAirportGates();
		TSaveLoadManager.LoadedGameState.LinkServices();
		TSaveLoadManager.LoadedGameState.LinkGasStations();
		TSaveLoadManager.LoadedGameState.LinkActionAreas();
		TSaveLoadManager.LoadedGameState.LinkAirstripParts();
		TSaveLoadManager.LoadedGameState.LinkTaskWorkCallbacks();
		
		TSaveLoadManager.CurrentGameState.CopyFrom(TSaveLoadManager.LoadedGameState,true);

		MainMusic.StartGameMusic();

        // As in StartNewGame, the UI, camera and tutorial setup runs on a later frame.
        DelayUpdateFrame(() => {
			
			gameFadein.fadeinAllowed = true;

			FormManager.me.formFlightList.RecreateAdapter();

			MainGame.me.ActivateHomeCamera();
			// Service opens only from level 3 on.
			Service.Enable(Game.Level >= 3);
			DisableDrive();

			// Both handlers are registered before the saved tutorial state is applied, and either
			// one finishes startup with flights setup shown.
			TutorialManager.GetTutorial<WelcomeTutorial>().onWelcomeTutorialComplete += () => {
				FinishLoadGameStartup(true);
			};

			TutorialManager.GetTutorial<GameGoalsTutorial>().onShowFlightList += () => {
				FinishLoadGameStartup(true);
			};

			TutorialManagerData tutorialManagerData;
			if ( TSaveLoadManager.LoadedGameState.TryGetTutorialManagerData(out tutorialManagerData) ) {
				TutorialManager.Instance.LoadData(tutorialManagerData);
				TutorialManager.Instance.LinkData(TSaveLoadManager.LoadedGameState, tutorialManagerData);
			}

			// The gas-station button is usable when tutorials are off or the controls tutorial has
			// completed.
			FormManager.me.formAdministration.m_xBtnGasStation.interactable = !TutorialManager.TutorialsActive || TutorialManager.TutorialComplete<ControlsTutorial>();
			
			// If neither the welcome tutorial nor the goals tutorial is running after the saved
			// state is applied, startup finishes now using the saved showFlightsSetup; otherwise
			// one of the handlers above finishes it later.
			if (!TutorialManager.IsTutorialActive<WelcomeTutorial>() && !TutorialManager.IsTutorialActive<GameGoalsTutorial>())
			{
				FinishLoadGameStartup(showFlightsSetup);
			}

			// With the tasks tutorial running, the list and property forms are closed and the
			// Tasks group is selected.
			if (TutorialManager.IsTutorialActive<TasksTutorial>())
			{
				FormManager.me.formList.Hide();
				FormManager.me.formVehicleProperties.Hide();
				FormManager.me.formPersonnelProperties.Hide();
				FormManager.me.formAdministration.SelectGroup(EAdminGroup.Tasks);
			}
		});
    }

    /// <summary>
    /// Marks the game started and chooses the opening screen: either the flights setup form, or the
    /// HQ group with the day's statistics filled from the current user flights.
    /// </summary>
    private void FinishLoadGameStartup(bool showFlightsSetup)
	{
		gameStarted = true;

		//Show flights setup UI if needed, or otherwise show HQ page

		if (showFlightsSetup)
		{
			FormManager.me.formAdministration.SelectGroup(EAdminGroup.Tasks);
			FormManager.me.formFlightsSetup.Show();
		}
		else
		{
			FormManager.me.formAdministration.SelectGroup(EAdminGroup.HQ);

			// Counts user flights and all their tasks; e.g. two flights with 3 and 4 tasks give 2
			// flights and 7 tasks.
			int iFlightCount = FlightManager.me.m_axUserFlight.Count;
			int iTaskCount = 0;

			for ( int i=0;i<iFlightCount;i++ ) {
				TFlight iFlight = FlightManager.me.m_axUserFlight[i];
				iTaskCount += iFlight.m_axTask.Count;
			}

			Statistics.SetDayFlightCount(dayFlightCount: iFlightCount,dayTaskCount: iTaskCount);

			FormManager.me.formAdministration.IsActive = true;

			// enter *late* into pause so that gating vehicles get a single update, preventing it from "ticking" back
			Game.SetGameSpeed(EGameSpeed.Pause);
		}
	}
	//--------------------------------------------------------------------
	public void AddDay()
	{
		// Pauses and locks the UI before fading out; the day advances only after the fade-out
		// completes.
		Game.SetGameSpeed(EGameSpeed.Pause);

		for (int i = 0; i < uiCanvasGroups.Length; i++) { uiCanvasGroups[i].interactable = false; }
		FormManager.me.formAdministration.IsActive = false;

		// The listener is added before FadeOut is called, so it is in place when the fade
		// completes. It first removes all fade-out listeners, so it runs only once.
		gameFadein.onFadeoutComplete.AddListener( () => {

			gameFadein.onFadeoutComplete.RemoveAllListeners();

			// One frame after the fade-out, the tasks and personnel tutorials are force-completed,
			// the UI is unlocked, the home camera is shown, the day is advanced, flights setup is
			// opened and statistics are saved.
			DelayUpdateFrame(() => {
				TutorialManager.GetTutorial<TasksTutorial>().ForceCompletion();
				TutorialManager.GetTutorial<PersonnelTutorial>().ForceCompletion();

				for (int i = 0; i < uiCanvasGroups.Length; i++) { uiCanvasGroups[i].interactable = true; }

				FormManager.me.formListSelect.Hide();
				ActivateHomeCamera();
				Game.AddDay();
				FormManager.me.formAdministration.SelectGroup(EAdminGroup.Tasks);
				FormManager.me.formFlightsSetup.Show();

				Statistics.Save();

				// Administration is reactivated and the fade-in started one frame later still.
				DelayUpdateFrame(() => {
					FormManager.me.formAdministration.IsActive = true;
					gameFadein.FadeIn();
				});
			});
		});

		gameFadein.FadeOut();
	}

	//--------------------------------------------------------------------
	public void UpdateLevel()
	{
		// Enables each cached SceneLevel whose Level is at or below the game level and disables
		// the rest; at level 2, objects for levels 1 and 2 are on and those for level 3 are off.
		SceneLevel[] axComponents = m_axSceneLevel;
		foreach ( var xComponent in axComponents )
		{
			xComponent.SetEnabled( xComponent.Level <= Game.Level );
		}
	}

	public void CheckGameOver(bool forceCheck = false)
	{
		// Collects the user flights whose tasks are not all completed. Without forceCheck, an
		// empty list ends the check, so a day with no flights left is not judged.
		List<TFlight> uncompletedFlights = new List<TFlight>();
		for (int i = 0; i < FlightManager.me.m_axUserFlight.Count; i++)
		{
			if (!FlightManager.me.m_axUserFlight[i].m_bTasksCompleted)
			{
				uncompletedFlights.Add(FlightManager.me.m_axUserFlight[i]);
			}
		}

		if (uncompletedFlights.Count == 0 && forceCheck == false)
		{
			Debug.Log("CheckGameOver: No flights left today, wait until tomorrow to check");
			return;
		}
		
		List<TPersonnel> ownedPersonnel = new List<TPersonnel>();
		// In each cheapest-cost tracker below, -1 means none found, and every later test requires
		// a value of at least 0 before comparing it with money.
		float personnelCheapestUnownedCost = -1;
		for (int i = 0; i < PersonnelManager.me.m_axPersonnel.Count; i++)
		{
			TPersonnel personnel = PersonnelManager.me.m_axPersonnel[i];

			// Personnel whose status is not Unpaid count as owned; unpaid ones only supply the
			// cheapest salary that could be paid off.
			if (personnel.m_eWorkStatus != EPersonnelWorkStatus.Unpaid)
			{
				ownedPersonnel.Add(personnel);
			}
			else if (personnelCheapestUnownedCost < 0 || personnel.m_fMonthlyCost < personnelCheapestUnownedCost)
			{
				personnelCheapestUnownedCost = personnel.m_fMonthlyCost;
			}
		}

		// Cheapest monthly cost among personnel available for hire.
		float personnelCheapestAvailableCost = -1;
		for (int i = 0; i < PersonnelManager.me.m_axAvailable.Count; i++)
		{
			if (personnelCheapestAvailableCost < 0 || PersonnelManager.me.m_axAvailable[i].m_fMonthlyCost < personnelCheapestAvailableCost)
			{
				personnelCheapestAvailableCost = PersonnelManager.me.m_axAvailable[i].m_fMonthlyCost;
			}
		}
		
		List<TVehicle> ownedVehicles = new List<TVehicle>();
		List<TVehicle> rentedVehicles = new List<TVehicle>();
		float vehicleCheapestRentDueCost = -1;
		for (int i = 0; i < VehicleManager.me.m_axVehicle.Count; i++)
		{
			TVehicle vehicle = VehicleManager.me.m_axVehicle[i];

			// Rented vehicles with rent due are left out of the usable list and only supply the
			// cheapest overdue rent. All other rented vehicles count as usable, and non-rented
			// ones count as owned.
			if (vehicle.m_bRented)
			{
				if (vehicle.m_eStatus != EVehicleStatus.RentDue)
				{
					rentedVehicles.Add(vehicle);
				}
				else if (vehicleCheapestRentDueCost < 0 || vehicle.m_fRentPrice < vehicleCheapestRentDueCost)
				{
					vehicleCheapestRentDueCost = vehicle.m_fRentPrice;
				}
			}
			else
			{
				ownedVehicles.Add(vehicle);
			}
		}

		// Cheapest purchase price and cheapest rent price among vehicles on offer, tracked
		// separately because they may come from different vehicles.
		float vehicleCheapestPurchaseCost = -1;
		float vehicleCheapestRentCost = -1;
		for (int i = 0; i < VehicleManager.me.m_axAvailable.Count; i++)
		{
			if (vehicleCheapestPurchaseCost < 0 || VehicleManager.me.m_axAvailable[i].m_fPrice < vehicleCheapestPurchaseCost)
			{
				vehicleCheapestPurchaseCost = VehicleManager.me.m_axAvailable[i].m_fPrice;
			}
			if (vehicleCheapestRentCost < 0 || VehicleManager.me.m_axAvailable[i].m_fRentPrice < vehicleCheapestRentCost)
			{
				vehicleCheapestRentCost = VehicleManager.me.m_axAvailable[i].m_fRentPrice;
			}
		}

		// Any spending the player can afford avoids game over, checked in this order: overdue
		// rent, buying, renting, unpaid salary, hiring. E.g. with 500 money, a cheapest rent due
		// of 800 and a cheapest purchase of 450, the purchase check returns.
		if (vehicleCheapestRentDueCost >= 0 && Game.Money >= vehicleCheapestRentDueCost)
		{
			Debug.Log("CheckGameOver: Can afford to pay at least one vehicle's overdue rent");
			return;
		}

		if (vehicleCheapestPurchaseCost >= 0 && Game.Money >= vehicleCheapestPurchaseCost)
		{
			Debug.Log("CheckGameOver: Can purchase at least one new vehicle");
			return;
		}

		if (vehicleCheapestRentCost >= 0 && Game.Money >= vehicleCheapestRentCost)
		{
			Debug.Log("CheckGameOver: Can rent at least one new vehicle");
			return;
		}

		if (personnelCheapestUnownedCost >= 0 && Game.Money >= personnelCheapestUnownedCost)
		{
			Debug.Log("CheckGameOver: Can pay at least one worker's unpaid salary");
			return;
		}

		if (personnelCheapestAvailableCost >= 0 && Game.Money >= personnelCheapestAvailableCost)
		{
			Debug.Log("CheckGameOver: Can afford to hire at least one worker");
			return;
		}

		// Owning any vehicle also avoids game over, as the log text says it could be sold.
		if ( ownedVehicles.Count > 0 ) {
			Debug.Log("CheckGameOver: Own at least one vehicle that can be sold");
			return;
		}

		// A vehicle counts as accessible when the player or any owned personnel meets its
		// requirements.
		List<TVehicle> accessibleVehicles = new List<TVehicle>();
		for (int i = 0; i < ownedVehicles.Count; i++)
		{
			TVehicle ownedVehicle = ownedVehicles[i];

			if (ownedVehicle.m_xVehicle.Requirements.Check(PersonnelManager.me.m_xPlayer))
			{
				accessibleVehicles.Add(ownedVehicle);
			}
			else
			{
				for (int j = 0; j < ownedPersonnel.Count; j++)
				{
					if (ownedVehicle.m_xVehicle.Requirements.Check(ownedPersonnel[j]))
					{
						accessibleVehicles.Add(ownedVehicle);
						break;
					}
				}
			}
		}
		for (int i = 0; i < rentedVehicles.Count; i++)
		{
			TVehicle rentedVehicle = rentedVehicles[i];

			if (rentedVehicle.m_xVehicle.Requirements.Check(PersonnelManager.me.m_xPlayer))
			{
				accessibleVehicles.Add(rentedVehicle);
			}
			else
			{
				for (int j = 0; j < ownedPersonnel.Count; j++)
				{
					if (rentedVehicle.m_xVehicle.Requirements.Check(ownedPersonnel[j]))
					{
						accessibleVehicles.Add(rentedVehicle);
						break;
					}
				}
			}
		}

		// Reaching here with no uncompleted flights means forceCheck was set; then a single
		// accessible vehicle is enough to continue.
		if (uncompletedFlights.Count == 0)
		{
			if (accessibleVehicles.Count > 0)
			{
				Debug.Log("CheckGameOver: No flights available, but at least one vehicle available to drive");
				return;
			}
		}
		else
		{
			// With flights left, an open task the player can afford avoids game over, as does one
			// whose area task type matches an accessible vehicle's type; completed tasks are
			// skipped.
			for (int i = 0; i < uncompletedFlights.Count; i++)
			{
				TFlight flight = uncompletedFlights[i];

				for (int j = 0; j < flight.m_axTask.Count; j++)
				{
					TFlightTask task = flight.m_axTask[j];
					
					if (task.m_bCompleted)
					{
						continue;
					}

					if (Game.Money >= task.m_iCost)
					{
						Debug.Log("CheckGameOver: Can buy at least one one flight task");
						return;
					}
					
					for (int k = 0; k < accessibleVehicles.Count; k++)
					{
						TVehicle accessibleVehicle = accessibleVehicles[k];
						if (accessibleVehicle.TaskType == task.m_xArea.Task)
						{
							Debug.Log("CheckGameOver: Can assign a drivable vehicle to at least one open task");
							return;
						}
					}
				}
			}
		}

		// gameOver is set at once, so Update stops taking speed and day input, and the dialog
		// itself is shown a frame later.
		Debug.Log("CheckGameOver: Nothing available to do, it's game over");
		gameOver = true;
		DelayUpdateFrame(() => {
			ExecuteGameOver();
		});
	}

	/// <summary>
	/// Pauses the game and shows a game-over dialog whose answer unloads the main scene through
	/// MainGameMenu when one exists. Update also calls it on Ctrl+F6 in cheat builds.
	/// </summary>
	private void ExecuteGameOver()
	{
		gameOver = true;
		Game.SetGameSpeed(EGameSpeed.Pause);

		EventQueryResult eventQueryResult = delegate(bool bOk)
		{
			if (MainGameMenu.me != null) {
				MainGameMenu.me.UnloadMainScene();
			}
		};

		FormManager.me.formQuery.Show(LocalizationManager.L("Game Over"), LocalizationManager.L("GameOverDescription"), LocalizationManager.L("OK"), null, eventQueryResult, false, true);
	}

	//--------------------------------------------------------------------
	public ParkingSpace FindParkingSpace(EVehicleSize eSize,EParkingUsage eUsage)
	{
		// The first pass returns the first free space of exactly the requested size in an enabled
		// parking of the requested usage. The second pass returns the first free space that
		// compares larger. Null when neither finds one, and the order of m_axParking decides which
		// space wins.
		foreach ( var xParking in m_axParking )
		{
			if ( !xParking.Enable ) { continue; }
			if ( xParking.Usage != eUsage ) { continue; }
			foreach ( var xParkingSpace in xParking.m_axParkingSpace )
			{
				if ( !xParkingSpace.isFree() ) { continue; }
				if ( xParkingSpace.Size != eSize ) { continue; }
				return xParkingSpace;
			}
		}
		foreach ( var xParking in m_axParking )
		{
			if ( !xParking.Enable ) { continue; }
			if ( xParking.Usage != eUsage ) { continue; }
			foreach ( var xParkingSpace in xParking.m_axParkingSpace )
			{
				if ( !xParkingSpace.isFree() ) { continue; }
				// Skipping Size <= eSize lets only larger sizes through, so a request can be
				// served by a bigger space but never by a smaller one.
				if ( xParkingSpace.Size <= eSize ) { continue; }
				return xParkingSpace;
			}
		}
		return null;
	}
	//--------------------------------------------------------------------
	public ParkingSpace FindAnyParkingSpace(EVehicleSize eSize,EParkingUsage eUsage)
	{
		// Same two passes as FindParkingSpace, but without checking isFree, so the returned space
		// may already be taken.
		foreach ( var xParking in m_axParking )
		{
			if ( !xParking.Enable ) { continue; }
			if ( xParking.Usage != eUsage ) { continue; }
			foreach ( var xParkingSpace in xParking.m_axParkingSpace )
			{
				if ( xParkingSpace.Size != eSize ) { continue; }
				return xParkingSpace;
			}
		}
		foreach ( var xParking in m_axParking )
		{
			if ( !xParking.Enable ) { continue; }
			if ( xParking.Usage != eUsage ) { continue; }
			foreach ( var xParkingSpace in xParking.m_axParkingSpace )
			{
				if ( xParkingSpace.Size <= eSize ) { continue; }
				return xParkingSpace;
			}
		}
		return null;
	}
	//--------------------------------------------------------------------
	public TVehicle VehicleFind(Vector3 vPos,ETaskType eType)
	{
		// Picks the AI company nearest to vPos by straight-line distance, skipping those whose
		// IsAIReturn is true, and asks it to create a vehicle of the task type. fFocus of -1 marks
		// no candidate yet, and the result is null when no company qualifies.
		AICompany xFocus = null;
		float fFocus = -1.0f;
        foreach (AICompany i in AICompany)
        {
            if (i.IsAIReturn())
                continue;

            float fRange = (vPos - i.transform.position).magnitude;
			if ( fFocus == -1 || fRange < fFocus ) {
				fFocus = fRange;
				xFocus = i;
			}
		}
		if ( xFocus == null ) { return null; }
		return xFocus.CreateVehicleType(eType);
	}
	//--------------------------------------------------------------------
	static private int m_iLayerMask = -9999;
	static public Vector3 PutOnGround(Vector3 vPos,bool useQuickYHack = false)
	{
		// With useQuickYHack the height is set to 0 and no raycast is made.
		if(useQuickYHack)
		{
			vPos.y = 0;
			return vPos;
		}

		// The Ground mask is looked up once; the negative start value marks it as not yet fetched.
		if ( m_iLayerMask < 0 )
		{
			m_iLayerMask = LayerMask.GetMask(new string[]{"Ground"});
		}
		
		RaycastHit hit;
		Ray xRay = new Ray(vPos + Vector3.up,-Vector3.up);
		// The ray starts one unit above vPos and runs 10 units down, so ground from 1 above to 9
		// below is found; e.g. vPos.y of 5 with ground at 0 returns the hit at height 0. On a miss
		// vPos comes back unchanged.
		if ( Physics.Raycast(xRay,out hit,10.0f,m_iLayerMask) )
		{
			return hit.point;
		}
		else
		{
			return vPos;
		}
	}
	//--------------------------------------------------------------------
	public void DelayUpdateFrame(System.Action xAction,int iFrameDelay = 1)
	{
		// Queued actions are driven from Update, which removes an entry once its Execute returns
		// true. Actions queued while Update walks the list are appended and reached in the same
		// walk.
		m_axDelayUpdate.Add(new TFrameDelay(xAction,iFrameDelay));
	}
	//--------------------------------------------------------------------
	public void DelayUpdateTime(System.Action xAction,float fTimeDelay = 1.0f)
	{
		// Time-based counterpart, drained by the same Update loop.
		m_axDelayUpdate.Add(new TTimeDelay(xAction,fTimeDelay));
	}
	//--------------------------------------------------------------------
	void Initialize()
	{
		// Runs once, from the first Update, calling PostStart on each InitializeOrder component in
		// array order.
		if ( m_bInitialized ) { return; }
		m_bInitialized = true;

		foreach ( Initialize xComponent in InitializeOrder )
		{
			xComponent.PostStart();
		}
	}
	//--------------------------------------------------------------------
	public void ActivateCamera(CameraSpot xCamera,ECameraMode eMode = ECameraMode.Normal)
	{
		// Activating the spot that is already active only changes its mode. Passing null clears
		// the active spot without activating anything.
		if ( m_xActiveCamera == xCamera )
		{
			if ( m_xActiveCamera != null )
			{
				m_xActiveCamera.SetMode(eMode);
			}
			return;
		}

		if ( m_xActiveCamera != null )
		{
		}

		m_xActiveCamera = xCamera;
		if ( m_xActiveCamera != null )
		{
			m_xActiveCamera.Activate(Main.me.GameCamera);
			m_xActiveCamera.SetMode(eMode);
		}
	}
	//--------------------------------------------------------------------
	public void ActivateVehicleCamera(Vehicle xVehicle, ECameraMode eMode)
	{
		// Aims the vehicle camera at the vehicle's CamLookAtTarget child; cameraModeDirty is
		// raised only when that target differs from the previous one.
		Transform xLastTarget = VehicleCamera.TransformTarget;
		VehicleCamera.TransformTarget = xVehicle.transform.FindDeepChild("CamLookAtTarget");
		VehicleCamera.LastVehicle = xVehicle;
		if ( xLastTarget != VehicleCamera.TransformTarget )
		{
			VehicleCamera.cameraModeDirty = true;
		}
		ActivateCamera(VehicleCamera.m_xCamera,eMode);
	}
	//--------------------------------------------------------------------
	public void ActivateBestVehicleCamera(TVehicle xVehicle, ECameraMode eMode)
	{
		MainGame.me.ActivateVehicleCamera(xVehicle.m_xVehicle, eMode);
	}
	
	//--------------------------------------------------------------------
	public void ActivateHomeCamera(Transform xFocus = null)
	{
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();
		Home.Activate(xFocus);
	}
	//--------------------------------------------------------------------
	public void ActivateParkingCamera(Transform xFocus = null, bool bHideForms = true)
	{
		if(bHideForms)
		{
			FormManager.me.formList.Hide();
			FormManager.me.formVehicleProperties.Hide();
			FormManager.me.formPersonnelProperties.Hide();
		}
		
		Parking.Activate(xFocus);
	}
	//--------------------------------------------------------------------
	public void ActivateGasStationCamera(Transform xFocus = null)
	{
		FormManager.me.formList.Hide();
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();

		// The form opens only when the GasStation building also carries a GasStation component;
		// the camera is activated either way.
		GasStation xStation = GasStation.GetComponent<GasStation>();
		if ( xStation != null )
		{
			FormManager.me.formGasStation.Show(xStation.m_xGameGasStation);
		}

		GasStation.Activate(xFocus);
	}
	//--------------------------------------------------------------------
	public void ActivateServiceCamera(Transform xFocus = null)
	{
		// Nothing happens when no Service is assigned.
		if ( Service == null ) { return; }
		FormManager.me.formList.Hide();
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();

		Service xService = Service.GetComponent<Service>();
		if ( xService != null )
		{
			FormManager.me.formService.Show(xService.m_xGameService);
		}
		Service.Activate(xFocus);
	}
	//--------------------------------------------------------------------
	public void ActivateGateCamera(TFlight xFlight,Transform xFocus = null)
	{
		if ( Service == null ) { return; }
		FormManager.me.formList.Hide();
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();
		FormManager.me.formGate.Show(xFlight);
		xFlight.m_xGateSetup.m_xGate.Activate(xFocus);
	}
	//--------------------------------------------------------------------
	public bool m_bWaitUntilNextTask = false;
	//--------------------------------------------------------------------
	public bool WaitUntilNextTask()
	{
		// Starts fast-forwarding to the next task. It is refused when already waiting, when every
		// user flight has completed its tasks, or when a user task is already active. On success
		// the speed is set to Normal, and Update steps time in chunks until a task becomes active.
		if ( m_bWaitUntilNextTask ) { return false; }
		bool bUncomplete = false;
		foreach ( TFlight xFlight in FlightManager.me.m_axUserFlight )
		{
			if ( xFlight.m_bTasksCompleted ) { continue; }
			bUncomplete = true;
			break;
		}
		if ( !bUncomplete ) { return false; }
		if ( FlightManager.me.m_iUserActiveTask > 0 ) { return false; }
		Game.SetGameSpeed(EGameSpeed.Normal);
		this.m_bWaitUntilNextTask = true;
		return true;
	}
	//--------------------------------------------------------------------
	public void StopWaitUntilNextTask()
	{
		// Acts only while waiting, and returns the game to pause.
		if ( !m_bWaitUntilNextTask ) { return; }
		this.m_bWaitUntilNextTask = false;
		Game.SetGameSpeed(EGameSpeed.Pause);
	}
	//--------------------------------------------------------------------
	public void Select(EAdminGroup eSelect)
	{
		// Forwards to the administration form's click handlers; values without a case do nothing.
		switch ( eSelect )
		{
			case EAdminGroup.HQ			: FormManager.me.formAdministration.OnHomeClick(); break;
			case EAdminGroup.Driving	: FormManager.me.formAdministration.OnDrivingClick(); break;
			case EAdminGroup.Tasks		: FormManager.me.formAdministration.OnTaskClicks(); break;
			case EAdminGroup.Service	: FormManager.me.formAdministration.OnServiceClick(); break;
			case EAdminGroup.GasStation	: FormManager.me.formAdministration.OnGasStationClick(); break;
		}
	}
	//--------------------------------------------------------------------
	public void ActivateHome(TVehicle xVehicle)
	{
		if ( xVehicle == null ) {
			ActivateHomeCamera();
		} else {
			ActivateHomeCamera(xVehicle.m_xVehicle.transform);
		}
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.HQ);
	}
	public void ActivateVehicle(TVehicle xVehicle, bool bOperateOnly = false)
	{
		// When the player lacks the vehicle's requirements, a message lists the needed levels and
		// nothing else happens. With both levels set, it reads the driver part, a comma, then the
		// engineer part.
		if ( !xVehicle.m_xVehicle.Requirements.Check( PersonnelManager.me.m_xPlayer ) ) {
			string driverLevel = string.Empty;
			string engineerLevel = string.Empty;

			if(xVehicle.m_xVehicle.Requirements.PersonnelHeavyDriver > 0)
			{
				driverLevel = LocalizationManager.L("TruckDriverLevelReadout", xVehicle.m_xVehicle.Requirements.PersonnelHeavyDriver.ToString());
			}

			if(xVehicle.m_xVehicle.Requirements.PersonnelEngineer > 0)
			{
				if (!string.IsNullOrEmpty(driverLevel)) { driverLevel += ", "; }
				engineerLevel = LocalizationManager.L("EngineerLevelReadout", xVehicle.m_xVehicle.Requirements.PersonnelEngineer.ToString());
			}

			FormManager.me.formQuery.Show( LocalizationManager.L( xVehicle.TaskType ) + " " + xVehicle.m_sLicensePlate.Trim(), LocalizationManager.L( "NotMeetRequirementsVehicle", 
				driverLevel + engineerLevel ), LocalizationManager.L( "ok" ), null, delegate( bool ok ) { }, false, false );
			return;
		}
		// Otherwise the player takes the driving station, the vehicle becomes the last vehicle for
		// ActivateLastVehicle, any jet bridge is forgotten and the vehicle starts.
		PersonnelManager.me.m_xPlayer.AssignStation(EStation.Driving,null);
		m_xLastVehicle = xVehicle;
		m_xLastJetBridge = null;
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.Driving);
		GameBuilding.Deactivate();
		FormManager.me.formList.Hide();
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();
		FormManager.me.formAdministration.m_xBtnDrive.interactable = true;
		xVehicle.m_xVehicle.StartVehicle( bOperateOnly );
	}

	//--------------------------------------------------------------------
	public void ActivateGate(AirportGate xGate, TVehicle xVehicle, TFlight xFlight = null)
	{
		FormManager.me.formList.Hide();
		FormManager.me.formVehicleProperties.Hide();
		FormManager.me.formPersonnelProperties.Hide();
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.Tasks);

		if ( xFlight != null ) {
			FormManager.me.formGate.Show(xFlight);
		}

		if (xGate != null)
		{
			// The gate focuses on the vehicle when one is given.
			xGate.Activate((xVehicle != null) ? xVehicle.m_xVehicle.transform : null);
		}
	}
	//--------------------------------------------------------------------
	public void DisableDrive()
	{
		// Forgets the last vehicle and jet bridge and disables the Drive button, leaving
		// ActivateLastVehicle nothing to re-enter.
		m_xLastVehicle = null;
		m_xLastJetBridge = null;
		FormManager.me.formAdministration.m_xBtnDrive.interactable = false;
	}
	//--------------------------------------------------------------------
	public void DeactivateVehicle(bool bActivateHQ = false)
	{
		// Does nothing without an active vehicle; otherwise the player leaves the station, the
		// vehicle stops, the map hides and the active vehicle is cleared.
		if ( Vehicle.m_xActiveVehicle == null ) { return; }
		PersonnelManager.me.m_xPlayer.ReleaseStation();
		Vehicle.m_xActiveVehicle.StopVehicle();
		Map.Hide();
		Vehicle.m_xActiveVehicle = null;
		if ( bActivateHQ )
		{
			ActivateHome(null);
		}
	}
	//--------------------------------------------------------------------
	public void ActivateLastVehicle()
	{
		// A missing or deleted last vehicle falls back to restarting the last jet bridge, if there
		// is one. Otherwise the vehicle is re-entered, operate-only when ShouldOperate says so.
		if ( m_xLastVehicle == null || m_xLastVehicle.m_bDeleted )
		{
			if ( m_xLastJetBridge != null ) {
				m_xLastJetBridge.StartSkyBridge();
			}
		}
		else
		{
			ActivateVehicle(m_xLastVehicle, m_xLastVehicle != null && m_xLastVehicle.ShouldOperate());
		}
	}
	//--------------------------------------------------------------------
	public void ActivateService(TVehicle xVehicle = null)
	{
		// Does nothing while Service is disabled, e.g. before level 3 in a loaded game.
		if ( Service.m_bEnable == false ) { return; }
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.Service);
		if ( xVehicle == null )
		{
			ActivateServiceCamera();
		}
		else
		{
			ActivateServiceCamera(xVehicle.m_xVehicle.transform);
		}
	}
	//--------------------------------------------------------------------
	public void ActivateGasStation(TVehicle xVehicle = null)
	{
		FormManager.me.formAdministration.SelectGroup(EAdminGroup.GasStation);
		if ( xVehicle == null )
		{
			ActivateGasStationCamera();
		}
		else
		{
			ActivateGasStationCamera(xVehicle.m_xVehicle.transform);
		}
	}

	//--------------------------------------------------------------------
	// Use this for initialization
	void Start ()
	{
		// Registers with the save manager and caches the SceneLevel and Parking children that
		// UpdateLevel and the parking searches use.
		TSaveLoadManager.Register<MainGame>(this);

		ledger.SetGame(Game);
		m_axSceneLevel = GetComponentsInChildren<SceneLevel>();
		m_axParking = GetComponentsInChildren<Parking>();

		// Without MainGameMenu, the language falls back to English. With it, the game pauses if
		// the controller disconnect dialog is already up, and follows that dialog's show and hide
		// events, unsubscribed again in OnDestroy.
		if (MainGameMenu.me == null) {
			LocalizationManager.Update("English");
		} else {
			if (MainGameMenu.me.controllerDisconnectDialog.isShown()) {
				Game.PauseGameSpeed();
			}

			MainGameMenu.me.controllerDisconnectDialog.onShown += FormControllerDisconnect_OnShown;
			MainGameMenu.me.controllerDisconnectDialog.onHidden += FormControllerDisconnect_OnHidden;
		}


		if (HideOnStart != null)
		{
			// Start or load is queued four frames ahead, and HideOnStart is deactivated only after
			// it; without HideOnStart, neither runs.
			DelayUpdateFrame(() => {
				if ( TSaveLoadManager.HasLoadedGameState() ) {
					LoadGame();
				} else {
					StartNewGame();
				}

				HideOnStart.gameObject.SetActive(false);
			},4);
		}
	}

	private void OnDestroy()
	{
		if (MainGameMenu.me != null) {
			MainGameMenu.me.controllerDisconnectDialog.onShown -= FormControllerDisconnect_OnShown;
			MainGameMenu.me.controllerDisconnectDialog.onHidden -= FormControllerDisconnect_OnHidden;
		}
	}

	//--------------------------------------------------------------------
	// Update is called once per frame
	void Update ()
	{
		// Initialize is a no-op after the first frame.
		Initialize();

		if (Ralleno.Build.Utilities.isCheatBuild)
		{
			if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
				if (Input.GetKeyDown(KeyCode.F6)) {
					ExecuteGameOver();
				}
			}
		}

		if (MainGameMenu.me != null) {
			
			// A system pause request, or the Pause input while the disconnect dialog is hidden,
			// opens the main menu if it is not already visible, pausing time and locking the UI
			// groups. The request flag is cleared either way.
			if (MainGameMenu.me.requestSystemPause || (TInput.GetInputDown("Pause") && !MainGameMenu.me.controllerDisconnectDialog.isShown())) {

				MainGameMenu.me.requestSystemPause = false;
				
				if (!MainGameMenu.me.MainMenu.m_bVisible) {

					Game.PauseGameSpeed();

					for (int i = 0; i < uiCanvasGroups.Length; i++) { uiCanvasGroups[i].interactable = false; }
					FormManager.me.formAdministration.IsPaused = true;

					MainGameMenu.me.SetMainMenuControllerMapEnabled(true);
					MainGameMenu.me.ShowMainMenu();
				}
			}
		}

		if (TutorialManager.TutorialsActive) {
			// While the flights setup form is open, the goals tutorial is force-completed unless
			// it is the active one.
			if (FormManager.me.formFlightsSetup.isShown()) {
				if (!TutorialManager.IsTutorialActive<GameGoalsTutorial>()) {
					TutorialManager.GetTutorial<GameGoalsTutorial>().ForceCompletion();
				}
			}
		} 

		// Speed, pause, next-event and next-day inputs and the HQ and Tasks tutorials work only
		// when no menu or disconnect dialog covers the game, flights setup is closed, the player
		// is not driving, and the game has started and is not over. Each input also needs the
		// named tutorials to allow controls.
		if ((MainGameMenu.me == null || (!MainGameMenu.me.MainMenu.m_bVisible && !MainGameMenu.me.controllerDisconnectDialog.isShown())))
		{
			if (!FormManager.me.formFlightsSetup.isShown() && FormManager.me.formAdministration.SelectedGroup != EAdminGroup.Driving && gameStarted && !gameOver)
			{
				if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.HQ)
				{
					TutorialManager.StartTutorial<HQTutorial>();
					TutorialManager.StartTutorial<PersonnelTutorial>();
					TutorialManager.StartTutorial<VehicleTutorial>();
				}

				if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Tasks)
				{
					TutorialManager.StartTutorial<TasksTutorial>();
				}

				if (TInput.GetInputDown("GameSpeedUp") && TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() && (TutorialManager.GetTutorial<FlightCompleteTutorial>().ControlsEnabled()))
				{
					Game.SpeedUp();
				}

				if (TInput.GetInputDown("GameSpeedDown") && TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() && (TutorialManager.GetTutorial<FlightCompleteTutorial>().ControlsEnabled()))
				{
					Game.SlowDown();
				}

				if (TInput.GetInputDown("GamePause") && TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() && (TutorialManager.GetTutorial<FlightCompleteTutorial>().ControlsEnabled()))
				{
					Game.SetGameSpeed(EGameSpeed.Pause);
				}

				if (TInput.GetInputDown("GameNextEvent") && TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() && TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() && (TutorialManager.GetTutorial<FlightCompleteTutorial>().ControlsEnabled()))
				{
					WaitUntilNextTask();
				}

				if (TInput.GetInputDown("GameNextDay") && TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() && TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() && TutorialManager.GetTutorial<TasksTutorial>().NextDayControlEnabled() && (TutorialManager.GetTutorial<FlightCompleteTutorial>().ControlsEnabled()))
				{
					FormManager.me.formAdministration.OnAddDayClick(false);
				}
			}
		}
		
		if ( gameStarted ) {
			// Once the game has started with tutorials off, the gas-station button is switched
			// back on; a wait for the next task ends as soon as a user task becomes active.
			if ( !FormManager.me.formAdministration.m_xBtnGasStation.interactable && !TutorialManager.TutorialsActive ) {
				FormManager.me.formAdministration.m_xBtnGasStation.interactable = true;
			}
			if ( m_bWaitUntilNextTask ) {
				if ( FlightManager.me.m_iUserActiveTask > 0 ) {
					StopWaitUntilNextTask();
				}
			}
		}

		for ( int i=0;i<m_axDelayUpdate.Count;i++ )
		{
			// i-- after RemoveAt keeps the entry that slides into slot i from being skipped.
			if ( m_axDelayUpdate[i].Execute() ) { m_axDelayUpdate.RemoveAt(i--); continue; }
		}
		if ( gameStarted ) {
			if ( m_bWaitUntilNextTask ) {
				// While waiting for the next task, up to ten steps of 0.5 run per frame, stopping
				// early when a user task becomes active; e.g. a task that appears on the third
				// step stops the loop after 1.5 in total. Otherwise time moves by the frame's
				// deltaTime.
				for ( int i = 0; i < 10 && FlightManager.me.m_iUserActiveTask == 0; i++ ) {
					Game.Update(0.5f);
					FlightManager.me.UpdateFrame(); // manually do at small time chunks to allow FlightTasks to generate
				}
			} else {
				Game.Update(UnityEngine.Time.deltaTime);
			}
			// Comparing the previous and current hour makes each event fire only on the frame the
			// clock crosses it. Crossing 21 while still before GAME_END_HOUR pauses and shows the
			// end-day reminder: 20:59 to 21:00 triggers it, 21:00 to 21:01 does not. Crossing
			// GAME_END_HOUR starts AddDay.
			if (m_xPrevTime.Hour < 21 && Game.Time.Hour >= 21 && Game.Time.Hour < TGame.GAME_END_HOUR)
			{
				MainGame.me.Game.SetGameSpeed(EGameSpeed.Pause);

				EventQueryResult eventQueryResult = delegate(bool ok) {};
				FormManager.me.formQuery.Show(LocalizationManager.L("End day"), LocalizationManager.L("ReminderEndDay"), LocalizationManager.L("OK"), null, eventQueryResult, false, true);
			}
			if (m_xPrevTime.Hour < TGame.GAME_END_HOUR && Game.Time.Hour >= TGame.GAME_END_HOUR)
			{
				MainGame.me.AddDay();
			}

			// m_xPrevTime starts at DateTime.MinValue, so the first frame counts as coming from
			// hour 0.
			m_xPrevTime = Game.Time;
		}
		
	}

	private void FormControllerDisconnect_OnShown()
	{
		// Pauses while the controller disconnect dialog is shown.
		Game.PauseGameSpeed();
	}

	private void FormControllerDisconnect_OnHidden()
	{
		// Resumes only when the main menu is not visible, and re-enters the last vehicle if the
		// player was in the Driving group.
		if (MainGameMenu.me == null || !MainGameMenu.me.MainMenu.m_bVisible)
		{
			Game.ResumeGameSpeed();

			if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving)
			{
				ActivateLastVehicle();
			}
		}
	}

	//--------------------------------------------------------------------
    public void LoadData(MainGameData mainGameData) {
		// Restores the game state and ledger history; references to other objects are resolved
		// separately in LinkData.
		Game.LoadData(mainGameData.gameData);
		ledger.LoadData(mainGameData.financialHistory);
	}

    public void LinkData(TGameState gameState, MainGameData mainGameData) {
		// Fields are overwritten only when the saved guid resolves; otherwise the current last
		// vehicle or jet bridge stays as it is.
		Vehicle lastActiveVehicle = gameState.GetItemForGuid<Vehicle>(mainGameData.lastActiveVehicleGuid);
		if ( lastActiveVehicle != null ) {
			this.m_xLastVehicle = lastActiveVehicle.m_xGameVehicle;
		}

		SkyBridge lastActiveJetBridge = gameState.GetItemForGuid<SkyBridge>(mainGameData.lastActiveJetBridgeGuid);
		if ( lastActiveJetBridge != null ) {
			this.m_xLastJetBridge = lastActiveJetBridge;
		}
	}

	public MainGameData GetSaveData() {
		MainGameData mainGameData = new MainGameData();
		// Save format version 0. The guids stay unset when there is no last vehicle or jet bridge,
		// and flightSetupUIShowing tells LoadGame whether to reopen flights setup.
		mainGameData.version = 0;
		mainGameData.gameData = Game.GetSaveData();

		if ( m_xLastVehicle != null ) {
			mainGameData.lastActiveVehicleGuid = m_xLastVehicle.m_xVehicle.m_xLinkId.m_sId;
		}
		if ( m_xLastJetBridge != null ) {
			mainGameData.lastActiveJetBridgeGuid = m_xLastJetBridge.m_xLinkId.m_sId;
		}

		mainGameData.flightSetupUIShowing = FormManager.me.formFlightsSetup.isShown();
		
		mainGameData.financialHistory = ledger.GetSaveData();

		return mainGameData;
	}
}

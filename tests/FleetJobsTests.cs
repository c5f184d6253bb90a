/*
 * Checks the game's vehicle dealer and fleet, staff hiring, wages and skills, and the gas station,
 * service and gate upgrades end to end. Each test starts a fresh game through HQ or Fleet, which
 * build the world with World.NewGame, set the money to 100000 and click through the day's flight
 * setup to the HQ. Most tests then play as a user would: they click named buttons with Click, list
 * rows with ClickRow and form actions by tooltip with Act, and run a few frames after each so the
 * forms update before asserting on the models or on Boot.Screen's text. The last group calls the
 * managers' daily updates and pricing methods directly to pin their numbers down. Every helper
 * reads the engine's shared static state, so the tests depend on Boot running them one at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>Vehicles, personnel, gas station, service and upgrades (jobs J-33..J-56).</summary>
public class FleetJobsTests
{
	/// <summary>
	/// Expression-bodied, so each use reads the singletons anew and follows the fresh game each
	/// test boots rather than one cached at load.
	/// </summary>
	static FormManager Forms => FormManager.me;
	static VehicleManager Fleets => VehicleManager.me;
	static PersonnelManager Staffs => PersonnelManager.me;
	static TPersonnel Player => PersonnelManager.me.m_xPlayer;
	static TGame Game => MainGame.me.Game;
	static double Money => MainGame.me.Game.Money;

	// A new game (tutorials off) with money to spend (the start's scene holds none) and xBuild's
	// world, the flight setup accepted and the HQ open.
	static ConsoleHost HQ(System.Action xBuild = null)
	{
		// A missing builder becomes an empty action, so NewGame always gets one.
		ConsoleHost xHost = World.NewGame(xBuild ?? (() => { }));
		// Tests that check exact sums start from this figure, e.g. J55 expects 100000 - 10000
		// after one 10000 upgrade.
		Game.Money = 100000;
		AcceptDay(xHost);
		return xHost;
	}

	// With roads, vehicle templates (the bus with an engine upgrade) and spaces at home, for new
	// vehicles, at the gas station and at the service building.
	static ConsoleHost Fleet() => HQ(() =>
	{
		// The road runs along z = 30 from x = -100 to 100, so each row of spaces placed at z = 40
		// lies beside it.
		World.Roads(MainGame.me.RoadNavigation, false, new[] { new Vector3(-100, 0, 30), new Vector3(100, 0, 30) });
		// The lines below index Vehicles in the order these templates are made: index 0 gets the
		// lift and index 1 the Engine upgrade.
		foreach (ETaskType eTask in new[] { ETaskType.BaggageTransport, ETaskType.Bus, ETaskType.FuelTransport })
			World.VehicleTemplate(eTask);
		SkeletonModifier xLift = new GameObject("Lift").AddComponent<SkeletonModifier>();
		xLift.transform.SetParent(Fleets.Vehicles[0].transform);
		// J34 drives this lift through the "VehicleOperation0" axis.
		xLift.ActionInput = ESwitchActionInput.Operation0Vertical;
		VehicleUpgrade xUpgrade = new GameObject("Engine").AddComponent<VehicleUpgrade>();
		xUpgrade.transform.SetParent(Fleets.Vehicles[1].transform);
		// Level 1 costs 1000 and has UpgradeTime 2, which J45 expects as the money taken and the
		// timing test as a task of 3600 to 14400. Level 2 asks for engineer level 2.
		xUpgrade.Levels = new[] { new TVehicleUpgradeLevel { Price = 1000, UpgradeTime = 2 }, new TVehicleUpgradeLevel { EngineerLevel = 2 } };
		Parking xNew = new GameObject("NewVehicles").AddComponent<Parking>();
		xNew.transform.SetParent(MainGame.me.transform);
		xNew.Usage = EParkingUsage.NewVehicles;
		xNew.m_xLinkId.m_sId = xNew.name;
		// Four spaces each at x = -60, -20, 20 and 60: home, new vehicles, refuel and service, so
		// every building in these tests has free room.
		Spaces(MainGame.me.Parking.Parking, -60, EParkingSpaceFunction.Home);
		Spaces(xNew, -20, EParkingSpaceFunction.Home);
		Spaces(MainGame.me.GasStation.Parking, 20, EParkingSpaceFunction.Refuel);
		Spaces(MainGame.me.Service.Parking, 60, EParkingSpaceFunction.Service);
	});

	// Four spaces in a row along the road, parked in along +x (as the road runs).
	static void Spaces(Parking xParking, float fX, EParkingSpaceFunction eFunction)
	{
		// World.ParkingSpaces is asked for four spaces, placed from (fX, 0, 40).
		foreach (ParkingSpace xSpace in World.ParkingSpaces(xParking, new Vector3(fX, 0, 40), 4))
		{
			xSpace.Function = eFunction;
			// Facing +x lines each space up with the road, so vehicles can drive in along it.
			xSpace.transform.forward = Vector3.right;
		}
	}

	static void AcceptDay(ConsoleHost xHost)
	{
		// Every new day opens the flight setup (NextDay waits for it), so each day passes through
		// these three clicks before the HQ is reachable again.
		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		Click(xHost, "btnHome");
	}

	static void Click(ConsoleHost xHost, string sName)
	{
		// The message is the button's name, so a failed lookup says which one; the five frames let
		// the forms react before the next step.
		Assert.True(xHost.Click(sName), sName);
		xHost.Frames(5);
	}

	// The active list row whose text sField (a name or a licence plate) reads sText.
	static void ClickRow(ConsoleHost xHost, string sText, string sField = "textName")
	{
		// First throws when no row matches. Only active rows count, so rows of lists that are now
		// hidden are skipped, and both texts are trimmed, so padding in a row does not matter.
		Object.FindObjectsOfType<Button>().First(x => x.gameObject.activeInHierarchy && x.transform.FindDeepChild<TMP_Text>(sField) is TMP_Text xText
			&& xText.text.Trim() == sText.Trim()).onClick.Invoke();
		xHost.Frames(5);
	}

	// The active button under the form whose tooltip names the action (as the form set it).
	static void Act(ConsoleHost xHost, Component xForm, string sAction)
	{
		// Tooltips name the actions, so they are the only handle on these buttons; First throws
		// when the form lacks that action.
		Button xButton = xForm.GetComponentsInChildren<ToolTip>().First(x => x.Text == sAction).GetComponent<Button>();
		// onClick.Invoke runs its listeners even on a disabled button, so this assert is what
		// makes a greyed-out action fail the test.
		Assert.True(xButton.interactable, sAction);
		xButton.onClick.Invoke();
		xHost.Frames(5);
	}

	// An upgrade row's button, then Yes.
	static void Upgrade(ConsoleHost xHost, Component xForm, int iRow)
	{
		// Rows are named "Upgrade1", "Upgrade2", and so on; btnOK then confirms the purchase
		// dialog.
		Button xButton = xForm.transform.FindDeepChild("Upgrade" + iRow).FindDeepChild<Button>("btnUpgrade");
		Assert.True(xButton.gameObject.activeInHierarchy && xButton.interactable);
		xButton.onClick.Invoke();
		xHost.Frames(5);
		Click(xHost, "btnOK");
	}

	// The player ends the day (Next Day), then accepts the new day's flight setup.
	static void NextDay(ConsoleHost xHost)
	{
		// The day is read before the key press, so the wait ends on exactly the next day; 300
		// frames bound the wait.
		int iDay = Game.day;
		xHost.Execute("press GameNextDay");
		Boot.Until(xHost, () => Game.day == iDay + 1 && Forms.formFlightsSetup.isShown(), 300);
		AcceptDay(xHost);
	}

	// The clock at the top speed (GameSpeedUp five times) until the condition holds.
	static void Run(ConsoleHost xHost, System.Func<bool> fCondition)
	{
		// Five presses in a row, with no frames between them; up to 5000 frames then pass before
		// the condition must hold.
		for (int i = 0; i < 5; i++)
			xHost.Execute("press GameSpeedUp");
		Boot.Until(xHost, fCondition, 5000);
	}

	// The vehicle's panel, opened from its HQ list row.
	static FormVehicleProperties Open(ConsoleHost xHost, TVehicle xVehicle)
	{
		// The list buttons live on the HQ form, so a test that left it (e.g. through Drive) comes
		// home first.
		if (!Forms.formHQ.gameObject.activeSelf)
			Click(xHost, "btnHome");
		Click(xHost, xVehicle.m_bOwned ? "btnVehicles" : "btnAvailableVehicles");
		ClickRow(xHost, xVehicle.m_sLicensePlate, "textLicensePlate");
		Assert.Same(xVehicle, Forms.formVehicleProperties.m_xVehicle);
		return Forms.formVehicleProperties;
	}

	/// <summary>
	/// Throws when the dealer has no offer of that task type.
	/// </summary>
	static TVehicle Offer(ETaskType eTask) => Fleets.m_axAvailable.First(x => x.TaskType == eTask);

	/// <summary>
	/// The fleet's first vehicle; the return and rent-due tests treat it as rented.
	/// </summary>
	static TVehicle Rented => Fleets.m_axVehicle[0];

	// The vehicle moved from its space onto a free one of that building (as it drives in).
	static ParkingSpace ParkAt(TVehicle xVehicle, EParkingUsage eUsage)
	{
		// Unparked before the new space takes it, so the vehicle never holds two spaces.
		ParkingSpace xSpace = MainGame.me.FindParkingSpace(xVehicle.VehicleSize, eUsage);
		xVehicle.m_xParkingSpace.Unpark();
		xSpace.Park(xVehicle);
		return xSpace;
	}

	// Game level 3 (from the XP flights earn): the service building opens.
	static void Level3()
	{
		// Level 2 plus exactly the XP still missing for the next level, so the rise to 3 goes
		// through AddXP as flight XP would.
		Game.Level = 2;
		Game.AddXP(Game.NextLevelXP() - Game.XP);
		Assert.True(MainGame.me.Service.m_bEnable);
	}

	/// <summary>
	/// OrderBy is stable, so the candidate with the earliest date (the first listed among equal
	/// dates) is picked the same way on each call.
	/// </summary>
	static TPersonnel Candidate() => Staffs.m_axAvailable.OrderBy(x => x.m_xDate).First();

	// The candidate's panel from the HQ list, then its first or second action.
	static void CandidateAction(ConsoleHost xHost, TPersonnel xPersonnel, string sAction)
	{
		Click(xHost, "btnAvailablePersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Act(xHost, Forms.formPersonnelProperties, sAction);
	}

	// A candidate hired through the HQ list, working from the start date on.
	static TPersonnel HireWorking(ConsoleHost xHost)
	{
		TPersonnel xPersonnel = Candidate();
		CandidateAction(xHost, xPersonnel, "Hire");
		Click(xHost, "btnOK");
		// Runs at most 14 days; the assert after the loop fails the test when the start date lies
		// further out.
		for (int i = 0; i < 14 && xPersonnel.m_eMode != EPersonnelMode.Working; i++)
			NextDay(xHost);
		Assert.Equal(EPersonnelMode.Working, xPersonnel.m_eMode);
		return xPersonnel;
	}

	//---------------------------------------------------------- personnel and the HQ lists
	[Fact]
	public void J39_HQListsShowStaffCandidatesFleetAndDealer()
	{
		// Personnel holds only the player, so its footer reads 1. Opening the candidate list is
		// expected to close the player's panel that the row click opened. Sorting is checked only
		// by the sort label changing its text.
		ConsoleHost xHost = HQ();
		Click(xHost, "btnPersonnel");
		string sScreen = Boot.Screen(xHost);
		Assert.Contains("textTitle: Personnel", sScreen);
		Assert.Contains("textFooterCount: 1", sScreen);
		ClickRow(xHost, "Player");
		Assert.True(Forms.formPersonnelProperties.isShown());

		Click(xHost, "btnAvailablePersonnel");
		Assert.Contains("textFooterCount: " + Staffs.m_axAvailable.Count, Boot.Screen(xHost));
		Assert.False(Forms.formPersonnelProperties.isShown());
		TMP_Text xSort = Forms.formList.transform.FindDeepChild<TMP_Text>("textSortName");
		string sSort = xSort.text;
		Click(xHost, "btnSort");
		Assert.NotEqual(sSort, xSort.text);

		Click(xHost, "btnVehicles");
		Assert.Contains("textTitle: Vehicles", Boot.Screen(xHost));
		Click(xHost, "btnAvailableVehicles");
		Assert.Contains("textTitle: AvailableVehicles", Boot.Screen(xHost));
		// The admin bar's groups: the gas station replaces the HQ; the service waits for level 3.
		Click(xHost, "btnGasStation");
		Assert.True(Forms.formGasStation.m_bShown && Forms.formAdministration.SelectedGroup == EAdminGroup.GasStation);
		Assert.False(xHost.Click("btnService"));
	}

	/// <summary>
	/// Hiring only marks the candidate Hired. The confirm text joins function and name, and the
	/// panel then shows the start date.
	/// </summary>
	[Fact]
	public void J47_HireCandidate()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = Candidate();
		CandidateAction(xHost, xPersonnel, "Hire");
		Assert.Contains("textMessage: Hire " + xPersonnel.m_sFunction + " " + xPersonnel.m_sName + "?", Boot.Screen(xHost));
		Click(xHost, "btnOK");

		Assert.Equal(EPersonnelMode.Hired, xPersonnel.m_eMode);
		string sScreen = Boot.Screen(xHost);
		Assert.Contains("textTitle: Personnel Hired", sScreen);
		Assert.Contains("labelInfo3: Starts working on", sScreen);
	}

	/// <summary>
	/// Besides the footer, the Content buttons are counted, so each remaining candidate must still
	/// have exactly one row.
	/// </summary>
	[Fact]
	public void J48_RejectCandidate()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = Candidate();
		CandidateAction(xHost, xPersonnel, "Reject");

		Assert.DoesNotContain(xPersonnel, Staffs.m_axAvailable);
		Assert.False(Forms.formPersonnelProperties.isShown());
		Assert.Equal(Staffs.m_axAvailable.Count, Forms.formList.transform.FindDeepChild("Content").GetComponentsInChildren<Button>().Length);
		Assert.Contains("textFooterCount: " + Staffs.m_axAvailable.Count, Boot.Screen(xHost));
	}

	/// <summary>
	/// A firing sets m_xDate to the month's last day through DaysInMonth, e.g. day 30 in a 30-day
	/// month; days then run until the month changes, and the worker must then be gone from the
	/// staff list.
	/// </summary>
	[Fact]
	public void J49_FireStaffLeavesAtMonthEnd()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = HireWorking(xHost);
		Click(xHost, "btnPersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Act(xHost, Forms.formPersonnelProperties, "Fire");
		Click(xHost, "btnOK");

		System.DateTime xTime = Game.Time;
		Assert.True(xPersonnel.m_bFired);
		Assert.Equal(new System.DateTime(xTime.Year, xTime.Month, System.DateTime.DaysInMonth(xTime.Year, xTime.Month)), xPersonnel.m_xDate);
		Assert.Contains("textTitle: Personnel Fired", Boot.Screen(xHost));
		while (Game.Time.Month == xTime.Month)
			NextDay(xHost);
		Assert.DoesNotContain(xPersonnel, Staffs.m_axPersonnel);
	}

	/// <summary>
	/// GetLevelXP of the current level minus the XP held is the exact gap to the next level, so one
	/// level and one point are gained. Upgrade row 3 is expected to be the engineer skill.
	/// </summary>
	[Fact]
	public void J50_SkillUpgradeSpendsLevelPoint()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = HireWorking(xHost);
		xPersonnel.AddXP(TPersonnel.GetLevelXP(xPersonnel.m_iLevel) - xPersonnel.m_iXP);
		Assert.Equal(1, xPersonnel.m_iAvailableUpgrade);
		int iEngineer = xPersonnel.m_xEngineer.m_iLevel;
		Click(xHost, "btnPersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Upgrade(xHost, Forms.formPersonnelProperties, 3);

		Assert.Equal(iEngineer + 1, xPersonnel.m_xEngineer.m_iLevel);
		Assert.Equal(0, xPersonnel.m_iAvailableUpgrade);
	}

	/// <summary>
	/// One day's charge is expected to equal m_fMonthlyCost to three places, and the candidate pool
	/// to hold 16 to 40 people.
	/// </summary>
	[Fact]
	public void J52_DailyStaffSimulation()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = HireWorking(xHost);
		Assert.Contains(xPersonnel, Staffs.m_axPersonnel);
		Assert.InRange(Staffs.m_axAvailable.Count, 16, 40);
		double fMoney = Money;
		NextDay(xHost);
		Assert.Equal(fMoney - xPersonnel.m_fMonthlyCost, Money, 3);

		// Off time dated today sends the worker off sick or injured on the next day; with no money
		// the day after that, the worker turns Unpaid.
		xPersonnel.m_xNextOffTimeDate = Game.Time;
		NextDay(xHost);
		Assert.Contains(xPersonnel.m_eWorkStatus, new[] { EPersonnelWorkStatus.Sick, EPersonnelWorkStatus.Injured });
		Game.Money = 0;
		NextDay(xHost);
		Assert.Equal(EPersonnelWorkStatus.Unpaid, xPersonnel.m_eWorkStatus);
	}

	//---------------------------------------------------------- vehicles
	[Fact]
	public void J40_BuyVehicle()
	{
		// Buying takes the full price, makes the vehicle owned and not rented, parks it on a
		// NewVehicles space and shows its object.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Offer(ETaskType.Bus);
		double fMoney = Money;
		Act(xHost, Open(xHost, xVehicle), "Buy");
		Click(xHost, "btnOK");

		Assert.True(xVehicle.m_bOwned && !xVehicle.m_bRented);
		Assert.Contains(xVehicle, Fleets.m_axVehicle);
		Assert.Equal(fMoney - xVehicle.m_fPrice, Money, 3);
		Assert.Equal(EParkingUsage.NewVehicles, xVehicle.m_xParkingSpace.m_xParking.Usage);
		Assert.True(xVehicle.m_xVehicle.gameObject.activeInHierarchy);

		// The money is spent while the next offer is open: Buy warns and nothing is bought.
		TVehicle xNext = Offer(ETaskType.Bus);
		FormVehicleProperties xForm = Open(xHost, xNext);
		Game.Money = xNext.m_fPrice - 1;
		Act(xHost, xForm, "Buy");
		// Clicked without Click's assert, so the test holds whether or not the warning offers an
		// OK button; money stays one short of the price.
		xHost.Click("btnOK");
		xHost.Frames(5);
		Assert.False(xNext.m_bOwned);
		Assert.Equal(xNext.m_fPrice - 1, Money, 3);
	}

	[Fact]
	public void J41_RentVehicle()
	{
		// Renting takes only m_fRentPrice and marks the vehicle both owned and rented.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Offer(ETaskType.FuelTransport);
		double fMoney = Money;
		Act(xHost, Open(xHost, xVehicle), "Rent");
		Click(xHost, "btnOK");

		Assert.True(xVehicle.m_bOwned && xVehicle.m_bRented);
		Assert.Contains(xVehicle, Fleets.m_axVehicle);
		Assert.Equal(fMoney - xVehicle.m_fRentPrice, Money, 3);
	}

	[Fact]
	public void J42_RejectOffer()
	{
		// Removing an offer must destroy its scene object as well; the check relies on the
		// engine's == null answer for destroyed objects.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Offer(ETaskType.Bus);
		Vehicle xObject = xVehicle.m_xVehicle;
		Act(xHost, Open(xHost, xVehicle), "Remove");

		Assert.DoesNotContain(xVehicle, Fleets.m_axAvailable);
		Assert.True(xObject == null);
	}

	[Fact]
	public void J43_SellVehicleForHalfPrice()
	{
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Offer(ETaskType.Bus);
		Act(xHost, Open(xHost, xVehicle), "Buy");
		Click(xHost, "btnOK");
		double fMoney = Money;
		Act(xHost, Open(xHost, xVehicle), "Sell");
		Click(xHost, "btnOK");

		// Selling pays back half the price rounded down, e.g. a price of 2001 returns 1000.
		Assert.Equal(fMoney + System.Math.Floor(xVehicle.m_fPrice * 0.5f), Money, 3);
		Assert.DoesNotContain(xVehicle, Fleets.m_axVehicle);
	}

	[Fact]
	public void J44_ReturnRentedVehicle()
	{
		// A rented vehicle is returned with no money taken or refunded and is marked deleted.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Rented;
		double fMoney = Money;
		Act(xHost, Open(xHost, xVehicle), "Return");
		Click(xHost, "btnOK");

		Assert.DoesNotContain(xVehicle, Fleets.m_axVehicle);
		Assert.True(xVehicle.m_bDeleted);
		Assert.Equal(fMoney, Money);
	}

	[Fact]
	public void J46_DailyDealerStockAndRent()
	{
		// An offer dated today must be gone after the day. The expected money is the rent of every
		// fleet vehicle, summed before the day, so no other daily cost is allowed in this game.
		ConsoleHost xHost = Fleet();
		TVehicle xOffer = Fleets.m_axAvailable[0];
		xOffer.m_xDate = Game.Time;
		double fMoney = Money - Fleets.m_axVehicle.Sum(x => x.m_fRentPrice);
		NextDay(xHost);

		Assert.DoesNotContain(xOffer, Fleets.m_axAvailable);
		Assert.InRange(Fleets.m_axAvailable.Count, 21, 50);
		Assert.Equal(fMoney, Money, 3);
	}

	[Fact]
	public void J51_AssignAndReleaseDriver()
	{
		// Picking the worker in the select list links both ways (the vehicle's driver and the
		// worker's vehicle); Release Driver clears both.
		ConsoleHost xHost = Fleet();
		TPersonnel xPersonnel = HireWorking(xHost);
		Act(xHost, Open(xHost, Rented), "Assign Driver");
		Assert.True(Forms.formListSelect.isShown());
		ClickRow(xHost, xPersonnel.m_sName);

		Assert.Same(xPersonnel, Rented.m_xPersonnelDriver);
		Assert.Same(Rented.m_xVehicle, xPersonnel.m_xVehicleDriving);
		Act(xHost, Forms.formVehicleProperties, "Release Driver");
		Assert.Null(Rented.m_xPersonnelDriver);
		Assert.Null(xPersonnel.m_xVehicleDriving);
	}

	[Fact]
	public void J36_J35_SendVehicleWithDriverToRefuel()
	{
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Rented;
		TPersonnel xDriver = HireWorking(xHost);
		// The player drove it off and left it facing north, away from the road behind it.
		Act(xHost, Open(xHost, xVehicle), "Drive");
		// At z = 70 the vehicle stands 40 units north of the road at z = 30 and faces away from
		// it.
		xVehicle.m_xVehicle.transform.position = new Vector3(0, 0, 70);
		xVehicle.m_xVehicle.transform.forward = Vector3.forward;
		Click(xHost, "btnHome");
		// Assigned in code rather than through the panel; the panel's Drive to Refuel then sends
		// the vehicle off under this driver.
		xDriver.AssignVehicleDriving(xVehicle);
		Act(xHost, Open(xHost, xVehicle), "Drive to Refuel");

		ParkingSpace xSpace = xVehicle.m_xParkingSpace;
		Assert.Equal(EParkingUsage.GasStation, xSpace.m_xParking.Usage);
		Assert.Equal(EVehicleStatus.Outside, xVehicle.m_eStatus);
		Assert.True(xVehicle.m_xVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bDriving);
		// One speed-up press only; the vehicle must park within 3000 frames and stop within 3
		// units of the space it was given.
		xHost.Execute("press GameSpeedUp");
		Boot.Until(xHost, () => xVehicle.m_eStatus == EVehicleStatus.Parked, 3000);
		Assert.InRange((xVehicle.m_xVehicle.transform.position - xSpace.transform.position).magnitude, 0, 3);
	}

	[Fact]
	public void J33_DriveAndLeave()
	{
		// Driving sets the active vehicle, the admin bar's Driving group, the player's station and
		// the HUD.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Rented;
		Vehicle xDriven = xVehicle.m_xVehicle;
		Act(xHost, Open(xHost, xVehicle), "Drive");

		Assert.Same(xDriven, Vehicle.m_xActiveVehicle);
		Assert.Equal(EAdminGroup.Driving, Forms.formAdministration.SelectedGroup);
		Assert.Equal(EStation.Driving, Player.m_eStation);
		Assert.True(xDriven.VehicleHud.gameObject.activeSelf);
		float fFuel = xVehicle.m_fFuel, fTemp = xVehicle.m_fEngineTemp;
		double fKm = xVehicle.m_fKm;
		for (int i = 0; i < 90; i++)
		{
			xDriven.transform.position += Vector3.forward * 0.3f;
			xHost.Frames(1);
		}
		// Ninety frames of 0.3 units move 27 units, expected as 0.27 more on m_fKm, i.e. 0.01 per
		// unit.
		Assert.Equal(fKm + 0.27, xVehicle.m_fKm, 3);
		Assert.True(xVehicle.m_fFuel < fFuel && xVehicle.m_fEngineTemp > fTemp);
		Assert.Equal(xVehicle.m_fFuel, xDriven.VehicleHud.transform.FindDeepChild<Slider>("sliderFuel").value, 3);

		Click(xHost, "btnHome");
		Assert.Null(Vehicle.m_xActiveVehicle);
		Assert.False(xDriven.m_bActive || xDriven.VehicleHud.gameObject.activeSelf);
	}

	[Fact]
	public void J34_OperateOnlyMovesTheSwitches()
	{
		// The axis is held at 1 for 15 frames and then released. The lift must have risen while
		// the vehicle stayed where it was, since only operation is active.
		ConsoleHost xHost = Fleet();
		MainGame.me.ActivateVehicle(Rented, true);
		Vector3 vPos = Rented.m_xVehicle.transform.position;
		SkeletonModifier xLift = Rented.m_xVehicle.GetComponentInChildren<SkeletonModifier>();
		Rewired.ReInput.players.GetPlayer(0).SetAxis("VehicleOperation0", 1);
		xHost.Frames(15);
		Rewired.ReInput.players.GetPlayer(0).SetAxis("VehicleOperation0", 0);

		Assert.True(Rented.m_bActiveForOperateOnly);
		VehicleSwitchBoard xBoard = Rented.m_xVehicle.VehicleHud.SwitchBoard;
		// Two buttons: the single switch's two poles.
		Assert.Equal(2, xBoard.GetComponentsInChildren<Button>().Length);
		Assert.True(xLift.Value > 0 && !xBoard.isInNeutral());
		Assert.Equal(vPos, Rented.m_xVehicle.transform.position);
		// The board's buttons: the positive pole raises the lift while held, the negative lowers it.
		float fValue = xLift.Value;
		xHost.Execute("hold btnSwitch2 10");
		Assert.True(xLift.Value > fValue);
		fValue = xLift.Value;
		xHost.Execute("hold btnSwitch1 5");
		Assert.True(xLift.Value < fValue);
		fValue = xLift.Value;
		// With no button held the lift keeps its value; ResetVehicleOperation then brings the
		// board back to neutral within 30 frames.
		xHost.Frames(5);
		Assert.Equal(fValue, xLift.Value);
		Rented.ResetVehicleOperation();
		xHost.Frames(30);
		Assert.True(xBoard.isInNeutral());
	}

	[Fact]
	public void J38_CameraModesCycle()
	{
		// Each press moves to the next mode at once, with no frames run between presses.
		ConsoleHost xHost = Fleet();
		Act(xHost, Open(xHost, Rented), "Drive");
		Assert.Equal(ECameraMode.Normal, Rented.m_eCameraMode);
		// No "FrontCamera" spot on this vehicle: Front falls back to Normal.
		foreach (ECameraMode eMode in new[] { ECameraMode.NormalMiddle, ECameraMode.NormalFar, ECameraMode.Normal })
		{
			xHost.Execute("press VehicleCameraChange");
			Assert.Equal(eMode, Rented.m_eCameraMode);
		}
	}

	[Fact]
	public void J37_ArriveAtGasStationOpensIt()
	{
		// Set onto a free gas station space with its rotation, the driven vehicle must park there
		// within 5 frames and bring up the gas station group and form.
		ConsoleHost xHost = Fleet();
		Act(xHost, Open(xHost, Rented), "Drive");
		ParkingSpace xSpace = MainGame.me.FindParkingSpace(Rented.VehicleSize, EParkingUsage.GasStation);
		Rented.m_xVehicle.transform.position = xSpace.transform.position;
		Rented.m_xVehicle.transform.rotation = xSpace.transform.rotation;
		xHost.Frames(5);

		Assert.Same(xSpace, Rented.m_xParkingSpace);
		Assert.Equal(EAdminGroup.GasStation, Forms.formAdministration.SelectedGroup);
		Assert.True(Forms.formGasStation.m_bShown);
	}

	//---------------------------------------------------------- buildings and upgrades
	[Fact]
	public void J53_GasStationWorkerRefuels()
	{
		// The worker is assigned before the start, since the test expects the refuel to run under
		// the player as service worker.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Rented;
		ParkAt(xVehicle, EParkingUsage.GasStation);
		xVehicle.m_fFuel = 5;
		Click(xHost, "btnGasStation");
		Assert.Contains("textName: " + LocalizationManager.L(xVehicle.TaskType), Boot.Screen(xHost));
		Act(xHost, Forms.formGasStation, "AssignPlayer");
		Act(xHost, Forms.formGasStation, "StartRefuel");

		Assert.Equal(EVehicleStatus.Refueling, xVehicle.m_eStatus);
		Assert.Same(Player, xVehicle.m_xPersonnelService);
		double fMoney = Money;
		Run(xHost, () => !xVehicle.m_xTask.m_bActive);
		Assert.Equal(xVehicle.m_xVehicle.FuelCapacity, xVehicle.m_fFuel);
		// Fuel added costs 0.7 per unit: with a capacity of 100, filling from 5 costs 95 * 0.7 =
		// 66.5.
		Assert.Equal(fMoney - (xVehicle.m_xVehicle.FuelCapacity - 5) * 0.7f, Money, 2);
		Assert.Equal(EVehicleStatus.Parked, xVehicle.m_eStatus);
		Assert.Null(xVehicle.m_xPersonnelService);
	}

	[Fact]
	public void J54_ServiceWorkerMaintains()
	{
		// Level3 comes first because the service button stays unavailable below level 3.
		ConsoleHost xHost = Fleet();
		Level3();
		TVehicle xVehicle = Rented;
		ParkAt(xVehicle, EParkingUsage.Service);
		xVehicle.m_fMaintenance = 0.99f;
		Click(xHost, "btnService");
		Act(xHost, Forms.formService, "AssignPlayer");
		Act(xHost, Forms.formService, "StartService");

		Assert.Equal(EVehicleStatus.Maintenance, xVehicle.m_eStatus);
		Assert.Same(Player, xVehicle.m_xPersonnelService);
		Assert.Equal(Player.m_sName, Open(xHost, xVehicle).transform.FindDeepChild<TMP_Text>("textPersonnelName").text);
		double fMoney = Money;
		Run(xHost, () => !xVehicle.m_xTask.m_bActive);
		Assert.Equal(1, xVehicle.m_fMaintenance);
		// Maintenance must restore m_fMaintenance to 1 and take more than 75.
		Assert.True(Money < fMoney - 75);
		Assert.Equal(EVehicleStatus.Parked, xVehicle.m_eStatus);
	}

	[Fact]
	public void J55_BuildingUpgradesPayAndRaiseLevel()
	{
		// Gas station row 2 is the pump upgrade: 10000 paid, pump level 1, a 0.75 modifier on its
		// spaces, and the row then shows the next price, 20000.
		ConsoleHost xHost = Fleet();
		Click(xHost, "btnGasStation");
		Upgrade(xHost, Forms.formGasStation, 2);

		GasStation xStation = (GasStation)MainGame.me.GasStation;
		Assert.Equal(100000 - 10000, Money);
		Assert.Equal(1, xStation.m_xGameGasStation.m_iUpgradePump);
		Assert.Equal(0.75f, GasStation.GetUpgradeModifier(xStation.Parking.m_axParkingSpace[0]));
		Assert.Equal("$20,000", Forms.formGasStation.transform.FindDeepChild("Upgrade2").FindDeepChild<TMP_Text>("textPrice").text);
	}

	[Fact]
	public void J45_VehicleUpgradeAtService()
	{
		// The offer's Engine upgrade is reset to level 0 and Update is called before buying, so
		// the first upgrade level is still open.
		ConsoleHost xHost = Fleet();
		Level3();
		TVehicle xVehicle = Offer(ETaskType.Bus);
		xVehicle.FindUpgrade("Engine").m_iLevel = 0;
		xVehicle.FindUpgrade("Engine").Update();
		Act(xHost, Open(xHost, xVehicle), "Buy");
		Click(xHost, "btnOK");
		ParkAt(xVehicle, EParkingUsage.Service);
		Click(xHost, "btnService");
		Act(xHost, Forms.formService, "AssignPlayer");
		Upgrade(xHost, Forms.formService, 2);

		// Money is read after the service's own upgrade, so only the vehicle upgrade's 1000 counts
		// against it.
		double fMoney = Money;
		Upgrade(xHost, Open(xHost, xVehicle), 1);
		Assert.Equal(EVehicleStatus.Upgrade, xVehicle.m_eStatus);
		Assert.Same(Player, xVehicle.m_xPersonnelService);
		Run(xHost, () => !xVehicle.m_xTask.m_bActive);
		Assert.Equal(1, xVehicle.FindUpgrade("Engine").m_iLevel);
		Assert.Equal(fMoney - 1000, Money);
		Assert.Equal(EVehicleStatus.Parked, xVehicle.m_eStatus);
	}

	[Fact]
	public void J56_GateStaffingPanel()
	{
		// The gate's worker upgrade has one level for 5000. Until it is bought, the first
		// personnel row asks for the upgrade; after it, the same text object reads not assigned.
		AirportGate xGate = null;
		ConsoleHost xHost = HQ(() =>
		{
			xGate = World.Airport();
			xGate.PersonnelUpdate = new GameObject("Worker").AddComponent<BuildingUpgrade>();
			xGate.PersonnelUpdate.Level = new[] { new TBuildingUpgradeLevel { Value = 1, Price = 5000 } };
		});
		Click(xHost, "btnTasks");
		Forms.formTaskFlightList.GetComponentsInChildren<ListAdapterFlightReferences>()[0].GetComponent<Button>().onClick.Invoke();
		xHost.Frames(5);
		Assert.True(Forms.formGate.isShown());
		TMP_Text xText = Forms.formGate.transform.FindDeepChild("Personnel1").FindDeepChild<TMP_Text>("textPersonnelFunction");
		Assert.Equal("Personnel upgrade required.", xText.text);

		Upgrade(xHost, Forms.formGate, 1);
		Assert.Equal(1, xGate.m_xGameGate.m_iUpgradeWorker);
		Assert.Equal(100000 - 5000, Money);
		Assert.Equal("Personnel not assigned", xText.text);

		// Assign lists the workers; the player takes the post.
		Transform xRow = Forms.formGate.transform.FindDeepChild("Personnel1");
		// btnAction1 must open the worker list, which is hidden again before btnAction2 puts the
		// player on the post.
		xRow.FindDeepChild<Button>("btnAction1").onClick.Invoke();
		Assert.True(Forms.formList.gameObject.activeSelf);
		Forms.formList.Hide();
		xRow.FindDeepChild<Button>("btnAction2").onClick.Invoke();
		xHost.Frames(5);
		Assert.Same(Staffs.m_xPlayer, xGate.m_xGameGate.m_xWorker0);
		Assert.Equal(EStation.GasStation, Staffs.m_xPlayer.m_eStation);
	}

	//---------------------------------------------------------- rules the jobs rest on
	// A candidate taken on as working staff (as UpdateDay does on the start date).
	static TPersonnel Staff(int iTruck = 1, int iEngineer = 1)
	{
		// Skips hiring: the first candidate moves straight into the staff as Working with the
		// given skill levels, so rule tests need no days to pass.
		TPersonnel xPersonnel = Staffs.m_axAvailable[0];
		Staffs.m_axAvailable.Remove(xPersonnel);
		Staffs.m_axPersonnel.Add(xPersonnel);
		xPersonnel.m_eMode = EPersonnelMode.Working;
		xPersonnel.m_xTruckDriver.m_iLevel = iTruck;
		xPersonnel.m_xEngineer.m_iLevel = iEngineer;
		return xPersonnel;
	}

	[Fact]
	public void VehiclePriceFromKmConditionAndUpgradesAndRentFromPrice()
	{
		// With condition 1 and no upgrade, 75000 km must price at 1700 to 2200 and 250000 km at
		// 1350 to 1600; an Engine level 1 adds 490 to 840.
		Fleet();
		TVehicle xVehicle = Offer(ETaskType.Bus);
		xVehicle.m_fCondition = 1;
		xVehicle.FindUpgrade("Engine").m_iLevel = 0;
		xVehicle.m_fKm = 75000;
		Assert.InRange(Fleets.CreatePrice(xVehicle), 1700, 2200);
		xVehicle.m_fKm = 250000;
		Assert.InRange(Fleets.CreatePrice(xVehicle), 1350, 1600);
		xVehicle.m_fKm = 75000;
		xVehicle.FindUpgrade("Engine").m_iLevel = 1;
		Assert.InRange(Fleets.CreatePrice(xVehicle), 1700 + 490, 2200 + 840);

		Fleets.SetupRandomVehicle(xVehicle);
		// Rent must lie between price * 0.5 / 372 and price * 1.2 / 372, rounded up: a price of
		// 3720 gives 5 to 12.
		Assert.InRange(xVehicle.m_fRentPrice, System.Math.Ceiling(xVehicle.m_fPrice * 0.5 / 372), System.Math.Ceiling(xVehicle.m_fPrice * 1.2 / 372));
		Assert.InRange(xVehicle.FindUpgrade("Engine").m_iLevel, 0, 1);
	}

	[Fact]
	public void RentDueDropsDriverBlocksReturnAndClearsWhenPaid()
	{
		// With no money the day's rent fails: the vehicle turns RentDue and loses its driver, and
		// its panel drops Return and disables Drive. With 1000, the next day pays every fleet
		// vehicle's rent and sets it back to Parked.
		ConsoleHost xHost = Fleet();
		Rented.AssignVehicleDriving(Staff());
		Game.Money = 0;
		Fleets.UpdateDay();
		Assert.Equal(EVehicleStatus.RentDue, Rented.m_eStatus);
		Assert.Null(Rented.m_xPersonnelDriver);
		FormVehicleProperties xForm = Open(xHost, Rented);
		Assert.DoesNotContain(xForm.GetComponentsInChildren<ToolTip>(), x => x.Text == "Return");
		Assert.False(xForm.GetComponentsInChildren<ToolTip>().First(x => x.Text == "Drive").GetComponent<Button>().interactable);

		Game.Money = 1000;
		Fleets.UpdateDay();
		Assert.Equal(EVehicleStatus.Parked, Rented.m_eStatus);
		Assert.Equal(1000 - Fleets.m_axVehicle.Sum(x => x.m_fRentPrice), Money, 3);
	}

	[Fact]
	public void WagesUnpaidStaffLoseAssignmentsAndResumeWhenPaid()
	{
		// A paid day counts the sick worker's 3 off days down to 2. An unpaid day makes the worker
		// Unpaid and drops the vehicle and the gas station post.
		Fleet();
		TPersonnel xPersonnel = Staff();
		Rented.AssignVehicleDriving(xPersonnel);
		xPersonnel.AssignStation(EStation.GasStation, MainGame.me.GasStation);
		xPersonnel.m_xNextOffTimeDate = Game.Time.AddDays(100);
		xPersonnel.m_eWorkStatus = EPersonnelWorkStatus.Sick;
		xPersonnel.m_iOffTimeDays = 3;
		Staffs.UpdateDay();
		Assert.Equal(EPersonnelWorkStatus.Sick, xPersonnel.m_eWorkStatus);
		Assert.Equal(2, xPersonnel.m_iOffTimeDays);

		Game.Money = 0;
		Staffs.UpdateDay();
		Assert.Equal(EPersonnelWorkStatus.Unpaid, xPersonnel.m_eWorkStatus);
		Assert.Null(Rented.m_xPersonnelDriver);
		Assert.Equal(EStation.None, xPersonnel.m_eStation);
		// Sick when the pay stopped: the countdown runs on while unpaid.
		Staffs.UpdateDay();
		Assert.Equal(EPersonnelWorkStatus.Idle, xPersonnel.m_ePreviousWorkStatus);

		Game.Money = 1000;
		Staffs.UpdateDay();
		Assert.Equal(EPersonnelWorkStatus.Idle, xPersonnel.m_eWorkStatus);
		Assert.Equal(1000 - xPersonnel.m_fMonthlyCost, Money, 3);
		// With driver level 1 and salary factor 1, a day costs ceil((1500 + 200 + 300 + 550) / 31)
		// = ceil(82.26) = 83.
		Assert.Equal(System.Math.Ceiling((1500 + xPersonnel.m_xDriver.m_iLevel * 200 + 300 + 550) * xPersonnel.m_fSalaryFactor / 31), Staffs.CreateSalary(xPersonnel), 3);
	}

	[Fact]
	public void HiresSharingAStartDateStartTheSameDay()
	{
		// Both hires dated today must join the staff in one UpdateDay, not only the first.
		HQ();
		TPersonnel[] axHired = Staffs.m_axAvailable.Take(2).ToArray();
		foreach (TPersonnel x in axHired)
		{
			x.m_eMode = EPersonnelMode.Hired;
			x.m_xDate = Game.Time;
		}
		Staffs.UpdateDay();
		Assert.All(axHired, x => Assert.Contains(x, Staffs.m_axPersonnel));
	}

	[Fact]
	public void XPLevelsOneAtATimePlayerRaisesLowestSkillStaffGetAPoint()
	{
		// The threshold table ends with 0 at index 11. Although 20000 XP would cover many
		// thresholds, the player gains only one level; truck driver goes from 1 to 2, engineer
		// stays 1, and no point is left over.
		HQ();
		Assert.Equal(new[] { 0, 500, 1000, 1500, 2000, 3000, 4000, 5000, 7000, 10000, 15000, 0 }, Enumerable.Range(0, 12).Select(TPersonnel.GetLevelXP));
		Player.AddXP(20000);
		Assert.Equal(2, Player.m_iLevel);
		Assert.Equal(2, Player.m_xTruckDriver.m_iLevel);
		Assert.Equal(1, Player.m_xEngineer.m_iLevel);
		Assert.Equal(0, Player.m_iAvailableUpgrade);

		TPersonnel xStaff = Staff();
		xStaff.m_iLevel = 2;
		xStaff.m_iXP = 700;
		// Level 2 with 700 XP: (700 - 500) / (1000 - 500) = 0.4, with thresholds taken from the
		// table above.
		Assert.Equal(0.4f, xStaff.GetProgressStatus(), 3);
		xStaff.m_iLevel = 10;
		xStaff.NextLevel();
		Assert.Equal(10, xStaff.m_iLevel);
		xStaff.m_iLevel = 3;
		xStaff.AddXP(TPersonnel.GetLevelXP(3));
		Assert.Equal(4, xStaff.m_iLevel);
		Assert.Equal(1, xStaff.m_iAvailableUpgrade);
	}

	[Fact]
	public void TaskTimingByMissingFuelEngineerLevelAndUpgrades()
	{
		// Duration replaces the vehicle's task with a new one and returns the length StartTask
		// gives it.
		Fleet();
		TVehicle xVehicle = Rented;
		System.Func<TVehicle, EVehicleTask, float> Duration = (xV, eTask) =>
		{
			xV.m_xTask = new TVehicleTask();
			xV.StartTask(eTask, "Engine");
			return xV.m_xTask.m_fDuration;
		};
		xVehicle.m_fFuel = xVehicle.m_xVehicle.FuelCapacity - 10;
		Assert.InRange(Duration(xVehicle, EVehicleTask.Refuel), 50, 64);
		xVehicle.m_xPersonnelService = Staff(1, 5);
		Assert.InRange(Duration(xVehicle, EVehicleTask.Refuel), 40, 54);
		xVehicle.m_fMaintenance = 1;
		// Ten units of missing fuel take 50 to 64, or 40 to 54 with an engineer of level 5.
		// Maintenance from full takes 900 to 1320, and the pump upgrade scales refuelling by 0.75.
		Assert.InRange(Duration(xVehicle, EVehicleTask.Maintenance), 30 * 0.5f * 60, 44 * 0.5f * 60);
		GasStation xStation = (GasStation)MainGame.me.GasStation;
		xStation.m_xGameGasStation.Upgrade(1, 10000, xStation.PumpUpdate);
		ParkAt(xVehicle, EParkingUsage.GasStation);
		Assert.InRange(Duration(xVehicle, EVehicleTask.Refuel), 40 * 0.75f, 54 * 0.75f);

		TVehicle xBus = Offer(ETaskType.Bus);
		xBus.FindUpgrade("Engine").m_iLevel = 0;
		xBus.FindUpgrade("Engine").Update();
		Assert.InRange(Duration(xBus, EVehicleTask.Upgrade), 2 * 0.5f * 3600, 2 * 2f * 3600);
	}

	[Fact]
	public void RequirementsGateDriversAndEngineers()
	{
		// The check needs truck driver 2 and engineer 1: xWeak (1, 0) and the player fail. Drive
		// must refuse with a message listing both, the weak worker's row must assign nothing, and
		// the service must leave worker 0 empty.
		ConsoleHost xHost = Fleet();
		TRequirements xHeavy = new TRequirements { PersonnelHeavyDriver = 2, PersonnelEngineer = 1 };
		TPersonnel xWeak = Staff(1, 0), xStrong = Staff(2, 1);
		Assert.True(xHeavy.Check(xStrong));
		Assert.False(xHeavy.Check(xWeak) || xHeavy.Check(Player));

		Rented.m_xVehicle.Requirements = xHeavy;
		Act(xHost, Open(xHost, Rented), "Drive");
		Assert.True(Vehicle.m_xActiveVehicle == null);
		Assert.Contains("textMessage: You do not meet the requirements of this vehicle: Truck driver level 2, Engineer level 1.", Boot.Screen(xHost));
		Click(xHost, "btnOK2");
		Act(xHost, Open(xHost, Rented), "Assign Driver");
		ClickRow(xHost, xWeak.m_sName);
		Assert.Null(Rented.m_xPersonnelDriver);
		ClickRow(xHost, xStrong.m_sName);
		Assert.Same(xStrong, Rented.m_xPersonnelDriver);

		Level3();
		Click(xHost, "btnService");
		Forms.formService.AssignWorker(0, xWeak);
		Assert.Null(Forms.formService.m_xService.m_xWorker0);
	}

	[Fact]
	public void WearIncidentsAndMaintenance()
	{
		// Ten km with maintenance condition 0.5 must wear the chassis to 0.979 to 0.991 and
		// maintenance to 0.974 to 0.996.
		ConsoleHost xHost = Fleet();
		TVehicle xVehicle = Rented;
		xVehicle.m_fKm = 1000;
		xVehicle.m_fKmLastUpdate = 0;
		xVehicle.m_fMaintenance = xVehicle.m_fChassisWear = 1;
		xVehicle.m_fMaintenanceCondition = 0.5f;
		xVehicle.UpdateWear();
		xVehicle.m_fKm += 10;
		xVehicle.UpdateWear();
		Assert.InRange(xVehicle.m_fChassisWear, 0.979f, 0.991f);
		Assert.InRange(xVehicle.m_fMaintenance, 0.974f, 0.996f);

		xVehicle.m_fMaintenance = 0;
		xVehicle.m_fMaintenanceCondition = xVehicle.m_fCondition = 1;
		xVehicle.m_fNextIncidentKm = 0;
		xVehicle.UpdateIncidents();
		Assert.Equal(EVehicleIncident.None, xVehicle.m_eIncident);
		Assert.InRange(xVehicle.m_fNextIncidentKm, 1050, 1200);
		xVehicle.m_fKm = 1200;
		xVehicle.UpdateIncidents();
		Assert.InRange(xVehicle.m_eIncident, EVehicleIncident.First, EVehicleIncident.Last);
		// Incidents are drawn at random, so up to 200 draws are taken and CoolantTemp must turn up
		// at least once.
		Assert.Contains(EVehicleIncident.CoolantTemp, Enumerable.Range(0, 200).Select(i => { xVehicle.m_eIncident = EVehicleIncident.None; xVehicle.UpdateIncidents(); return xVehicle.m_eIncident; }).ToArray());

		xVehicle.m_eIncident = EVehicleIncident.Battery;
		FormVehicleProperties xForm = Open(xHost, xVehicle);
		Assert.True(xForm.transform.FindDeepChild("status_batt").gameObject.activeSelf);
		Assert.False(xForm.transform.FindDeepChild("status_temp").gameObject.activeSelf);
		double fMoney = Money;
		xVehicle.Maintenance();
		Assert.Equal(EVehicleIncident.None, xVehicle.m_eIncident);
		Assert.Equal(1, xVehicle.m_fMaintenance);
		// Maintenance must cost at least 175 and at most 75 + 2% of the price + 999; chassis wear
		// of 0.1 must then raise an Engine incident.
		Assert.InRange(fMoney - Money, 75 + 100, 75 + 2 * xVehicle.m_fPrice * 0.01 + 999);

		xVehicle.m_fChassisWear = 0.1f;
		xVehicle.UpdateWear();
		Assert.Equal(EVehicleIncident.Engine, xVehicle.m_eIncident);
	}
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>Vehicles, personnel, gas station, service and upgrades (jobs J-33..J-56).</summary>
public class FleetJobsTests
{
	//----------------------------------------------------------
	// A new game with tutorials off (the player's option), money to spend (the start's scene holds
	// no start money), the flight setup accepted and the HQ open.
	internal static ConsoleHost HQ()
	{
		ConsoleHost xHost = Boot.Menu();
		MainOptionsManager.me.m_xOptions.m_bTutorials = false;
		Assert.True(xHost.Click("NewGame"));
		Boot.Until(xHost, () => FormManager.me != null && FormManager.me.formFlightsSetup.isShown(), 300);
		MainGame.me.Game.Money = 100000;
		AcceptDay(xHost);
		return xHost;
	}

	// The same with the fleet's world: roads, vehicle templates (the bus with an engine upgrade) and
	// spaces at home, for new vehicles, at the gas station and at the service building.
	internal static ConsoleHost Fleet()
	{
		ConsoleHost xHost = World.NewGame(() =>
		{
			World.Roads(MainGame.me.RoadNavigation, new[] { new Vector3(-100, 0, 30), new Vector3(100, 0, 30) });
			foreach (ETaskType eTask in new[] { ETaskType.BaggageTransport, ETaskType.Bus, ETaskType.FuelTransport })
				World.VehicleTemplate(eTask);
			VehicleUpgrade xUpgrade = new GameObject("Engine").AddComponent<VehicleUpgrade>();
			xUpgrade.transform.SetParent(VehicleManager.me.Vehicles[1].transform);
			xUpgrade.Levels = new[] { new TVehicleUpgradeLevel { Price = 1000, UpgradeTime = 2, SpeedFactor = 1.2f }, new TVehicleUpgradeLevel { Price = 2000, EngineerLevel = 2 } };
			Parking xNew = new GameObject("NewVehicles").AddComponent<Parking>();
			xNew.transform.SetParent(MainGame.me.transform);
			xNew.Usage = EParkingUsage.NewVehicles;
			Spaces(MainGame.me.Parking.Parking, -60, EParkingSpaceFunction.Home);
			Spaces(xNew, -20, EParkingSpaceFunction.Home);
			Spaces(MainGame.me.GasStation.Parking, 20, EParkingSpaceFunction.Refuel);
			Spaces(MainGame.me.Service.Parking, 60, EParkingSpaceFunction.Service);
		});
		MainGame.me.Game.Money = 100000;
		AcceptDay(xHost);
		return xHost;
	}

	static void Spaces(Parking xParking, float fX, EParkingSpaceFunction eFunction)
	{
		foreach (ParkingSpace xSpace in World.ParkingSpaces(xParking, new Vector3(fX, 0, 40), 4))
			xSpace.Function = eFunction;
	}

	static void AcceptDay(ConsoleHost xHost)
	{
		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		Click(xHost, "btnHome");
	}

	internal static void Click(ConsoleHost xHost, string sName)
	{
		Assert.True(xHost.Click(sName), "no active button " + sName);
		xHost.Frames(5);
	}

	// The active list row whose text sField (a name or a licence plate) reads sText.
	internal static void ClickRow(ConsoleHost xHost, string sText, string sField = "textName")
	{
		Button xRow = Object.FindObjectsOfType<Button>().First(x => x.gameObject.activeInHierarchy
			&& x.transform.FindDeepChild<TMP_Text>(sField) is TMP_Text xText && xText.text.Trim() == sText.Trim());
		xRow.onClick.Invoke();
		xHost.Frames(5);
	}

	// The player ends the day (Next Day), then accepts the new day's flight setup.
	internal static void NextDay(ConsoleHost xHost)
	{
		int iDay = MainGame.me.Game.day;
		xHost.Execute("press GameNextDay");
		xHost.Frames(2);
		// The fade-out animation's end event (the stand-in Animator plays no clips).
		if (MainGame.me.Game.day == iDay)
			MainGame.me.gameFadein.OnFadeOutComplete();
		Boot.Until(xHost, () => MainGame.me.Game.day == iDay + 1 && FormManager.me.formFlightsSetup.isShown(), 300);
		AcceptDay(xHost);
	}

	// The rows the shared list shows.
	static int Rows()
	{
		return FormManager.me.formList.transform.FindDeepChild("Content").GetComponentsInChildren<Button>().Length;
	}

	static TPersonnel Candidate()
	{
		return PersonnelManager.me.m_axAvailable.OrderBy(x => x.m_xDate).First();
	}

	// A candidate hired through the HQ list, working from the start date on.
	static TPersonnel HireWorking(ConsoleHost xHost)
	{
		TPersonnel xPersonnel = Candidate();
		Click(xHost, "btnAvailablePersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Click(xHost, "btnAction1");
		Click(xHost, "btnOK");
		for (int i = 0; i < 14 && xPersonnel.m_eMode != EPersonnelMode.Working; i++)
			NextDay(xHost);
		Assert.Equal(EPersonnelMode.Working, xPersonnel.m_eMode);
		return xPersonnel;
	}

	//----------------------------------------------------------
	[Fact]
	public void J39_HQListsShowStaffCandidatesFleetAndDealer()
	{
		ConsoleHost xHost = HQ();
		Assert.True(FormManager.me.formHQ.gameObject.activeSelf);

		Click(xHost, "btnPersonnel");
		string sScreen = Boot.Screen(xHost);
		Assert.Contains("textTitle: Personnel", sScreen);
		Assert.Contains("textFooterCount: 1", sScreen);
		ClickRow(xHost, "Player");
		Assert.True(FormManager.me.formPersonnelProperties.isShown());

		Click(xHost, "btnAvailablePersonnel");
		sScreen = Boot.Screen(xHost);
		Assert.Contains("textTitle: AvailablePersonnel", sScreen);
		Assert.Contains("textFooterCount: " + PersonnelManager.me.m_axAvailable.Count, sScreen);
		Assert.False(FormManager.me.formPersonnelProperties.isShown());
		string sSort = FormManager.me.formList.transform.FindDeepChild<TMP_Text>("textSortName").text;
		Click(xHost, "btnSort");
		Assert.NotEqual(sSort, FormManager.me.formList.transform.FindDeepChild<TMP_Text>("textSortName").text);

		Click(xHost, "btnVehicles");
		Assert.Contains("textTitle: Vehicles", Boot.Screen(xHost));
		Click(xHost, "btnAvailableVehicles");
		Assert.Contains("textTitle: AvailableVehicles", Boot.Screen(xHost));
	}

	[Fact]
	public void J47_HireCandidate()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = Candidate();
		Click(xHost, "btnAvailablePersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Click(xHost, "btnAction1");
		Assert.Contains("textTitle: Hire", Boot.Screen(xHost));
		Click(xHost, "btnOK");

		Assert.Equal(EPersonnelMode.Hired, xPersonnel.m_eMode);
		Assert.Contains(xPersonnel, PersonnelManager.me.m_axAvailable);
		string sScreen = Boot.Screen(xHost);
		Assert.Contains("textTitle: Personnel Hired", sScreen);
		Assert.Contains("labelInfo3: Starts working on", sScreen);
	}

	[Fact]
	public void J48_RejectCandidate()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = Candidate();
		Click(xHost, "btnAvailablePersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Click(xHost, "btnAction2");

		Assert.DoesNotContain(xPersonnel, PersonnelManager.me.m_axAvailable);
		Assert.False(FormManager.me.formPersonnelProperties.isShown());
		Assert.Equal(PersonnelManager.me.m_axAvailable.Count, Rows());
	}

	[Fact]
	public void J49_FireStaffLeavesAtMonthEnd()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = HireWorking(xHost);
		Click(xHost, "btnPersonnel");
		ClickRow(xHost, xPersonnel.m_sName);
		Click(xHost, "btnAction1");
		Assert.Contains("textTitle: Fire", Boot.Screen(xHost));
		Click(xHost, "btnOK");

		System.DateTime xTime = MainGame.me.Game.Time;
		Assert.True(xPersonnel.m_bFired);
		Assert.Equal(new System.DateTime(xTime.Year, xTime.Month, System.DateTime.DaysInMonth(xTime.Year, xTime.Month)), xPersonnel.m_xDate);
		Assert.Contains("textTitle: Personnel Fired", Boot.Screen(xHost));
		while (MainGame.me.Game.Time.Month == xTime.Month)
			NextDay(xHost);
		Assert.DoesNotContain(xPersonnel, PersonnelManager.me.m_axPersonnel);
	}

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
		FormManager.me.formPersonnelProperties.transform.FindDeepChild("Upgrade3").FindDeepChild<Button>("btnUpgrade").onClick.Invoke();
		xHost.Frames(5);
		Click(xHost, "btnOK");

		Assert.Equal(iEngineer + 1, xPersonnel.m_xEngineer.m_iLevel);
		Assert.Equal(0, xPersonnel.m_iAvailableUpgrade);
		Assert.False(FormManager.me.formPersonnelProperties.transform.FindDeepChild("Upgrade3").FindDeepChild("btnUpgrade").gameObject.activeSelf);
	}

	[Fact]
	public void J52_DailyStaffSimulation()
	{
		ConsoleHost xHost = HQ();
		TPersonnel xPersonnel = HireWorking(xHost);
		Assert.Contains(xPersonnel, PersonnelManager.me.m_axPersonnel);
		Assert.InRange(PersonnelManager.me.m_axAvailable.Count, 17, 40);

		double fMoney = MainGame.me.Game.Money;
		NextDay(xHost);
		Assert.Equal(fMoney - xPersonnel.m_fMonthlyCost, MainGame.me.Game.Money, 3);

		xPersonnel.m_xNextOffTimeDate = MainGame.me.Game.Time;
		NextDay(xHost);
		Assert.Contains(xPersonnel.m_eWorkStatus, new[] { EPersonnelWorkStatus.Sick, EPersonnelWorkStatus.Injured });
		Assert.True(xPersonnel.m_iOffTimeDays >= 1);

		MainGame.me.Game.Money = 0;
		NextDay(xHost);
		Assert.Equal(EPersonnelWorkStatus.Unpaid, xPersonnel.m_eWorkStatus);
	}
}

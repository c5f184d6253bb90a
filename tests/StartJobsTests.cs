/*
 * Drives the game through the console host from the menu into a new game, then checks the start
 * state, the clock, the day change, the speed steps and the skip to the next task. Running is the
 * shared setup: it turns tutorials off, clicks New Game, accepts the flight setup and answers its
 * confirm, then waits until that form closes. Each test presses console commands and reads the
 * results through the manager singletons.
 */
using System;
using Xunit;

/// <summary>Jobs run from the start: new game, the clock, days, speed and fast-forward (J-2, J-18..J-21).</summary>
public class StartJobsTests
{
	// A new game with the flight setup accepted and its confirm answered.
	static ConsoleHost Running()
	{
		ConsoleHost xHost = Boot.Menu();
		// Tutorials are turned off before New Game so no tutorial prompt comes before the flight
		// setup; J2 leaves them on to see the welcome tutorial.
		MainOptionsManager.me.m_xOptions.m_bTutorials = false;
		Assert.True(xHost.Click("NewGame"));
		Boot.Until(xHost, () => FormManager.me != null && FormManager.me.formFlightsSetup.isShown(), 300);
		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		Boot.Until(xHost, () => !FormManager.me.formFlightsSetup.isShown(), 30);
		xHost.Frames(30);
		return xHost;
	}

	static void Click(ConsoleHost xHost, string sName)
	{
		Assert.True(xHost.Click(sName), "no active button " + sName);
		// One frame lets the click take effect before the next one.
		xHost.Frames(1);
	}

	[Fact]
	public void J2_NewGameStartsAtSixOnDayZeroWithPlayerCandidatesAndAdminBar()
	{
		ConsoleHost xHost = Boot.Menu();
		Assert.True(xHost.Click("NewGame"));
		Boot.Until(xHost, () => FormManager.me != null && TutorialManager.IsTutorialActive<WelcomeTutorial>(), 300);
		TGame xGame = MainGame.me.Game;
		Assert.Equal(0, xGame.day);
		Assert.Equal(6, xGame.Time.Hour);
		Assert.Equal(0, xGame.Time.Minute);
		Assert.Contains(PersonnelManager.me.m_axPersonnel, p => p.m_bPlayer);
		Assert.NotEmpty(PersonnelManager.me.m_axAvailable);
		Assert.True(FormManager.me.formAdministration.gameObject.activeInHierarchy);
		Assert.False(MainGameMenu.me.MainMenu.m_bVisible);
		// Declining the tutorials leads on to today's flight setup.
		Assert.True(xHost.Click("btnNo"));
		Boot.Until(xHost, () => FormManager.me.formFlightsSetup.isShown(), 60);
		Assert.False(MainOptionsManager.me.m_xOptions.m_bTutorials || TutorialManager.TutorialsActive || FormManager.me.formTutorial.isShown());
	}

	[Fact]
	public void J18_TheClockRunsWithTheGameSpeed()
	{
		ConsoleHost xHost = Running();
		DateTime xStart = MainGame.me.Game.Time;
		xHost.Frames(30);
		// The clock does not advance at the starting speed, and one GameSpeedUp makes it run.
		Assert.Equal(xStart, MainGame.me.Game.Time);
		xHost.Execute("press GameSpeedUp");
		xHost.Frames(300);
		Assert.True(MainGame.me.Game.Time > xStart);
		Assert.Contains("textTime: 06:", Boot.Screen(xHost));
	}

	[Fact]
	public void J19_NextDayEndsTheDayAndShowsTheFlightSetup()
	{
		ConsoleHost xHost = Running();
		MainGame.me.Game.Time = MainGame.me.Game.Time.Date.AddHours(19.99);   // the label at 19:59, then 20:00
		// Each frame lets the screen take up the set time before the next change.
		xHost.Frames(1);
		MainGame.me.Game.Time = MainGame.me.Game.Time.Date.AddHours(20);
		xHost.Frames(1);
		xHost.Execute("press GameNextDay");
		Boot.Until(xHost, () => MainGame.me.Game.day == 1 && FormManager.me.formFlightsSetup.isShown(), 300);
		Assert.Equal(TGame.GAME_START_HOUR, MainGame.me.Game.Time.Hour);
		Assert.Contains("textTime: 06:00", Boot.Screen(xHost));    // from 20:00: a jump of whole hours
	}

	[Fact]
	public void J20_PauseSlowerFaster()
	{
		ConsoleHost xHost = Running();
		TGame xGame = MainGame.me.Game;
		xHost.Execute("press GameSpeedUp");
		xHost.Execute("press GameSpeedUp");
		Assert.Equal(EGameSpeed.TimeX2, xGame.m_eGameSpeed);
		xHost.Execute("press GameSpeedDown");
		Assert.Equal(EGameSpeed.Normal, xGame.m_eGameSpeed);
		xHost.Execute("press GamePause");
		Assert.Equal(EGameSpeed.Pause, xGame.m_eGameSpeed);
		// Starting from Pause, eight presses end on TimeX20.
		for (int i = 0; i < 8; i++)
			xHost.Execute("press GameSpeedUp");
		Assert.Equal(EGameSpeed.TimeX20, xGame.m_eGameSpeed);
	}

	[Fact]
	public void J21_FastForwardToTheNextTask()
	{
		// Builds the airport world into the main scene and returns once the flight setup shows.
		ConsoleHost xHost = World.NewGame(() => World.Airport());
		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		xHost.Frames(30);
		// There is a next task only if there is at least one user flight.
		Assert.NotEmpty(FlightManager.me.m_axUserFlight);
		DateTime xStart = MainGame.me.Game.Time;
		xHost.Execute("press GameNextEvent");
		// Waits until a user task is active and the game no longer waits for it.
		Boot.Until(xHost, () => FlightManager.me.m_iUserActiveTask > 0 && !MainGame.me.m_bWaitUntilNextTask, 600);
		Assert.True(MainGame.me.Game.Time > xStart.AddMinutes(10));
		// Fast-forward leaves the game paused at the task.
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
	}
}

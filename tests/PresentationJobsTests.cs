using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Xunit;
using Xunit.Abstractions;

/// <summary>Tutorials, cheats, focus, tooltips, minimap, pointer, sound, transitions, cosmetics (J-62..J-79).</summary>
public class PresentationJobsTests
{
	readonly ITestOutputHelper m_xOut;
	public PresentationJobsTests(ITestOutputHelper xOut) { m_xOut = xOut; }

	//----------------------------------------------------------
	// New game with the tutorials option as given; until the welcome prompt or the flight setup shows.
	static ConsoleHost NewGame(bool bTutorials)
	{
		ConsoleHost xHost = Boot.Menu();
		MainOptionsManager.me.m_xOptions.m_bTutorials = bTutorials;
		Assert.True(xHost.Click("NewGame"));
		Boot.Until(xHost, () => FormManager.me != null && (FormManager.me.formTutorial.isShown() || FormManager.me.formFlightsSetup.isShown()), 300);
		xHost.Frames(2);
		return xHost;
	}

	static void Click(ConsoleHost xHost, string sName)
	{
		Assert.True(xHost.Click(sName), "no active button " + sName);
		xHost.Frames(5);
	}

	static void Press(ConsoleHost xHost, string sAction)
	{
		xHost.Execute("press " + sAction);
		xHost.Frames(1);
	}

	static void ClickRow(ConsoleHost xHost, string sName)
	{
		Object.FindObjectsOfType<Button>().First(x => x.gameObject.activeInHierarchy
			&& x.transform.FindDeepChild<TMP_Text>("textName") is TMP_Text xText && xText.text == sName).onClick.Invoke();
		xHost.Frames(5);
	}

	static bool Showing<T>() where T : Tutorial
	{
		return FormManager.me.formTutorial.isShowing(TutorialManager.GetTutorial<T>());
	}

	// Welcome answered yes, the goals' first stage confirmed, the day's flight setup accepted.
	static ConsoleHost ToControls()
	{
		ConsoleHost xHost = NewGame(true);
		Click(xHost, "btnYes");
		Click(xHost, "btnOk");
		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		xHost.Frames(5);
		return xHost;
	}

	// Controls done (time speed, group switch), the HQ tutorial started at the HQ.
	static ConsoleHost ToHQ()
	{
		ConsoleHost xHost = ToControls();
		Press(xHost, "GameSpeedUp");
		Click(xHost, "btnTasks");
		xHost.Frames(10);
		Click(xHost, "btnHome");
		return xHost;
	}

	//----------------------------------------------------------
	[Fact]
	public void J62_WelcomeYesKeepsTutorialsAndShowsGoals()
	{
		ConsoleHost xHost = NewGame(true);
		Assert.True(Showing<WelcomeTutorial>());
		Assert.Contains("textTopic: tutorial_welcome_title", Boot.Screen(xHost));
		Assert.False(FormManager.me.formFlightsSetup.isShown());

		Click(xHost, "btnYes");
		Assert.True(MainOptionsManager.me.m_xOptions.m_bTutorials);
		Assert.True(TutorialManager.TutorialComplete<WelcomeTutorial>());
		Assert.True(Showing<GameGoalsTutorial>());
		Assert.Contains("textTopic: tutorial_gamegoals_title", Boot.Screen(xHost));
	}

	[Fact]
	public void WelcomeNoTurnsTutorialsOffAndOpensFlightSetup()
	{
		ConsoleHost xHost = NewGame(true);
		Click(xHost, "btnNo");
		Assert.False(MainOptionsManager.me.m_xOptions.m_bTutorials);
		Assert.False(TutorialManager.TutorialsActive);
		Assert.True(FormManager.me.formFlightsSetup.isShown());
		Assert.False(FormManager.me.formTutorial.isShown());
		Assert.False(TutorialManager.IsTutorialActive<GameGoalsTutorial>());
	}

	[Fact]
	public void J63_GameGoalsStaysBesideFlightSetupThenHandsOnToControls()
	{
		ConsoleHost xHost = NewGame(true);
		Click(xHost, "btnYes");
		Click(xHost, "btnOk");
		Assert.True(FormManager.me.formFlightsSetup.isShown());
		Assert.True(Showing<GameGoalsTutorial>());
		Assert.Contains("textTopic: tutorial_gamegoals_title2", Boot.Screen(xHost));

		Click(xHost, "btnAccept");
		Click(xHost, "btnOK");
		xHost.Frames(5);
		Assert.True(TutorialManager.TutorialComplete<GameGoalsTutorial>());
		Assert.True(Showing<ControlsTutorial>());
	}

	[Fact]
	public void J64_ControlsTutorialEndsAfterSpeedAndGroupSwitch()
	{
		ConsoleHost xHost = ToControls();
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
		Assert.False(FormManager.me.formAdministration.m_xBtnGasStation.interactable);
		// Next day is locked while it runs.
		Press(xHost, "GameNextDay");
		Assert.False(FormManager.me.formQuery.isShown());

		Press(xHost, "GameSpeedUp");
		Assert.Contains("textDescription: tutorial_controls_description_timedone", Boot.Screen(xHost));
		Click(xHost, "btnTasks");
		Assert.True(TutorialManager.TutorialComplete<ControlsTutorial>());
		Assert.False(FormManager.me.formTutorial.isShown());
		Assert.True(FormManager.me.formAdministration.m_xBtnGasStation.interactable);
		// Away from the HQ, the hint points there.
		Assert.Contains("textSubject: tutorial_hq_title", Boot.Screen(xHost));
	}

	[Fact]
	public void J65_HQTutorialWalksListsAndHiring()
	{
		ConsoleHost xHost = ToHQ();
		Assert.True(Showing<HQTutorial>());
		Assert.False(FormManager.me.formAdministration.IsActive);

		Click(xHost, "btnAvailableVehicles");
		Assert.Contains("textDescription: tutorial_hq_description_vehicle", Boot.Screen(xHost));
		Click(xHost, "btnAvailablePersonnel");
		Assert.Contains("textDescription: tutorial_hq_description_personnel", Boot.Screen(xHost));
		// The list cannot be closed before a hire.
		FormManager.me.formList.OnCloseClick();
		xHost.Frames(1);
		Assert.True(FormManager.me.formList.isShown());

		ClickRow(xHost, PersonnelManager.me.m_axAvailable[0].m_sName);
		Click(xHost, "btnAction1");
		Click(xHost, "btnOK");
		FormManager.me.formList.OnCloseClick();
		xHost.Frames(10);
		m_xOut.WriteLine(Boot.Screen(xHost));
		Assert.True(TutorialManager.TutorialComplete<HQTutorial>());
		Assert.True(FormManager.me.formAdministration.IsActive);
		Assert.False(FormManager.me.formTutorial.isShown());
	}
}

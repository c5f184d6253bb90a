/*
 * Runs the menu and the game through a console host and checks each menu job as an xunit fact.
 * Most facts start from Restart or NewGame, which clear the static localization and save-load
 * state and then boot the menu on a data folder. The helpers press an input action one frame at a
 * time, click buttons, and call Settle, which waits until no UI transition runs and navigation is
 * allowed so the next input reaches a settled page. Saves are checked two ways: as slot files
 * under the folder's Player directory, and as the serialized game state from State. Facts that
 * need data kept over a restart use a fresh temp folder from NewFolder.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ralleno.Framework20;
using Xunit;

public class MenuJobsTests
{
	/// <summary>
	/// Both properties read the static instances on each access, so after a Restart they follow
	/// whatever instance is current at that moment.
	/// </summary>
	static MainGameMenu Menu => MainGameMenu.me;
	static TOptions Options => MainOptionsManager.me.m_xOptions;

	/// <summary>An input action down for one frame, then up for one (so the next press is a new one).</summary>
	static void Press(ConsoleHost xHost, string sAction, int iTimes = 1)
	{
		// Each press is followed by one frame, so repeated presses of the same action count as
		// separate presses; iTimes of zero or less presses nothing.
		for (int i = 0; i < iTimes; i++)
		{
			xHost.Execute("press " + sAction);
			xHost.Frames(1);
		}
	}

	/// <summary>Clicks a menu button and waits until its page (or the menu) has settled.</summary>
	static void Click(ConsoleHost xHost, string sButton)
	{
		// ConsoleHost.Click returns false when no active button has that name, and the message
		// names the missing button.
		Assert.True(xHost.Click(sButton), "no active button " + sButton);
		Settle(xHost);
	}

	static void Settle(ConsoleHost xHost)
	{
		// One frame lets the click take effect before the wait condition is first checked.
		xHost.Frames(1);
		Boot.Until(xHost, () => UITransitionManager.me.m_axTransition.Count == 0 && Menu.MainMenu.navigationAllowed, 300);
	}

	static MenuPage Page(string sName) => Menu.MainMenu.FindPage(sName);

	/// <summary>The start run again on the same data folder, as a new process: no language chosen yet.</summary>
	static ConsoleHost Restart(string sDataFolder)
	{
		// These are static and outlive a single fact, so an earlier fact's language or loaded save
		// would otherwise carry into this boot.
		LocalizationManager.m_xActiveLanguage = null;
		TSaveLoadManager.CurrentGameState.Clear();
		TSaveLoadManager.ClearLoadedGameState();
		ConsoleHost xHost = Boot.Menu(sDataFolder);
		// Waiting for the options loading to end makes the Options read afterwards the ones loaded
		// from this folder.
		Boot.Until(xHost, () => !MainOptionsManager.me.LoadingStatistiscs && Menu.MainMenu.navigationAllowed, 300);
		return xHost;
	}

	/// <summary>Menu, then New Game (tutorials off, optionally with World's small airport); the flight setup accepted, the clock at x1.</summary>
	static ConsoleHost NewGame(string sDataFolder, bool bAirport = false)
	{
		ConsoleHost xHost = Restart(sDataFolder);
		// Only with bAirport is the MainScene builder replaced by one that also adds the small
		// airport.
		if (bAirport)
			SceneManager.RegisterScene("MainScene", () => { MainSceneBuilder.Build(); World.Airport(); });
		// The game then starts with tutorials inactive, which J11 checks before it switches them
		// on.
		Options.m_bTutorials = false;
		Assert.True(xHost.Click("NewGame"));
		// New Game opens the flight setup form; the clicks below wait a few frames each so the
		// next form can appear.
		Boot.Until(xHost, () => FormManager.me != null && FormManager.me.formFlightsSetup.isShown(), 300);
		Assert.True(xHost.Click("btnAccept"));
		xHost.Frames(5);
		Assert.True(xHost.Click("btnOK"));
		xHost.Frames(5);
		// One GameSpeedUp press must leave the clock at Normal, and the assert enforces this
		// before any fact uses the game.
		Press(xHost, "GameSpeedUp");
		Assert.Equal(EGameSpeed.Normal, MainGame.me.Game.m_eGameSpeed);
		return xHost;
	}

	static void Pause(ConsoleHost xHost)
	{
		Press(xHost, "Pause");
		Settle(xHost);
		// Pausing must open the main menu; the later menu clicks rely on it.
		Assert.True(Menu.MainMenu.m_bVisible);
	}

	/// <summary>
	/// Slot files have no extension; for example Slot(f, 2) is f/Player/Game2, and "Player" is also
	/// the profile signed in by J15.
	/// </summary>
	static string Slot(string sDataFolder, int i) => Path.Combine(sDataFolder, "Player", "Game" + i);

	/// <summary>From the paused game's main menu: the saved-games page in the given mode (SaveGame, LoadGame, DeleteGame).</summary>
	static void SavedGames(ConsoleHost xHost, string sMode)
	{
		Click(xHost, "SavedGames");
		Click(xHost, sMode);
		// Three frames let the list of slots fill before an entry is selected.
		xHost.Frames(3);
	}

	/// <summary>Accept on the selected list entry, and on its confirm if one is asked; then the files settle.</summary>
	static void Accept(ConsoleHost xHost, bool bConfirm = false)
	{
		Press(xHost, "Action");
		// The dialog is asserted before the second press, so a missing confirm fails here instead
		// of the press landing elsewhere.
		if (bConfirm)
		{
			Settle(xHost);
			Assert.True(Menu.mainMenuDialog.isShown());
			Press(xHost, "Action");
		}
		// Ten frames give the save or delete time to reach the files before they are read.
		xHost.Frames(10);
	}

	/// <summary>The whole game state as TGameState saves it, less the played-time counter (it runs on in the menu).</summary>
	static string State() => System.Text.RegularExpressions.Regex.Replace(Xml(TSaveLoadManager.CurrentGameState.GetSaveData()), "<gameplayTime>[^<]*</gameplayTime>", "");

	/// <summary>
	/// Disposing the XmlWriter flushes it into the StringWriter before ToString reads the text.
	/// State strips gameplayTime from this text so that two states compare equal while time runs
	/// on.
	/// </summary>
	static string Xml(GameStateData xData)
	{
		StringWriter xText = new StringWriter();
		using (System.Xml.XmlWriter xWriter = System.Xml.XmlWriter.Create(xText))
			new System.Runtime.Serialization.DataContractSerializer(typeof(GameStateData)).WriteObject(xWriter, xData);
		return xText.ToString();
	}

	/// <summary>Until the game scene is loaded again and the save restored into it.</summary>
	static void UntilLoaded(ConsoleHost xHost, MainGame xOld)
	{
		// Checking against xOld makes the wait hold until a new MainGame exists, not just the one
		// that was running before the load.
		Boot.Until(xHost, () => MainGame.me != xOld && MainGame.me != null && !MainGame.me.HideOnStart.gameObject.activeSelf && !Menu.MainMenu.m_bVisible, 300);
		xHost.Frames(2);                        // the tutorials are restored a frame later
	}

	/// <summary>
	/// The "N" format gives 32 hex digits without hyphens, so each call returns a folder that no
	/// other fact uses.
	/// </summary>
	static string NewFolder() => Path.Combine(Path.GetTempPath(), "airport-menu-" + Guid.NewGuid().ToString("N"));

	[Fact]
	public void J13_ExitAsksThenQuits()
	{
		ConsoleHost xHost = Boot.Menu();
		Click(xHost, "Exit");
		Assert.True(Menu.mainMenuDialog.isShown());
		Assert.Contains("textTitle: Exit", Boot.Screen(xHost));
		Click(xHost, "btnCancel");              // No
		Assert.False(Menu.mainMenuDialog.isShown());
		// Answering No must not request a quit.
		Assert.False(Host.QuitRequested);

		Click(xHost, "Exit");
		Assert.True(xHost.Click("btnOK"));      // Yes
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void J8_VideoSettingsApplyAndKeep()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = Restart(sFolder);
		Click(xHost, "Options");
		Click(xHost, "Video");
		Press(xHost, "Right");                  // Resolution: 1920x1080 -> 1280x720
		Press(xHost, "Down", 2);
		Press(xHost, "Left");                   // Quality: High -> Medium
		Click(xHost, "Apply");
		Assert.True(Menu.videoSettingsDialog.isShown());
		Assert.Equal(1280, Screen.width);

		Press(xHost, "Action");                 // Yes: keep
		// This waits 16 seconds of frame time, past the 15-second revert countdown, so the kept
		// resolution has to survive that timeout; with a FrameTime of 0.02 this is 800 frames.
		xHost.Frames((int)(16 / Host.FrameTime));
		Assert.False(Menu.videoSettingsDialog.isShown());
		Assert.Equal(1280, Screen.width);
		// A detail of 1 is Medium; the revert test shows High as 2.
		Assert.Equal(1, Options.m_xVideo.m_iDetail);

		// A restart on the same folder shows that the quality was saved, not just applied.
		Restart(sFolder);
		Assert.Equal(1, Options.m_xVideo.m_iDetail);
	}

	[Fact]
	public void Video_UnansweredConfirmRevertsResolutionFullscreenAndQuality()
	{
		ConsoleHost xHost = Boot.Menu();
		Click(xHost, "Options");
		Click(xHost, "Video");
		Press(xHost, "Left");                   // Resolution: 1920x1080 -> 1600x900
		Press(xHost, "Down");
		Press(xHost, "Left");                   // Fullscreen: On -> Off
		Press(xHost, "Down");
		Press(xHost, "Left");                   // Quality: High -> Medium
		Click(xHost, "Apply");
		xHost.Frames(3);
		Assert.Equal(1600, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Contains("reverted in 15 seconds", Boot.Screen(xHost));

		// 15.5 seconds passes the 15-second countdown with no answer, so every changed setting
		// must revert.
		xHost.Frames((int)(15.5f / Host.FrameTime));
		Assert.False(Menu.videoSettingsDialog.isShown());
		Assert.Equal(1920, Screen.width);
		Assert.True(Screen.fullScreen);
		Assert.Equal(2, Page("Page_Video").FindButton("Quality").ActiveOption);
		Assert.Equal(2, Options.m_xVideo.m_iDetail);
		// The Resolution row must be usable again after the revert.
		Assert.True(Page("Page_Video").FindButton("Resolution").Enabled);
	}

	[Fact]
	public void J9_AudioVolumesKeptOverRestart()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = Restart(sFolder);
		Click(xHost, "Options");
		Click(xHost, "Audio");
		Press(xHost, "Left");                   // Main 100 -> 95
		Press(xHost, "Down");
		Press(xHost, "Left", 2);                // Music 70 -> 60
		Click(xHost, "_Back");

		Restart(sFolder);
		// Volumes are stored as fractions: 95 becomes 0.95, and two steps of 5 take Music from 70
		// to 60. Effects was not touched and stays 1.
		Assert.Equal(0.95f, Options.m_xAudio.m_fMainVolume, 3);
		Assert.Equal(0.60f, Options.m_xAudio.m_fMusicVolume, 3);
		Assert.Equal(1f, Options.m_xAudio.m_fEffectsVolume, 3);
	}

	[Fact]
	public void J10_ControlsSensitivityAndInvertY()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = Restart(sFolder);
		Click(xHost, "Options");
		Click(xHost, "Controls");
		Press(xHost, "Right");                  // Sensitivity 50 -> 55
		Press(xHost, "Down");
		Press(xHost, "Right");                  // Invert Y on
		Click(xHost, "_Back");

		Restart(sFolder);
		// One step of 5 takes Sensitivity from 50 to 55, stored as 0.55.
		Assert.Equal(0.55f, Options.m_xControls.Sensitivity, 3);
		Assert.True(Options.m_xControls.InvertY);
	}

	[Fact]
	public void J12_LanguageFromFilesKeptInOptions()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = Restart(sFolder);
		string[] asLanguages = LocalizationManager.GetLanguages();
		Assert.Equal(5, asLanguages.Length);
		Click(xHost, "Options");
		Assert.Contains("Value: English", Boot.Screen(xHost));   // no language stored: the list shows the active one
		// Four Down presses reach the language row.
		Press(xHost, "Down", 4);
		Press(xHost, "Right");
		// This is the entry after English, wrapping around: if English is at index 4, (4 + 1) % 5
		// = 0, the first language.
		string sChosen = asLanguages[(Array.IndexOf(asLanguages, "English") + 1) % 5];
		Assert.Equal(sChosen, LocalizationManager.m_xActiveLanguage.m_sName);
		Assert.Contains("Value: " + sChosen, Boot.Screen(xHost));

		Restart(sFolder);
		Assert.Equal(sChosen, Options.m_sLanguage);
		Assert.Equal(sChosen, LocalizationManager.m_xActiveLanguage.m_sName);
		// The active language is static and is cleared so it does not carry into later facts.
		LocalizationManager.m_xActiveLanguage = null;
	}

	[Fact]
	public void Language_UnreadableFileFallsBackToEnglish()
	{
		string sAssets = Host.StreamingAssetsPath;
		string sTemp = NewFolder();
		Directory.CreateDirectory(Path.Combine(sTemp, "Localization"));
		foreach (string sName in new[] { "English", "Deutsch" })
			File.Copy(Path.Combine(sAssets, "Localization", sName + ".language"), Path.Combine(sTemp, "Localization", sName + ".language"));
		// The temp folder holds three language files, two copied and one written here, so the list
		// arithmetic below uses 3.
		File.WriteAllLines(Path.Combine(sTemp, "Localization", "Klingon.language"), new[] { "tlh", "Klingon", "Yes" });
		Host.StreamingAssetsPath = sTemp;
		try
		{
			// With a null data folder, no saved language exists and the list starts at English.
			ConsoleHost xHost = Restart(null);
			string[] asLanguages = LocalizationManager.GetLanguages();
			int iDeutsch = Array.IndexOf(asLanguages, "Deutsch"), iKlingon = Array.IndexOf(asLanguages, "Klingon");
			Click(xHost, "Options");
			Press(xHost, "Down", 4);
			// This is the number of Right presses from English to Deutsch, with wraparound; with
			// English at 1 and Deutsch at 0 it is (0 + 3 - 1) % 3 = 2, going 1, 2, 0.
			Press(xHost, "Right", (iDeutsch + 3 - Array.IndexOf(asLanguages, "English")) % 3);   // the list starts at the active English
			Assert.Equal("Deutsch", LocalizationManager.m_xActiveLanguage.m_sName);
			// With three entries, the written file is Deutsch's right neighbour or its left one,
			// so one press in the matching direction selects it.
			Press(xHost, (iDeutsch + 1) % 3 == iKlingon ? "Right" : "Left");
			Assert.Equal("English", LocalizationManager.m_xActiveLanguage.m_sName);
			Assert.Equal("English", Options.m_sLanguage);
		}
		finally
		{
			// These are restored in finally so a failed assert does not leave later facts on the
			// temp assets.
			Host.StreamingAssetsPath = sAssets;
			LocalizationManager.m_xActiveLanguage = null;
		}
	}

	[Fact]
	public void J15_ProfileSignOutDropsOptionsAndSaves()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = Restart(sFolder);
		Click(xHost, "Options");
		Click(xHost, "Audio");
		Press(xHost, "Left");
		Click(xHost, "_Back");
		Assert.Equal(0.95f, Options.m_xAudio.m_fMainVolume, 3);

		// Signing out drops the profile's options back to their defaults, so the main volume
		// returns to 1.
		Profiles.SignOut();
		xHost.Frames(2);
		Assert.Equal(1f, Options.m_xAudio.m_fMainVolume, 3);
		Click(xHost, "_Back");
		Click(xHost, "SavedGames");
		Assert.True(xHost.Click("LoadGame"));
		xHost.Frames(5);
		// The page did not start a search for saved games, so navigation stays allowed.
		Assert.True(Menu.MainMenu.navigationAllowed, "no profile: the saved games are not searched");

		Profiles.SignIn("Player");
		// Options reload after sign-in and are not ready at once, so this waits until the stored
		// 0.95 appears.
		Boot.Until(xHost, () => Options.m_xAudio.m_fMainVolume < 1f, 60);
		Assert.Equal(0.95f, Options.m_xAudio.m_fMainVolume, 3);
	}

	[Fact]
	public void J14_PauseMenuAndResume()
	{
		ConsoleHost xHost = NewGame(null);
		Pause(xHost);
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
		Assert.True(FormManager.me.formAdministration.IsPaused);
		Assert.Contains("[MenuPage] Page_Main", Boot.Screen(xHost));

		// Cancel on the main page of a paused game resumes it.
		Press(xHost, "Cancel");
		Settle(xHost);
		Assert.False(Menu.MainMenu.m_bVisible);
		Assert.Equal(EGameSpeed.Normal, MainGame.me.Game.m_eGameSpeed);
		Assert.False(FormManager.me.formAdministration.IsPaused);
	}

	[Fact]
	public void J17_PlatformSuspendPausesTheGame()
	{
		ConsoleHost xHost = NewGame(null);
		// This raises the platform's system pause, as a suspend does.
		Platform.RaiseSystemPause(true);
		xHost.Frames(2);
		Assert.True(Menu.MainMenu.m_bVisible);
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
	}

	[Fact]
	public void J16_ControllerDisconnectDialogPausesTheGameUntilAJoystickButton()
	{
		ConsoleHost xHost = NewGame(null);
		UserInput.DisconnectController();
		xHost.Frames(2);
		Assert.True(Menu.controllerDisconnectDialog.isShown());
		Assert.Contains("controller_disconnect_title", Boot.Screen(xHost));
		Assert.Equal(EGameSpeed.Pause, MainGame.me.Game.m_eGameSpeed);
		Press(xHost, "Pause");                  // not a joystick button: no menu, the dialog stays
		Assert.False(Menu.MainMenu.m_bVisible);
		Assert.True(Menu.controllerDisconnectDialog.isShown());

		// A virtual joystick is connected, and button 0 is held for one frame and then released.
		Rewired.Joystick xPad = Rewired.ReInput.controllers.ConnectJoystick();
		xPad.SetButton(0, true);
		xHost.Frames(1);
		xPad.SetButton(0, false);
		xHost.Frames(2);
		Assert.False(Menu.controllerDisconnectDialog.isShown());
		Assert.Equal(EGameSpeed.Normal, MainGame.me.Game.m_eGameSpeed);
	}

	[Fact]
	public void J11_GameplayOptionsInARunningGame()
	{
		ConsoleHost xHost = NewGame(null);
		Assert.False(TutorialManager.TutorialsActive);
		Pause(xHost);
		Click(xHost, "Options");
		Click(xHost, "GamePlay");
		Press(xHost, "Right");                  // Tutorials on
		Press(xHost, "Down");
		Press(xHost, "Right", 2);               // Currency Auto -> Dollars
		Click(xHost, "_Back");
		// Leaving the page applies the gameplay options at once in the running game.
		Assert.True(TutorialManager.TutorialsActive);
		Assert.True(Options.m_bTutorials);
		Assert.Equal(ECurrencyType.Dollars, MainGame.me.Game.currencyType);
		Assert.Equal(ECurrencyType.Dollars, Options.m_eCurrencyType);
	}

	[Fact]
	public void J5_SaveIntoNewSlotsAtMostSixAndOverASlotAfterItsConfirm()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder);
		Pause(xHost);
		SavedGames(xHost, "SaveGame");
		// Seven saves on the New Game entry must create Game0 to Game5 and no seventh file.
		for (int i = 0; i < 7; i++)
			Accept(xHost);                      // the New Game slot
		for (int i = 0; i < 6; i++)
			Assert.True(File.Exists(Slot(sFolder, i)));
		Assert.False(File.Exists(Slot(sFolder, 6)), "at most 6 slots");

		// The money becomes 50000 + 4321 = 54321, which marks whether Game0 has been overwritten.
		MainGame.me.Game.Earn(4321);
		Press(xHost, "Down");                   // Game0
		Press(xHost, "Action");
		Settle(xHost);
		Press(xHost, "Cancel");                 // No: kept as it was
		Settle(xHost);
		Assert.DoesNotContain("54321", File.ReadAllText(Slot(sFolder, 0)));
		Accept(xHost, true);
		Assert.Contains("54321", File.ReadAllText(Slot(sFolder, 0)));
	}

	[Fact]
	public void J4_LoadASavedGameBringsItBackAsSaved()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder, true);
		// A hired person and 60 frames of play put more than the starting data into the saved
		// state.
		PersonnelManager.me.PersonnelHire(PersonnelManager.me.m_axAvailable[0]);
		xHost.Frames(60);
		Pause(xHost);
		Assert.Equal(3, VehicleManager.me.m_axVehicle.Count);
		Assert.NotEmpty(FlightManager.me.m_axFlight);
		string sSaved = null;
		Action<bool> xOnSaved = bOk => sSaved = State();   // the state written, in the frame it is written
		TSaveLoadManager.OnSaveCompleted += xOnSaved;
		SavedGames(xHost, "SaveGame");
		Accept(xHost);
		// The handler is removed so later saves in other facts do not overwrite sSaved.
		TSaveLoadManager.OnSaveCompleted -= xOnSaved;

		Press(xHost, "Cancel", 2);              // leave the list, then the page
		Settle(xHost);
		Press(xHost, "Cancel");                 // resume
		Settle(xHost);
		// The next day, the extra money and the returned vehicle make the running state differ
		// from the save, so the comparison after loading means something.
		Press(xHost, "GameNextDay");
		xHost.Frames(60);
		MainGame.me.Game.Earn(999);
		VehicleManager.me.VehicleReturn(VehicleManager.me.m_axVehicle[0]);
		Assert.NotEqual(sSaved, State());

		Pause(xHost);
		SavedGames(xHost, "LoadGame");
		// The old instance lets UntilLoaded tell the reloaded game from the running one.
		MainGame xOld = MainGame.me;
		Press(xHost, "Action");
		Settle(xHost);
		Press(xHost, "Action");                 // a game runs: confirm
		UntilLoaded(xHost, xOld);
		Assert.Equal(sSaved, State());
		Assert.Equal(3, VehicleManager.me.m_axVehicle.Count);
		// The 999 earned after saving is gone, and the money is back to the saved 50000.
		Assert.Equal(50000, MainGame.me.Game.Money);
	}

	[Fact]
	public void J6_DeleteASaveAfterItsConfirm()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder);
		Pause(xHost);
		SavedGames(xHost, "SaveGame");
		Accept(xHost);
		Press(xHost, "Cancel");                 // leave the list
		Click(xHost, "DeleteGame");
		xHost.Frames(3);
		Press(xHost, "Action");
		Settle(xHost);
		Assert.Contains("Are you sure you want to delete this game?", Boot.Screen(xHost));
		Press(xHost, "Cancel");
		Settle(xHost);
		Assert.True(File.Exists(Slot(sFolder, 0)));

		Accept(xHost, true);
		Assert.False(File.Exists(Slot(sFolder, 0)));
		// With the only save deleted, the list shows its empty entry.
		Assert.Contains("textName: No results", Boot.Screen(xHost));
	}

	[Fact]
	public void Slot_NewSaveTakesTheFirstFreeName()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder);
		Pause(xHost);
		SavedGames(xHost, "SaveGame");
		Accept(xHost);
		Accept(xHost);
		Accept(xHost);
		Press(xHost, "Cancel");
		Click(xHost, "DeleteGame");
		xHost.Frames(3);
		// With Game0 to Game2 saved, Down selects Game1 in the delete list.
		Press(xHost, "Down");                   // Game1
		Accept(xHost, true);
		Assert.False(File.Exists(Slot(sFolder, 1)));

		Press(xHost, "Cancel");
		Click(xHost, "SaveGame");
		xHost.Frames(3);
		// The new save fills the gap at Game1 instead of taking Game3.
		Accept(xHost);
		Assert.True(File.Exists(Slot(sFolder, 1)));
		Assert.False(File.Exists(Slot(sFolder, 3)));
	}


	[Fact]
	public void J3_ContinueResumesTheGameOrLoadsTheSaveAfterARestart()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder);
		Pause(xHost);
		Click(xHost, "Continue");
		Assert.False(Menu.MainMenu.m_bVisible);
		Assert.Equal(EGameSpeed.Normal, MainGame.me.Game.m_eGameSpeed);

		// 50000 + 200000 gives the 250000 checked after Continue.
		MainGame.me.Game.Earn(200000);          // unlocks MoneyEarned, kept in the statistics
		Pause(xHost);
		SavedGames(xHost, "SaveGame");
		Accept(xHost);
		string sSaved = State();

		xHost = Restart(sFolder);
		// Continue is enabled after a restart because a save exists in the folder.
		Assert.True(Page("Page_Main").FindButton("Continue").Enabled);
		MainGame xOld = MainGame.me;
		Assert.True(xHost.Click("Continue"));
		UntilLoaded(xHost, xOld);
		Assert.Equal(250000, MainGame.me.Game.Money);
		Assert.Equal(sSaved, State());
		// achievementData is private and is read through reflection to check that the achievement
		// was kept over the restart.
		var axAchievements = (System.Collections.Generic.List<AchievementData>)typeof(Statistics)
			.GetField("achievementData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Statistics.Instance);
		Assert.Contains(axAchievements, x => x.id == "MoneyEarned");
	}

	[Fact]
	public void Continue_LoadsTheNewestSaveNotTheHighestSlot()
	{
		string sFolder = NewFolder();
		ConsoleHost xHost = NewGame(sFolder);
		Pause(xHost);
		SavedGames(xHost, "SaveGame");
		// Down selects Game0, the first entry after New Game, so the last save overwrites it with
		// 50003. Game1 keeps 50001 and has the higher slot number, but Game0 was written last.
		Accept(xHost);                          // Game0: 50000
		MainGame.me.Game.Earn(1);
		Accept(xHost);                          // Game1: 50001
		MainGame.me.Game.Earn(2);
		Press(xHost, "Down");
		Accept(xHost, true);                    // over Game0: 50003

		xHost = Restart(sFolder);
		MainGame xOld = MainGame.me;
		Assert.True(xHost.Click("Continue"));
		UntilLoaded(xHost, xOld);
		Assert.Equal(50003, MainGame.me.Game.Money);
	}

	/// <summary>
	/// The fields cover long, Vector2, Quaternion, Color and DateTime for the text serializer round
	/// trip.
	/// </summary>
	public class SerializedFields { public long m_lCount; public Vector2 m_vSize; public Quaternion m_qTurn; public Color m_xColor; public DateTime m_xDate; }

	[Fact]
	public void TextSerializerReadsBackTheFieldTypesItWrites()
	{
		// 1L << 40 needs more than 32 bits, and 0.123456f checks that floats are written without
		// losing digits.
		SerializedFields xSaved = new SerializedFields { m_lCount = 1L << 40, m_vSize = new Vector2(0.123456f, -2), m_qTurn = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f),
			m_xColor = new Color(0.12345f, 0.5f, 1, 0.25f), m_xDate = new DateTime(2026, 12, 17, 6, 15, 30, 125) };
		MemoryStream xStream = new MemoryStream();
		new torralor.TFile().Save(new torralor.TTextWriter(xStream), xSaved);
		// The reader parses a copy of the written bytes, and the object is the first one under its
		// root.
		SerializedFields xLoaded = new torralor.TTextReader(new MemoryStream(xStream.ToArray())).m_xRoot.m_axObject[0].Deserialize<SerializedFields>();
		// The tuple compares all five fields at once, each with exact equality.
		Assert.Equal((xSaved.m_lCount, xSaved.m_vSize, xSaved.m_qTurn, xSaved.m_xColor, xSaved.m_xDate), (xLoaded.m_lCount, xLoaded.m_vSize, xLoaded.m_qTurn, xLoaded.m_xColor, xLoaded.m_xDate));
	}

	[Fact]
	public void ProfileSignOutInARunningGameUnloadsIt()
	{
		ConsoleHost xHost = NewGame(null);
		Profiles.SignOut();
		xHost.Frames(5);
		// Signing out in a running game must mark the game inactive and unloaded, unload
		// MainScene, show the menu and leave no MainGame.
		Assert.False(Menu.m_bGameActive);
		Assert.False(Menu.m_bGameLoaded);
		Assert.False(SceneManager.GetSceneByName("MainScene").isLoaded);
		Assert.True(Menu.MainMenu.m_bVisible);
		Assert.False(MainGame.me != null);
	}
}

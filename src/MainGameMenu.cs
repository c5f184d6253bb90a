/*
 * Runs the game's front-end menu. It shows a splash, then the main menu, and starts, reloads or
 * unloads the additively loaded "MainScene" behind it. Awake subscribes to platform, profile,
 * options-save and controller events and loads the "Globals" scene. Update opens the menu once
 * ActivateMainMenu has been called and the minimum splash time has passed; after that it polls
 * input, loading progress, pending resolution changes and save completion. Menu pages report
 * through OnMainMenuClick, which sets up each page as it opens and routes button presses to game
 * start, continue, save slots and options. Video settings are staged in the current fields,
 * applied in two steps across frames, then kept or reverted against the previous fields, while
 * profile sign-outs decide whether the game scene is unloaded and the profile's options released.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using TMPro;
using Ralleno.Framework20;
using Profile = Ralleno.Framework20.Profiles.Profile;
using FileDefinition = Ralleno.Framework20.UserData.FileDefinition;
using SearchResult = Ralleno.Framework20.UserData.SearchResult;
using Result = Ralleno.Framework20.UserData.Result;

using Rewired;

/// <summary>
/// Scene-level menu controller; Awake stores the instance in the static me so other code can reach
/// it without a reference.
/// </summary>
public class MainGameMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the most recent instance; Update reads MainMenu through it while a scene is
	/// loading.
	/// </summary>
	public static MainGameMenu me;
	public MainMenu MainMenu;
	public GameObject LoadingForm;
	public Slider LoadingSlider;
	public GameObject LoadingSpinner;
	public GameObject HelpIcons;
	public Camera Camera;

	/// <summary>
	/// True while a game is running; set by StartNewGameCarrier and cleared before every reload,
	/// unload or sign-out of the active game.
	/// </summary>
	[HideInInspector] public bool m_bGameActive = false;
	/// <summary>
	/// True once MainScene has finished loading, until UnloadScene or ReloadMainScene has unloaded
	/// it again.
	/// </summary>
	[HideInInspector] public bool m_bGameLoaded = false;
	/// <summary>
	/// Non-null only while a MainScene load is in flight; StartNewGame, Profiles_OnDeactivated and
	/// Platform_OnSystemPause read it as "loading", and Update feeds its progress to LoadingSlider.
	/// </summary>
	[HideInInspector] public AsyncOperation m_xMainSceneLoading;

	public FormQuery mainMenuDialog;
	public FormVideoSettingsDialog videoSettingsDialog;
	public FormControllerDisconnect controllerDisconnectDialog;

	/// <summary>
	/// Minimum seconds the spinner stays up for an options save that does not finish in the frame
	/// it started.
	/// </summary>
	private const float MIN_SAVE_TIME_S = 1.0f;
	/// <summary>
	/// Minimum seconds the splash shows before Update may open the main menu.
	/// </summary>
	private const float MIN_SPLASH_TIME_S = 3.0f;

	public TextMeshProUGUI versionText;

	public GameObject splash;

	/// <summary>
	/// Raised by Platform_OnSystemPause; nothing in this class clears it.
	/// </summary>
	[HideInInspector] public bool requestSystemPause = false;
	
	bool platformInitialized = false;
	Profile gameProfile;
	/// <summary>
	/// Profile that signed out while MainScene was loading or loaded without an active game;
	/// StartLoadingMainScene unloads the scene for it once a load finishes.
	/// </summary>
	Profile pendingSignoutProfile = null;
	/// <summary>
	/// Cached state of Rewired's "MainMenu" maps for player 0, starting enabled, so
	/// SetMainMenuControllerMapEnabled only calls Rewired when the state changes.
	/// </summary>
	bool mainMenuControllerMapEnabled = true;

	/// <summary>
	/// Set by ActivateMainMenu; Update needs it together with the splash time before starting the
	/// menu.
	/// </summary>
	bool canStartMainMenu = false;
	bool mainMenuStarted = false;
	/// <summary>
	/// True while UnloadScene runs, so DeactivateMenuCamera ignores requests and the menu camera
	/// stays on.
	/// </summary>
	bool lockCameraChanges = false;
	bool onMainMenu;
	/// <summary>
	/// Time the user data read began; if statistics are still loading 20 s after this, Update
	/// raises showingTrophiesDialog.
	/// </summary>
	float loadingStartTimeS = 0.0f;
	/// <summary>
	/// Most recent save found by the user data search; Continue loads it when no game is active.
	/// </summary>
	FileDefinition continueGameFileDefinition;

	/// <summary>
	/// Video page flow: onVideoOptionsPage while the page is open, changingResolution while a
	/// change is being applied, needsResolutionChange set by LateUpdate so the follow-up step runs
	/// from the next Update, and needsActivate to re-enable the page's controls afterwards.
	/// </summary>
	bool onVideoOptionsPage;
	bool needsResolutionChange;
	bool changingResolution;
	bool needsActivate;

	/// <summary>
	/// Staged video settings chosen on the page but not yet accepted.
	/// </summary>
	Resolution currentResolution;
	bool currentFullscreen;
	int currentQualityLevel;

	/// <summary>
	/// Index into Screen.resolutions that matches currentResolution.
	/// </summary>
	int resolutionIndex;

	/// <summary>
	/// Last accepted video settings; Apply stays enabled only while staged values differ from
	/// these, and declining the confirmation reverts to them.
	/// </summary>
	bool previousFullscreen;
	int previousResolutionIndex;
	Resolution previousResolution;
	int previousQualityLevel;

	/// <summary>
	/// saveStartThisFrame is cleared in every LateUpdate, so a save that completes in the frame it
	/// started unlocks the menu at once; otherwise Update waits for MIN_SAVE_TIME_S.
	/// </summary>
	float saveStartTimeS = 0.0f;
	bool saveComplete = false;
	bool saveStartThisFrame = false;
	bool onSavedGamesPage;

	float splashStartTimeS = 0.0f;

	/// <summary>
	/// Raised when statistics are still loading 20 s after the read started, and lowered once they
	/// have finished.
	/// </summary>
	bool showingTrophiesDialog = false;

	private void Awake()
	{
		// The splash timer starts here, but Update restarts it during the first two frames.
		splash.SetActive(true);
		splashStartTimeS = Time.realtimeSinceStartup;

		me = this;

		// The platform may have initialized before this object existed; the OnInitialized handler
		// only covers later initialization.
		if(Platform.initialized)
		{
			platformInitialized = true;
		}

		Platform.OnInitialized += Platform_OnInitialized;
		Platform.OnRequestUserDataRead += Platform_OnRequestUserDataRead;
		Platform.OnUserDataReadCompleted += Platform_OnUserDataReadCompleted;
		Platform.OnSystemPause += Platform_OnSystemPause;

		Profiles.OnActivated += Profiles_OnActivated;
		Profiles.OnDeactivated += Profiles_OnDeactivated;

		MainOptionsManager.me.OnSaveCompleted += MainOptionsManager_OnSaveCompleted;

		// Lets newly connected controllers pick up the cached menu map state.
		ReInput.ControllerConnectedEvent += Rewired_OnJoystickConnected;
		// Each disconnect reported for a profile shows the reconnect dialog for that profile.
		UserInput.OnControllerDisconnected += (Profile profile) =>
		{
			controllerDisconnectDialog.Show(profile);
		};

		Achievements.Initialize(Resources.Load<Ralleno.Build.SKUInfo>("skuInfo"));
		
		LoadGlobalScene();
	}

	// Only Called if enabled
	void Start()
	{	
		versionText.text = "Development Build v. " + Ralleno.Build.Version.Revision + "-Windows";
		
		LoadingForm.gameObject.SetActive(false);
	}

	/// <summary>
	/// Loads "Globals" additively only when it isn't already loaded, so repeated calls keep a
	/// single copy.
	/// </summary>
	public static void LoadGlobalScene()
	{
		Scene s = SceneManager.GetSceneByName("Globals");
		if (!s.isLoaded)
		{
			SceneManager.LoadScene("Globals", LoadSceneMode.Additive);
		}
	}

	/// <summary>
	/// Disables menu controls and loads MainScene additively behind LoadingForm. When the load is
	/// done it starts the game, or, if a profile signed out during the load, clears the loaded
	/// state and unloads the scene again with deactivation.
	/// </summary>
	IEnumerator StartLoadingMainScene()
	{
		SetMainMenuControllerMapEnabled(false);
		m_xMainSceneLoading = SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Additive);
		// If Unity returns no operation, the coroutine ends with LoadingForm untouched and nothing
		// marked as loaded.
		if(m_xMainSceneLoading == null)
		{
			yield break;
		}

		m_xMainSceneLoading.allowSceneActivation = true;
		m_xMainSceneLoading.priority = 1;

		MainMenu.m_xActivatePage.Hide();
		LoadingForm.gameObject.SetActive(true);

		// Resumes after the scene has loaded and activated; meanwhile Update drives the loading
		// slider.
		yield return m_xMainSceneLoading;

		LoadingForm.gameObject.SetActive(false);
		m_bGameLoaded = true;
		m_xMainSceneLoading = null;

		if(pendingSignoutProfile == null)
		{
			StartNewGameCarrier();
		}
		else
		{
			// Sign-out during the load: the new scene is discarded, and pendingSignoutProfile is
			// cleared only after the unload has finished.
			TSaveLoadManager.ClearLoadedGameState();
			yield return UnloadScene(pendingSignoutProfile, true);
			pendingSignoutProfile = null;
		}
	}

	/// <summary>
	/// Leaves the game: shows the menu object if hidden, marks the game inactive and unloads
	/// MainScene without deactivation, which shows the menu again at the end.
	/// </summary>
	public void UnloadMainScene()
	{
		// Enable MainMenu Again
		if (!MainMenu.m_bVisible)
			MainMenu.gameObject.SetActive(true);

		m_bGameActive = false;
		StartCoroutine(UnloadScene(null, false));
	}

	public void DeactivateMenuCamera()
	{
		if (!lockCameraChanges)
		{
			Camera.gameObject.SetActive(false);
		}
	}

	public void ShowMainMenu()
	{
		if(MainMenu == null)
		{
			// For standalone scenes
			FormManager.me.formWarning.Show(LocalizationManager.L("MainMenu"), LocalizationManager.L("MainMenuStandalone"), EWarningType.Error);
			return;
		}

		HelpIcons.SetActive(true);
		MainMenu.Show();
	}

	public void HideMainMenu()
	{
		MainMenu.Hide();
	}

	/// <summary>
	/// Assumes MainScene is already loaded; it only flags the game as running and hides the menu.
	/// </summary>
	public void StartNewGameCarrier()
	{
		m_bGameActive = true;
		HideMainMenu();
	}

	/// <summary>
	/// Tags match those passed to SetSlider in OnMainMenuClick: 0 main volume, 1 music, 2 effects,
	/// 3 sensitivity. The slider value is divided by 100, so 75 is stored as 0.75. Values go into
	/// the options object only; they are saved when the Audio or Controls page hides.
	/// </summary>
	void OnSliderValueChanged(MenuPage xPage, ButtonImageSwap xButton, int iTag)
	{
		switch(iTag)
		{
			case 0:
				MainOptionsManager.me.m_xOptions.m_xAudio.m_fMainVolume = xButton.m_xSlider.value / 100f;
				break;
			case 1:
				MainOptionsManager.me.m_xOptions.m_xAudio.m_fMusicVolume = xButton.m_xSlider.value / 100f;
				break;
			case 2:
				MainOptionsManager.me.m_xOptions.m_xAudio.m_fEffectsVolume = xButton.m_xSlider.value / 100f;
				break;
			case 3:
				MainOptionsManager.me.m_xOptions.m_xControls.Sensitivity = xButton.m_xSlider.value / 100f;
				break;
		}
	}

	/// <summary>
	/// Tags 0 to 2 only stage resolution, fullscreen and quality for Apply. Tags 3 to 5 write
	/// invert Y, tutorials and currency straight into the options; tutorials and currency also go
	/// into the running game when one is active.
	/// </summary>
	void OnOptionValueChanged(MenuPage xPage, ButtonImageSwap xButton, int iTag)
	{
		switch(iTag)
		{
			case 0:
				resolutionIndex = xButton.ActiveOption;
				// ActiveOption indexes the same Screen.resolutions list that the option labels
				// were built from.
				currentResolution = Screen.resolutions[resolutionIndex];
				break;
			case 1:
				// Option 1 means fullscreen on, matching how the page was set up.
				currentFullscreen = xButton.ActiveOption == 1;
				break;
			case 2:
				currentQualityLevel = xButton.ActiveOption;
				break;
			case 3:
				MainOptionsManager.me.m_xOptions.m_xControls.InvertY = xButton.ActiveOption == 1;
				break;
			case 4:
				bool tutorialsOn = xButton.ActiveOption == 1;
				MainOptionsManager.me.m_xOptions.m_bTutorials = tutorialsOn;
				if(this.m_bGameActive)
				{
					TutorialManager.SetTutorialsActive(tutorialsOn);
				}
				break;
			case 5:
				// ActiveOption is cast directly, so the option order must match the enum values.
				ECurrencyType currencyType = (ECurrencyType)xButton.ActiveOption;
				MainOptionsManager.me.m_xOptions.m_eCurrencyType = currencyType;
				if(this.m_bGameActive)
				{
					MainGame.me.Game.currencyType = currencyType;
				}
				break;
		}
		 
		// Apply is enabled only while a staged video setting differs from the accepted one;
		// toggling fullscreen and then back disables it again.
		bool dirty = currentFullscreen != previousFullscreen ||
							resolutionIndex != previousResolutionIndex ||
							currentQualityLevel != previousQualityLevel;

		ButtonImageSwap okButton = xPage.FindButton("Apply");
		if(okButton != null)
		{
			okButton.SetEnable(dirty);
		}
	}

	/// <summary>
	/// Unlike the other options, a language change takes effect and is saved immediately.
	/// </summary>
	void OnLanguageValueChanged(MenuPage xPage, ButtonImageSwap xButton, int iTag)
	{
		LocalizationManager.SelectLanguage(xButton.OptionsList[xButton.ActiveOption]);
		LocalizationManager.Update("English");
		MainOptionsManager.me.m_xOptions.m_sLanguage = LocalizationManager.m_xActiveLanguage.m_sName;
		MainOptionsManager.me.Save();
	}

	/// <summary>
	/// True only when width, height and refresh rate all match.
	/// </summary>
	bool CompareResolution(Resolution xRes0, Resolution xRes1)
	{
		return(	xRes0.width == xRes1.width && 
			 	xRes0.height == xRes1.height && 
			 	xRes0.refreshRate == xRes1.refreshRate
			 );
	}

	/// <summary>
	/// With nothing loaded, it starts loading MainScene. With a game running, it asks for
	/// confirmation and then reloads the scene. With the scene loaded but idle, it reuses the
	/// scene.
	/// </summary>
	void StartNewGame()
	{
		if (m_bGameLoaded || m_xMainSceneLoading != null)
		{
			if (m_bGameActive)
			{
				mainMenuDialog.Show (
					LocalizationManager.L("Game in progress"),
					LocalizationManager.L("UnsavedNewGameWarning"),
					LocalizationManager.L("Yes"),
					LocalizationManager.L("No"),
					delegate (bool bOK)
			{
				if (bOK)
				{
					MainMenu.m_xActivatePage.Hide();
					LoadingForm.gameObject.SetActive(true);

					m_bGameActive = false;
					StartCoroutine (ReloadMainScene ());
				}
			}
				);
			}
			else if (m_bGameLoaded)
			{
				StartNewGameCarrier();
			}
		}
		else
		{
			StartCoroutine(StartLoadingMainScene());
		}
	}

	/// <summary>
	/// Resets input focus, swaps to the menu camera, unloads MainScene and clears the saved game
	/// state. After one frame it loads the scene again through StartLoadingMainScene, which also
	/// handles a sign-out that happened in the meantime.
	/// </summary>
	IEnumerator ReloadMainScene()
	{
		m_xMainSceneLoading = null;
		TInput.m_xFocusManager.m_axStack.Clear();
		TInput.m_xFocusManager.m_xActiveInputFocus = null;
		Main.me.GameCamera.gameObject.SetActive(false);
		Camera.gameObject.SetActive(true);

		AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync("MainScene");
		yield return unloadOperation;

		m_bGameLoaded = false;
		TSaveLoadManager.CurrentGameState.Clear();

		// Unlike in UnloadScene, the asset unload is not awaited here; the coroutine only yields
		// one frame before reloading.
		Resources.UnloadUnusedAssets();

		yield return 0;

		yield return StartLoadingMainScene();
	}

	/// <summary>
	/// Menu callback. A null button is handled as page setup: the named page's controls and
	/// callbacks are configured, then the method returns. A non-null button is a press, dispatched
	/// by page name and button name.
	/// </summary>
	public void OnMainMenuClick(MenuPage xPage, ButtonImageSwap xButton)
	{
		if(xButton == null)
		{
			// All page flags are reset; only the matching page below sets its flag again.
			onMainMenu = false;
			onVideoOptionsPage = false;
			onSavedGamesPage = false;

			if(xPage.name == "Page_Main")
			{
				onMainMenu = true;
				// Continue is available when a game is running or the search found a save.
				xPage.EnableButton("Continue", continueGameFileDefinition != null || m_bGameActive);
			}

			if(xPage.name == "Page_Options")
			{
				// Stays at index 0 if the active language is not in the list.
				int currentLanguageIndex = 0;
				string[] languages = LocalizationManager.GetLanguages();
				for(int i = 0; i < languages.Length; ++i)
				{
					if(languages[i] == LocalizationManager.m_xActiveLanguage.m_sName)
					{
						currentLanguageIndex = i;
						break;
					}
				}

				xPage.SetOptions("Language", currentLanguageIndex, languages, OnLanguageValueChanged);
			}

			if(xPage.name == "Page_SavedGames")
			{
				onSavedGamesPage = true;
				xPage.EnableButton("SaveGame", m_bGameActive);
				xPage.EnableButton("LoadGame", true);
				xPage.EnableButton("DeleteGame", true);
				// The right-side form starts idle until Save, Load or Delete chooses an action.
				FormSavedGames savedGamesForm = xPage.RightSideMenu.GetComponent<FormSavedGames>();
				savedGamesForm.SetSaveAction(FormSavedGames.SaveAction.None);
			}

			// Builds labels such as "1920x1080 60Hz" from Screen.resolutions and finds the list
			// entry nearest the current screen. It then snapshots the settings as both current and
			// previous, so Apply starts disabled.
			if(xPage.name == "Page_Video")
			{
				onVideoOptionsPage = true;
				needsActivate = false;

				string[] resolutions = new string[Screen.resolutions.Length];
				for(int i = 0; i < Screen.resolutions.Length; ++i)
				{
					Resolution res = Screen.resolutions[i];
					string resString = res.width + "x" + res.height + " " + res.refreshRate + "Hz";
					resolutions[i] = resString;
				}

				// Size comes from the current window, while the refresh rate comes from the
				// display's current mode.
				int currentResWidth = Screen.width;
				int currentResHeight = Screen.height;
				int currentResRefreshRate = Screen.currentResolution.refreshRate;

				resolutionIndex = FindClosedResolutionIndex(currentResWidth, currentResHeight, currentResRefreshRate);
				currentResolution = Screen.resolutions[resolutionIndex];
				currentFullscreen = Screen.fullScreen;
				currentQualityLevel = MainOptionsManager.me.m_xOptions.m_xVideo.m_iDetail;

				previousFullscreen = currentFullscreen;
				previousResolutionIndex = resolutionIndex;
				previousResolution = Screen.resolutions[previousResolutionIndex];
				previousQualityLevel = currentQualityLevel;

				xPage.SetOptions("Resolution", resolutionIndex, resolutions, OnOptionValueChanged);
				// The trailing numbers are the tags that OnOptionValueChanged switches on.
				xPage.SetOptions("Fullscreen", currentFullscreen ? 1 : 0, null, OnOptionValueChanged, 1);
				xPage.SetOptions("Quality", MainOptionsManager.me.m_xOptions.m_xVideo.m_iDetail, null, OnOptionValueChanged, 2);
			}

			if(xPage.name == "Page_Audio")
			{
				xPage.SetSlider("Main Volume", MainOptionsManager.me.m_xOptions.m_xAudio.m_fMainVolume, OnSliderValueChanged);
				xPage.SetSlider("Music Volume", MainOptionsManager.me.m_xOptions.m_xAudio.m_fMusicVolume, OnSliderValueChanged, 1);
				xPage.SetSlider("Effects Volume", MainOptionsManager.me.m_xOptions.m_xAudio.m_fEffectsVolume, OnSliderValueChanged, 2);
			}	

			if(xPage.name == "Page_GamePlay")
			{
				// set game defaults if no game active
				bool tutorialsOn = MainOptionsManager.me.m_xOptions.m_bTutorials;
				ECurrencyType currencyType = MainOptionsManager.me.m_xOptions.m_eCurrencyType;
				// get currently active game setting if we're playing
				if(m_bGameActive)
				{
					tutorialsOn = TutorialManager.TutorialsActive;
					currencyType = MainGame.me.Game.currencyType;
				}
				xPage.SetOptions("Tutorials", tutorialsOn ? 1 : 0, null, OnOptionValueChanged, 4);
				xPage.SetOptions("Currency", (int)currencyType, null, OnOptionValueChanged, 5);
			}

			if(xPage.name == "Page_Controls")
			{
				xPage.SetSlider("Sensitivity", MainOptionsManager.me.m_xOptions.m_xControls.Sensitivity, OnSliderValueChanged, 3);
				xPage.SetOptions("Invert Y", MainOptionsManager.me.m_xOptions.m_xControls.InvertY ? 1 : 0, null, OnOptionValueChanged, 3);
			}

			return; // Don't process the rest of this function
		}
		else if(xPage.name == "Page_Video" && xButton.name == "Apply" && xButton.Enabled)
		{
			int width = currentResolution.width;
			int height = currentResolution.height;
			int refreshRate = currentResolution.refreshRate;
			bool fullscreen = currentFullscreen;
			xButton.SetEnable(false);

			// The first step changes only part of the state. Fullscreen to windowed stays
			// fullscreen at the new size. Windowed to fullscreen goes fullscreen at the old size.
			// Windowed to windowed goes fullscreen at the new size. Fullscreen to fullscreen, and
			// quality-only changes, use the staged values directly; Update applies the staged
			// values on the following frame.
			if(	previousFullscreen != currentFullscreen ||
					currentResolution.width != previousResolution.width ||
					currentResolution.height != previousResolution.height ||
					currentResolution.refreshRate != previousResolution.refreshRate)
			{
				if(previousFullscreen && !currentFullscreen)
				{
					fullscreen = previousFullscreen;
				}
				else if(!previousFullscreen && currentFullscreen)
				{
					width = previousResolution.width;
					height = previousResolution.height;
				}
				else if(!previousFullscreen && !currentFullscreen)
				{
					fullscreen = true;
				}
			}

			xPage.FindButton("Resolution").SetEnable(false);
			xPage.FindButton("Fullscreen").SetEnable(false);
			xPage.FindButton("Quality").SetEnable(false);
			xPage.FindButton("_Back").SetEnable(false);

			// LateUpdate sets needsResolutionChange at the end of this frame, so Update's
			// follow-up starts from the next frame.
			changingResolution = true;
			needsResolutionChange = false;

			QualitySettings.SetQualityLevel(currentQualityLevel);
			Screen.SetResolution(width, height, fullscreen, refreshRate);

			videoSettingsDialog.Show(15.0f, delegate (bool bOK)
				{
					if(bOK)
					{
						OnVideoOptionsApplyYes();
					}
					else
					{
						OnVideoOptionsApplyNo();
					}
				}
			);
		}
		if(xPage.name == "Page_Main")
		{
			// With a game running, Continue resumes at once, unlike the Cancel key, which goes
			// through ResumeGame's one-frame delay. Otherwise it loads the latest save; on success
			// TSaveLoadManager_OnLoadCompleted calls LoadGame, which goes through StartNewGame
			// when no game is active.
			if(xButton.name == "Continue" && xButton.Enabled)
			{
				if(m_bGameActive)
				{
					MainGame.me.Game.ResumeGameSpeed();

					for (int i = 0; i < MainGame.me.uiCanvasGroups.Length; i++)
					{
						MainGame.me.uiCanvasGroups[i].interactable = true;
					}

					FormManager.me.formAdministration.IsPaused = false;

					SetMainMenuControllerMapEnabled(false);
					HideMainMenu();
				}
				else if (continueGameFileDefinition != null && gameProfile != null)
				{
					// Subscribed for each load attempt; the handler unsubscribes itself when the
					// load finishes.
					TSaveLoadManager.OnLoadCompleted += TSaveLoadManager_OnLoadCompleted;
					LoadingSpinner.SetActive(true);
					HelpIcons.SetActive(false);
					TSaveLoadManager.LoadGame(gameProfile, continueGameFileDefinition);
				}
			}
			if(xButton.name == "NewGame" && xButton.Enabled)
			{
				// Loaded state is cleared first, so StartNewGame begins without save data.
				TSaveLoadManager.ClearLoadedGameState();
				StartNewGame();
			}
			// Exit also requires the button's object to be active.
			if(xButton.name == "Exit" && xButton.Enabled && xButton.gameObject.activeSelf)
			{
				mainMenuDialog.Show(
					LocalizationManager.L("Exit"),
					LocalizationManager.L("ExitConfirmation"),
					LocalizationManager.L("Yes"),
					LocalizationManager.L("No"),
					delegate(bool bOK)
					{
						if(bOK)
						{
							Application.Quit();
						}
					}
				);
			}
		}
		if(xPage.name == "Page_SavedGames")
		{
			// Save, Load and Delete each need a profile and free navigation. Each locks navigation
			// and has the form list this profile's saves for that action; any other button on the
			// page is forwarded to the form.
			if(xButton.name == "SaveGame")
			{
				if(xButton.Enabled && MainMenu.navigationAllowed && gameProfile != null)
				{
					FormSavedGames formSavedGames = xPage.RightSideMenu.GetComponent<FormSavedGames>();
					MainMenu.navigationAllowed = false;
					formSavedGames.SetSaveAction(FormSavedGames.SaveAction.Save);
					formSavedGames.RefreshSearchResults(gameProfile);
				}
			}
			else if(xButton.name == "LoadGame")
			{
				if(xButton.Enabled && MainMenu.navigationAllowed && gameProfile != null)
				{
					FormSavedGames formSavedGames = xPage.RightSideMenu.GetComponent<FormSavedGames>();
					MainMenu.navigationAllowed = false;
					formSavedGames.SetSaveAction(FormSavedGames.SaveAction.Load);
					formSavedGames.RefreshSearchResults(gameProfile);
				}
			}
			else if(xButton.name == "DeleteGame")
			{
				if(xButton.Enabled && MainMenu.navigationAllowed && gameProfile != null)
				{
					FormSavedGames formSavedGames = xPage.RightSideMenu.GetComponent<FormSavedGames>();
					MainMenu.navigationAllowed = false;
					formSavedGames.SetSaveAction(FormSavedGames.SaveAction.Delete);
					formSavedGames.RefreshSearchResults(gameProfile);
				}
			}
			else
			{
				FormSavedGames formSavedGames = xPage.RightSideMenu.GetComponent<FormSavedGames>();
				formSavedGames.OnInputClick(xButton);
			}
		}
	}

	void OnMainMenuSelect(MenuPage xPage, ButtonImageSwap xButton)
	{
	}

	/// <summary>
	/// Lets Update start the menu once the splash time is up; if the menu has already started, it
	/// is shown directly.
	/// </summary>
	public void ActivateMainMenu()
	{
		canStartMainMenu = true;
		if(mainMenuStarted)
		{
			MainMenu.Show(true);
		}
	}

	/// <summary>
	/// With a game active, the scene is reloaded from scratch; otherwise a game starts the same way
	/// as with New Game.
	/// </summary>
	public void LoadGame()
	{
		if(m_bGameActive)
		{
			MainMenu.m_xActivatePage.Hide();
			LoadingForm.gameObject.SetActive(true);

			m_bGameActive = false;
			StartCoroutine(ReloadMainScene());
		}
		else
		{
			StartNewGame();
		}
	}

	/// <summary>
	/// Picks the result with the latest fileDateTime; the strict comparison keeps the earliest of
	/// equal times. A null or empty list leaves no continue file.
	/// </summary>
	public void SetBestContinueGame(List<SearchResult> searchResults)
	{
		continueGameFileDefinition = null;
		if(searchResults != null && searchResults.Count > 0)
		{
			SearchResult mostRecent = null;
			for(int i = 0; i < searchResults.Count; ++i)
			{
				if(mostRecent == null || searchResults[i].fileDateTime > mostRecent.fileDateTime)
				{
					mostRecent = searchResults[i];
				}
			}

			if(mostRecent != null)
			{
				continueGameFileDefinition = mostRecent.fileDefinition;
			}
		}
	}

	/// <summary>
	/// Only player 0's "MainMenu" maps are switched.
	/// </summary>
	public void SetMainMenuControllerMapEnabled(bool enabled)
	{
		if(enabled != mainMenuControllerMapEnabled)
		{
			mainMenuControllerMapEnabled = enabled;
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			player.controllers.maps.SetMapsEnabled(enabled, "MainMenu");
		}
	}

	void Rewired_OnJoystickConnected( ControllerStatusChangedEventArgs args)
	{
		Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
		player.controllers.maps.SetMapsEnabled(mainMenuControllerMapEnabled, "MainMenu");
	}

	/// <summary>
	/// Runs each frame: starts the menu after the splash, resumes on the pause keys, tracks the
	/// statistics timeout, updates loading progress, finishes pending resolution changes and
	/// unlocks the menu after saves.
	/// </summary>
	private void Update()
	{
		// During the first two frames the splash timer is restarted, so the minimum splash time is
		// counted from there.
		if(Time.frameCount < 2)
		{
			splashStartTimeS = Time.realtimeSinceStartup;
		}

		// Runs once. For example, if the splash timer reads 0.5 s and ActivateMainMenu is called
		// at 1.0 s, the menu starts on the first frame at or after 3.5 s.
		if(!mainMenuStarted && canStartMainMenu && Time.realtimeSinceStartup >= (splashStartTimeS + MIN_SPLASH_TIME_S))
		{
			mainMenuStarted = true;
			if(splash.activeSelf && !UITransitionManager.me.isInTransition(splash))
			{
				UITransitionManager.AddTransition(splash, EUITransitionType.SlideOut, 0, 0, 0.5f);
			}

			MainMenu.OnClick = OnMainMenuClick;
			MainMenu.OnSelect = OnMainMenuSelect;

			QualitySettings.SetQualityLevel(MainOptionsManager.me.m_xOptions.m_xVideo.m_iDetail);

			MainMenu.Show(true);

			// Options on the Audio, GamePlay and Controls pages are saved whenever those pages
			// hide.
			MainMenu.FindPage("Page_Audio").OnMenuPageHide += delegate ()
			{
				SaveOptions();
			};
			MainMenu.FindPage("Page_GamePlay").OnMenuPageHide += delegate ()
			{
				SaveOptions();
			};
			MainMenu.FindPage("Page_Controls").OnMenuPageHide += delegate ()
			{
				SaveOptions();
			};

			MainMusic.StartMenuMusic();
		}

		// Cancel or Pause, without Alternate, on the main page with no dialog or transition
		// running, resumes an active game.
		if(MainMenu.m_bVisible == true && onMainMenu && !mainMenuDialog.isShown() && UITransitionManager.me.m_axTransition.Count == 0)
		{
			if (!TInput.GetInputDown("Alternate") && (TInput.GetInputDown("Cancel") || TInput.GetInputDown("Pause")))
			{
				if (m_bGameActive)
				{
					onMainMenu = false;
					StartCoroutine(ResumeGame());
				}
			}
		}

		if(!showingTrophiesDialog && MainOptionsManager.me.LoadingStatistiscs && (Time.realtimeSinceStartup > (loadingStartTimeS + 20.0f)))
		{
			showingTrophiesDialog = true;
		}
		if(showingTrophiesDialog && !MainOptionsManager.me.LoadingStatistiscs)
		{
			showingTrophiesDialog = false;
		}

		if (m_xMainSceneLoading != null && me.MainMenu != null)
		{
			// AsyncOperation progress runs from 0 to 1 and is scaled to the slider's 0 to 100.
			LoadingSlider.value = m_xMainSceneLoading.progress * 100;
		}

		if(onVideoOptionsPage || changingResolution)
		{
			// Follow-up step: the staged resolution is looked up again, preferring the current
			// index. If the index is unchanged, the staged values are applied and the change ends.
			// Otherwise the nearest entry is adopted, the option display updated and SetResolution
			// issued again, and the check repeats next frame because changingResolution stays set.
			if(changingResolution && needsResolutionChange)
			{
				int newResIndex = 0;
				newResIndex = FindClosedResolutionIndex(currentResolution.width, currentResolution.height, currentResolution.refreshRate, resolutionIndex);

				// The previous resolution is also looked up by value, so a later revert uses an
				// index that matches the list.
				int newPreviousResIndex = FindClosedResolutionIndex(previousResolution.width, previousResolution.height, previousResolution.refreshRate, previousResolutionIndex);
				if(newPreviousResIndex != previousResolutionIndex)
				{
					previousResolutionIndex = newPreviousResIndex;
					previousResolution = Screen.resolutions[previousResolutionIndex];
				}

				if(newResIndex == resolutionIndex)
				{
					Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullscreen, currentResolution.refreshRate);
					changingResolution = false;
					needsResolutionChange = false;
				}
				else
				{
					currentResolution = Screen.resolutions[newResIndex];
					resolutionIndex = newResIndex;
					currentResolution = Screen.resolutions[resolutionIndex];
					MainMenu.FindPage("Page_Video").FindButton("Resolution").SetActiveOption(resolutionIndex);

					Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullscreen, currentResolution.refreshRate);
				}
			}

			// After Apply or a revert, the page's controls come back only once navigation is free
			// (the save has finished) and the resolution has settled.
			if(needsActivate && MainMenu.navigationAllowed && !changingResolution)
			{
				needsActivate = false;
				MenuPage videoOptionsMenuPage = MainMenu.FindPage("Page_Video");
				videoOptionsMenuPage.FindButton("Resolution").SetEnable(true);
				videoOptionsMenuPage.FindButton("Fullscreen").SetEnable(true);
				videoOptionsMenuPage.FindButton("Quality").SetEnable(true);
				videoOptionsMenuPage.FindButton("_Back").SetEnable(true);
			}
		}

		// Unlocks after a save that did not finish in its starting frame. For example, a save
		// started at 10.0 s and completed at 10.3 s unlocks on the first frame at or after 11.0 s.
		// Nothing is unlocked here while the saved games page is open.
		if((onSavedGamesPage == false) && (MainMenu.navigationAllowed == false) && (saveComplete == true) && (Time.realtimeSinceStartup >= (saveStartTimeS + MIN_SAVE_TIME_S)))
		{
			MainMenu.navigationAllowed = true;
			LoadingSpinner.SetActive(false);
			HelpIcons.SetActive(true);
		}
	}
	
	void LateUpdate()
	{
		// Sets the flag after the frame that issued the first SetResolution, so Update's follow-up
		// waits at least one frame.
		if(changingResolution && !needsResolutionChange)
		{
			needsResolutionChange = true;
		}
		saveStartThisFrame = false;
	}

	void Platform_OnInitialized()
	{
		// The localization language follows the platform's system language.
		LocalizationManager.Update(TLocaLanguage.GetLanguage(Platform.systemLanguage));
		
		platformInitialized = true;
	}

	/// <summary>
	/// Reloads options for the current profile and searches for saves whose names start with the
	/// game file name. It registers itself as a pending read and reports completion from
	/// UserData_OnSearchCompleted. Without a profile, only the continue file is cleared.
	/// </summary>
	void Platform_OnRequestUserDataRead(List<object> pendingUserDataReads)
	{
		LocalizationManager.Update(TLocaLanguage.GetLanguage(Platform.systemLanguage));

		continueGameFileDefinition = null;
		if(gameProfile != null)
		{
			loadingStartTimeS = Time.realtimeSinceStartup;

			MainOptionsManager.me.Load(gameProfile, pendingUserDataReads);

			pendingUserDataReads.Add(this);
			UserData.OnSearchCompleted += UserData_OnSearchCompleted;
			UserData.Search(gameProfile, TSaveLoadManager.GAME_FILE_DEFINITION.fileName + "*", TSaveLoadManager.GAME_FILE_DEFINITION);
		}
	}

	void Platform_OnUserDataReadCompleted()
	{
	}

	void UserData_OnSearchCompleted(Profile profile, string searchQuery, List<SearchResult> searchResults, Result result)
	{
		// A failed search leaves continue empty, but completion is reported in every case so the
		// platform's pending list can finish.
		if(result.IsSuccess())
		{
			SetBestContinueGame(searchResults);
		}

		Platform.NotifyUserDataReadCompleted(this);
	}

	/// <summary>
	/// On success the spinner is hidden and LoadGame starts the game; on failure an error dialog is
	/// shown, and the spinner is hidden once it is dismissed.
	/// </summary>
	void TSaveLoadManager_OnLoadCompleted(bool success)
	{
		TSaveLoadManager.OnLoadCompleted -= TSaveLoadManager_OnLoadCompleted;

		if(success)
		{
			LoadingSpinner.SetActive(false);
			LoadGame();
		}
		else
		{
			mainMenuDialog.Show(LocalizationManager.L("Load Error"), LocalizationManager.L("Loading failed"),
				LocalizationManager.L("OK"), null,
				delegate (bool bOK)
				{
					LoadingSpinner.SetActive(false);
					HelpIcons.SetActive(true);
				}
			);
		}
	}

	void MainOptionsManager_OnSaveCompleted(bool success)
	{
		// If the save finished in the same frame it started, the menu unlocks here; otherwise
		// Update unlocks it after MIN_SAVE_TIME_S.
		saveComplete = true;
		if(saveStartThisFrame)
		{
			MainMenu.navigationAllowed = true;
			LoadingSpinner.SetActive(false);
			HelpIcons.SetActive(true);
		}
	}

	void Profiles_OnActivated(Profile profile)
	{
		// The first activated profile becomes the game profile; later activations are ignored
		// until it signs out.
		if(gameProfile == null)
		{
			gameProfile = profile;
			pendingSignoutProfile = null;
		}
	}

	/// <summary>
	/// Only the game profile matters. With an active game, dialogs close, the menu is shown and the
	/// scene is unloaded with deactivation. If the scene is loaded or loading without an active
	/// game, the profile is remembered for StartLoadingMainScene. Otherwise the profile's options
	/// are released right away.
	/// </summary>
	void Profiles_OnDeactivated(Profile profile)
	{
		if(profile == gameProfile)
		{
			if(m_bGameActive)
			{
				gameProfile = null;
				m_bGameActive = false;
				TSaveLoadManager.ClearLoadedGameState();

				if(mainMenuDialog.isShown())
				{
					mainMenuDialog.Hide();
				}
				if(videoSettingsDialog.isShown())
				{
					videoSettingsDialog.Hide();
				}
				if(!MainMenu.m_bVisible)
				{
					SetMainMenuControllerMapEnabled(true);
					MainMenu.Show(true);
					UITransitionManager.me.CancelTransitions();
				}

				StartCoroutine(UnloadScene(profile, true));
			}
			else if(m_bGameLoaded || m_xMainSceneLoading != null)
			{
				// Only the first sign-out is kept while one is pending.
				if(pendingSignoutProfile == null)
				{
					pendingSignoutProfile = profile;
				}

				gameProfile = null;
			}
			else
			{
				if(mainMenuDialog.isShown())
				{
					mainMenuDialog.Hide();
				}
				if(videoSettingsDialog.isShown())
				{
					videoSettingsDialog.Hide();
				}

				MainMusic.StopMusic();

				MainOptionsManager.me.Unload(profile);
				gameProfile = null;

				controllerDisconnectDialog.Hide();
			}
		}
	}

	// wait 1 frame before resuming game - so that the menu button 
	// action doesn't get processed by game, which disables pause
	private IEnumerator ResumeGame()
	{
		yield return 0;

		MainGame.me.Game.ResumeGameSpeed();

		for (int i = 0; i < MainGame.me.uiCanvasGroups.Length; i++)
		{
			MainGame.me.uiCanvasGroups[i].interactable = true;
		}

		FormManager.me.formAdministration.IsPaused = false;

		SetMainMenuControllerMapEnabled(false);
		HideMainMenu();
	}

	/// <summary>
	/// Unloads MainScene with the menu camera locked on. With deactivate, it stops music, releases
	/// the profile's options and hides the disconnect dialog, leaving the menu as it is; without
	/// deactivate, it re-enables menu controls and shows the menu.
	/// </summary>
	IEnumerator UnloadScene(Profile profile, bool deactivate)
	{
		m_xMainSceneLoading = null;
		TInput.m_xFocusManager.m_axStack.Clear();
		TInput.m_xFocusManager.m_xActiveInputFocus = null;
		if (Main.me != null && Main.me.GameCamera != null)
		{
			Main.me.GameCamera.gameObject.SetActive(false);
		}
		lockCameraChanges = true;
		Camera.gameObject.SetActive(true);

		UITransitionManager.me.CancelTransitions();

		AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync("MainScene");
		yield return unloadOperation;

		m_bGameLoaded = false;
		TSaveLoadManager.CurrentGameState.Clear();

		// Cameras stay locked until the unused-asset unload has finished.
		yield return Resources.UnloadUnusedAssets();

		lockCameraChanges = false;

		if(deactivate)
		{
			MainMusic.StopMusic();

			MainOptionsManager.me.Unload(profile);

			controllerDisconnectDialog.Hide();
		}
		else
		{
			SetMainMenuControllerMapEnabled(true);

			HelpIcons.SetActive(true);
			MainMenu.Show(true);
		}
	}

	void Platform_OnSystemPause(bool paused)
	{
		// A pause request is recorded only while the game scene is loading or loaded and the menu
		// is hidden; the paused value itself is not examined.
		if(m_xMainSceneLoading != null || m_bGameLoaded)
		{
			if(!MainMenu.m_bVisible)
			{
				requestSystemPause = true;
			}
		}
	}

	/// <summary>
	/// Locks navigation and shows the spinner until the save completes; either
	/// MainOptionsManager_OnSaveCompleted or Update releases it.
	/// </summary>
	void SaveOptions()
	{
		saveStartThisFrame = true;

		saveComplete = false;
		saveStartTimeS = Time.realtimeSinceStartup;
		MainMenu.navigationAllowed = false;
		LoadingSpinner.SetActive(true);
		HelpIcons.SetActive(false);

		MainOptionsManager.me.Save();
	}

	/// <summary>
	/// Accept: the staged values become the previous ones, quality goes into the options and a save
	/// starts; needsActivate re-enables the page's controls once the save and the resolution change
	/// have finished.
	/// </summary>
	void OnVideoOptionsApplyYes()
	{
		needsActivate = true;

		previousFullscreen = currentFullscreen;
		previousResolutionIndex = resolutionIndex;
		previousResolution = Screen.resolutions[previousResolutionIndex];
		previousQualityLevel = currentQualityLevel;

		MainOptionsManager.me.m_xOptions.m_xVideo.m_iDetail = currentQualityLevel;

		SaveOptions();
	}

	/// <summary>
	/// Revert: the just-applied state (fs, res) is compared with the previous settings, and the
	/// same first-step rules as Apply choose what to set now, with Update finishing on the next
	/// frame.
	/// </summary>
	void OnVideoOptionsApplyNo()
	{
		bool fs = currentFullscreen;
		Resolution res = Screen.resolutions[resolutionIndex];

		currentFullscreen = previousFullscreen;
		resolutionIndex = previousResolutionIndex;
		currentQualityLevel = previousQualityLevel;

		MenuPage xPage = MainMenu.FindPage("Page_Video");
		currentResolution = Screen.resolutions[resolutionIndex];
		xPage.FindButton("Resolution").SetActiveOption(resolutionIndex);
		xPage.FindButton("Fullscreen").SetActiveOption(currentFullscreen ? 1 : 0);
		xPage.FindButton("Quality").SetActiveOption(currentQualityLevel);

		int width = currentResolution.width;
		int height = currentResolution.height;
		int refreshRate = currentResolution.refreshRate;
		bool fullscreen = currentFullscreen;
		if(		fs != currentFullscreen ||
				currentResolution.width != res.width ||
				currentResolution.height != res.height ||
				currentResolution.refreshRate != res.refreshRate)
		{
			if(fs && !currentFullscreen)
			{
				fullscreen = fs;
			}
			else if(!fs && currentFullscreen)
			{
				width = res.width;
				height = res.height;
			}
			else if(!fs && !currentFullscreen)
			{
				fullscreen = true;
			}
		}

		needsActivate = true;
		xPage.FindButton("Apply").SetEnable(false);

		changingResolution = true;
		needsResolutionChange = false;

		QualitySettings.SetQualityLevel(currentQualityLevel);
		Screen.SetResolution(width, height, fullscreen, refreshRate);
	}

	/// <summary>
	/// Returns an index into Screen.resolutions in tiers. It first tries the desired index if it
	/// matches exactly, then any exact match, then the same size with the closest refresh rate,
	/// then the same width with the closest height not above the request, and then the closest
	/// width and height not above the request.
	/// </summary>
	public static int FindClosedResolutionIndex(int width, int height, int refreshRate = 60, int desiredResolutionIndex = -1)
	{
		int newResIndex = -1;

		//Try to keep the previous resolution if exact match, used when SetResolution doesn't actually change resolution due to already in fullscreen for example
		if(desiredResolutionIndex > -1 && desiredResolutionIndex < Screen.resolutions.Length)
		{
			Resolution firstGuessRes = Screen.resolutions[desiredResolutionIndex];
			if(firstGuessRes.width == width &&
				firstGuessRes.height == height &&
				firstGuessRes.refreshRate == refreshRate)
			{
				return desiredResolutionIndex;
			}
		}


		//See if there's an exact match
		for(int i = 0; i < Screen.resolutions.Length; ++i)
		{
			Resolution res = Screen.resolutions[i];
			if(res.width == width && res.height == height && res.refreshRate == refreshRate)
			{
				newResIndex = i;
				break;
			}
		}

		//If not, pick the closest refresh rate match
		if(newResIndex == -1)
		{
			// For example, a request for 1920x1080 at 75 Hz with entries at 60 and 144 picks 60, a
			// gap of 15 against 69; equal gaps keep the earlier entry.
			int bestRefreshRate = 0;
			int bestResIndex = -1;
			for(int i = 0; i < Screen.resolutions.Length; ++i)
			{
				Resolution res = Screen.resolutions[i];
				if(res.width == width && res.height == height)
				{
					if(bestResIndex == -1)
					{
						//First one found
						bestRefreshRate = res.refreshRate;
						bestResIndex = i;
					}
					else if(Mathf.Abs(res.refreshRate - refreshRate) < Mathf.Abs(bestRefreshRate - refreshRate))
					{
						//Closer refresh rate
						bestRefreshRate = res.refreshRate;
						bestResIndex = i;
					}
				}
			}
			if(bestResIndex > -1)
			{
				newResIndex = bestResIndex;
			}
		}

		//If still no match, pick the closest height match - of the same width
		if(newResIndex == -1)
		{
			// For example, a request for 1920x1200 with entries of 1920x1080 and 1920x1024 picks
			// 1080, a gap of 120 against 176; taller entries of the same width are skipped.
			int bestHeightMatch = 0;
			int bestRefreshRate = 0;
			int bestResIndex = -1;
			for(int i = 0; i < Screen.resolutions.Length; ++i)
			{
				Resolution res = Screen.resolutions[i];
				if(res.width == width && res.height <= height)
				{
					if(bestResIndex == -1)
					{
						//First one found
						bestHeightMatch = res.height;
						bestRefreshRate = res.refreshRate;
						bestResIndex = i;
					}
					else
					{
						if((height - res.height) < (height - bestHeightMatch))
						{
							//Closer height match
							bestHeightMatch = res.height;
							bestRefreshRate = res.refreshRate;
							bestResIndex = i;
						}
						else if(res.height == bestHeightMatch)
						{
							if(Mathf.Abs(res.refreshRate - refreshRate) < Mathf.Abs(bestRefreshRate - refreshRate))
							{
								//Try to find a refresh rate
								bestRefreshRate = res.refreshRate;
								bestResIndex = i;
							}
						}
					}
				}
			}
			if(bestResIndex > -1)
			{
				newResIndex = bestResIndex;
			}
		}

		//If still none found, try the next lowest width and start over
		if(newResIndex == -1)
		{
			// Width gap ranks first, then height gap, then refresh rate. For example, a request
			// for 2560x1440 with entries of 1920x1080 and 1680x1050 picks 1920x1080, and any entry
			// wider or taller than the request is skipped.
			int bestWidthMatch = 0;
			int bestHeightMatch = 0;
			int bestRefreshRate = 0;
			int bestResIndex = -1;
			for(int i = 0; i < Screen.resolutions.Length; ++i)
			{
				Resolution res = Screen.resolutions[i];
				if(res.width <= width && res.height <= height)
				{
					//check for a width match
					if(bestResIndex == -1)
					{
						//First one found
						bestWidthMatch = res.width;
						bestHeightMatch = res.height;
						bestRefreshRate = res.refreshRate;
						bestResIndex = i;
					}
					else
					{
						if((width - res.width) < (width - bestWidthMatch))
						{
							//Closer width match
							bestWidthMatch = res.width;
							bestHeightMatch = res.height;
							bestRefreshRate = res.refreshRate;
							bestResIndex = i;
						}
						else if(res.width == bestWidthMatch)
						{
							//Check closest height
							if((height - res.height) < (height - bestHeightMatch))
							{
								//Closer height match
								bestHeightMatch = res.height;
								bestRefreshRate = res.refreshRate;
								bestResIndex = i;
							}
							else if(res.height == bestHeightMatch)
							{
								if(Mathf.Abs(res.refreshRate - refreshRate) < Mathf.Abs(bestRefreshRate - refreshRate))
								{
									//Try to find a refresh rate
									bestRefreshRate = res.refreshRate;
									bestResIndex = i;
								}
							}
						}
					}
				}
			}
			if(bestResIndex > -1)
			{
				newResIndex = bestResIndex;
			}
		}

		if(newResIndex == -1)
		{
			//Well, we tried, give up and hit whatever the first is
			newResIndex = 0;
		}
		// Index 0 is also returned when Screen.resolutions is empty.
		return newResIndex;
	}
}

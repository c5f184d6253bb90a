// Builders of the first scene (the menu) and of "Globals", as the start plays Unity's part: each
// creates the scene's root objects with the project's root behaviours and their inspector references.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public static class MenuSceneBuilder
{
	public static void BuildMenu()
	{
		// MainGameMenu.Awake needs MainOptionsManager.me, and MainMenuMonitor.OnEnable needs
		// MainGameMenu.me: they come alive in this order.
		new GameObject("MainOptionsManager").AddComponent<MainOptionsManager>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("HelpIconManager").AddComponent<Ralleno.UI.HelpIconManager>();

		MainGameMenu xMenu = new GameObject("MainGameMenu").AddComponent<MainGameMenu>();
		xMenu.Camera = new GameObject("MenuCamera").AddComponent<Camera>();
		xMenu.MainMenu = Spawn<MainMenu>("Menu/MainMenu");
		Transform xScreens = Spawn<Transform>("Menu/MenuScreens");
		xMenu.splash = xScreens.Find("splash").gameObject;
		xMenu.LoadingForm = xScreens.Find("LoadingForm").gameObject;
		xMenu.LoadingSlider = xScreens.Find("LoadingForm/LoadingSlider").GetComponent<Slider>();
		xMenu.LoadingSpinner = xScreens.Find("LoadingSpinner").gameObject;
		xMenu.HelpIcons = xScreens.Find("HelpIcons").gameObject;
		xMenu.versionText = xScreens.Find("versionText").GetComponent<TextMeshProUGUI>();
		xMenu.mainMenuDialog = Spawn<FormQuery>("Menu/FormQuery");
		xMenu.videoSettingsDialog = Spawn<FormVideoSettingsDialog>("Menu/FormVideoSettingsDialog");
		xMenu.controllerDisconnectDialog = Spawn<FormControllerDisconnect>("Menu/FormControllerDisconnect");

		new GameObject("MainMenuMonitor").AddComponent<MainMenuMonitor>();
	}

	public static void BuildGlobals()
	{
		GameObject xInput = new GameObject("InputManager");
		xInput.AddComponent<InputManager>();
		new GameObject("Statistics").AddComponent<Statistics>();
		new GameObject("UITransitionManager").AddComponent<UITransitionManager>();

		ToolTipManager xToolTips = new GameObject("ToolTipManager").AddComponent<ToolTipManager>();
		GameObject xItem = new GameObject("ToolTip");
		xItem.AddComponent<RectTransform>();
		xItem.transform.SetParent(xToolTips.transform);
		xToolTips.ToolTipItem = xItem.AddComponent<ToolTipObject>();
		GameObject xItemText = new GameObject("Text");
		xItemText.transform.SetParent(xItem.transform);
		xItemText.AddComponent<TextMeshProUGUI>();
		GameObject xHelpText = new GameObject("helpIconText");
		xHelpText.transform.SetParent(xToolTips.transform);
		xToolTips.helpIconText = xHelpText.AddComponent<TextMeshProUGUI>();

		// The game scene started on its own has no menu scene and so no event system yet.
		if (Object.FindObjectOfType<EventSystem>() == null)
			new GameObject("EventSystem").AddComponent<EventSystem>();
	}

	/// <summary>A view from src/Resources, instantiated into the scene being built.</summary>
	public static T Spawn<T>(string sView) where T : Component
	{
		GameObject xView = (GameObject)Object.Instantiate(Resources.Load(sView));
		xView.name = xView.name.Replace("(Clone)", "");
		return xView.GetComponent<T>();
	}
}

// Stand-in for the Ralleno framework's Ralleno.UI help icons (HelpIcon, HelpIconManager, HelpResources.Type); the library is not available here.
using UnityEngine;

namespace Ralleno.UI
{
	public class HelpIcon : MonoBehaviour
	{
		public string action;
		public Rewired.Pole axisContribution;
	}

	public class HelpIconManager : MonoBehaviour
	{
		public static HelpIconManager Instance { get; private set; }
		public static HelpResources.Type ControllerType { get; private set; }

		void Awake()
		{
			Instance = this;
			Refresh();
		}

		void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}

		public void Refresh()
		{
			bool bGamepad = Rewired.ReInput.controllers.GetLastActiveControllerType() == Rewired.ControllerType.Joystick;
			ControllerType = bGamepad ? HelpResources.Type.GenericGamepad : HelpResources.Type.Keyboard;
		}
	}
}

namespace Ralleno.UI.HelpResources
{
	// The tutorials name the gamepad families two ways; both names stand for the same value.
	public enum Type
	{
		Keyboard, XboxOneGamepad, PlayStation4Gamepad, GenericGamepad,
		XboxOne = XboxOneGamepad, PS4 = PlayStation4Gamepad, GenericJoystick = GenericGamepad
	}
}

// Stand-in for the Ralleno framework's Ralleno.Framework20 Platform, Profiles and UserInput (older name: Kittehface); the library is not available here.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Ralleno.Framework20
{
	public static class Platform
	{
		public static bool initialized { get; private set; }
		public static Language systemLanguage => LanguageExtensions.LanguageFromCulture(CultureInfo.CurrentUICulture);

		public static event Action OnInitialized;
		public static event Action<List<object>> OnRequestUserDataRead;
		public static event Action OnUserDataReadCompleted;
		public static event Action<bool> OnSystemPause;

		static List<object> s_axPending;
		static bool s_bRequesting;
		static List<KeyValuePair<int, Action>> s_axQueue = new List<KeyValuePair<int, Action>>();

		// Brings the platform up over the first frames, as a console does: initialized, one local
		// profile signed in, then that profile's user data read requested.
		[RuntimeInitializeOnLoadMethod]
		static void Boot()
		{
			initialized = false;
			s_axPending = null;
			s_axQueue.Clear();
			Profiles.Clear();
			// Handlers of objects destroyed by the host's reset are dropped, as their scenes are gone.
			OnInitialized = Prune(OnInitialized); OnRequestUserDataRead = Prune(OnRequestUserDataRead);
			OnUserDataReadCompleted = Prune(OnUserDataReadCompleted); OnSystemPause = Prune(OnSystemPause);
			Profiles.Prune(); UserInput.Prune(); UserData.Prune(); Achievements.Prune();
			GameObject xDriver = new GameObject("Ralleno.Platform");
			xDriver.AddComponent<PlatformDriver>();
			UnityEngine.Object.DontDestroyOnLoad(xDriver);
			Queue(() =>
			{
				initialized = true;
				OnInitialized?.Invoke();
				Queue(() => Profiles.SignIn("Player"));
			});
		}

		// Runs the action in a later frame (the framework's callbacks are asynchronous).
		internal static T Prune<T>(T d) where T : Delegate
		{
			Delegate r = null;
			if (d != null) foreach (Delegate x in d.GetInvocationList()) if (!(x.Target is UnityEngine.Object o) || o) r = Delegate.Combine(r, x);
			return (T)r;
		}

		internal static void Queue(Action xAction)
		{
			s_axQueue.Add(new KeyValuePair<int, Action>(Time.frameCount, xAction));
		}

		internal static void RunQueue()
		{
			List<KeyValuePair<int, Action>> axDue = s_axQueue.FindAll(x => x.Key < Time.frameCount);
			s_axQueue.RemoveAll(x => x.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> xEntry in axDue)
			{
				try { xEntry.Value(); } catch (Exception xException) { Debug.LogException(xException); }
			}
		}

		internal static void RequestUserDataRead()
		{
			List<object> axPending = new List<object>();
			s_axPending = axPending;
			s_bRequesting = true;
			OnRequestUserDataRead?.Invoke(axPending);
			s_bRequesting = false;
			if (s_axPending == axPending && axPending.Count == 0) CompleteRead();
		}

		public static void NotifyUserDataReadCompleted(object reader)
		{
			if (s_axPending == null || !s_axPending.Remove(reader)) return;
			if (s_axPending.Count == 0 && !s_bRequesting) CompleteRead();
		}

		static void CompleteRead()
		{
			s_axPending = null;
			OnUserDataReadCompleted?.Invoke();
		}

		// Host-facing: the system suspends (true) or resumes (false) the game.
		public static void RaiseSystemPause(bool paused)
		{
			OnSystemPause?.Invoke(paused);
		}
	}

	public class PlatformDriver : MonoBehaviour
	{
		void Update()
		{
			Platform.RunQueue();
		}
	}

	public static class Profiles
	{
		public class Profile
		{
			internal string m_sName;
			internal Profile(string sName) { m_sName = sName; }
			public override string ToString() => m_sName;
		}

		public static event Action<Profile> OnActivated;
		public static event Action<Profile> OnDeactivated;

		static List<Profile> s_axActive = new List<Profile>();

		internal static void Clear() => s_axActive.Clear();
		internal static void Prune() { OnActivated = Platform.Prune(OnActivated); OnDeactivated = Platform.Prune(OnDeactivated); }

		// Host-facing: a local user signs in; the platform then requests their user data read.
		public static Profile SignIn(string name)
		{
			Profile xProfile = new Profile(name);
			s_axActive.Add(xProfile);
			OnActivated?.Invoke(xProfile);
			Platform.Queue(Platform.RequestUserDataRead);
			return xProfile;
		}

		// Host-facing: the given user (or, with null, every signed-in user) signs out.
		public static void SignOut(Profile profile = null)
		{
			foreach (Profile xProfile in s_axActive.ToArray())
			{
				if (profile != null && xProfile != profile) continue;
				s_axActive.Remove(xProfile);
				OnDeactivated?.Invoke(xProfile);
			}
		}

		internal static Profile First => s_axActive.Count > 0 ? s_axActive[0] : null;
	}

	public static class UserInput
	{
		public static event Action<Profiles.Profile> OnControllerDisconnected;

		internal static void Prune() => OnControllerDisconnected = Platform.Prune(OnControllerDisconnected);
		static Dictionary<Profiles.Profile, Rewired.Joystick> s_dJoysticks = new Dictionary<Profiles.Profile, Rewired.Joystick>();

		public static void ReconnectJoystick(Profiles.Profile p, Rewired.Joystick j)
		{
			if (p != null) s_dJoysticks[p] = j;
		}

		// Host-facing: the controller of the given user (null: the first signed-in user) is
		// unplugged; its joystick, if one was assigned, leaves Rewired's list.
		public static void DisconnectController(Profiles.Profile profile = null)
		{
			profile = profile ?? Profiles.First;
			if (profile != null && s_dJoysticks.TryGetValue(profile, out Rewired.Joystick xJoystick))
			{
				s_dJoysticks.Remove(profile);
				Rewired.ReInput.controllers.DisconnectJoystick(xJoystick);
			}
			OnControllerDisconnected?.Invoke(profile);
		}
	}
}

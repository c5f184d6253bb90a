// Stand-in for Unity's player loop (Host, host-facing) and for UnityEngine.Time and UnityEngine.Input (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public static float FrameTime = 1f / 30f;
		public static bool QuitRequested;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		internal static readonly List<GameObject> s_objects = new();
		internal static readonly List<ScriptableObject> s_scriptables = new();
		internal static readonly List<MonoBehaviour> s_live = new();
		internal static readonly List<Coroutine> s_coroutines = new();
		internal static readonly List<Object> s_destroyQueue = new();
		static bool s_initialized;
		internal static readonly List<(float, Action)> s_timers = new();

		public static void Frame()
		{
			if (!s_initialized) { s_initialized = true; RunInitializers(); }
			Time.Advance(FrameTime);
			Input.NewFrame();
			SceneManager.Process();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
			{
				Time.BeginFixed();
				RunStarts();
				foreach (MonoBehaviour mb in s_live.ToArray()) if (mb.m_onEnabled && mb.m_started) Call(mb, "FixedUpdate");
				Time.EndFixed();
			}
			foreach (MonoBehaviour mb in s_live.ToArray()) if (mb.m_onEnabled && mb.m_started) Call(mb, "Update");
			// Any yielded value other than a Coroutine or an AsyncOperation, such as
			// WaitForSeconds, only waits for the next frame here; Unity waits out its time or its
			// point in the frame.
			foreach (Coroutine c in s_coroutines.ToArray()) if (!c.m_done) { if (!c.m_owner) c.m_done = true; else if (c.Ready()) c.Step(); }
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (var t in s_timers.ToArray()) if (t.Item1 <= Time.time) { s_timers.Remove(t); t.Item2(); }
			foreach (MonoBehaviour mb in s_live.ToArray()) if (mb.m_onEnabled && mb.m_started) Call(mb, "LateUpdate");
			ProcessDestroys();
			s_live.RemoveAll(mb => { bool gone = !mb.m_onEnabled; if (gone) mb.m_inLive = false; return gone; });
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray()) if (go && go.transform.m_parent == null) DestroyNow(go);
			foreach (ScriptableObject so in s_scriptables) so.m_destroyed = true;
			s_objects.Clear(); s_scriptables.Clear(); s_live.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear(); s_timers.Clear();
			s_initialized = false; QuitRequested = false;
			SceneManager.ResetScenes(); Time.Reset(); Input.Reset(); Random.Reset(); Resources.ResetCache(); Screen.Reset();
			EventSystems.EventSystem.current = null;
		}

		/// <summary>
		/// The attribute's load type is not read: every marked method runs once, on the first
		/// frame, whereas Unity runs each one at the stage its load type names.
		/// </summary>
		static void RunInitializers()
		{
			var stubs = typeof(Host).Assembly;
			var seen = new HashSet<string>();
			var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			var methods = new List<MethodInfo>();
			while (todo.Count > 0)
			{
				Assembly a = todo.Dequeue();
				if (a.IsDynamic || !seen.Add(a.FullName)) continue;
				string n = a.GetName().Name;
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
				var refs = a.GetReferencedAssemblies();
				foreach (var r in refs) if (!seen.Contains(r.FullName)) try { todo.Enqueue(Assembly.Load(r)); } catch (Exception) { }
				if (a != stubs && !refs.Any(r => r.Name == stubs.GetName().Name)) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) methods.Add(m);
			}
			foreach (MethodInfo m in methods)
				try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static void RunStarts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (MonoBehaviour mb in s_live.ToArray())
					if (mb.m_onEnabled && !mb.m_started) { mb.m_started = true; again = true; Call(mb, "Start"); }
			}
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object.
		internal static void UpdateState(MonoBehaviour mb)
		{
			GameObject go = mb.m_gameObject;
			if (SceneManager.Building && !mb.m_awoken) return;
			bool Live() => !mb.m_destroyed && go && !go.IsAsset && go.activeInHierarchy;
			if (Live() && !mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			bool live = Live(), on = live && mb.enabled;
			if (on && !mb.m_onEnabled)
			{
				mb.m_onEnabled = true;
				if (!mb.m_inLive) { mb.m_inLive = true; s_live.Add(mb); }
				Call(mb, "OnEnable");
			}
			else if (!on && mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
			if (!live) foreach (Coroutine c in s_coroutines) if (c.m_owner == mb) c.m_done = true;
		}

		internal static void Refresh(GameObject root)
		{
			var list = new List<MonoBehaviour>();
			root.Collect(list, true, false);
			foreach (MonoBehaviour mb in list) UpdateState(mb);
		}

		static void ProcessDestroys()
		{
			while (s_destroyQueue.Count > 0)
			{
				var batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			s_objects.RemoveAll(g => g.m_destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				var behaviours = new List<MonoBehaviour>();
				go.Collect(behaviours, true, false);
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				foreach (MonoBehaviour mb in behaviours) if (mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
				foreach (MonoBehaviour mb in behaviours) if (mb.m_awoken) Call(mb, "OnDestroy");
				var all = new List<Component>();
				go.Collect(all, true, false);
				foreach (Component c in all) { c.m_destroyed = true; c.m_gameObject.m_destroyed = true; }
				go.m_destroyed = true;
				foreach (MonoBehaviour mb in behaviours) UpdateState(mb);
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c is MonoBehaviour mb) { mb.enabled = false; if (mb.m_awoken) Call(mb, "OnDestroy"); }
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				if (c is MonoBehaviour m2) UpdateState(m2);
			}
			else { Call(o, "OnDestroy"); o.m_destroyed = true; if (o is ScriptableObject so) s_scriptables.Remove(so); }
		}

		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();
		internal static void Call(object target, string name)
		{
			Type t = target.GetType();
			if (!s_methods.TryGetValue((t, name), out MethodInfo mi))
			{
				for (Type b = t; b != null && mi == null; b = b.BaseType)
					mi = b.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_methods[(t, name)] = mi;
			}
			if (mi == null) return;
			try
			{
				object r = mi.Invoke(target, null);
				if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public static class Time
	{
		static float s_delta, s_saved;
		public static float deltaTime => s_delta;
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		/// <summary>
		/// Advances by the fixed frame time, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float dt) { frameCount++; s_delta = unscaledDeltaTime = dt; time += dt; realtimeSinceStartup += dt; }
		/// <summary>
		/// Unity's Time.time reads as fixedTime inside FixedUpdate; this stub leaves time unchanged
		/// and swaps only the delta.
		/// </summary>
		internal static void BeginFixed() { fixedTime += fixedDeltaTime; s_saved = s_delta; s_delta = fixedDeltaTime; }
		internal static void EndFixed() => s_delta = s_saved;
		internal static void Reset() { s_delta = unscaledDeltaTime = time = realtimeSinceStartup = fixedTime = 0; frameCount = 0; fixedDeltaTime = 0.02f; }
	}

	/// <summary>
	/// Only a few keys exist here, and their numbers differ from Unity's (where None is 0 and A is
	/// 97), so casts to or from int do not match.
	/// </summary>
	public enum KeyCode
	{
		None,
		A, C, N, O, P, S, T, X, Y, Z,
		F2, F3, F4, F6,
		LeftControl, RightControl, LeftAlt
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new(), s_prev = new(), s_down = new();
		public static void SetKey(KeyCode k, bool down) { if (down) s_held.Add(k); else s_held.Remove(k); }
		public static bool GetKey(KeyCode k) => s_held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
		/// <summary>
		/// Always 0 in this stub for any name; Unity reads the configured axis and throws for an
		/// unknown one.
		/// </summary>
		public static float GetAxis(string axis) => 0;
		internal static void NewFrame()
		{
			s_down.Clear();
			foreach (KeyCode k in s_held) if (!s_prev.Contains(k)) s_down.Add(k);
			s_prev.Clear(); s_prev.UnionWith(s_held);
		}
		internal static void Reset() { s_held.Clear(); s_prev.Clear(); s_down.Clear(); }
	}
}

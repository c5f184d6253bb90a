// Stand-in for Unity's UnityEngine.SceneManagement (scenes are built by host-registered builders) (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData { internal string name; internal bool loaded; }

	public struct Scene
	{
		internal readonly SceneData m_data;
		internal Scene(SceneData d) { m_data = d; }
		public bool isLoaded => m_data != null && m_data.loaded;
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> s_builders = new();
		static readonly List<SceneData> s_loaded = new();
		static readonly List<AsyncOperation> s_ops = new();
		static SceneData s_active, s_loading;
		internal static readonly SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
		internal static bool Building => s_loading != null;

		/// <summary>
		/// Scenes exist only as builder actions registered under a name and run when the scene
		/// loads, whereas Unity loads scene assets listed in the build settings.
		/// </summary>
		public static void RegisterScene(string name, Action build) => s_builders[name] = build;

		public static Scene GetSceneByName(string name) => new Scene(s_loaded.FirstOrDefault(s => s.name == name));

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(string name, LoadSceneMode mode)
		{
			AsyncOperation op = LoadSceneAsync(name, mode);
			if (op != null) { op.m_started = true; op.progress = 0.9f; }
		}

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			if (!s_builders.ContainsKey(name))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
				return null;
			}
			var op = new AsyncOperation { m_action = () => Load(name, mode) };
			s_ops.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string name)
		{
			SceneData sd = s_loaded.FirstOrDefault(s => s.name == name);
			if (sd == null) { Debug.LogError($"Scene '{name}' to unload is not loaded."); return null; }
			var op = new AsyncOperation { m_action = () => Unload(sd) };
			s_ops.Add(op);
			return op;
		}

		// Runs once per frame: operations advance in order; one held at 0.9 holds back those after it.
		internal static void Process()
		{
			bool blocked = false;
			foreach (AsyncOperation op in s_ops.ToArray())
			{
				if (blocked) { if (!op.m_started) { op.m_started = true; op.progress = 0.9f; } continue; }
				op.Advance();
				if (!op.isDone) blocked = true;
			}
			s_ops.RemoveAll(o => o.isDone);
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (SceneData s in s_loaded.ToArray()) Unload(s);
			var sd = new SceneData { name = name };
			s_loaded.Add(sd);
			if (s_active == null || mode == LoadSceneMode.Single) s_active = sd;
			SceneData prev = s_loading;
			s_loading = sd;
			try { s_builders[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_loading = prev; }
			sd.loaded = true;
			foreach (GameObject go in Host.s_objects.ToArray()) if (go && go.m_scene == sd) foreach (Component c in go.m_components) if (!(c is Transform)) Cloner.FillDefaults(c);
			// Like a loaded scene, every object exists with its fields set before Awake/OnEnable run.
			if (s_loading == null) foreach (GameObject go in Host.s_objects.ToArray()) if (go && go.transform.m_parent == null) Host.Refresh(go);
		}

		static void Unload(SceneData sd)
		{
			sd.loaded = false;
			s_loaded.Remove(sd);
			foreach (GameObject go in Host.s_objects.ToArray()) if (go && go.transform.m_parent == null && go.m_scene == sd) Host.DestroyNow(go);
			Host.s_objects.RemoveAll(g => g.m_destroyed);
			if (s_active == sd) s_active = s_loaded.FirstOrDefault();
		}

		internal static SceneData SceneForNewObject()
		{
			if (s_loading != null) return s_loading;
			if (s_active == null) { s_active = new SceneData { name = "Untitled", loaded = true }; s_loaded.Add(s_active); }
			return s_active;
		}

		internal static void ResetScenes() { s_loaded.Clear(); s_ops.Clear(); s_active = s_loading = null; }
	}
}

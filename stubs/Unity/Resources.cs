// Stand-in for Unity's UnityEngine.Resources (assets read from layout files and images under Host.ResourcesPath) (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new(StringComparer.OrdinalIgnoreCase);
		internal static void ResetCache() => s_cache.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		internal static Object Load(string path, Type type)
		{
			if (!s_cache.TryGetValue(path, out Object asset) || !asset)
			{
				asset = null;
				string file = FindFile(path, ".layout");
				if (file != null) asset = LayoutLoader.Load(file);
				else if ((file = FindFile(path, ".png") ?? FindFile(path, ".jpg")) != null) asset = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(file) };
				if (asset == null) return null;
				s_cache[path] = asset;
			}
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (asset is Texture2D tex && type == typeof(Sprite))
			{
				string key = path + "#sprite";
				if (!s_cache.TryGetValue(key, out Object sp) || !sp) s_cache[key] = sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				return sp;
			}
			return null;
		}

		// Resolves a resource path segment by segment, ignoring case as Unity's Resources.Load does.
		static string FindFile(string path, string ext)
		{
			string dir = Host.ResourcesPath, exact = Path.Combine(dir, path + ext);
			if (File.Exists(exact)) return exact;
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				bool last = i == parts.Length - 1;
				string want = last ? parts[i] + ext : parts[i];
				string hit = (last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir)).FirstOrDefault(p => string.Equals(Path.GetFileName(p), want, StringComparison.OrdinalIgnoreCase));
				if (hit == null) return null;
				dir = hit;
			}
			return parts.Length > 0 ? dir : null;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Host.s_objects.ToArray())
			{
				if (!go) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.m_components) if (c is T t && c) list.Add(t);
			}
			foreach (ScriptableObject so in Host.s_scriptables) if (so is T t && so) list.Add(t);
			foreach (Object o in s_cache.Values) if (o is T t && o && !(o is GameObject) && !(o is ScriptableObject) && !list.Contains(t)) list.Add(t);
			return list.ToArray();
		}

		/// <summary>
		/// This returns a finished operation and frees nothing, while Unity unloads assets that are
		/// no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();
	}
}

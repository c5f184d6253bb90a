// Stand-in for Unity's prefab/asset deserialization: reads .layout files (format in README.md, "Views") into asset objects (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	static class LayoutLoader
	{
		sealed class Entry { public int depth; public GameObject go; }

		internal static Object Load(string file)
		{
			var lines = File.ReadAllLines(file)
				.Select((l, i) => (text: l.TrimEnd(), no: i + 1))
				.Where(l => l.text.Trim().Length > 0 && !l.text.TrimStart().StartsWith("#")).ToList();
			if (lines.Count == 0) return null;
			string where = Path.GetFileName(file);
			string first = lines[0].text.Trim();
			if (first.StartsWith("@asset "))
			{
				Type t = FindType(first.Substring(7).Trim());
				var so = (ScriptableObject)Cloner.Create(t);
				so.name = Path.GetFileNameWithoutExtension(file);
				foreach (var (text, no) in lines.Skip(1))
				{
					var (path, value) = SplitProperty(text.Trim());
					if (path.Length > 1 && (path[0] == t.Name || path[0] == t.FullName)) path = path.Skip(1).ToArray();
					Apply(so, path, value, null, $"{where}:{no}");
				}
				Host.Call(so, "Awake"); Host.Call(so, "OnEnable");
				return so;
			}

			// Build the tree (components get their constructors), then apply the properties in order.
			var entries = new List<Entry>();
			var props = new List<(GameObject go, string text, string at)>();
			foreach (var (text, no) in lines)
			{
				int depth = (text.Length - text.TrimStart().Length) / 2;
				string body = text.Trim();
				if (body.StartsWith("."))
				{
					Entry owner = entries.LastOrDefault(e => e.depth < depth) ?? throw new FormatException($"{where}:{no}: property before any object");
					props.Add((owner.go, body, $"{where}:{no}"));
					continue;
				}
				bool active = !body.StartsWith("-");
				if (!active) body = body.Substring(1);
				int colon = body.IndexOf(" : ", StringComparison.Ordinal);
				string name = colon < 0 ? body.Trim() : body.Substring(0, colon).Trim();
				Type[] types = colon < 0 ? new Type[0] : body.Substring(colon + 3).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(FindType).ToArray();
				Entry parent = entries.LastOrDefault(e => e.depth < depth);
				if (parent == null && entries.Count > 0) throw new FormatException($"{where}:{no}: a layout has one root");
				var go = new GameObject(name, parent?.go.transform, types.Contains(typeof(RectTransform)), parent == null, active);
				foreach (Type t in types) Cloner.FillDefaults(go.AddComponent(t));
				entries.Add(new Entry { depth = depth, go = go });
			}
			GameObject root = entries[0].go;
			foreach (var (go, text, at) in props)
			{
				var (path, value) = SplitProperty(text);
				object target = path[0] == "GameObject" ? go : go.m_components.FirstOrDefault(c => IsNamed(c.GetType(), path[0]))
					?? throw new FormatException($"{at}: '{go.name}' has no component {path[0]}");
				Apply(target, path.Skip(1).ToArray(), value, root, at);
			}
			return root;
		}

		static bool IsNamed(Type t, string n) { for (; t != null; t = t.BaseType) if (t.Name == n || t.FullName == n) return true; return false; }

		static (string[] path, string value) SplitProperty(string text)
		{
			int eq = text.IndexOf('=');
			return (text.Substring(0, eq).Trim().TrimStart('.').Split('.'), text.Substring(eq + 1).Trim());
		}

		static readonly Dictionary<string, Type> s_types = new();
		/// <summary>
		/// Types are matched by name in the loaded assemblies, first by full name and then by
		/// simple name; Unity's serialized data refers to scripts by asset identifier instead.
		/// </summary>
		internal static Type FindType(string name)
		{
			if (s_types.TryGetValue(name, out Type t)) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } }).ToList();
			t = all.FirstOrDefault(x => x.FullName == name)
				?? all.FirstOrDefault(x => x.Name == name && (typeof(Object).IsAssignableFrom(x)))
				?? all.FirstOrDefault(x => x.Name == name)
				?? throw new TypeLoadException("Layout type not found: " + name);
			return s_types[name] = t;
		}

		// Sets a (dotted) member path on target; structs met on the way are written back.
		static object Apply(object target, string[] path, string raw, GameObject root, string at)
		{
			Type t = target.GetType();
			MemberInfo m = FindMember(t, path[0]) ?? throw new FormatException($"{at}: {t.Name} has no member {path[0]}");
			Type mt = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
			object value;
			if (path.Length == 1) value = Convert(raw, mt, root, at);
			else
			{
				object sub = Get(m, target) ?? Cloner.Create(mt);
				value = Apply(sub, path.Skip(1).ToArray(), raw, root, at);
			}
			if (m is FieldInfo fi) fi.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
			return target;
		}

		static object Get(MemberInfo m, object o) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);
		/// <summary>
		/// Any field or writable property, public or private, can be set by name; Unity's
		/// serializer writes only serialized fields and never calls property setters.
		/// </summary>
		static MemberInfo FindMember(Type t, string name)
		{
			for (Type b = t; b != null; b = b.BaseType)
			{
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				if (b.GetField(name, all) is FieldInfo f) return f;
				if (b.GetProperty(name, all) is PropertyInfo p && p.CanWrite) return p;
			}
			return null;
		}

		internal static object Convert(string raw, Type t, GameObject root, string at)
		{
			raw = raw.Trim();
			if (raw == "null") return null;
			Type nt = Nullable.GetUnderlyingType(t);
			if (nt != null) t = nt;
			if (raw.StartsWith("\"")) return Unquote(raw);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t))
			{
				// Persistent calls: `@path Type.Method` or a list of them.
				var ev = (Events.UnityEventBase)Cloner.Create(t);
				foreach (string call in raw.StartsWith("[") ? Split(raw.Substring(1, raw.Length - 2)) : new List<string> { raw })
				{
					int sp = call.LastIndexOf(' '), dot = call.LastIndexOf('.');
					ev.m_PersistentCalls.Add(new() { m_Target = (Object)Reference(call.Substring(1, sp - 1), FindType(call.Substring(sp + 1, dot - sp - 1)), root, at), m_MethodName = call.Substring(dot + 1) });
				}
				return ev;
			}
			if (raw.StartsWith("@")) return Reference(raw.Substring(1), t, root, at);
			if (raw.StartsWith("$")) return Resources.Load(raw.Substring(1), t) ?? throw new FormatException($"{at}: asset {raw} not found");
			if (raw.StartsWith("["))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = Split(raw.Substring(1, raw.Length - 2)).Select(s => Convert(s, et, root, at)).ToList();
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(t);
				foreach (object o in items) l.Add(o);
				return l;
			}
			if (raw.StartsWith("("))
			{
				float[] v = Split(raw.Substring(1, raw.Length - 2)).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				float F(int i, float d) => i < v.Length ? v[i] : d;
				if (t == typeof(Vector2)) return new Vector2(F(0, 0), F(1, 0));
				if (t == typeof(Vector3)) return new Vector3(F(0, 0), F(1, 0), F(2, 0));
				if (t == typeof(Quaternion)) return v.Length == 3 ? Quaternion.Euler(v[0], v[1], v[2]) : new Quaternion(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
				if (t == typeof(Color)) return new Color(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
				if (t == typeof(Rect)) return new Rect(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
				throw new FormatException($"{at}: tuple for {t.Name}");
			}
			if (t.IsEnum) return Enum.Parse(t, string.Join(",", raw.Split(',', '|').Select(s => s.Trim().Split('.').Last())));
			if (t == typeof(bool)) return bool.Parse(raw);
			if (t == typeof(string)) return raw;
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
			if (t == typeof(object))
				return raw == "true" || raw == "false" ? bool.Parse(raw) : raw.Contains('.') ? double.Parse(raw, CultureInfo.InvariantCulture) : long.Parse(raw, CultureInfo.InvariantCulture);
			throw new FormatException($"{at}: cannot read '{raw}' as {t.Name}");
		}

		static object Reference(string path, Type t, GameObject root, string at)
		{
			Transform tr = path == "." ? root.transform : root.transform.Find(path);
			if (tr == null) throw new FormatException($"{at}: no object at @{path}");
			if (t.IsInstanceOfType(tr.gameObject)) return tr.gameObject;
			if (t.IsInstanceOfType(tr)) return tr;
			return tr.gameObject.GetComponent(t) ?? throw new FormatException($"{at}: @{path} has no {t.Name}");
		}

		static string Unquote(string raw)
		{
			var sb = new StringBuilder();
			for (int i = 1; i < raw.Length - 1; i++)
			{
				char c = raw[i];
				if (c == '\\' && i + 1 < raw.Length - 1) { c = raw[++i]; sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c); }
				else sb.Append(c);
			}
			return sb.ToString();
		}

		// Splits a list on top-level commas (outside quotes, brackets and parentheses).
		static List<string> Split(string s)
		{
			var parts = new List<string>();
			int depth = 0, start = 0; bool quoted = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; }
				else if (c == '"') quoted = true;
				else if (c == '(' || c == '[') depth++;
				else if (c == ')' || c == ']') depth--;
				else if (c == ',' && depth == 0) { parts.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
			}
			if (s.Trim().Length > 0) parts.Add(s.Substring(start).Trim());
			return parts;
		}
	}
}

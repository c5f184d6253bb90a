// Stand-in for Unity's UnityEngine.Object (lifetime, Instantiate, Find) and the serialization attributes (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string m_name;
		[NonSerialized] internal bool m_destroyed;

		public virtual string name { get => m_name; set => m_name = value; }
		public override string ToString() => this ? $"{name} ({GetType().FullName})" : "null";

		static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : (object)a == b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object o) { if (o) Host.s_destroyQueue.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// The whole hierarchy is moved by taking the root of the object given, unlike Unity,
			// which only accepts root GameObjects (or components on them) and warns for any other
			// object.
			if (go) go.transform.root.gameObject.m_scene = SceneManagement.SceneManager.DontDestroy;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Host.s_objects.ToArray())
				if (go && !go.IsAsset && go.activeInHierarchy) { if (go is T g) list.Add(g); else foreach (Component c in go.m_components) if (c is T t) list.Add(t); }
			return list.ToArray();
		}

		public static Object Instantiate(Object original) => Instantiate<Object>(original);
		public static T Instantiate<T>(T original) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Cloner.Create(so.GetType());
				Cloner.CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				return copy as T;
			}
			if (original is Material mat) { Material m = mat.Copy(); m.name = mat.name + "(Clone)"; return m as T; }
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only ScriptableObject, Material, GameObject and Component sources are copied here,
			// and any other kind throws, unlike Unity, which can also instantiate assets such as
			// textures and meshes.
			if (src == null) throw new ArgumentException("Instantiate of " + original.GetType() + " is not supported.");
			var map = new Dictionary<object, object>();
			GameObject root = Cloner.CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.position = src.transform.position;
			root.transform.rotation = src.transform.rotation;
			foreach (var pair in map) if (pair.Key is Component c && !(c is Transform)) Cloner.CopyFields(c, (Component)pair.Value, map);
			Host.Refresh(root);
			return (T)map[original];
		}
	}

	// Deep copy of serialized state, following Unity's serialization rules.
	static class Cloner
	{
		internal static object Create(Type t)
		{
			if (t.IsArray) return null;
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, parent, src.transform is RectTransform, false, src.activeSelf);
			go.layer = src.layer;
			CopyFields(src.transform, go.transform, map);
			map[src] = go; map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				var copy = (Component)Create(c.GetType());
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new();
		static FieldInfo[] Fields(Type t)
		{
			if (s_fields.TryGetValue(t, out var f)) return f;
			var list = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsDefined(typeof(NonSerializedAttribute), false) && !fi.IsInitOnly && IsSerializable(fi.FieldType, 0))
						list.Add(fi);
			return s_fields[t] = list.ToArray();
		}

		internal static bool IsSerializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth > 0 && (t.IsArray || IsList(t))) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), 1);
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], 1);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// As Unity's deserialization does: serialized strings, arrays, Lists and [Serializable]
		// classes are never null in a loaded scene or asset.
		internal static void FillDefaults(object o, int depth = 0)
		{
			if (depth > 7) return;
			foreach (FieldInfo fi in Fields(o.GetType()))
			{
				Type t = fi.FieldType;
				if (t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t)) continue;
				object v = fi.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else v = Activator.CreateInstance(t, true);
				}
				if (!(v is string) && !(v is IList) && (t.Assembly != typeof(Object).Assembly)) FillDefaults(v, depth + 1);
				fi.SetValue(o, v);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo fi in Fields(from.GetType())) fi.SetValue(to, Copy(fi.GetValue(from), fi.FieldType, map));
		}

		static object Copy(object v, Type t, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : (o ? o : null);
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType && vt.Assembly == typeof(Object).Assembly) return v;
			if (v is Array a)
			{
				Type et = vt.GetElementType();
				var r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map), i);
				return r;
			}
			if (v is IList l && IsList(vt))
			{
				Type et = vt.GetGenericArguments()[0];
				var r = (IList)Activator.CreateInstance(vt);
				foreach (object e in l) r.Add(Copy(e, et, map));
				return r;
			}
			object copy = Create(vt);
			CopyFields(v, copy, map);
			return copy;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// These constructors throw their arguments away, while Unity's HeaderAttribute,
	/// TooltipAttribute and TextAreaAttribute keep them in public fields (header, tooltip,
	/// minLines, maxLines).
	/// </summary>
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public Type[] m_types;
		public RequireComponent(Type t) { m_types = new[] { t }; }
	}
	[AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new();
		internal Transform m_transform;
		bool m_active = true;
		internal SceneData m_scene;   // kept on root objects
		internal bool m_asset;        // kept on root objects: loaded asset, never alive

		public GameObject(string name) : this(name, null, false, false, true) { }
		internal GameObject(string name, Transform parent, bool rect, bool asset, bool active)
		{
			this.name = name; m_active = active; m_asset = asset;
			Host.s_objects.Add(this);
			Attach(rect ? new RectTransform() : new Transform());
			if (parent != null) { m_transform.m_parent = parent; parent.m_children.Add(m_transform); }
			else if (!asset) m_scene = SceneManager.SceneForNewObject();
		}
		internal void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); if (c is Transform t) m_transform = t; }

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any value is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
		internal GameObject Root => m_transform.root.gameObject;
		internal bool IsAsset => Root.m_asset;

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in rc.m_types) if (r != null && GetComponent(r) == null) AddComponent(r);
			if (typeof(Transform).IsAssignableFrom(t))
			{
				if (t == typeof(RectTransform) && !(m_transform is RectTransform)) m_transform.BecomeRect();
				return m_transform;
			}
			var c = (Component)Cloner.Create(t);
			Attach(c);
			if (c is MonoBehaviour mb) Host.UpdateState(mb);
			return c;
		}

		public Component GetComponent(Type t) => m_components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.m_destroyed);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();

		internal void Collect<T>(List<T> list, bool includeInactive, bool first)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (c is T t && !c.m_destroyed) { list.Add(t); if (first) return; }
			foreach (Transform ch in m_transform.m_children.ToArray()) { if (first && list.Count > 0) return; ch.gameObject.Collect(list, includeInactive, first); }
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, true); return l.FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public override string name { get => m_gameObject?.name; set => m_gameObject.name = value; }
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Host.UpdateState(mb); }
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_onEnabled, m_started, m_inLive;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject || !gameObject.activeInHierarchy || gameObject.IsAsset)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = this };
			c.m_stack.Push(routine);
			Host.s_coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Plain construction is accepted and registered here; Unity expects
		/// ScriptableObject.CreateInstance and warns when new is used.
		/// </summary>
		public ScriptableObject() { Host.s_scriptables.Add(this); }
	}
}

// Stand-in for Unity's Transform and RectTransform (hierarchy and world/local maths) (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] internal Vector3 m_localPosition;
		[SerializeField] internal Quaternion m_localRotation = Quaternion.identity;
		[SerializeField] internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new();

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int i) => m_children[i];

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string n in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.gameObject.name == n) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under its own child."); return; }
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			GameObject oldRoot = gameObject.Root;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			else { gameObject.m_scene = oldRoot.m_scene; gameObject.m_asset = oldRoot.m_asset; }
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Host.Refresh(gameObject);
		}
		static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

		public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
		public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies the local scales down the parent chain componentwise and ignores rotations,
		/// whereas Unity derives lossyScale from the world matrix, so a rotated child of a
		/// non-uniformly scaled parent gets other values there.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 position
		{
			get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
			set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromTo(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromTo(Vector3.up, value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 l = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? l : m_parent.TransformPoint(l);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 target) { Vector3 d = target - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up); }

		// AddComponent<RectTransform> on an object with a plain Transform swaps it in place.
		internal void BecomeRect()
		{
			var r = new RectTransform { m_localPosition = m_localPosition, m_localRotation = m_localRotation, m_localScale = m_localScale, m_parent = m_parent, m_children = m_children };
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = r;
			foreach (Transform c in m_children) c.m_parent = r;
			GameObject go = gameObject;
			go.m_components[go.m_components.IndexOf(this)] = r;
			r.m_gameObject = go; go.m_transform = r;
			m_destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100, 100);

		public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
		public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
		public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
		public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

		Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
		// Point of the anchors (at the pivot's fraction) in the parent's local space.
		Vector2 AnchorRef
		{
			get
			{
				Rect pr = ParentRect;
				return new Vector2(pr.x + pr.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
					pr.y + pr.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
			}
		}
		public Vector2 anchoredPosition
		{
			get => (Vector2)localPosition - AnchorRef;
			set { Vector2 p = value + AnchorRef; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = m_sizeDelta.x + pr.width * (m_anchorMax.x - m_anchorMin.x), h = m_sizeDelta.y + pr.height * (m_anchorMax.y - m_anchorMin.y);
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
			corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
			corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
			corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
		}
	}
}

// Stand-in for Unity's UnityEngine.UI (Selectable, Button, Slider, Graphic, Image, CanvasGroup, ScrollRect, Scrollbar) (engine not available here).
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;
		[SerializeField] bool m_Interactable = true;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp(value, 0, 1); }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public Selectable FindSelectableOnUp() => FindSelectable(Vector3.up);
		public Selectable FindSelectableOnDown() => FindSelectable(Vector3.down);
		public Selectable FindSelectableOnLeft() => FindSelectable(-Vector3.right);
		public Selectable FindSelectableOnRight() => FindSelectable(Vector3.right);

		// Nearest active, interactable selectable lying in that screen direction (closer and straighter scores higher).
		Selectable FindSelectable(Vector3 dir)
		{
			// Measures from the transform positions, whereas Unity measures from a point on this
			// selectable's rect edge to each candidate's rect centre and also honours each
			// selectable's navigation settings.
			dir = transform.rotation * dir;
			Vector3 from = transform.position;
			Selectable best = null; float bestScore = 0;
			foreach (MonoBehaviour mb in Host.s_live)
			{
				if (!(mb is Selectable s) || s == this || !s.m_onEnabled || !s.interactable) continue;
				Vector3 v = s.transform.position - from;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0) continue;
				float score = dot / v.sqrMagnitude;
				if (score > bestScore) { bestScore = score; best = s; }
			}
			return best;
		}
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0, 1); }
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		public RectTransform content { get => m_Content; set => m_Content = value; }
		public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
	}

	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;
	}
	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}
}

// Stand-in for Unity's UnityEngine.EventSystems (EventSystem selection, ExecuteEvents, handler interfaces, EventTrigger) (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public abstract class AbstractEventData { }
	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// This stub ignores the event system argument; Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }

	/// <summary>
	/// Only these two types exist here; Unity's enum has many more, with these two at the same
	/// values.
	/// </summary>
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

	// Calls each entry's callback for the pointer events of its object.
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		[SerializeField] List<Entry> m_Delegates = new List<Entry>();
		public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }
		void Execute(EventTriggerType id, BaseEventData eventData) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		bool m_selecting;

		void OnEnable() { if (current == null) current = this; }
		void OnDestroy() { if (current == this) current = null; }

		public void SetSelectedGameObject(GameObject selected)
		{
			// A nested call returns silently here; Unity also logs an error.
			if (m_selecting || selected == currentSelectedGameObject) return;
			m_selecting = true;
			var data = new BaseEventData(this);
			ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
			m_selecting = false;
		}
		/// <summary>
		/// Always false in this stub; Unity checks whether the pointer is over an event system
		/// object.
		/// </summary>
		public bool IsPointerOverGameObject() => false;
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);

		// Calls the handler on every active, enabled component of the target that implements T.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target) return false;
			bool handled = false;
			foreach (T h in target.GetComponents<T>())
			{
				if (h is Behaviour b && !b.isActiveAndEnabled) continue;
				try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
				handled = true;
			}
			return handled;
		}
	}
}

// Stand-in for the Unity engine: UnityEngine.EventSystems. EventSystem.current holds the selected
// object (the scene's EventSystem; one is made when there is none). No input module: keys reach
// the game through its InputManager.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerMoveHandler : IEventSystemHandler { void OnPointerMove(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 scrollDelta { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem currentSystem;

        public static EventSystem current
        {
            get => currentSystem ? currentSystem : currentSystem = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
        }
        internal static EventSystem Existing => currentSystem;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        private void OnEnable() => currentSystem = this;
        private void OnDisable() { if (currentSystem == this) currentSystem = null; }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerClick = 4 }

    /// <summary>Calls its entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        /// <summary>Stand-in extra: runs the entries for that event, as the pointer would.</summary>
        public void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(eventData);
        }
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}

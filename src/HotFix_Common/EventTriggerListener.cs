using UnityEngine;
using UnityEngine.EventSystems;

namespace HotFix_Common
{
    /// <summary>
    /// A click listener on any object that hands the object and a value kept with it to the
    /// handler, so one handler can serve a list of rows.
    /// </summary>
    public class EventTriggerListener : EventTrigger
    {
        public delegate void VoidDelegate(GameObject go, object data);

        public VoidDelegate onClick;

        /// <summary>The value given to Get, passed to the handler.</summary>
        public object data;

        /// <summary>The object's listener, added when it has none, now carrying data.</summary>
        public static EventTriggerListener Get(GameObject go, object data)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
            {
                listener = go.AddComponent<EventTriggerListener>();
            }
            listener.data = data;
            return listener;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject, data);
            }
        }
    }
}

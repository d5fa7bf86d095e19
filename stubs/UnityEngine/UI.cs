// Stand-in for Unity's UI packages (UnityEngine.Events, .EventSystems, .UI): components hold
// their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase
    {
    }

    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var c in calls.ToArray()) c();
        }
    }

    public partial class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg)
        {
            foreach (var c in calls.ToArray()) c(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial class BaseEventData
    {
    }

    public partial class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    public partial class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public partial class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public partial class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        void Raise(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToArray())
            {
                if (e.eventID == id) e.callback.Invoke(data);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Raise(EventTriggerType.PointerClick, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Raise(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Raise(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerEnter(PointerEventData eventData) => Raise(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Raise(EventTriggerType.PointerExit, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Raise(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Raise(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Raise(EventTriggerType.EndDrag, eventData);
    }

    public static partial class ExecuteEvents
    {
        /// <summary>A pointer click on the object: Button, Toggle, EventTrigger and click handlers.</summary>
        public static void Click(GameObject target)
        {
            var data = new PointerEventData { pointerPress = target, pointerEnter = target };
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        static GameObject pressed;

        /// <summary>The pointer pressed on the object (the pointer is at its position), and held.</summary>
        public static void Press(GameObject target)
        {
            Input.mousePosition = target.transform.position;
            pressed = target;
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData { pointerPress = target });
        }

        /// <summary>
        /// The pointer let go over the object (the pointer is at its position); as in the engine,
        /// the object pressed gets the pointer up.
        /// </summary>
        public static void Release(GameObject target)
        {
            Input.mousePosition = target.transform.position;
            var up = pressed != null ? pressed : target;
            pressed = null;
            foreach (var h in up.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData { pointerPress = up });
        }

        /// <summary>The pointer moved onto the object.</summary>
        public static void Enter(GameObject target)
        {
            foreach (var h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData { pointerEnter = target });
        }

        /// <summary>The pointer moved off the object.</summary>
        public static void Exit(GameObject target)
        {
            foreach (var h in target.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
        }

        /// <summary>
        /// A drag begun on the object and moved by delta, still held: a scroll view's content
        /// moves with it, and its normalized position too (the content's size standing for the
        /// length it scrolls), below 0 or above 1 past either end, as in the engine.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            var data = new PointerEventData { pointerPress = target, delta = delta };
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            if (target.TryGetComponent<UI.ScrollRect>(out var scroll) && scroll.content != null)
            {
                scroll.content.anchoredPosition += delta;
                scroll.horizontalNormalizedPosition -= delta.x / scroll.content.sizeDelta.x;
                scroll.verticalNormalizedPosition -= delta.y / scroll.content.sizeDelta.y;
                scroll.onValueChanged.Invoke(scroll.normalizedPosition);
            }
            foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
        }

        /// <summary>The drag on the object let go.</summary>
        public static void Drop(GameObject target)
        {
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(new PointerEventData { pointerPress = target });
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// This does nothing; Unity's Image resizes its rect to its sprite's native size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public partial class MaskableGraphic : Graphic
    {
    }

    public partial class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        /// <summary>
        /// The width is a rough guess from text length and font size; Unity measures the laid-out
        /// glyphs of the font.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.6f;
        public float preferredHeight => fontSize * 1.2f;
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click fires the button here; Unity's button ignores all but the left mouse
            // button.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        bool value;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                value?.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get => value;
            set
            {
                // Nothing here keeps one toggle of a group on: setting the only toggle that is on
                // to false turns it off even when the group does not allow switching off, where
                // Unity leaves it on.
                if (this.value == value) return;
                this.value = value;
                if (value && toggleGroup != null)
                {
                    foreach (var t in toggleGroup.toggles.ToArray())
                    {
                        if (t != this) t.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// This changes only this toggle; Unity's version also turns the rest of its group off,
        /// without sending their events.
        /// </summary>
        public void SetIsOnWithoutNotify(bool v) => value = v;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable) return;
            if (isOn && toggleGroup != null && !toggleGroup.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public partial class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
    }

    public partial class InputField : Selectable
    {
        public partial class OnChangeEvent : UnityEvent<string>
        {
        }

        public partial class SubmitEvent : UnityEvent<string>
        {
        }

        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        Text shown;

        /// <summary>The label that shows the text: as in the engine's input field, its child "Text".</summary>
        public Text textComponent
        {
            get => shown ??= gameObject.fromScene ? transform.Find("Text").GetComponent<Text>() : null;
            set => shown = value;
        }

        public string text
        {
            get => value;
            set
            {
                value ??= "";
                if (this.value == value) return;
                this.value = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>What a player's typing does: the new text, then the end of the edit.</summary>
        public void Type(string s)
        {
            text = s;
            onEndEdit.Invoke(s);
        }
    }

    public partial class Scrollbar : Selectable
    {
        float barSize = 1;

        /// <summary>As in the engine, kept between 0 and 1.</summary>
        public float size { get => barSize; set => barSize = Mathf.Clamp01(value); }
    }

    public partial class Slider : Selectable
    {
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get => v;
            set
            {
                var n = Math.Clamp(wholeNumbers ? MathF.Round(value) : value, minValue, maxValue);
                if (n == v) return;
                v = n;
                onValueChanged.Invoke(n);
            }
        }
    }

    public partial class ScrollRect : UIBehaviour
    {
        RectTransform contentSet;

        /// <summary>As the scene wires it: unless set, the child "Content", or "Viewport/Content" where the view has one.</summary>
        public RectTransform content
        {
            get => contentSet != null ? contentSet : (RectTransform)transform.Find(transform.children.Exists(c => c.name == "Viewport") ? "Viewport/Content" : "Content");
            set => contentSet = value;
        }
        /// <summary>
        /// The normalized positions are plain stored values, so setting them moves no content,
        /// unlike Unity, where they are worked out from the content's position and move it.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();
        /// <summary>
        /// This does nothing, as nothing here moves by inertia; Unity's stops the scroll's ongoing
        /// motion.
        /// </summary>
        public void StopMovement()
        {
        }
    }

    public partial class LayoutGroup : UIBehaviour
    {
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// The cell size and spacing are only stored and arrange no children, unlike Unity's grid,
        /// which positions its cells from them.
        /// </summary>
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

    public static partial class LayoutRebuilder
    {
        /// <summary>
        /// This does nothing, as no layout is computed here; Unity recalculates the layout under
        /// the root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public partial class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(1920, 1080);
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft,
        MiddleRight,
    }
}

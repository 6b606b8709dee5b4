// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems). No layout, drawing or raycasting: the components keep their state,
// buttons and toggles fire their events when the host or the game invokes or sets them, and the host
// sends pointer events to an object's handlers as the event system would.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Calls wired in the Inspector: a target object, the name of one of its public methods and the
        // static arguments. Instantiate points a target inside the copied objects at its copy.
        List<(Object target, string method, object[] args)> _persistent = new List<(Object, string, object[])>();

        public abstract void RemoveAllListeners();

        // Host API (not Unity's): wires a call as the Inspector would.
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            _persistent.Add((target, methodName, arguments));
        }

        protected void InvokePersistent()
        {
            foreach (var (target, method, args) in _persistent.ToArray())
                target.GetType().GetMethod(method, System.Array.ConvertAll(args, a => a.GetType())).Invoke(target, args);
        }

        // For Instantiate: the copy gets its own lists holding the same listeners.
        internal UnityEventBase CopyForClone(System.Func<object, object> remap)
        {
            var copy = CopyListeners();
            copy._persistent = _persistent.ConvertAll(c => ((Object)remap(c.target), c.method, c.args));
            return copy;
        }

        internal abstract UnityEventBase CopyListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);
        public override void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in _calls.ToArray()) call();
        }

        internal override UnityEventBase CopyListeners()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy._calls = new List<UnityAction>(_calls);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public override void RemoveAllListeners() => _calls.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var call in _calls.ToArray()) call(arg0);
        }

        internal override UnityEventBase CopyListeners()
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy._calls = new List<UnityAction<T0>>(_calls);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public abstract class UIBehaviour : MonoBehaviour { }

    // current is the most recently enabled EventSystem that is still enabled. The selection is plain
    // state: nothing is selected on start.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_enabled = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        GameObject _selected;

        public static EventSystem current { get; private set; }

        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        internal override void OnEngineEnable()
        {
            s_enabled.Remove(this);
            s_enabled.Add(this);
            current = this;
        }

        internal override void OnEngineDisable()
        {
            s_enabled.Remove(this);
            if (current == (object)this) current = s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null;
        }

        internal static void ResetStatic()
        {
            s_enabled.Clear();
            current = null;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerClick }

    // Each pointer event that reaches the object invokes the callbacks of the entries of its type.
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in m_Delegates)
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        static Material s_defaultMaterial;

        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        // Never null: without a material of its own a graphic uses the shared default UI material.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : s_defaultMaterial ??= new Material("UI/Default");
            set => m_Material = value;
        }

        public virtual Material materialForRendering => material;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float alphaHitTestMinimumThreshold { get => m_AlphaHitTestMinimumThreshold; set => m_AlphaHitTestMinimumThreshold = value; }

        // Sizes the RectTransform to the sprite's size in pixels.
        public void SetNativeSize()
        {
            if (m_Sprite != null && transform is RectTransform rt)
                rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Makes this object the current EventSystem's selection.
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }
    }

    // A left click on an active, interactable button invokes onClick.
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    // Setting isOn to a new value invokes onValueChanged; a toggle in a group that turns on (or joins the
    // group while on) turns the group's other toggles off first.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.TurnOthersOff(this);
                m_OnValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_IsOn && value != null) value.TurnOthersOff(this);
            }
        }
    }

    public class Slider : Selectable { }

    // Its toggles are those whose group is this one.
    public class ToggleGroup : UIBehaviour
    {
        internal void TurnOthersOff(Toggle on)
        {
            var others = new List<Toggle>();
            foreach (var go in Engine.Objects)
                foreach (var c in go._components)
                    if (c is Toggle t && t != (object)on && !t._destroyed && t.group == this && t.isOn) others.Add(t);
            foreach (var t in others) t.isOn = false;
        }
    }

    // No layout is computed: enabled is plain state.
    public class ContentSizeFitter : UIBehaviour { }
}

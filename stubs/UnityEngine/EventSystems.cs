// Stand-in for the engine's UnityEngine.EventSystems: UIBehaviour (the base of the UI components),
// BaseRaycaster, EventSystem (the current system, the selected object and the pointers resting on UI objects), the
// event data and the pointer handler interfaces. Nothing is raycast: a host program (the Player, a test)
// presses and releases a UI object through EventSystem.Press/Release, which sends the pointer events
// to the object's handlers as a tap on it would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
        public EventSystem currentEventSystem { get; private set; }
        public GameObject selectedObject { get { return currentEventSystem != null ? currentEventSystem.currentSelectedGameObject : null; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        GameObject selected;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set { if (value == null) return; systems.Remove(value); systems.Insert(0, value); }
        }

        protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (this.selected == selected) return;
            GameObject before = this.selected;
            this.selected = selected;
            if (before != null) foreach (UI.Selectable s in before.GetComponents<UI.Selectable>()) s.SetSelected(false);
            if (selected != null) foreach (UI.Selectable s in selected.GetComponents<UI.Selectable>()) s.SetSelected(true);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        /// <summary>True while the pointer (-1 the mouse, else a finger id) rests on a UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointers.TryGetValue(pointerId, out PointerEventData p) && p.pointerEnter != null;
        }

        /// <summary>Host: the pointer enters and presses the UI object (enter and down events).</summary>
        public void Press(GameObject target, int pointerId = -1, Vector2 position = default(Vector2))
        {
            var data = new PointerEventData(this) { pointerId = pointerId, position = position, pointerEnter = target };
            pointers[pointerId] = data;
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            data.pointerPress = Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        }

        /// <summary>Host: the pointer lifts from the object it pressed and leaves it (up and exit events).</summary>
        public void Release(int pointerId = -1)
        {
            if (!pointers.TryGetValue(pointerId, out PointerEventData data)) return;
            if (data.pointerPress != null) Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            Send<IPointerExitHandler>(data.pointerEnter, h => h.OnPointerExit(data));
            pointers.Remove(pointerId);
        }

        /// <summary>Calls the handlers on the nearest object, from target up its parents, that has one; returns that object.</summary>
        static GameObject Send<T>(GameObject target, System.Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.GetComponents<Component>().OfType<T>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers) call(h);
                return t.gameObject;
            }
            return null;
        }
    }
}

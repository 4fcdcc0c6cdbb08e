// Stand-in for the engine's UnityEngine.EventSystems: UIBehaviour (the base of the UI components),
// BaseRaycaster, EventSystem (the current system and the selected object), the event data and the pointer handler
// interfaces. Nothing is raycast: no pointer rests on a UI object; a host program (the Player, a test) calls a UI
// object's pointer handlers itself, as a tap on it would.
using System.Collections.Generic;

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
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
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

        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}

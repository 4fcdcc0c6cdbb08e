// Stand-in for the engine's UnityEngine.UI selectables: Selectable (interactable state, pointer and
// selection state, the state transition hook), InputField (text kept within its character limit and
// validation, shown in its text component), Scrollbar and Slider (clamped values).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

        bool interactableFlag = true;
        bool pointerInside, pointerDown, hasSelection;

        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }

        public bool interactable
        {
            get { return interactableFlag; }
            set
            {
                if (interactableFlag == value) return;
                interactableFlag = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                Evaluate(false);
            }
        }

        /// <summary>Interactable, and no CanvasGroup above it has interaction turned off.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactableFlag) return false;
            // This walk never stops at a group. In Unity, a CanvasGroup with ignoreParentGroups
            // set keeps the groups above it from counting.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (pointerDown && pointerInside) return SelectionState.Pressed;
                if (hasSelection || pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        SelectionState shownState { get; set; }

        /// <summary>Shows the state: the stand-in draws nothing, so it records the state shown.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { shownState = state; }

        void Evaluate(bool instant)
        {
            if (isActiveAndEnabled) DoStateTransition(currentSelectionState, instant);
        }

        internal void SetSelected(bool selected) { hasSelection = selected; Evaluate(false); }

        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            hasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            Evaluate(true);
        }

        protected override void OnDisable()
        {
            pointerInside = pointerDown = hasSelection = false;
            base.OnDisable();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            pointerDown = true;
            Evaluate(false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            pointerDown = false;
            Evaluate(false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; Evaluate(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; Evaluate(false); }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, IntegerNumber = 2 }
        public enum CharacterValidation { None = 0, Integer = 1 }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        string content = "";
        ContentType contentTypeValue = ContentType.Standard;

        public Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public OnValidateInput onValidateInput { get; set; }
        public class OnChangeEvent : Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>Sets the validation and keyboard that go with the kind of content.</summary>
        public ContentType contentType
        {
            get { return contentTypeValue; }
            set
            {
                contentTypeValue = value;
                characterValidation = value == ContentType.IntegerNumber ? CharacterValidation.Integer : CharacterValidation.None;
                keyboardType = value == ContentType.IntegerNumber ? TouchScreenKeyboardType.NumberPad : TouchScreenKeyboardType.Default;
            }
        }

        /// <summary>The text, kept to characterLimit characters (0: no limit); with a validator (onValidateInput,
        /// else characterValidation) each character passes through it and a '\0' answer drops it.</summary>
        public string text
        {
            get { return content; }
            set
            {
                string given = (value ?? "").Replace("\0", "");
                // Setting text here runs onValidateInput when one is set. Unity's InputField
                // applies only its built-in characterValidation when text is assigned, and uses
                // onValidateInput for typed characters.
                if (onValidateInput != null || characterValidation != CharacterValidation.None)
                {
                    OnValidateInput validate = onValidateInput ?? Validate;
                    string kept = "";
                    foreach (char c in given)
                    {
                        if (characterLimit > 0 && kept.Length >= characterLimit) break;
                        char accepted = validate(kept, kept.Length, c);
                        if (accepted != '\0') kept += accepted;
                    }
                    given = kept;
                }
                else if (characterLimit > 0 && given.Length > characterLimit) given = given.Substring(0, characterLimit);
                bool changed = content != given;
                content = given;
                if (textComponent != null) textComponent.text = content;
                if (changed) onValueChanged.Invoke(content);
            }
        }

        char Validate(string current, int pos, char ch)
        {
            if (characterValidation != CharacterValidation.Integer) return ch;
            if (ch >= '0' && ch <= '9') return ch;
            return ch == '-' && pos == 0 && current.IndexOf('-') < 0 ? ch : '\0';
        }
    }

    public class Scrollbar : Selectable
    {
        float valueField, sizeField = 0.2f;
        public float value { get { return valueField; } set { valueField = Mathf.Clamp01(value); } }
        public float size { get { return sizeField; } set { sizeField = Mathf.Clamp01(value); } }
    }

    public class Slider : Selectable
    {
        float valueField;
        /// <summary>
        /// Changing minValue or maxValue in this stub leaves the stored value as it is, so it can
        /// fall outside the new range. Unity's Slider clamps value to the new range when either
        /// limit changes.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value { get { return valueField; } set { valueField = Mathf.Clamp(value, minValue, maxValue); } }
    }
}

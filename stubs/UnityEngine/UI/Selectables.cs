// Stand-in for the engine's UI controls (UnityEngine.UI): Selectable with its colour-tint transition and automatic
// navigation (a mode of None leaves it out), Button, Toggle and ToggleGroup, Slider and ScrollRect.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    [Serializable]
    public struct Navigation
    {
        /// <summary>
        /// Unity's Navigation.Mode also has Horizontal, Vertical and Explicit, and Unity's
        /// Navigation carries explicit targets for each direction; this stub has only None and
        /// Automatic.
        /// </summary>
        public enum Mode { None = 0, Automatic = 3 }
        public Mode mode;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IMoveHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        bool m_PointerInside, m_PointerDown;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                UpdateState();
            }
        }

        // Unset, it is the graphic on the same object (as the editor assigns when the control is added).
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; UpdateState(); }
        }

        public ColorBlock colors { get => m_Colors; set { m_Colors = value; UpdateState(); } }
        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        // Interactable itself and under every enabled CanvasGroup up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        bool HasSelection => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        // The colour transition, applied at once: disabled, pressed, selected, highlighted or normal tint.
        internal void UpdateState()
        {
            if (m_Destroyed || gameObject == null) return;
            var graphic = targetGraphic;
            if (graphic == null) return;
            Color c = !IsInteractable() ? m_Colors.disabledColor : m_PointerDown ? m_Colors.pressedColor
                : HasSelection ? m_Colors.selectedColor : m_PointerInside ? m_Colors.highlightedColor : m_Colors.normalColor;
            graphic.canvasRenderer.SetColor(c);
        }

        protected virtual void OnEnable() => UpdateState();
        protected virtual void OnDisable() { m_PointerInside = m_PointerDown = false; UpdateState(); }

        public virtual void OnSelect(BaseEventData eventData) => UpdateState();
        public virtual void OnDeselect(BaseEventData eventData) => UpdateState();
        public virtual void OnPointerEnter(PointerEventData eventData) { m_PointerInside = true; UpdateState(); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_PointerInside = false; UpdateState(); }

        // Pressing selects the control.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Here a press selects the control even when its navigation mode is None. Unity's
            // Selectable selects on pointer down only when the mode is not None.
            if (IsInteractable()) Select();
            m_PointerDown = true;
            UpdateState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
            UpdateState();
        }

        // Automatic navigation for panels laid out as columns: up and down select the previous or next active,
        // interactable, navigable selectable of the nearest CanvasGroup (else the parent), in hierarchy order; left
        // and right none.
        Selectable Neighbour(bool down)
        {
            CanvasGroup panel = GetComponentInParent<CanvasGroup>();
            Transform scope = panel != null ? panel.transform : transform.parent;
            if (scope == null) return null;
            Selectable target = null;
            bool passed = false;
            foreach (Selectable s in scope.GetComponentsInChildren<Selectable>())
            {
                if (s == this) { if (!down) break; passed = true; }
                else if (s.IsInteractable() && s.m_Navigation.mode != Navigation.Mode.None && (!down || passed)) { target = s; if (down) break; }
            }
            return target;
        }

        /// <summary>
        /// Unity's automatic navigation picks a neighbour by on-screen position in all four
        /// directions. This stub goes only by hierarchy order and selects nothing for left or
        /// right.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable target = eventData.moveDir == MoveDirection.Up ? Neighbour(false)
                : eventData.moveDir == MoveDirection.Down ? Neighbour(true) : null;
            if (target != null) eventData.selectedObject = target.gameObject;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        /// <summary>
        /// Unity's Button also shows the pressed colour for a moment after a submit; here submit
        /// only invokes onClick.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // A change, also from code, fires onValueChanged; turning on switches the group's other toggles off, and
        // the last one on in a group that does not allow switching off stays on.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // For the last toggle on in such a group, Unity's Toggle sets it back on and still
                // fires onValueChanged with true, while this stub returns before firing. Unity
                // also applies the group rules only while the group and the toggle are active,
                // which this stub does not check.
                if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (value == null) return;
                if (!value.toggles.Contains(this)) value.toggles.Add(this);
                if (m_IsOn) value.NotifyToggleOn(this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Unity's Toggle leaves its group when disabled. This stub has no OnDisable override,
            // so a disabled toggle stays in toggles and NotifyToggleOn still switches it off.
            if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
        }

        void InternalToggle()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public bool AnyTogglesOn() => toggles.Exists(t => t != null && t.isOn);
        internal bool AnyOtherOn(Toggle toggle) => toggles.Exists(t => t != null && t != toggle && t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
                if (t != null && t != toggle && t.isOn) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        // Left to right: left and right change the value by a step (1 for whole numbers, else a tenth of the range).
        public override void OnMove(AxisEventData eventData)
        {
            bool horizontal = eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right;
            if (!horizontal || !IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            Set(m_Value + (eventData.moveDir == MoveDirection.Right ? step : -step));
        }

        // Clamped to the range (and rounded for whole numbers); a change fires onValueChanged.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    // The scroll state is kept as normalized positions (0..1; vertical 1 is the top); nothing is drawn.
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        Vector2 m_Normalized = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition
        {
            get => m_Normalized;
            set => m_Normalized = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }
        public float horizontalNormalizedPosition { get => m_Normalized.x; set => m_Normalized.x = Mathf.Clamp01(value); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => m_Normalized.y = Mathf.Clamp01(value); }
    }
}

// Stand-in for UnityEngine.UI's selectables (Selectable, Button, Toggle, ToggleGroup, InputField, Scrollbar, Slider): values and their events as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public bool interactable { get; set; } = true;

        /// <summary>As Unity: pressing a selectable selects it.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (interactable) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool m_IsOn;
        ToggleGroup m_Group;

        public bool isOn { get { return m_IsOn; } set { Set(value); } }
        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.EnsureValidState();
        }

        /// <summary>
        /// As Unity: a change fires onValueChanged; in an active group, turning on turns the others off, and the
        /// last toggle on stays on (still firing onValueChanged(true)) unless the group allows switch-off.
        /// </summary>
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        internal bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

        /// <summary>As Unity, when a toggle comes back on: of the toggles on, the first in the group's order stays on.</summary>
        internal void EnsureValidState() { NotifyToggleOn(m_Toggles.Find(t => t.isOn)); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
    }

    public class InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = string.Empty;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get; private set; }

        /// <summary>As Unity: a changed text fires onValueChanged, whether typed or set by code.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Starts editing and selects the field, as a user's press on it does.</summary>
        public void ActivateInputField()
        {
            if (isFocused || !IsActive() || !interactable) return;
            isFocused = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Ends editing; as Unity, this is when onEndEdit fires.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            if (interactable) m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        public float value { get { return m_Value; } set { m_Value = Math.Clamp(value, 0f, 1f); } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_MinValue, m_MaxValue = 1, m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float value { get { return m_Value; } set { Set(value); } }

        /// <summary>As Unity: a new range clamps the value again, firing onValueChanged if that changes it.</summary>
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }

        void Set(float input)
        {
            float newValue = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_Value == newValue) return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}

// Stand-in for the Unity engine: UI InputField (the typed text; the start or a test sets it; onValueChanged, onEndEdit).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string text = value ?? "";
                if (m_Text != text)
                {
                    m_Text = text;
                    m_OnValueChanged.Invoke(text);
                }
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }
    }
}

// Stand-in for UnityEngine.UI's InputField (Unity UI): holds the typed text; setting a new text
// raises onValueChanged, and whoever finishes typing raises onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            // Unlike Unity's InputField, this stub keeps the text as given, with no character
            // limit or content validation.
            set
            {
                var v = value ?? string.Empty;
                if (v == m_Text)
                    return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }
    }
}

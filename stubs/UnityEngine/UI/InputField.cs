// Stand-in for the Unity engine: UI InputField (the typed text; the start or a test sets it).
using UnityEngine;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}

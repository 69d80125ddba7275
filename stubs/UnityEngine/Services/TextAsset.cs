// Stand-in for the Unity engine: TextAsset (a text file the host registers as a resource).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;
    }
}

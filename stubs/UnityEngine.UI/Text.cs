// Stand-in for UnityEngine.UI's Text (Unity UI): holds the string it shows.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = string.Empty;

        /// <summary>The shown string; null is kept as "" as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}

// Stand-in for UnityEngine.UI's LayoutElement (Unity UI): holds the preferred width (-1: not set).
namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        private float m_PreferredWidth = -1f;

        public float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }
    }
}

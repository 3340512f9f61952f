// Stand-in for UnityEngine.UI's Graphic (Unity UI): the base of Image and Text, holding their colour,
// raycast flag and material.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;
        private bool m_RaycastTarget = true;
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        /// <summary>The material drawn with; a default one (made on first use) when none was set.</summary>
        public virtual Material material
        {
            get
            {
                if (ReferenceEquals(m_Material, null))
                    m_Material = new Material(Shader.Find("UI/Default"));
                return m_Material;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}

// Stand-in for UnityEngine.UI's ContentSizeFitter (Unity UI): holds how the width is fitted.
namespace UnityEngine.UI
{
    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        private FitMode m_HorizontalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }
    }
}

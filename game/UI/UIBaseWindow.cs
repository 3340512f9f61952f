using UnityEngine;

namespace UI {
    /// <summary>
    /// The visible part of a screen, created by its UIBaseController on each show.
    /// </summary>
    public abstract class UIBaseWindow : MonoBehaviour {
        /// <summary>
        /// Redraws the window from the current data; controllers hook it to data-changed events.
        /// </summary>
        public abstract void Refresh();
    }
}

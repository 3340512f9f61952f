using UnityEngine;

namespace UI {
    /// <summary>
    /// One screen of the game: UIManager keeps one controller of each concrete type and calls
    /// SendData, ShowWindow, RefreshWindow and HideWindow on it. The window is built from the
    /// prefab each time the screen is shown, after SendData, so a window's Init reads the data
    /// that came with the show; hiding destroys it again.
    /// </summary>
    public abstract class UIBaseController : MonoBehaviour {
        /// <summary>
        /// Main windows replace each other; Additional windows open over the current Main one.
        /// </summary>
        [Header("Window")]
        public UIWindowType Type = UIWindowType.Main;

        [SerializeField]
        private GameObject windowPrefab;

        private Transform windowParent;
        private GameObject windowInstance;

        /// <summary>
        /// The arguments of the last SendData; null until data is sent.
        /// </summary>
        protected object[] data;

        public bool IsShow { get; private set; }

        /// <summary>
        /// The window component of the current instance; subclasses keep it from InitWindow.
        /// </summary>
        protected abstract UIBaseWindow Window { get; }

        /// <summary>
        /// Called once by UIManager.Init, before any game data is loaded: it only keeps the parent
        /// the windows are built under, so no window reads data here.
        /// </summary>
        public void Init(Transform parent) {
            windowParent = parent;
            IsShow = false;
            OnInit();
        }

        /// <summary>
        /// Sets the window up on a fresh instance of the window prefab.
        /// </summary>
        public abstract void InitWindow(GameObject windowInst);

        public abstract void OnInit();

        public abstract void OnShowWindow();

        public abstract void OnHideWindow();

        public virtual void SendData(params object[] args) {
            data = args;
        }

        /// <summary>
        /// Builds the window under the parent given to Init and runs InitWindow, then
        /// OnShowWindow. Showing a window that is already shown builds it again, so OnHideWindow
        /// and OnShowWindow stay paired.
        /// </summary>
        public void ShowWindow() {
            if (IsShow) {
                HideWindow();
            }

            windowInstance = Instantiate(windowPrefab, windowParent != null ? windowParent : transform, false);
            windowInstance.SetActive(true);
            InitWindow(windowInstance);
            if (Window != null) {
                windowInstance.name = Window.GetType().Name;
            }

            IsShow = true;
            OnShowWindow();
        }

        /// <summary>
        /// Runs OnHideWindow and destroys the window; a window that is not shown is left alone,
        /// since its controller has no window to unhook.
        /// </summary>
        public void HideWindow() {
            if (!IsShow) {
                return;
            }

            IsShow = false;
            OnHideWindow();

            if (windowInstance != null) {
                windowInstance.SetActive(false);
                Destroy(windowInstance);
            }
            windowInstance = null;
        }

        /// <summary>
        /// Refreshes the shown window; a hidden controller has nothing to refresh.
        /// </summary>
        public void RefreshWindow() {
            if (IsShow && Window != null) {
                Window.Refresh();
            }
        }
    }
}

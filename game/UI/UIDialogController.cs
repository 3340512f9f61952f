using Core;
using UnityEngine;

namespace UI {
    /// <summary>
    /// Conversation screen controller. The stage id sent with ShowWindow is kept until the
    /// window's ToMap stage clears it, so the window is started on that stage each time it shows.
    /// </summary>
    public class UIDialogController : UIBaseController {
        private UIDialogWindow window;

        /// <summary>
        /// Stage to force-start on show; null or empty lets the window pick the girl's greeting or
        /// her first dialog.
        /// </summary>
        [HideInInspector]
        public string dialogStageId;

        protected override UIBaseWindow Window { get { return window; } }

        public override void InitWindow(GameObject windowInst) {
            window = windowInst.GetComponent<UIDialogWindow>();
        }

        public override void OnInit() {
        }

        /// <summary>
        /// The first argument, when present, is the stage id; without arguments the kept id stays.
        /// </summary>
        public override void SendData(params object[] args) {
            base.SendData(args);

            if (args != null && args.Length > 0) {
                dialogStageId = args[0] as string;
            }
        }

        /// <summary>
        /// Init subscribes the window to the dialog events, and ClearWindow in OnHideWindow
        /// removes them; the energy counters follow main data changes while the window is shown.
        /// A forced stage may already hide the window inside Init (a match started at once), so
        /// the handler is hooked first and Refresh runs only if the window is still shown.
        /// </summary>
        public override void OnShowWindow() {
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged += window.Refresh;
            window.Init(this, dialogStageId);
            if (IsShow) {
                window.Refresh();
            }
        }

        public override void OnHideWindow() {
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged -= window.Refresh;
            window.ClearWindow();
        }
    }
}

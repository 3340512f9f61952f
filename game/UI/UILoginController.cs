/*
 * Links the login window prefab to its controller: when the window instance arrives, the
 * controller finds its UILoginWindow and hands itself to it, and the other lifecycle hooks do
 * nothing.
 */
using UnityEngine;
using Server;
using UnityEngine.Networking;

namespace UI
{
    public class UILoginController : UIBaseController
    {
        private UILoginWindow window;

        protected override UIBaseWindow Window => window;

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UILoginWindow>();
            window.Init(this);
        }

        public override void OnInit()
        {
        }

        public override void OnShowWindow()
        {
        }

        public override void OnHideWindow()
        {
        }
    }
}

/*
 * Controller for the phone window. SendData records which tab to open, and InitWindow finds the
 * UIPhoneWindow on the spawned instance and passes it that tab. Showing and hiding subscribe and
 * unsubscribe the window's Refresh on player main-data changes.
 */
using Core;
using UnityEngine;

namespace UI
{
    public class UIPhoneController : UIBaseController
    {
        [HideInInspector]
        public MenuButtonType MenuButtonType;
        [Header("UI Animation")]
        [SerializeField]
        private UIAnimation animation;

        private UIPhoneWindow window;

        protected override UIBaseWindow Window
        {
            get
            {
                return window;
            }
        }

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UIPhoneWindow>();
			window.Init(this, MenuButtonType);

            // Replaces the inspector value with the UIAnimation on the window instance, which may
            // be null; every use checks for that.
            animation = window.GetComponent<UIAnimation>();
            if(animation != null)
            {
                animation.Init();
            }
		}

        public override void OnInit()
        {
        }

        public override void SendData(params object[] args)
        {
            base.SendData(args);
            if(args != null && args.Length > 0)
            {
                MenuButtonType = (MenuButtonType)args[0];
            }
            else
            {
                // Calling without arguments selects the Photos tab.
                MenuButtonType = MenuButtonType.Photos;
            }
        }

        public override void OnShowWindow()
        {
            // This must stay paired with the removal in OnHideWindow, or repeated showing would
            // stack Refresh handlers.
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged += window.Refresh;
            if (animation != null)
            {
                animation.PlayAnimation(UIAnimationType.Showing);
            }
			window.Refresh();
        }

        public override void OnHideWindow()
        {
            Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged -= window.Refresh;
        }
    }
}

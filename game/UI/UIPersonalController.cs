/*
 * Opens the personal window on a menu tab chosen by the caller and handles its sound toggle.
 * SendData sets the tab from its first argument, defaulting to Skills. InitWindow hands the tab
 * held at that moment to the window and sets up its optional show animation, which plays each time
 * the window is shown.
 */
using Data;
using Data.Localization;
using DG.Tweening;
using Facebook.Unity;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIPersonalController : UIBaseController
    {
        [Header("UI Animation")]
        [SerializeField]
        private UIAnimation animation;

        private UIPersonalWindow window;
        [HideInInspector]
        public MenuButtonType MenuButtonType;

        protected override UIBaseWindow Window => window;

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UIPersonalWindow>();
            window.Init(this, MenuButtonType);
            
            // The inspector value is replaced by the window's own UIAnimation, which may be null;
            // both uses check for that.
            animation = window.GetComponent<UIAnimation>();
            if (animation != null)
            {
                animation.Init();
            }
        }

        public override void OnInit()
        {
        }
        
        public override void OnShowWindow()
        {
            if (animation != null)
            {
                animation.PlayAnimation(UIAnimationType.Showing);
            }
        }
        
        public override void OnHideWindow()
        {
        }

        public override void SendData(params object[] args)
        {
            base.SendData(args);
            
            if (args != null && args.Length > 0)
            {
                // The first argument must be a MenuButtonType, or the cast throws; further
                // arguments are ignored here.
                MenuButtonType = (MenuButtonType) args[0];
            }
            else
            {
                MenuButtonType = MenuButtonType.Skills;
            }
        }
        
        public void OnSoundMute(bool isOn)
        {
            // Stores the choice as 1 or 0 under SoundOn in PlayerPrefs, passes the same flag to
            // SoundManager.Mute and sends a soundOn or soundOff event.
            PlayerPrefs.SetInt("SoundOn", isOn == true ? 1 : 0);
            SoundManager.Instance.Mute(isOn);
            D2D.Send(isOn ? "soundOn" : "soundOff");
        }
    }
}

/*
 * Splash screen controller that holds the SplashScreenData sent to it and passes itself to the
 * window it finds on the spawned object. Its lifecycle hooks do nothing.
 */
using UnityEngine;

namespace UI
{
    public class UISplashScreenController : UIBaseController
    {
        private UISplashScreenWindow window;
        private SplashScreenData data;
        public SplashScreenData Data => data;
        public SplashScreenType Type => data.type;

        protected override UIBaseWindow Window => window;

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UISplashScreenWindow>();
            window.Init(this);
        }

        /// <summary>
        /// Only the first argument is read and cast to SplashScreenData; Type reads data.type, so
        /// data has to be sent before Type is used.
        /// </summary>
        public override void SendData(params object[] args)
        {
            data = (SplashScreenData) args[0];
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
    public class SplashScreenData
    {
        public SplashScreenType type;
        public float progress;
        public string text;
        /// <summary>
        /// Defaults to true, so Text mode animates its dots unless this is turned off.
        /// </summary>
        public bool isAnimateText = true;
    }
}

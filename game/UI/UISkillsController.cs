/*
 * Skills screen controller: InitWindow takes the UISkillsWindow component from the spawned object,
 * hands itself to it and exposes it as Window. Its lifecycle hooks do nothing.
 */
using UI;
using UnityEngine;

namespace UI
{
    public class UISkillsController : UIBaseController
    {
        private UISkillsWindow window;

        protected override UIBaseWindow Window { get { return window; } }

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UISkillsWindow>();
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

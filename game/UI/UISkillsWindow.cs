/*
 * Skills window that only stores its controller on Init; Refresh does nothing.
 */
using UI;
using UnityEngine;

namespace UI
{   
    public class UISkillsWindow : UIBaseWindow
    {
        UISkillsController controller;
        public void Init(UISkillsController controller)
        {
            this.controller = controller;
        }
        public override void Refresh()
        {
        }
    }

}

/*
 * Controls the tutorial window. InitWindow takes the UITutorialWindow from the instantiated object
 * and passes it this controller; the init, show and hide hooks do nothing.
 */
using UI;
using UnityEngine;

public class UITutorialController : UIBaseController
{
    private UITutorialWindow window;
    protected override UIBaseWindow Window { get { return this.window; } }

    public override void InitWindow(GameObject windowInst)
    {
        this.window = windowInst.GetComponent<UITutorialWindow>();
        this.window.Init(this);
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

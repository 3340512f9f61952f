/*
 * Tutorial window that only stores its controller from Init; Refresh does nothing.
 */
using UI;

public class UITutorialWindow : UIBaseWindow
{
    private UITutorialController controller;

    public void Init(UITutorialController controller)
    {
        this.controller = controller;
    }

    public override void Refresh()
    {

    }
}

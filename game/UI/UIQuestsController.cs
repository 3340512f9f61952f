/*
 * Drives the quests window: it binds the window to itself, keeps the tab chosen through SendData
 * in MenuButtonType, and links the window to quest manager events only while the window is shown.
 */
using UnityEngine;
using UI;

namespace UI {
  public class UIQuestsController : UIBaseController {
    [Header("UI Animation")]
    [SerializeField] private UIAnimation animation;

    private UIQuestsWindow window;

    protected override UIBaseWindow Window { get { return window; } }

    [HideInInspector] public MenuButtonType MenuButtonType = MenuButtonType.NormalQuests;

    public override void InitWindow(GameObject windowInst)
    {
      window = windowInst.GetComponent<UIQuestsWindow>();
      window.Init(this);
      // The inspector value is replaced by the window's own animation component, which may be
      // absent.
      animation = window.GetComponent<UIAnimation>();
      if (animation != null)
      {
        animation.Init();
      }
    }

    public override void OnInit() {
      
    }

    public override void OnShowWindow() {
      // These subscriptions are undone in OnHideWindow. Without that pairing, each show would add
      // another handler and a hidden window would keep refreshing.
      Core.Singleton<QuestManager>.Instance.OnQuestsChanged += window.Refresh;
      Core.Singleton<QuestManager>.Instance.OnNewQuestTaken += window.OnNewQuestTaken;

      if (animation != null) {
        animation.PlayAnimation(UIAnimationType.Showing);
      }
    }

    public override void OnHideWindow() {
      Core.Singleton<QuestManager>.Instance.OnQuestsChanged -= window.Refresh;
      Core.Singleton<QuestManager>.Instance.OnNewQuestTaken -= window.OnNewQuestTaken;
    }

    public override void SendData(params object[] args)
    {
      base.SendData(args);

      // With no args the window resets to the normal tab; otherwise the first argument is taken as
      // the tab to open.
      if (args != null && args.Length > 0)
      {
        MenuButtonType = (MenuButtonType)args[0];
      } else
      {
        MenuButtonType = MenuButtonType.NormalQuests;
      }
    }
  }
}

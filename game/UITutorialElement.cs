/*
 * Highlights a UI element while its tutorial or tutorial stage runs. Awake subscribes to
 * TutorialManager's start and end events for the chosen triggerType, hides the highlight, and
 * catches up if a tutorial is already active. On a matching start, when enabled, a found or added
 * Canvas with overrideSorting lifts the element to order 152 and the highlight is shown. On a
 * matching end, the highlight is hidden and an added canvas is destroyed. OnDestroy removes all
 * four handlers.
 */
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialElement : MonoBehaviour
{
    /// <summary>
    /// This serialized field hides the inherited Behaviour.enabled. It only gates whether a start
    /// event highlights; end events hide regardless.
    /// </summary>
    [SerializeField]
    private bool enabled;
    [SerializeField]
    private GameObject highlight;
    [SerializeField]
    private TriggerType triggerType;
    [SerializeField]
    private TutorialType tutorialType;
    [SerializeField]
    private TutorialStageType tutorialStageType;

    private Canvas canvas;
    private bool canvasAdded;
    private int sortingOrder;

    private void Awake()
    {
        // No prefab is drawn here: a blank element (its highlight holds nothing) takes the
        // tutorial of the row it sits on, and its highlight gets an image with the arrow.
        bool blank = this.highlight != null && this.highlight.transform.childCount == 0 && this.highlight.GetComponents<Component>().Length == 1;
        if (blank)
        {
            // The checks run in order, so if several row components are present the last match
            // wins, e.g. UserSkills over PhoneGirls.
            if (this.GetComponents<UIPhotoElement>().Length > 0) this.tutorialType = TutorialType.PhonePhotos;
            if (this.GetComponents<UIMessageElement>().Length > 0) this.tutorialType = TutorialType.PhoneMessages;
            if (this.GetComponents<UIGirlElement>().Length > 0) this.tutorialType = TutorialType.PhoneGirls;
            if (this.GetComponents<UI.UIUserSkillElement>().Length > 0) this.tutorialType = TutorialType.UserSkills;
            this.highlight.AddComponent<Image>();
        }

        // Only one pair of events is subscribed, and other trigger types get none.
        switch (this.triggerType)
        {
            case TriggerType.Tutorial:
                Core.Singleton<TutorialManager>.Instance.OnTutorialStarted += this.OnTutorialStart;
                Core.Singleton<TutorialManager>.Instance.OnTutorialEnded += this.OnTutorialEnd;
                break;
            case TriggerType.TutorialStage:
                Core.Singleton<TutorialManager>.Instance.OnTutorialStageStarted += this.OnTutorialStageStarted;
                Core.Singleton<TutorialManager>.Instance.OnTutorialStageEnded += this.OnTutorialStageEnded;
                break;
        }

        this.sortingOrder = 152;

        if (this.highlight != null)
        {
            this.highlight.SetActive(false);
        }

        // The tweener is added after the highlight was deactivated, so its Awake (fade and
        // bobbing) runs only once the highlight is first activated.
        if (blank)
        {
            this.highlight.AddComponent<UITutorialArrowTweener>();
        }

        this.HighlightIfRunning();
    }

    public void Enabled(bool enable)
    {
        // Enabling shows the highlight if the tutorial is already running, while disabling does
        // not hide one already shown.
        this.enabled = enable;
        this.HighlightIfRunning();
    }

    /// <summary>
    /// A row built while its tutorial already runs (lists are rebuilt when the profile reloads
    /// after a step is completed) missed the start, so it is highlighted at once.
    /// </summary>
    private void HighlightIfRunning()
    {
        var manager = Core.Singleton<TutorialManager>.Instance;
        if (this.triggerType == TriggerType.Tutorial && manager.IsTutorialActive)
        {
            // OnTutorialStart reads only Type, so a Tutorial carrying just the current type is
            // enough.
            this.OnTutorialStart(new Tutorial.Tutorial { Type = manager.CurrentTutorial });
        }
    }
    
    private void OnTutorialStart(Tutorial.Tutorial tutorial)
    {
        if (this.tutorialType == tutorial.Type && this.enabled)
        {       
            // An existing Canvas is reused, and canvasAdded marks only one added here.
            this.canvas = this.GetComponent<Canvas>();
            if (this.canvas == null)
            {
                this.canvas = this.gameObject.AddComponent<Canvas>();
                this.canvasAdded = true;
            }

            // Without overrideSorting, a nested canvas ignores sortingOrder and keeps its parent's
            // order.
            this.canvas.overrideSorting = true;
            this.canvas.sortingOrder = this.sortingOrder;
            
            if (this.highlight != null)
            {
                this.highlight.SetActive(true);
            }
        }
    }

    private void OnTutorialEnd(Tutorial.Tutorial tutorial)
    {
        // Enabled is not checked here, so a disabled element still hides its highlight.
        if (this.tutorialType == tutorial.Type)
        {
            if (this.highlight != null)
            {
                this.highlight.SetActive(false);
            }

            // Only a canvas added here is destroyed; one the object had beforehand stays.
            if (this.canvasAdded)
            {
                GameObject.Destroy(this.canvas);
            }
        }
    }
    private void OnTutorialStageStarted(TutorialStage stage)
    {
        // Same as OnTutorialStart, but matched on the stage id.
        if (this.tutorialStageType == stage.Id && this.enabled)
        {
            this.canvas = this.GetComponent<Canvas>();
            if (this.canvas == null)
            {
                this.canvas = this.gameObject.AddComponent<Canvas>();
                this.canvasAdded = true;
            }

            this.canvas.overrideSorting = true;
            this.canvas.sortingOrder = this.sortingOrder;

            if (this.highlight != null)
            {
                this.highlight.SetActive(true);
            }
        }
    }

    private void OnTutorialStageEnded(TutorialStage stage)
    {
        if (this.tutorialStageType == stage.Id)
        {
            if (this.highlight != null)
            {
                this.highlight.SetActive(false);
            }

            if (this.canvasAdded)
            {
                GameObject.Destroy(this.canvas);
            }
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing on a C# event, so all four are
        // removed whatever the triggerType.
        Core.Singleton<TutorialManager>.Instance.OnTutorialStarted -= this.OnTutorialStart;
        Core.Singleton<TutorialManager>.Instance.OnTutorialEnded -= this.OnTutorialEnd;
        Core.Singleton<TutorialManager>.Instance.OnTutorialStageStarted -= this.OnTutorialStageStarted;
        Core.Singleton<TutorialManager>.Instance.OnTutorialStageEnded -= this.OnTutorialStageEnded;
    }
}

/*
 * Shows one tutorial stage as a chain of dialog lines, printed by a replica element on a canvas
 * with its own sorting order. Init starts the chain by calling OnCompletePrinting directly. Each
 * finished line calls it again through the StartPrinting callback, which schedules the next key
 * after a delay: textAppearOffset for the first line and zero afterwards. When the stage's keys
 * run out, the step destroys itself and asks TutorialManager for the next stage.
 */
using Dialog;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    public class UITutorialStep : MonoBehaviour
    {
        [SerializeField]
        private Image shadowImage;

        [SerializeField]
        private UIReplicaElement replica;

        [SerializeField]
        private Canvas canvas;

        private Tweener shadowTweener;

        private Tweener textTweener;

        private TutorialStage stage;

        /// <summary>
        /// Index of the next key in stage.tutorialLocalizationKeys. It is raised inside the delayed
        /// call, after printing of that key starts.
        /// </summary>
        private int currentTutorialText;

        public void Init(TutorialStage stage)
        {
            this.stage = stage;
            // With an empty key list, this destroys the step at once and advances the tutorial.
            OnCompletePrinting(null);
            canvas.overrideSorting = true;
            canvas.sortingOrder = 150;
            // A returning player on the main menu has chosen no girl yet; the first girl reads the
            // hint then.
            replica.Init(Core.Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl ?? Data.StaticData.Data.Girls[0]);
            replica.gameObject.SetActive(false);
        }

        private void OnStartPrinting()
        {
        }

        private void OnCompletePrinting(ReplicInfo info)
        {
            if (currentTutorialText < stage.tutorialLocalizationKeys.Count)
            {
                DG.Tweening.DOVirtual.DelayedCall(currentTutorialText == 0 ? stage.textAppearOffset : 0f, delegate
                {
                    // StartPrinting shows the replica for every line, the first one included,
                    // after Init has hidden it.
                    if (currentTutorialText > 0)
                    {
                        replica.gameObject.SetActive(true);
                    }
                    replica.StartPrinting(DialogDatabase.Data.GetReplic(stage.tutorialLocalizationKeys[currentTutorialText]), 0f, 0f, OnStartPrinting, null, OnCompletePrinting);
                    currentTutorialText++;
                });
            }
            else
            {
                Destroy(base.gameObject);
                Core.Singleton<TutorialManager>.Instance.NextTutorialStage();
            }
        }

        /// <summary>
        /// Ends the stage early, the same way the last printed line does.
        /// </summary>
        private void OnCloseButtonClick()
        {
            Destroy(base.gameObject);
            Core.Singleton<TutorialManager>.Instance.NextTutorialStage();
        }
    }
}

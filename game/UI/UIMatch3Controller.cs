/*
 * Wires the match-3 screen to game events. On show it subscribes the window to score data changes,
 * destroyed gems and turn ends, then applies the selected zone's background and starts the match
 * music and the start-match tutorial. On hide it removes the same three handlers.
 */
using Game.Match3;
using Sound;
using Tutorial;
using UnityEngine;

namespace UI
{
    public class UIMatch3Controller : UIBaseController
    {
        private UIMatch3Window window;
        protected override UIBaseWindow Window => window;
        
        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UIMatch3Window>();
            window.Init(this);
        }

        public override void OnInit()
        {
        }

        public override void OnShowWindow()
        {
            MainInterface.Instance.PlayerData.Match3Data.OnMatch3DataChanged += window.Refresh;
            Match3GameplayManager.Instance.OnGemDestroyed += window.OnGemDestroyed;
            Match3GameplayManager.Instance.OnTurnEnded += window.ShowReplic;
            window.Refresh();
            window.SetBackgroundTextures(MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id);
            SoundManager.Instance.PlayMusic("match_theme");
            TutorialManager.Instance.StartTutorial(TutorialType.Match3StartMatch);
        }

        public override void OnHideWindow()
        {
            // Unsubscribing mirrors OnShowWindow handler for handler, so repeated show and hide
            // cycles don't stack duplicate handlers.
            MainInterface.Instance.PlayerData.Match3Data.OnMatch3DataChanged -= window.Refresh;
            Match3GameplayManager.Instance.OnGemDestroyed -= window.OnGemDestroyed;
            Match3GameplayManager.Instance.OnTurnEnded -= window.ShowReplic;
        }

        public void OnBackButtonClick()
        {
            // Back leaves the match through the gameplay manager rather than by closing the window
            // here.
            Match3GameplayManager.Instance.ExitGame();
        }
    }
}

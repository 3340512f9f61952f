/*
 * Renders the match-3 HUD from the player's Match3Data: score against goal with a progress bar,
 * turns left, the girl's sprite, and the passion level with its bonus text and progress. It also
 * spawns floating reward text where gems are destroyed. When a turn ends, it shows a random
 * super-gem line from the selected girl in one reused speech bubble, placed by per-girl settings.
 * The controller calls Init once, then Refresh on every data change.
 */
using System.Linq;
using Data;
using Data.Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dialog;
using Game.Match3;

namespace UI
{
    public class UIMatch3Window : UIBaseWindow
    {
        [Header("Background Images")]
        [SerializeField] private Image topBackgroundImage;
        [SerializeField] private Image middleBackgroundImage;
        [SerializeField] private Image botBackgroundImage;
        [SerializeField] private Image backButtonBackgroundImage;

        [Space]
        [SerializeField] private Button backButton;
        [SerializeField] private Text scoreText;
        [SerializeField] private UIProgressBar scoreProgressBar;
        [SerializeField] private Text turnsLeftText;
        [SerializeField] private Text passionLevelProgressText;
        [SerializeField] private UIProgressBar passionLevelProgressBar;
        [SerializeField] private Text passionLevelText;
        [SerializeField] private UIGemRewardText destroyedGemRewardTextPrefab;
        [SerializeField] private Image girlImage;
        [SerializeField] private GirlImagesSettings girlImagesSettings;
        [SerializeField] private GameObject bubblePrefab;
        [SerializeField] private RectTransform passionLevelTransform;

        private UIMatch3Controller controller;
        private UIGirlImageBubble bubble;

        public void Init(UIMatch3Controller controller)
        {
            this.controller = controller;
            backButton.onClick.AddListener(controller.OnBackButtonClick);
            // The back button stays hidden until the first scenario is complete.
            backButton.gameObject.SetActive(StaticData.Data.Profile.IsFirstScenarioComplete);
        }

        public void OnGemDestroyed(int value, Color color, Vector2 position)
        {
            // Rechecked on every destroyed gem, so the button appears as soon as the flag is set
            // during a match.
            backButton.gameObject.SetActive( StaticData.Data.Profile.IsFirstScenarioComplete);
            
            // Each destroyed gem spawns its own reward text as a child of this window, placed at
            // the given anchored position when it has a RectTransform.
            var gemRewardText = Instantiate(destroyedGemRewardTextPrefab, transform, false);
            gemRewardText.Init(value, color);
            var rt = gemRewardText.GetComponent<RectTransform>();
            if (rt != null)
                rt.anchoredPosition = position;
        }

        /// <summary>
        /// The turn-end count is not used. A line is shown only if no bubble is mid-cycle, the
        /// selected girl has bubble settings and she has at least one super-gem line. The bubble is
        /// created under the girl image on first use and reused afterwards.
        /// </summary>
        public void ShowReplic(int destroyedGemsCount)
        {
            if (bubble != null && !bubble.isReady)
                return;
            
            var girlId = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id;
            var settings = girlImagesSettings.getByGirlId(girlId);
            if (settings == null)
                return;
            var replic = GetRandomReplic(ReplicType.SuperGemReplics);
            if (replic == null)
                return;
            if (bubble == null)
            {
                var newBubble = Instantiate(bubblePrefab, girlImage.transform, false);
                bubble = newBubble.GetComponent<UIGirlImageBubble>();
            }
            bubble.StartPrinting(settings, replic);
        }

        public void SetBackgroundTextures(ZoneType type)
        {
            middleBackgroundImage.sprite = ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int) type}_match3_bg_middle").GetResource() as Sprite;
            botBackgroundImage.sprite = ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int) type}_match3_bg_bot").GetResource() as Sprite;
            backButtonBackgroundImage.sprite = ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int) type}_match3_bg_back_button").GetResource() as Sprite;
        }

        /// <summary>
        /// Picks uniformly among the selected girl's lines of the given type with Random.Range,
        /// whose int upper bound is exclusive; returns null when there are none.
        /// </summary>
        public ReplicInfo GetRandomReplic(ReplicType type)
        {
            var replics = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Replics
                .Where((x) => (x.Type == type))
                .ToList();
            if (replics != null && replics.Count > 0)
            {
                var idx = Random.Range(0, replics.Count);
                return replics[idx];
            }
            return null;
        }

        
        public override void Refresh()
        {
            // The passion panel is hidden in SuperGame mode.
            if (passionLevelTransform != null)
                passionLevelTransform.gameObject.SetActive(MainInterface.Instance.PlayerData.Match3Data.GameMode != MatchGameMode.SuperGame);

            var girlId = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id;
            girlImage.sprite =
                ResourceManager.Instance.GetResource<BaseResourceData>($"girl_{girlId}_match_sprite")
                    .GetResource() as Sprite;

            var data = MainInterface.Instance.PlayerData.Match3Data;
            
            scoreText.text = $"{data.Score}/{data.GoalScore}";
            turnsLeftText.text = $"{data.TurnsLeft}";
            
            // Score over goal as a float fraction, e.g. 300 of 1200 gives 0.25.
            scoreProgressBar.SetProgress((float)data.Score / (float)data.GoalScore);

            // The passion skill's current upgrade level sets the bonus per passion level and how
            // many levels may go past the default limit. Without an upgrade the bonus is 75% per
            // level, e.g. level 2 shows +150%. Without a passion skill, the label is left
            // unchanged.
            var passionSkill = StaticData.Data.UserSkills.FirstOrDefault(x => x.Type == UserSkillType.Passion);
            int extraLevels = 0;
            if (passionSkill != null)
            {
                if (passionSkill.CurrentUpgradeLevel != null)
                {
                    extraLevels = (int) passionSkill.CurrentUpgradeLevel.ExtraModifier;
                    passionLevelText.text = $"+{passionSkill.CurrentUpgradeLevel.ScoreMultiplyer * data.PassionLevel.Level}%";
                }
                else
                {
                    extraLevels = 0;
                    passionLevelText.text = $"+{75 * data.PassionLevel.Level}%";
                }
            }

            // Max shows when no more progress is needed or the level is beyond the default limit
            // plus the extra levels; e.g. a limit of 5 with 1 extra level shows Max from level 7
            // on.
            if (data.PassionLevel.ToNextLevel == 0 || StaticData.Data.Match3Data.DefaultPassionLevelLimit + extraLevels < data.PassionLevel.Level)
            {
                passionLevelProgressBar.SetProgress(1f);
                passionLevelProgressText.text = "Max";
                return;
            }

            passionLevelProgressText.text = $"{data.PassionLevelProgress}/{data.PassionLevel.ToNextLevel}";
            // Progress toward the next level, e.g. 30 of 120 fills a quarter of the bar;
            // ToNextLevel is nonzero here because of the check above.
            passionLevelProgressBar.SetProgress((float) data.PassionLevelProgress/(float) data.PassionLevel.ToNextLevel);
        }
    }
}

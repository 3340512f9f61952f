/*
 * Drives the popup shown for a map zone. Init reads the popup info, wires the buttons and builds
 * the reward list, then SetUpPanels shows one of four panels chosen by info.Type. In visit mode
 * the player steps through an ordered girls list with the arrows, and SetUpGirlData rebuilds the
 * girl model, name, line and hearts or stars each time. In locked mode the zone's conditions are
 * listed, and the main button is enabled only when CheckZoneConditions passes. The main button
 * stores the chosen girl and zone in player data, then fires either the confirm or the cancel
 * callback depending on the popup type.
 */
using Data;
using Data.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
namespace UI
{
    
    public class UIVisitGirlPopup : UIBasePopup
    {
        [Header("Main")]
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button shadowButton;
        [SerializeField]
        private Text mainTitle;
        [SerializeField]
        private Button visitButton;
        [SerializeField]
        private Text mainButtonText;
        [Header("Visit Girl")]
        [SerializeField]
        private RectTransform visitGirlPanel;
        [SerializeField]
        private RectTransform visitGirlGirlTransform;
        [SerializeField]
        private Image visitGirlImage;
        [SerializeField]
        private LocalizedText girlName;
        [SerializeField]
        private List<Image> hearts;
        [SerializeField]
        private RectTransform heartsTransform;
        [SerializeField]
        private List<Image> stars;
        [SerializeField]
        private RectTransform starsTransform;
        [SerializeField]
        private Button arrowRight;
        [SerializeField]
        private Button arrowleft;
        [SerializeField]
        private Text girlReplicaText;
        [Header("No Girl")]
        [SerializeField]
        private RectTransform noGirlPanel;
        [SerializeField]
        private RectTransform noGirlGirlTransform;
        [SerializeField]
        private Image noGirlImage;
        [SerializeField]
        private Text noGirlText;
        [Header("Unlock Zone")]
        [SerializeField]
        private RectTransform unlockZonePanel;
        [SerializeField]
        private RectTransform unlockZoneGirlTransform;
        [SerializeField]
        private Image unlockZoneImage;
        [SerializeField]
        private LocalizedText conditionTextprefab;
        [SerializeField]
        private RectTransform conditionsTextTransform;
        [SerializeField]
        private Text unlockZoneText;
        [Header("Rewards")]
        [SerializeField]
        private GameObject rewardsPanel;
        [SerializeField]
        private RewardElement zoneRewardprefab;
        [SerializeField]
        private RectTransform rewardsTransform;
        /// <summary>
        /// Cast from the data passed to Init; every panel and handler reads the zone, type and
        /// girls from it.
        /// </summary>
        private VisitGirlPopupInfo info;
        /// <summary>
        /// Holds each reward element created by SetUpRewardsData.
        /// </summary>
        private List<RewardElement> rewards;
        /// <summary>
        /// Position in girls of the girl on screen; the arrow handlers move it by one.
        /// </summary>
        private int currentGirlindex;
        /// <summary>
        /// Filled only in VisitGirl mode, so it stays empty for the other popup types.
        /// </summary>
        private List<int> girls;
        /// <summary>
        /// The girl model currently on screen; SetUpGirlData destroys it before creating the next,
        /// so only one exists at a time.
        /// </summary>
        private GameObject girlGO;
        /// <summary>
        /// The lists are created before SetUpRewardsData and SetUpPanels fill them. The data must
        /// be a VisitGirlPopupInfo or the cast throws InvalidCastException, and each call adds one
        /// more listener to every button.
        /// </summary>
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);
            rewards = new List<RewardElement>();
            girls = new List<int>();
            info = (VisitGirlPopupInfo)data;
            mainTitle.text = Locale.Get(info.ZoneData.ZoneInfo.TitleKey).ToUpper();
            visitButton.onClick.AddListener(OnVisitButtonClick);
            shadowButton.onClick.AddListener(OnCloseButtonClick);
            closeButton.onClick.AddListener(OnCloseButtonClick);
            arrowleft.onClick.AddListener(OnLeftArrowClick);
            arrowRight.onClick.AddListener(OnRightArrowClick);
            // Rewards are built for every type; SetUpPanels then decides whether the rewards panel
            // is visible.
            SetUpRewardsData();
            SetUpPanels();
        }
        private void SetUpPanels()
        {
            // Everything is hidden first so that only the panel matching info.Type ends up active.
            visitGirlPanel.gameObject.SetActive(false);
            noGirlPanel.gameObject.SetActive(false);
            unlockZonePanel.gameObject.SetActive(false);
            rewardsPanel.gameObject.SetActive(false);
            switch (info.Type)
            {
                case VisitGirlPopupType.VisitGirl:
                    // The sprite key uses the zone id as a number, so zone id 3 loads
                    // "zone_3_popup_image".
                    visitGirlImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int)info.ZoneData.ZoneInfo.Id}_popup_image").GetResource();
                    visitGirlPanel.gameObject.SetActive(true);
                    rewardsPanel.SetActive(true);
                    mainButtonText.text = Locale.Get("visit_button").ToUpper();
                    // The preselected girl goes first and the rest keep their order: Girls [4, 7,
                    // 9] with girl 7 selected gives [7, 4, 9].
                    if (info.SelectedGirl != null)
                    {
                        girls.Add(info.SelectedGirl.Id);
                        girls.AddRange(info.Girls.Where(x => x != info.SelectedGirl.Id));
                    }
                    else
                    {
                        girls = info.Girls; 
                    }
                    // The first girl is shown at once, so girls must not be empty here or the
                    // index throws ArgumentOutOfRangeException.
                    currentGirlindex = 0;
                    SetUpGirlData(girls[currentGirlindex]);
                    break;
                case VisitGirlPopupType.DayTimeLocked:
                    noGirlImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int)info.ZoneData.ZoneInfo.Id}_popup_image").GetResource();
                    noGirlPanel.gameObject.SetActive(true);
                    rewardsPanel.SetActive(true);
                    mainButtonText.text = Locale.Get("ok_button").ToUpper();
                    noGirlText.text = Locale.Get("location_day_time_locked");
                    break;
                case VisitGirlPopupType.Locked:
                    unlockZoneImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int)info.ZoneData.ZoneInfo.Id}_popup_image").GetResource();
                    unlockZonePanel.gameObject.SetActive(true);
                    rewardsPanel.SetActive(false);
                    // The mall unlock text names no girl. Every other locked zone names the girl
                    // it unlocks; a zone that unlocks none shows no girl.
                    if (info.ZoneData.ZoneInfo.Id == ZoneType.Mall)
                    {
                        unlockZoneText.text = Locale.Get("location_mall_unlock");
                    }
                    else if (info.SelectedGirl != null)
                    {
                        unlockZoneText.text = String.Format(Locale.Get("location_and_girl_unlock"), Locale.Get(info.ZoneData.ZoneInfo.TitleKey), Locale.Get(info.SelectedGirl.Name));
                        // Because info.Type is Locked, SetUpGirlData places the model under
                        // unlockZoneGirlTransform instead of the visit panel.
                        SetUpGirlData(info.SelectedGirl.Id);
                    }
                    float height = 0;
                    mainButtonText.text = Locale.Get("unlock").ToUpper();
                    foreach (var condition in info.ZoneData.Conditions)
                    {
                        var conditionText = Instantiate(conditionTextprefab, conditionsTextTransform, false);
                        height += conditionText.GetComponent<RectTransform>().sizeDelta.y;
                        conditionText.SetLocalizationKey(condition.LocalizationKey);
                    }
                    // The unlock button can be pressed only when every listed condition is met.
                    visitButton.interactable = CheckZoneConditions();
                    conditionsTextTransform.sizeDelta = new Vector2(conditionsTextTransform.sizeDelta.x, height);
                    break;
                case VisitGirlPopupType.NoGirlsAvaliable:
                    noGirlImage.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>($"zone_{(int)info.ZoneData.ZoneInfo.Id}_popup_image").GetResource();
                    noGirlPanel.gameObject.SetActive(true);
                    mainButtonText.text = Locale.Get("ok_button").ToUpper();
                    rewardsPanel.SetActive(true);
                    noGirlText.text = Locale.Get("no_girls_in_zone");
                    break;
            }
        }
        /// <summary>
        /// Adds one bool for each condition it can evaluate and returns true only when the number
        /// of true entries equals the number of conditions. A condition whose girl or item is not
        /// found, or whose type is not handled, adds nothing and makes the result false. No
        /// conditions gives 0 == 0, which is true. With three conditions and two met, 3 != 2 gives
        /// false.
        /// </summary>
        private bool CheckZoneConditions()
        {
            List<bool> conditionsStates = new List<bool>();
            foreach (var condition in info.ZoneData.Conditions)
            {
                switch (condition.Type)
                {
                    case ZoneOpenConditionType.DateGirl:
                        try
                        {
                            // If the parameter cannot be converted to an int, the catch logs the
                            // zone and fails the whole check at once.
                            int girlId = Convert.ToInt32(condition.Parameter);
                            var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
                            if (girl != null)
                            {
                                conditionsStates.Add(girl.CurrentDate >= condition.Count);
                            }
                        }
                        catch (Exception)
                        {
                            Debug.LogErrorFormat("Exception when try to parse girl date open zone condition for zone = {0}", info.ZoneData.ZoneInfo.Id);
                            return false;
                        }
                        break;
                    case ZoneOpenConditionType.Items:
                        try
                        {
                            int itemId = Convert.ToInt32(condition.Parameter);
                            var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemId);
                            if (item != null)
                            {
                                conditionsStates.Add(item.Count >= condition.Count);
                            }
                        }
                        catch (Exception)
                        {
                            Debug.LogErrorFormat("Exception when try to parse item open zone condition for zone = {0}", info.ZoneData.ZoneInfo.Id);
                            return false;
                        }
                        break;
                    case ZoneOpenConditionType.ReachDay:
                        // Met once the profile has reached at least the required day number.
                        conditionsStates.Add(StaticData.Data.Profile.Day >= condition.Count);
                        break;
                    default:
                        break;
                }
            }
            return info.ZoneData.Conditions.Count == conditionsStates.Count(x => x);
        }
        
        /// <summary>
        /// Rebuilds the girl view for one id, and keeps the arrows matching currentGirlindex.
        /// </summary>
        private void SetUpGirlData(int girlId)
        {
            if(girlGO!=null)
                Destroy(girlGO);
            var parent = visitGirlGirlTransform;
            if (info.Type == VisitGirlPopupType.Locked)
                parent = unlockZoneGirlTransform;
            // The upper bound of the int Range is exclusive, so the value is 0 to 9, giving keys
            // such as "visit_girl_5_replica_3".
            var random = UnityEngine.Random.Range(0, 10);
            girlReplicaText.text = Data.Localization.Locale.Get(String.Format("visit_girl_{0}_replica_{1}", girlId, random));
            // The girl is used below without a null check, so the id must exist in StaticData.
            var girl = Data.StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
            var key = String.Format("empty_girl_{0}_full_standart", girlId);
            var prefab = (GameObject)ResourceManager.Instance.GetResource<BaseResourceData>(key).GetResource();
            girlGO = Instantiate(prefab, parent, false);
            girlName.SetLocalizationKey(girl.Name);
            // The right arrow shows only while another girl follows, and the left only past the
            // first. With three girls at index 2 the right arrow is hidden, which keeps the arrow
            // handlers inside the list.
            arrowRight.gameObject.SetActive(currentGirlindex < girls.Count - 1);
            arrowleft.gameObject.SetActive(currentGirlindex > 0);
            // Once all regular dates are done, stars for super dates replace the hearts. With
            // CurrentSuperDate 2 and five stars, the first two are full and the last three are
            // empty.
            if(girl.CurrentDate >= girl.MaxDateCount)
            {
                heartsTransform.gameObject.SetActive(false);
                starsTransform.gameObject.SetActive(true);
                for (int i = 0; i < stars.Count; i++)
                {
                    if (i < girl.CurrentSuperDate)
                    {
                        stars[i].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("full_star").GetResource();
                    }
                    else
                    {
                        stars[i].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("empty_star").GetResource();
                    }
                }
            }
            else
            {
                heartsTransform.gameObject.SetActive(true);
                starsTransform.gameObject.SetActive(false);
                // Hearts fill up to CurrentDate: with 3 dates and five hearts, hearts 0 to 2 are
                // full.
                for (int i = 0; i < hearts.Count; i++)
                {
                    if (i < girl.CurrentDate)
                    {
                        hearts[i].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("full_heart").GetResource();
                    }
                    else
                    {
                        hearts[i].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("empty_heart").GetResource();
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates one reward element under rewardsTransform for each reward of the zone.
        /// </summary>
        private void SetUpRewardsData()
        {
            foreach (var reward in info.ZoneData.ZoneInfo.ZoneRewards)
            {
                var rewardElement = Instantiate(zoneRewardprefab, rewardsTransform, false);
                rewardElement.Init(reward);
                rewards.Add(rewardElement);
            }
        }
        /// <summary>
        /// Relies on SetUpGirlData hiding the arrow at the last girl; otherwise the index would run
        /// past the end.
        /// </summary>
        private void OnRightArrowClick()
        {
            currentGirlindex++;
            SetUpGirlData(girls[currentGirlindex]);
        }
        private void OnLeftArrowClick()
        {
            currentGirlindex--;
            SetUpGirlData(girls[currentGirlindex]);
        }
        /// <summary>
        /// The selection is stored only when girls holds the current index and the zone is not the
        /// Mall. Outside VisitGirl mode girls is empty, so that step is skipped. DayTimeLocked and
        /// NoGirlsAvaliable, whose button reads OK, close via cancel; VisitGirl and Locked confirm.
        /// </summary>
        private void OnVisitButtonClick()
        {
            if(girls!=null && girls.Count>currentGirlindex && info.ZoneData.ZoneInfo.Id!=ZoneType.Mall)
            {
                MainInterface.Instance.PlayerData.MainData.SelectedGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girls[currentGirlindex]);
                MainInterface.Instance.PlayerData.MainData.SelectedZone = info.ZoneData;
                // Reports the girl and zone names in the default language, plus info.From, under
                // the "visitGirl" name.
                D2D.CreateCustom().Add("girl", LocalizationManager.Instance.GetLocalizedTextByDefault(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Name)).Add("zone", LocalizationManager.Instance.GetLocalizedTextByDefault(MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.TitleKey)).Add("from", info.From.ToString()).Send("visitGirl");
            }
            if (info.Type == VisitGirlPopupType.DayTimeLocked || info.Type == VisitGirlPopupType.NoGirlsAvaliable)
            {
                cancelCallback?.Invoke(this);
            }
            else
            {
                confirmCallback?.Invoke(this);
            }
        }
        /// <summary>
        /// Both the close button and the shadow behind the popup cancel it.
        /// </summary>
        private void OnCloseButtonClick()
        {
            cancelCallback?.Invoke(this);
        }
    }
}

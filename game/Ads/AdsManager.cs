using System;
using AdsNetwork;
using Core;
using Data;
using Server;
using UI.Tooltip;
using UnityEngine;

namespace Ads
{
    /// <summary>
    /// Rewarded videos through the ad network. ShowRewardedVideo plays one and reports the result
    /// through onAdsShowed with the reward type it was shown for; onAdsReady reports each change
    /// of readiness. The manager grants the rewards that no caller grants (energy and the main
    /// menu's resources, through the server's video reward) and counts the energy, turns and
    /// resources videos against their limits; the other types are granted by their caller.
    /// </summary>
    public class AdsManager : Singleton<AdsManager>
    {
        public enum AdsRewardType
        {
            energy,
            turns,
            resources,
            powerUp,
            loseRefillEnergy,
            additionalCurrency
        }

        private const string APP_KEY = "YOUR_ADS_APP_KEY";

        private EnergyTimeData energyTimeData = new EnergyTimeData();
        private TurnsTimeData turnsTimeData = new TurnsTimeData();
        private LoseRefillTimeData loseRefillTimeData = new LoseRefillTimeData();
        private ResourcesTimeData resourcesTimeData = new ResourcesTimeData();

        private bool isInited;

        private bool isShowing;

        private bool lastReady;

        /// <summary>
        /// Raised with the new state whenever a video becomes ready or stops being ready.
        /// </summary>
        public event Action<bool> onAdsReady;

        /// <summary>
        /// Raised after each ShowRewardedVideo: true when the video was watched to the end.
        /// </summary>
        public event Action<bool, AdsRewardType> onAdsShowed;

        public void Init()
        {
            if (!isInited)
            {
                RewardedVideo.Initialize(APP_KEY);
                isInited = true;
            }
            UpdateReady();
        }

        public bool IsReady()
        {
            return isInited && !isShowing && RewardedVideo.IsReady();
        }

        /// <summary>
        /// Plays a video for `type`. When no video is ready, or the type's limit or cooldown is
        /// reached, onAdsShowed(false, type) comes at once.
        /// </summary>
        public void ShowRewardedVideo(AdsRewardType type)
        {
            if (!IsReady() || IsLimitReached(type))
            {
                onAdsShowed?.Invoke(false, type);
                return;
            }

            isShowing = true;
            UpdateReady();
            Singleton<NewServerManager>.Instance.SendEvent(new AnalyticShowAdsData { placement = type.ToString() });

            RewardedVideo.Show(watched =>
            {
                isShowing = false;
                if (watched)
                {
                    Singleton<NewServerManager>.Instance.SendEvent(new AnalyticFinishAdsData { placement = type.ToString() });
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.WatchVideo, 1);
                    GiveReward(type);
                }
                UpdateReady();
                onAdsShowed?.Invoke(watched, type);
            });
        }

        public EnergyTimeData GetEnergyTimeData()
        {
            return energyTimeData;
        }

        public TurnsTimeData GetTurnsTimeData()
        {
            return turnsTimeData;
        }

        public LoseRefillTimeData GetLoseRefillTimeData()
        {
            return loseRefillTimeData;
        }

        public ResourcesTimeData GetResourcesTimeData()
        {
            return resourcesTimeData;
        }

        /// <summary>
        /// Forgets every count and cooldown (after a progress reset).
        /// </summary>
        public void ResetTimer()
        {
            energyTimeData.Reset();
            turnsTimeData.Reset();
            loseRefillTimeData.Reset();
            resourcesTimeData.Reset();
        }

        private void Update()
        {
            UpdateReady();
        }

        private void UpdateReady()
        {
            bool ready = IsReady();
            if (ready != lastReady)
            {
                lastReady = ready;
                onAdsReady?.Invoke(ready);
            }
        }

        private bool IsLimitReached(AdsRewardType type)
        {
            switch (type)
            {
                case AdsRewardType.energy:
                    return energyTimeData.energyCount >= EnergyTimeData.LIMIT;
                case AdsRewardType.turns:
                    return turnsTimeData.turnsCount >= TurnsTimeData.LIMIT;
                case AdsRewardType.loseRefillEnergy:
                    return loseRefillTimeData.refillCount >= LoseRefillTimeData.LIMIT;
                case AdsRewardType.resources:
                    return resourcesTimeData.level > 0 && resourcesTimeData.GetNextTime() > DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lose refills are counted by the result popup once the energy is granted; power-ups,
        /// extra currency and the extra moves themselves are granted by their callers.
        /// </summary>
        private void GiveReward(AdsRewardType type)
        {
            switch (type)
            {
                case AdsRewardType.energy:
                    energyTimeData.increase();
                    TakeVideoReward(VideoRewardGroup.EnergyReward);
                    break;
                case AdsRewardType.resources:
                    resourcesTimeData.increase();
                    TakeVideoReward(VideoRewardGroup.MainMenuReward);
                    break;
                case AdsRewardType.turns:
                    turnsTimeData.increase();
                    break;
            }
        }

        /// <summary>
        /// The server picks the reward of the group and the profile reloads; the reward then shows
        /// as an income tooltip.
        /// </summary>
        private void TakeVideoReward(VideoRewardGroup group)
        {
            Singleton<NewServerManager>.Instance.GetVideoReward(group, response =>
            {
                var reward = response.item != null ? response.item.reward : null;
                if (reward == null)
                {
                    return;
                }

                var rewardType = (VideoRewardType)reward.reward_type;
                Singleton<NewServerManager>.Instance.SendEvent(new AnalyticGetAdsRewardData
                {
                    g_soft = rewardType == VideoRewardType.SoftCurrency ? reward.count : 0,
                    g_crystals = rewardType == VideoRewardType.HardCurrency ? reward.count : 0,
                });
                Singleton<MainInterface>.Instance.PlayerData.MainData.InvokeDataChanged();

                string iconId = null;
                switch (rewardType)
                {
                    case VideoRewardType.SoftCurrency:
                        iconId = "money";
                        break;
                    case VideoRewardType.HardCurrency:
                        iconId = "crystalls";
                        break;
                    case VideoRewardType.Energy:
                        iconId = "energy_icon";
                        break;
                }
                if (iconId != null && reward.count > 0)
                {
                    Sprite icon = ResourceManager.Instance.GetResource<BaseResourceData>(iconId).GetResource() as Sprite;
                    Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, reward.count.ToString(), icon);
                }
            });
        }
    }
}

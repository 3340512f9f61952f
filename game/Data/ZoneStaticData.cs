/*
 * Static definition of a zone: id, texts, background, profit timing and revenue, rewards, open
 * conditions and allowed times of day, with an optional unlocked girl.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class ZoneStaticData
    {
        public ZoneType Id;
        public string TitleKey;
        public string DescriptionKey;
        public string BackgroundResId;
        public int TimeToProfit;
        public int Revenue;
        public List<ZoneReward> ZoneRewards;
        public List<ZoneOpenCondition> OpenConditions;
        public List<DayTimeType> OpenDayTime;
        public bool IsAvaliable;
        /// <summary>
        /// Nullable, so a zone with no girl leaves it null rather than using a sentinel id.
        /// </summary>
        public int? UnlockedGirl;
    }

    [Serializable]
    public class ZoneReward
    {
        public int ItemId;
        public int Count;
    }

    /// <summary>
    /// A condition type with a count, a free-form string parameter and a localization key.
    /// </summary>
    [Serializable]
    public class ZoneOpenCondition
    {
        public ZoneOpenConditionType Type;
        public int Count;
        public string Parameter;
        public string LocalizationKey;
    }
}

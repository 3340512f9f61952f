using System;
using UnityEngine;

namespace Ads
{
    /// <summary>
    /// A counter of watched rewarded videos with its limit and timer. It lives in PlayerPrefs, so
    /// every instance of a kind (the manager's one or a new one) reads and writes the same count.
    /// The count starts again at zero once Period seconds have passed since the first video of the
    /// current period.
    /// </summary>
    public abstract class AdsTimeData
    {
        private readonly string prefsKey;

        protected AdsTimeData(string prefsKey)
        {
            this.prefsKey = prefsKey;
        }

        /// <summary>
        /// Length of a counting period in seconds.
        /// </summary>
        protected abstract int Period { get; }

        /// <summary>
        /// Videos counted in the current period.
        /// </summary>
        protected int Count
        {
            get
            {
                ExpirePeriod();
                return PlayerPrefs.GetInt(prefsKey + "_count", 0);
            }
            set
            {
                ExpirePeriod();
                if (PlayerPrefs.GetInt(prefsKey + "_count", 0) == 0)
                {
                    PlayerPrefs.SetInt(prefsKey + "_start", Now);
                }
                PlayerPrefs.SetInt(prefsKey + "_count", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Unix time of the first video of the current period.
        /// </summary>
        protected int PeriodStart
        {
            get { return PlayerPrefs.GetInt(prefsKey + "_start", 0); }
        }

        protected static int Now
        {
            get { return DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow); }
        }

        /// <summary>
        /// Counts one more video.
        /// </summary>
        public virtual void increase()
        {
            Count = Count + 1;
        }

        /// <summary>
        /// Forgets the count and the timer.
        /// </summary>
        public void Reset()
        {
            PlayerPrefs.DeleteKey(prefsKey + "_count");
            PlayerPrefs.DeleteKey(prefsKey + "_start");
            PlayerPrefs.Save();
        }

        private void ExpirePeriod()
        {
            if (PlayerPrefs.GetInt(prefsKey + "_count", 0) > 0 && Now >= PeriodStart + Period)
            {
                Reset();
            }
        }
    }

    /// <summary>
    /// Energy for a video (the buy-energy popup): at most LIMIT a day.
    /// </summary>
    public class EnergyTimeData : AdsTimeData
    {
        public const int LIMIT = 20;

        public EnergyTimeData() : base("AdsEnergy")
        {
        }

        protected override int Period
        {
            get { return 24 * 60 * 60; }
        }

        public int energyCount
        {
            get { return Count; }
        }
    }

    /// <summary>
    /// Extra moves for a video: at most LIMIT a match; StartMatch begins the count again.
    /// </summary>
    public class TurnsTimeData : AdsTimeData
    {
        public const int LIMIT = 1;

        public TurnsTimeData() : base("AdsTurns")
        {
        }

        protected override int Period
        {
            get { return 24 * 60 * 60; }
        }

        public int turnsCount
        {
            get { return Count; }
        }

        public void StartMatch()
        {
            Reset();
        }
    }

    /// <summary>
    /// Energy for a video after a lost match: at most LIMIT a day. The result popup counts it
    /// (increase) once the energy was granted.
    /// </summary>
    public class LoseRefillTimeData : AdsTimeData
    {
        public const int LIMIT = 3;

        public LoseRefillTimeData() : base("AdsLoseRefill")
        {
        }

        protected override int Period
        {
            get { return 24 * 60 * 60; }
        }

        public int refillCount
        {
            get { return Count; }
        }
    }

    /// <summary>
    /// The main menu's resources video. Each video raises the level, and the next one waits for
    /// the cooldown of that level after the last video (GetNextTime). Level 0 means no cooldown;
    /// the level falls back to 0 a day after the first video.
    /// </summary>
    public class ResourcesTimeData : AdsTimeData
    {
        /// <summary>
        /// Cooldown in seconds after a video, by level; the last one holds for higher levels.
        /// </summary>
        private static readonly int[] COOLDOWNS = { 0, 5 * 60, 15 * 60, 30 * 60, 60 * 60, 2 * 60 * 60 };

        private const string LAST_TIME_KEY = "AdsResources_last";

        public ResourcesTimeData() : base("AdsResources")
        {
        }

        protected override int Period
        {
            get { return 24 * 60 * 60; }
        }

        public int level
        {
            get { return Count; }
        }

        /// <summary>
        /// Unix time from which the next video may be watched.
        /// </summary>
        public int GetNextTime()
        {
            int currentLevel = level;
            if (currentLevel == 0)
            {
                return 0;
            }

            int cooldown = COOLDOWNS[Math.Min(currentLevel, COOLDOWNS.Length - 1)];
            return PlayerPrefs.GetInt(LAST_TIME_KEY, 0) + cooldown;
        }

        public override void increase()
        {
            base.increase();
            PlayerPrefs.SetInt(LAST_TIME_KEY, Now);
            PlayerPrefs.Save();
        }
    }
}

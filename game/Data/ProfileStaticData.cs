/*
 * Snapshot of a player profile: id and nickname, soft and hard currency, day and time of day,
 * energy, counters, version and date stamps, and tutorial flags.
 */
using System;

namespace Data
{
    [Serializable]
    public class ProfileStaticData
    {
        public int UserId;
        public string Nickname;
        public int SoftCurrency;
        public int HardCurrency;
        public int Day;
        public DayTimeType TimeOfDay;
        public int CurrentEnergy;
        public int MaxEnergy;
        public DateTime LastUpdateTime;
        public int PhotoMaxCount;
        public int CurrentDateCount;
        public int MatchWinCount;
        public int MatchWinWithoutFarmCount;
        public int LaunchAppCount;
        public DateTime LastVersionUpdateDate;
        public DateTime LastLoginDate;
        public DateTime InstallDate;
        public string Version;
        public DateTime DailyQuestUpdateDate;
        public int TimeToNextCalendarReward;
        public bool IsCalendarAvaliable;
        public int GatchaRollNextTime;
        /// <summary>
        /// This value indicates whether the tutorial has been completed or not. Uses to find out where to start
        /// </summary>
        public bool IsFirstScenarioComplete=true;
        
        /// <summary>
        /// Defaults to true, as IsFirstScenarioComplete does, so a newly constructed profile counts
        /// the tutorial as fully complete until one of them is set otherwise.
        /// </summary>
        public bool IsTutorialFullComplete = true;
    }
}

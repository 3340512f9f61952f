/*
 * Describes a player skill with its keys and icon id, plus its upgrade levels, and exposes the
 * entry for the current level.
 */
using Animations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class UserSkillStaticData
    {
        public int Id;
        public UserSkillType Type;
        public string TitleKey;
        public string TooltipKey;
        public string TooltipMaxKey;
        public string SkillIconId;

        public int CurrentUpgrade;

        public List<UserSkillUpgrade> Upgrades;

        /// <summary>
        /// Finds the first upgrade whose Level equals CurrentUpgrade. It returns null when none
        /// matches, for example CurrentUpgrade 0 with levels starting at 1. It throws if Upgrades
        /// is null.
        /// </summary>
        public UserSkillUpgrade CurrentUpgradeLevel
        {
            get
            {
                return Upgrades.FirstOrDefault(x => x.Level == CurrentUpgrade);
            }
        }
    }

    [Serializable]
    public class UserSkillUpgrade
    {
        public int Id;
        public int Level;
        public int UpgradeCost;
        public float ScoreMultiplyer;
        public float ExtraModifier;
    }
}

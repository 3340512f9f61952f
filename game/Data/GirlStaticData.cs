/*
 * Defines a girl's serializable record together with its helper types: zone weights, super-date
 * levels with items to unlock, facts and per-gem upgrade tracks. Most members are plain data. The
 * Icon property is the only one here that reaches into ResourceManager, and it does so when read.
 */
using Core;
using Dialog;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class GirlStaticData
    {
        public string Name;
        public int Id;
        public string Description;
        public GemType FavoriteGem;
        public GemType UnfavoriteGem;
        public GirlState State;
        public int CurrentEnergy;
        public int MaxEnergy;

        public string IconResourceId;

        public string FullResourceId;

        public int PreviousDate;

        public int CurrentDate;
        
        public int PreviousSuperDate;

        public int CurrentSuperDate;
        public List<SuperDateStaticData> SuperDateData;

        public int MaxDateCount;

        public List<GirlFact> Facts;
        
        public List<GirlUpgrade> GemUpgrades;

        public List<ReplicInfo> Replics;

        public List<int> Dialogs;

        public int CorrectQuestionAnswersCount;

        public bool IsFirstDialogFinished;

        public string FirstDialogStageTitle;

        public ZoneType DefaultZone;

        public ZoneType CurrentZone;

        public List<GirlZoneData> ZoneWeights;

        /// <summary>
        /// Resolves IconResourceId through the ResourceManager.Instance singleton on every read and
        /// casts the result to Sprite. Nothing is cached, so each read repeats the lookup.
        /// </summary>
        [HideInInspector]
        public Sprite Icon
        {
            get
            {
                return (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(IconResourceId).GetResource();
            }
        }

        public List<GiftStaticData> Gifts;

        public int DatingMissingCurrentCount;
        public int DatingMissingMaxCount;

        public string OpenConditionKey;

        /// <summary>
        /// Бонусная модификиация скора. Может быть отрицательной
        /// </summary>
        public float GirlModifier;

        /// <summary>
        /// Бонусный модификатор на выигрыш, может быть выше или ниже единицы
        /// </summary>
        public float GiftModifier;

        public List<DateData> DateData;
        public List<AffectionInfo> Affections;
        public List<GirlOutfitInfo> Outfits;

        public GirlOutfitInfo CurrentOutfit;
    }

    /// <summary>
    /// Pairs a zone with an integer weight; entries are stored in a girl's ZoneWeights list.
    /// </summary>
    [Serializable]
    public class GirlZoneData
    {
        public ZoneType ZoneType;
        public int Weight;
    }

    /// <summary>
    /// One super-date level: the items tied to unlocking it, the id of the photo linked to it, and
    /// whether it is open.
    /// </summary>
    [Serializable]
    public class SuperDateStaticData
    {
        public int Level;

        public List<ItemToUnlock> ItemsToUnlock;
        public int PhotoId;

        public bool IsOpen;

    }
    
    /// <summary>
    /// Required count of one item id for a super-date level, with a flag recording whether that
    /// requirement is unlocked.
    /// </summary>
    [SerializeField]
    public class ItemToUnlock
    {
        public int ItemsId;
        public int Count;
        public bool Unlocked;
    }

    /// <summary>
    /// A fact with localization keys for its title, its description and the answer tied to opening
    /// it, plus the id of the next dialog and an open flag.
    /// </summary>
    [Serializable]
    public class GirlFact
    {
        public int id;
        public string TitleKey;
        public string DescriptionKey;
        public string AnswerToOpenFactKey;
        public int NextDialogId;
        public bool IsOpen;
    }
    
    /// <summary>
    /// Upgrade track for one gem type: the current level and the list of level entries.
    /// </summary>
    [Serializable]
    public class GirlUpgrade
    {
        public GemType UpgradeType;
        public int CurrentUpgradeLevel;
        public List<Upgrade> Upgrades;
    }
    
    /// <summary>
    /// One upgrade step: its level, the score factor it carries, and the item id and count attached
    /// to it.
    /// </summary>
    [Serializable]
    public class Upgrade
    {
        public int UpgradeLevel;
        public float ScoreFactor;
        public int ItemId;
        public int ItemCounts;
    }
}

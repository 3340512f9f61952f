/*
 * Plain serializable records hold balance data for shop packs, gifts, quests, promos, events,
 * daily rewards, outfits, affection goals and gatcha rewards. Nearly all members are public fields
 * with no behavior. Only two kinds of logic exist: the gift icon is looked up through the
 * ResourceManager singleton each time it is read, and promos and events turn an absolute Expire
 * stamp into a remaining-time countdown and back.
 */
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Data
{
    [Serializable]
    public class ShopPackInfo
    {
        public string GooglePlayId;
        public int Id;
        public ShopPackType Type;
        public ShopPackPromoType PromoType;
        public StockType StockType;
        /// <summary>
        /// Uses the Unity Purchasing ProductType enum, so this field holds the in-app purchase
        /// product kind directly.
        /// </summary>
        public ProductType ShopProductType;
        public float Discount;
        public List<ItemStaticData> Items;
        public string Price;
        public string AppStoreId;
        public float Profit;
        public bool IsPromo;
        public bool IsActive;
        /// <summary>
        /// Nullable, so a pack with no girl can be told apart from a pack tied to girl id 0.
        /// </summary>
        public int? GirlId;
        public string ShopImage;
    }

    [Serializable]
    public class GiftStaticData
    {
        public int Id;
        public string IconResourceId;
        /// <summary>
        /// Resolved anew on every read, with no caching. The resource found under IconResourceId is
        /// cast to Sprite, so a resource of another type throws InvalidCastException.
        /// HideInInspector keeps it out of the Unity inspector.
        /// </summary>
        [HideInInspector] public Sprite Icon => (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(IconResourceId).GetResource();
        public CurrencyType CurrencyCostType;
        public int CurrencyCostValue;
        public List<GiftModifierData> Modifiers;
        public bool Owned;
        public string TitleKey;
        public int GirlId;
    }

    [Serializable]
    public class GiftModifierData
    {
        public GiftModifierType Type;
        public int Value;
    }

    [Serializable]
    public class QuestInfo
    {
        public string TitleKey;
        public int Id;
        public QuestType Type;
        public QuestCompleteState CompleteState;
        public int Priority;
        public int NextQuestId;
        public QuestGroup Group;
        public List<QuestRewardInfo> Rewards;
        public List<QuestGoalInfo> Goals;

        public bool IsDaily;
    }

    [Serializable]
    public class QuestRewardInfo
    {
        public QuestRewardType Type;
        public int Count;
        public string Parameters;
        public int IntParameter;
    }

    [Serializable]
    public class QuestGoalInfo
    {
        public int Id;
        public QuestGoalType Type;
        public string Parameters;
        public int CurrentProgress;
        public int GoalValue;
        public float SkipCost;
    }

    [Serializable]
    public class VideoRewardInfo
    {
        public int Id;
        public VideoRewardType Type;
        public int Count;
    }

    [Serializable]
    public class PromoInfo
    {
        public int Id;
        public string TitleKey;
        public string DescriptionKey;
        public string ImageURL;
        public PromoType Type;
        public string IconURL;
        public float Value;

        public List<PromoPosition> Positions;
        public bool IsActive;
        public int Expire;

        public int Priority;

        /// <summary>
        /// Remaining time is Expire minus the current UTC Unix stamp, clamped at zero. For example,
        /// with Expire 1000 and a current stamp of 940 it returns 60; at 1100 the raw value is
        /// -100, so it returns 0.
        /// </summary>
        public int TimeToEnd
        {
            get
            {
                var result = Expire;
                result -= DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow);

                if (result <= 0)
                    return 0;

                return result;
            }
            // Stores an absolute deadline rather than the given duration. Setting 300 at stamp
            // 1000 makes Expire 1300, so a later read returns less than 300 as the clock advances.
            set => Expire = DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) + value;
        }
    }

    [Serializable]
    public class PromoPosition
    {
        /// <summary>
        /// Both ids are nullable, so either pack reference can be left unset.
        /// </summary>
        public int? OriginShopPack;
        public int? GhostShopPack;
    }

    [Serializable]
    public class EventInfo
    {
        public int Id;
        public string TitleKey;
        public string DescriptionKey;
        public string ImageURL;
        public string IconURL;

        public bool IsActive;
        public int Expire;

        public int Priority;
        public int DropItemId;

        /// <summary>
        /// Has the same countdown logic as PromoInfo.TimeToEnd, clamp at zero included. A change to
        /// one must be copied to the other by hand.
        /// </summary>
        public int TimeToEnd
        {
            get
            {
                var result = Expire;
                result -= DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow);

                if (result <= 0)
                    return 0;

                return result;
            }
            set => Expire = DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) + value;
        }
    }

    [Serializable]
    public class DailyRewardInfo
    {
        public int Day;
        public int Parameter;
        public int Count;
        public DailyRewardType Type;
        public DailyRewardState State;
        /// <summary>
        /// A stored value, unlike TimeToEnd. Nothing here recomputes it from the clock, so it stays
        /// as it was last assigned.
        /// </summary>
        public int TimeToNextReward;
    }

    [Serializable]
    public class CalendarReward
    {
        public int ItemId;
        public int Count;
    }

    [Serializable]
    public class GirlOutfitInfo
    {
        public int Id;
        public OutfitType Type;
        public ItemStaticData Item;
        public bool IsAvaliable;
    }

    [Serializable]
    public class AffectionInfo
    {
        public int Id;
        public AffectionType Type;
        public AffectionCompleteState CompleteState;

        public string Title;
        public string Description;
        public string Icon;

        public int MaxProgress;
        public int CurrentProgress;
        public List<ItemStaticData> Rewards;
    }

    [Serializable]
    public class GatchaRewardInfo
    {
        public int Id;
        public GatchaRewardType Type;
        public ItemStaticData Item;
        public int Parameter;
        public int Count;
    }
}

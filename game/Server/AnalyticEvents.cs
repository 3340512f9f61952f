/*
 * Event payloads as plain data classes, with public fields and no methods. Every class except
 * AnalyticTakeQuestRewardItemData derives from BaseAnalyticEvent and adds only the fields for one
 * kind of event. Code elsewhere creates an instance and fills in its fields, and nothing in these
 * classes reads them back. Any field left unset keeps its language default: 0 for int, false for
 * bool, and null for string and List.
 */
using System.Collections.Generic;
using System.Numerics;
using Server;

namespace Server
{
    /// <summary>
    /// The fields are independent of one another: nothing here ties is_win to score_count or
    /// goal_score, so the caller must set each one to agree with the others.
    /// </summary>
    public class AnalyticCompleteMatchData : BaseAnalyticEvent
    {
        public bool is_win;
        public int girl_id;
        public int game_type;
        public int current_date_count;
        public int current_win_date_count;
        public int current_win_date_without_farm_count;
        public int date_level;
        public int zone_id;
        public int g_soft;
        public int item_id_reward;
        public int turn_left_count;
        public int score_count;
        public int goal_score;
        public int n_extra_turns;
    }

    public class AnalyticOpenGirlFactData : BaseAnalyticEvent
    {
        public int girl_id;
        public int fact_id;
    }

    public class AnalyticUpgradeUserSkillData : BaseAnalyticEvent
    {
        public int skill_id;
        public int upgrade_level;
        public int s_soft;
    }

    public class AnalyticGetZoneRevenueData : BaseAnalyticEvent
    {
        public int zone_id;
        public int g_soft;
    }

    public class AnalyticUpgradeGirlSkillData : BaseAnalyticEvent
    {
        public int girl_id;
        public int gem_type;
        public int upgrade_level;
        public int item_id;
        public int item_count;
        public int s_crystals;
        /// <summary>
        /// for_crystal sits beside both item_id/item_count and s_crystals, and no rule here stops
        /// both groups from being filled in, so whoever reads this event has to decide from
        /// for_crystal which group applies.
        /// </summary>
        public bool for_crystal;
    }

    public class AnalyticShowUIScreenData : BaseAnalyticEvent
    {
        public string screen_name;
    }

    public class AnalyticTalkGirlData : BaseAnalyticEvent
    {
        public int girl_id;
        public int question_id; 
        public int answer_id;
        public int zone_id;
        public bool is_correct;
        public int g_soft;
    }

    public class AnalyticGalleryResizeData : BaseAnalyticEvent
    {
        public int resize_value;
        /// <summary>
        /// currencies is a free-form string, while AnalyticPurchaseItemData records its
        /// currency_type as an int, so the two events cannot share currency values without a
        /// conversion.
        /// </summary>
        public string currencies;
        public int s_soft;
        public int s_crystals;
    }

    public class AnalyticUnlockSuperDateData : BaseAnalyticEvent
    {
        public int girl_id;
        public int super_date_level;
    }

    public class AnalyticPurchaseExtraTurnsData : BaseAnalyticEvent
    {
        public int extra_turns_count;
        public int s_crystals;
        public int n_extra_turns;
    }

    public class AnalyticPurchaseItemData : BaseAnalyticEvent
    {
        public int item_id;
        public int item_count;
        public int currency_type;
        public int s_soft;
        public int s_crystals;
    }

    public class AnalyticResetData : BaseAnalyticEvent
    {
        public string message;
    }

    public class AnalyticUnlockZoneData : BaseAnalyticEvent
    {
        public string currency;
    }

    public class AnalyticBuyEnergyData : BaseAnalyticEvent
    {
        public int s_crystals;
    }

    public class AnalyticNewQuestData : BaseAnalyticEvent
    {
        public int quest_id;
        public int n_group;
        public bool b_is_daily;
    }

    public class AnalyticTakeQuestRewardData : BaseAnalyticEvent
    {
        public int quest_id;
        public int n_group;
        public bool b_is_daily;
        /// <summary>
        /// This list is null until it is assigned, so code that adds to it or counts it must create
        /// it first; each entry describes one reward given for the quest.
        /// </summary>
        public List<AnalyticTakeQuestRewardItemData> rewards;
    }

    /// <summary>
    /// This type does not derive from BaseAnalyticEvent and has none of that base type's members;
    /// here it appears only as the element type of AnalyticTakeQuestRewardData.rewards.
    /// </summary>
    public class AnalyticTakeQuestRewardItemData
    {
        public string type;
        public int count;
        public string parameters;
        /// <summary>
        /// Both parameters (string) and int_parameter (int) exist, and a given reward may fill in
        /// only one of them; the other stays at null or 0.
        /// </summary>
        public int int_parameter;
    }

    public class AnalyticUnlockGirldData : BaseAnalyticEvent
    {
        public int girl_id;
    }

    public class AnalyticBuyGiftData : BaseAnalyticEvent
    {
        public int gift_id;
        public int s_crystals;
        public int girl_id;
    }

    public class AnalyticShowAdsData : BaseAnalyticEvent
    {
        public string placement;
    }

    public class AnalyticFinishAdsData : BaseAnalyticEvent
    {
        public string placement;
    }

    public class AnalyticGetAdsRewardData : BaseAnalyticEvent
    {
        public int g_soft;
        public int g_crystals;
    }

    public class AnalyticUnlockPartOfSuperDateData : BaseAnalyticEvent
    {
        public int girl_id;
        public int super_date_level;
        public int item_id;
        public int item_count;
        public bool opened_for_crystals;
        public int s_crystals;
    }

    /// <summary>
    /// This class has no fields beyond those of the base type, so its type name alone tells this
    /// event apart from the others. The same holds for the two loading-resource classes at the end.
    /// </summary>
    public class AnalyticShowRateMeData : BaseAnalyticEvent
    {
    }

    public class AnalyticSendRateMeData : BaseAnalyticEvent
    {
        public int stars;
    }
    public class AnalyticUsePromoData : BaseAnalyticEvent
    {
        public string promo_name;
    }

    public class AnalyticCancelPromoData : BaseAnalyticEvent
    {
        public string promo_name;
    }

    public class AnalyticAffectionRewardData : BaseAnalyticEvent
    {
        public int girl_id;
        public int affection_id;
        public string affection_type;
    }

    public class AnalyticRefillGirlEnergyData : BaseAnalyticEvent
    {
        public int girl_id;
        public int s_soft;
    }

    public class AnalyticRollGachaData : BaseAnalyticEvent
    {
        public int times;
        public bool is_force;
        /// <summary>
        /// This list reuses the element type of the server's gacha roll response instead of having
        /// its own type, and it stays null until it is assigned.
        /// </summary>
        public List<ServerRollGatchaResponseReward> rewards;
        public int s_crystals;
    }

    public class AnalyticFinishLoadingResourceData : BaseAnalyticEvent
    {
    }

    public class AnalyticStartLoadingResourceData : BaseAnalyticEvent
    {
    }
}

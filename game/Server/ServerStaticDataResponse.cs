using System;
using System.Collections.Generic;
namespace Server
{
    /// <summary>
    /// The reply to /api/content/: the game's whole static content. StaticData.ParseServerStaticData
    /// and DialogDatabase.Parse* read it.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponse : ServerBaseResponse
    {
        public ServerStaticDataResponseData item;
    }

    /// <summary>
    /// Every table is a JSON object keyed by row id. The parser walks every table except promo,
    /// events, daily_rewards and gacha_rewards without a null check, so those others must be sent,
    /// at least as {}; main_balance must hold at least one row.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseData
    {
        public Dictionary<int, ServerStaticDataResponseReplica> replica;
        public Dictionary<int, ServerStaticDataResponseGirl> girl;
        public Dictionary<int, ServerStaticDataResponseQuestion> question;
        public Dictionary<int, ServerStaticDataResponseAnswer> answer;
        public Dictionary<int, ServerStaticDataResponseDialogStage> dialog_stage;
        public Dictionary<int, ServerStaticDataResponseItem> item;
        public Dictionary<int, ServerStaticDataResponseMessage> message;
        public Dictionary<int, ServerStaticDataResponseFact> fact;
        public Dictionary<int, ServerStaticDataResponsePhoto> photo;
        public Dictionary<int, ServerStaticDataResponseGem> gem;
        public Dictionary<int, ServerStaticDataResponseSkill> skill;
        public Dictionary<int, ServerStaticDataResponsePassionLevel> passion_level;
        public Dictionary<int, ServerStaticDataResponseMainBalance> main_balance;
        public Dictionary<int, ServerStaticDataResponseZone> zone;
        public Dictionary<int, ServerStaticDataResponseQuest> quest;
        public Dictionary<int, ServerStaticDataResponseShopPack> shop_pack;
        /// <summary>
        /// These four are optional: when a key is missing, the client keeps its previous list.
        /// </summary>
        public Dictionary<int, ServerStaticDataResponsePromo> promo;
        public Dictionary<int, ServerStaticDataResponseEvent> events;
        public Dictionary<int, ServerStaticDataResponseDailyReward> daily_rewards;
        public Dictionary<int, ServerStaticDataResponseGatchaReward> gacha_rewards;
    }

    [Serializable]
    public class ServerStaticDataResponseReplica
    {
        public int id;
        public string value;
        public int type;
    }

    [Serializable]
    public class ServerStaticDataResponseQuestion
    {
        public int id;
        public string title;
        public int girl_id;
    }

    /// <summary>
    /// An answer belongs to a question through question_id; next_stage_id is the dialog stage that
    /// follows when it is picked.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseAnswer
    {
        public int question_id;
        public string answer;
        public int next_stage_id;
        public bool is_correct;
    }

    /// <summary>
    /// A stage with a null girl_id is a shared stage (such as the opening scenario); old_id is the
    /// stage's key, by which the client also looks stages up. parameter holds ';'-separated values.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseDialogStage
    {
        public int id;
        public string old_id;
        public int type;
        public string parameter;
        public int? next_stage_id;
        public int? girl_id;
    }

    /// <summary>
    /// A missing power_up_usage_type reads as usage type 1.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseItem
    {
        public int id;
        public string title;
        public string resource_name;
        public int type;
        public int cost;
        public int currency;
        public int power_up_type;
        public int? power_up_usage_type;
    }

    [Serializable]
    public class ServerStaticDataResponseMessage
    {
        public int id;
        public int girl_id;
        public int? photo_id;
        public int dating_level_to_open;
        public string message;
        public int type;
    }

    [Serializable]
    public class ServerStaticDataResponseFact
    {
        public int id;
        public string title;
    }

    [Serializable]
    public class ServerStaticDataResponsePhoto
    {
        public int id;
        public string image;
        public string icon;
        public bool is_animated;
    }

    [Serializable]
    public class ServerStaticDataResponseGem
    {
        public int type;
        public int color;
        public string title;
        public string description;
        public string icon;
        public int base_value;
        public int weight;
        public bool is_interactable;
    }

    /// <summary>
    /// The girl's id is the key of her row in the girl table. Her own tables are walked without a
    /// null check (girl_zones, girl_facts, girl_upgrades, girl_dialogs, girl_replicas,
    /// super_dating_items, gifts), the last three (date_data, affections, girl_outfits) with one.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseGirl
    {
        public string name;
        public string description;
        public string icon;
        public string prefab;
        public int most_preferred_gem_color;
        public int least_preferred_gem_color;
        public int max_dating_level;
        public int default_zone_id;
        public int dating_missing_max_count;
        public string open_condition;
        public float girl_modifier;
        public float gift_modifier;
        public Dictionary<int, ServerStaticDataResponseGirlZone> girl_zones;
        public Dictionary<int, ServerStaticDataResponseGirlFact> girl_facts;
        public Dictionary<int, ServerStaticDataResponseGirlUpgrade> girl_upgrades;
        public Dictionary<int, ServerStaticDataResponseGirlDialog> girl_dialogs;
        public Dictionary<int, ServerStaticDataResponseGirlReplica> girl_replicas;
        public Dictionary<int, ServerStaticDataResponseSuperDatingItem> super_dating_items;
        public Dictionary<int, ServerStaticDataResponseGift> gifts;
        public Dictionary<int, ServerStaticDataResponseDateData> date_data;
        public Dictionary<int, ServerStaticDataResponseAffection> affections;
        /// <summary>
        /// Keyed by outfit id.
        /// </summary>
        public Dictionary<int, ServerStaticDataResponseOutfit> girl_outfits;
    }

    [Serializable]
    public class ServerStaticDataResponseGirlZone
    {
        public int zone_id;
        public int weight;
    }

    [Serializable]
    public class ServerStaticDataResponseGirlFact
    {
        public int fact_id;
        public string description;
        public int next_dialog_stage_id;
    }

    /// <summary>
    /// One level of a girl's gem upgrade track; gem_id is a GemType from Red to Yellow.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseGirlUpgrade
    {
        public int gem_id;
        public int item_id;
        public int upgrade_level;
        public int items_to_next_level;
        public float score_multiplier;
    }

    [Serializable]
    public class ServerStaticDataResponseGirlDialog
    {
        public int next_stage_id;
    }

    /// <summary>
    /// Points into the replica table; an id missing there is skipped.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseGirlReplica
    {
        public int replica_id;
    }

    [Serializable]
    public class ServerStaticDataResponseSuperDatingItem
    {
        public int super_dating_level;
        public int item_id;
        public int item_count;
        public int photo_id;
    }

    /// <summary>
    /// gift_modifiers is walked without a null check, so each gift sends it, at least as {}.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseGift
    {
        public int id;
        public int girl_id;
        public string title;
        public string icon;
        public int currency;
        public int cost;
        public Dictionary<int, ServerStaticDataResponseGiftModifier> gift_modifiers;
    }

    [Serializable]
    public class ServerStaticDataResponseGiftModifier
    {
        public int type;
        public int percent_value;
    }

    [Serializable]
    public class ServerStaticDataResponseDateData
    {
        public int level;
        public int goal;
    }

    [Serializable]
    public class ServerStaticDataResponseAffection
    {
        public int id;
        public string title;
        public string description;
        public string icon;
        public int max_progress;
        /// <summary>
        /// A plain list, not a keyed table; an item id missing from the item table is skipped.
        /// </summary>
        public List<ServerStaticDataResponseAffectionReward> rewards;
    }

    [Serializable]
    public class ServerStaticDataResponseAffectionReward
    {
        public int item_id;
        public int count;
    }

    [Serializable]
    public class ServerStaticDataResponseOutfit
    {
        public int type;
        public int item_id;
    }

    [Serializable]
    public class ServerStaticDataResponseSkill
    {
        public int id;
        public int type;
        public string title;
        public string tooltip;
        public string tooltip_max;
        public string icon;
        public Dictionary<int, ServerStaticDataResponseSkillUpgrade> skill_upgrades;
    }

    [Serializable]
    public class ServerStaticDataResponseSkillUpgrade
    {
        public int id;
        public int level;
        public int cost;
        public float multiplier;
        public float extra_modifier;
    }

    [Serializable]
    public class ServerStaticDataResponsePassionLevel
    {
        public int level;
        public int gems_to_next_level;
        public float multiplier;
    }

    /// <summary>
    /// Only the first row is read.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseMainBalance
    {
        public float girl_arrival_chance;
        public int max_energy_count;
        public int max_girl_energy_count;
        public float super_date_level_modifier;
        public float date_count_modifier;
    }

    /// <summary>
    /// id is a ZoneType; interval is the revenue period in seconds. rewards lists item ids.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseZone
    {
        public int id;
        public string title;
        public string description;
        public string background;
        public int revenue;
        public int interval;
        public int? unlocked_girl_id;
        public bool is_available_in_morning;
        public bool is_available_in_day;
        public bool is_available_in_evening;
        public bool is_available_in_night;
        public Dictionary<int, ServerStaticDataResponseZoneOpenCondition> open_conditions;
        public List<int> rewards;
    }

    [Serializable]
    public class ServerStaticDataResponseZoneOpenCondition
    {
        public int type;
        public int value;
        public string title;
        public string parameter;
    }

    [Serializable]
    public class ServerStaticDataResponseQuest
    {
        public int id;
        public string title;
        public int type;
        public int group;
        public int priority;
        public bool is_daily;
        public Dictionary<int, ServerStaticDataResponseQuestGoal> goals;
        public Dictionary<int, ServerStaticDataResponseQuestReward> rewards;
    }

    [Serializable]
    public class ServerStaticDataResponseQuestGoal
    {
        public int id;
        public int type;
        public int goal_value;
        public string parameters;
        public float skip_cost;
    }

    [Serializable]
    public class ServerStaticDataResponseQuestReward
    {
        public int type;
        public int count;
        public string parameters;
        public int parameter;
    }

    /// <summary>
    /// discount and profit are percents. A promo pack (is_promo) starts hidden until a promo of
    /// the profile shows it.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseShopPack
    {
        public int id;
        public int type;
        public int product_type;
        public int stock_type;
        public string app_store_id;
        public string google_play_id;
        public string price;
        public int discount;
        public int profit;
        public bool is_promo;
        public string shop_image_id;
        public Dictionary<int, ServerStaticDataResponseShopPackPosition> positions;
    }

    /// <summary>
    /// A position names an item, a girl, or both.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseShopPackPosition
    {
        public int id;
        public int? item_id;
        public int? girl_id;
        public int count;
    }

    [Serializable]
    public class ServerStaticDataResponsePromo
    {
        public int id;
        public int type;
        public string title;
        public string description;
        public string icon_url;
        public string image_url;
        public float value;
        public int priority;
        public Dictionary<int, ServerStaticDataResponsePromoPosition> promo_positions;
    }

    [Serializable]
    public class ServerStaticDataResponsePromoPosition
    {
        public int? origin_shop_pack_id;
        public int? ghost_shop_pack_id;
    }

    [Serializable]
    public class ServerStaticDataResponseEvent
    {
        public int id;
        public string title;
        public string description;
        public string icon_url;
        public string image_url;
        public int order;
        public int drop_item_id;
    }

    [Serializable]
    public class ServerStaticDataResponseDailyReward
    {
        public int day;
        public int type;
        public int count;
        public int parameter;
    }

    /// <summary>
    /// The row's key is the reward id that a gacha roll answers with.
    /// </summary>
    [Serializable]
    public class ServerStaticDataResponseGatchaReward
    {
        public int type;
        public int parameter;
    }
}

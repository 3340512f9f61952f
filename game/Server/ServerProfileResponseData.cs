/*
 * Describes the full player profile returned by the server. Scalar fields are nullable, so a field
 * the payload omits stays null and can be told apart from a real zero. Collections are
 * dictionaries keyed by int, each value being one of the small classes defined below. No field has
 * an initializer, so every dictionary is null rather than empty when absent.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerProfileResponseData
    {
        public int? id;
        /// <summary>
        /// Only nickname and version carry CanBeNull, a static-analysis marker that does not change
        /// serialization; the other reference fields can be null just the same.
        /// </summary>
        [CanBeNull] public string nickname;
        public int? time_of_day;
        public float? current_energy;
        public int? current_date_count;
        public int? match_win_count;
        public int? match_win_count_without_farm;
        public int? max_energy;
        public int? max_photo_count;
        public int? days_from_start;
        public int? soft_currency_count;
        public int? hard_currency_count;
        public int? launch_app_count;
        public bool? is_first_scenario_complete;
        [CanBeNull] public string version;
        public DateTime? install_date;
        public DateTime? last_login_date;
        public DateTime? last_update_time;
        public DateTime? last_version_update_date;
        public DateTime? quest_update_date;
        public int? current_event_id;
        public int? current_event_end_time;
        public int? daily_reward_next_day;
        public bool? can_get_daily_reward;
        public int? time_to_next_reward;
        public int? gacha_roll_next_time;

        /// <summary>
        /// The int key of each dictionary and the id stored inside each value are separate fields,
        /// and nothing in these classes requires them to match.
        /// </summary>
        public Dictionary<int, ServerProfileResponseZone> player_zone;
        public Dictionary<int, ServerProfileResponseTutorialStep> player_tutorial_step;
        public Dictionary<int, ServerProfileResponseSkillUpgrade> player_skill_upgrade;
        public Dictionary<int, ServerProfileResponseQuest> player_quest;
        public Dictionary<int, ServerProfileResponseMessage> player_message;
        public Dictionary<int, ServerProfileResponsePhoto> player_photo;
        public Dictionary<int, ServerProfileResponseItem> player_item;
        public Dictionary<int, ServerProfileResponseSuperDatingItem> player_super_dating_item;
        public Dictionary<int, ServerProfileResponseGirl> player_girl;
        public Dictionary<int, ServerProfileResponseGirlFact> player_girl_fact;
        public Dictionary<int, ServerProfileResponseGirlUpgrade> player_girl_upgrade;
        public Dictionary<int, ServerProfileResponseGirlGift> player_girl_gift;
        public Dictionary<int, ServerProfileResponsePromo> player_promo;
        public Dictionary<int, ServerProfileResponseAffection> player_girl_affection;
    }

    /// <summary>
    /// Affection record for one girl; state and current_progress are plain ints with no range
    /// enforced by this class.
    /// </summary>
    public class ServerProfileResponseAffection
    {
        public int girl_id;
        public int affection_id;
        public int current_progress;
        public int state;
    }

    public class ServerProfileResponseZone
    {
        public int zone_id;
        public bool is_available;
        /// <summary>
        /// Unlike the profile's own timestamps, this DateTime is not nullable, so an omitted value
        /// becomes DateTime.MinValue.
        /// </summary>
        public DateTime last_update_time;
    }

    public class ServerProfileResponseTutorialStep
    {
        public int tutorial_step;
        public bool is_complete;
    }

    public class ServerProfileResponseSkillUpgrade
    {
        public int skill_id;
        public int current_skill_level;
    }

    public class ServerProfileResponseQuest
    {
        public int quest_id;
        public int complete_state;
        /// <summary>
        /// Quest goals nest a second dictionary inside each quest, keyed by int like the outer one
        /// and likewise null when omitted.
        /// </summary>
        public Dictionary<int, ServerProfileResponseQuestGoal> goals;
    }

    public class ServerProfileResponseQuestGoal
    {
        public int quest_goal_id;
        public int current_progress;
    }

    public class ServerProfileResponseMessage
    {
        public int message_id;
        public int getting_order;
    }

    public class ServerProfileResponsePhoto
    {
        public int photo_id;
        public int getting_order;
        public bool is_favourite;
    }

    public class ServerProfileResponseItem
    {
        public int item_id;
        public int count;
    }

    public class ServerProfileResponseSuperDatingItem
    {
        public int girl_id;
        public int item_id;
        public int level;
    }

    public class ServerProfileResponseGirl
    {
        public int girl_id;
        public int current_zone_id;
        public int available_status;
        public int current_energy;
        public int max_energy;
        public int dating_level;
        /// <summary>
        /// This is a non-nullable DateTime, as on the zone record, so an omitted value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime last_update_date;
        public int super_dating_level;
        public int correct_answer_counter;
        /// <summary>
        /// Bool fields in these nested classes default to false when omitted, unlike the profile's
        /// nullable is_first_scenario_complete, which defaults to null.
        /// </summary>
        public bool is_open_dialog_finished;
        public int dating_missing_count;
        public int current_outfit_id;
    }

    public class ServerProfileResponseGirlFact
    {
        public int girl_id;
        public int girl_fact_id;
    }

    public class ServerProfileResponseGirlUpgrade
    {
        public int girl_id;
        public int upgrade_level;
        public int gem_id;
    }

    public class ServerProfileResponseGirlGift
    {
        public int girl_id;
        public int gift_id;
        public bool is_owned;
    }

    public class ServerProfileResponsePromo
    {
        public int promo_id;
        public int time_to_end;
    }
}

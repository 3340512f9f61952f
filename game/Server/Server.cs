/*
 * Plain data classes that give JSON payloads a typed shape, with Newtonsoft.Json imported for that
 * work; none of them has methods or logic. The first region holds the static game tables grouped
 * under ServerChildStaticData, and the second holds response envelopes and per-user state. Field
 * prefixes follow the payload keys: t_ fields are strings, b_ are bools, d_ are DateTime values,
 * and n_ are ints or floats. Rows point at each other only through plain id fields, and nothing in
 * these types checks that those ids exist.
 */
using System.Collections.Generic;
using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Server
{
	#region StaticDataClasses

	/// <summary>
	/// Root of the static tables: each list holds every row of one table, and each field name is
	/// the JSON key it is read from. A key missing from the payload leaves its list null, because
	/// no field has an initializer, so readers must check for null before looping over a list.
	/// </summary>
	public class ServerChildStaticData
	{			
		public List<ServerStaticMessageData> message;
		public List<ServerStaticPhotoData> photo;
		public List<ServerStaticGirlData> girl;
		public List<ServerStaticGirlUpgradeData> girl_upgrade;
		public List<ServerStaticSkillData> skill;
		public List<ServerStaticSkillUpgradeData> skill_upgrade;		
		public List<ServerStaticZoneData> zone;
		public List<ServerStaticZoneRewardData> zone_reward;
		public List<ServerStaticZoneOpenConditionData> zone_open_condition;
		public List<ServerStaticItemData> item;
		public List<ServerStaticGemData> gem;
		public List<ServerStaticMainBalanceData> main_balance;
		public List<ServerStaticPassionLevelData> passion_level;
		public List<ServerStaticSuperDatingItemData> super_dating_item;
		/// <summary>
		/// Unlike its neighbours, this field's name differs from its element type's name, so the
		/// JSON key is "replicas" rather than "replica".
		/// </summary>
		public List<ServerStaticReplicaData> replicas;
		public List<ServerStaticQuestionData> question;
		public List<ServerStaticAnswerData> answer;
		public List<ServerStaticDialogStageData> dialog_stage;
		public List<ServerStaticFactData> fact;
		public List<ServerStaticGirlFactData> girl_fact;
		public List<ServerStaticDateData> date_data;
		public List<ServerStaticGirlZoneData> girl_zone;
		public List<ServerStaticGiftData> girl_gift;
		public List<ServerStaticGiftModifierData> gift_modifier;
		public List<ServerStaticQuestData> quest;

		public List<ServerStaticShopPackData> shop_pack;
	}
	
	public class ServerStaticMessageData
	{
		public int id;
		public int id_girl;
		public string t_message;
		public int n_type;

		/// <summary>
		/// Nullable so a message row can carry a JSON null here. A null in a non-nullable int field
		/// makes Newtonsoft throw during deserialization by default.
		/// </summary>
		public int? id_photo;
		public int n_dating_level_top_open;
	}

	public class ServerStaticPhotoData
	{
		public int id;
		public string t_resource_name;
		public string t_icon_photo_id_res;
	}
	
	public class ServerStaticGirlData
	{
		public int id;
		public string t_name;
		public string t_description;
		public string t_resource_name;
		public int n_default_zone;
		public int n_least_prefered_trait;
		public int n_most_prefered_trait;
		public string t_id_full_res;
		public int n_max_dating_level;

		/// <summary>
		/// Id lists that point at rows of other tables. The dialog list holds strings to match
		/// ServerStaticDialogStageData.id, which is also a string.
		/// </summary>
		public List<int> ida_girl_replicas;
		public List<int> ida_girl_fact;
		public List<string> ida_girl_dialog;
		public int n_avaliable_status;

		public int n_dating_missing_max_count;
	}

	public class ServerStaticGirlZoneData
	{
		public int id;
		public int id_girl;
		public int id_zone;
		public int n_weight;
	}
	
	public class ServerStaticGirlUpgradeData
	{
		public int id;
		public int id_gem;
		public int id_item;
		public int id_girl;		
		public int n_level_upgrade;
		public int n_level_max_upgrade;
		public int n_items_to_next_level;
		/// <summary>
		/// Float, so fractional multipliers survive; the int fields beside it would lose them.
		/// </summary>
		public float n_score_multiplier;
	}
	
	public class ServerStaticSkillData
	{
		public int id;
		public string t_title;
		public int n_type;
		public string t_tooltip;
		public string t_skill_icon_id_res;		
	}
	
	public class ServerStaticSkillUpgradeData
	{
		public int id;		
		public int n_level;
		public int n_cost;
		public float n_multiplier;	
		public int id_skill;
	}
	
	public class ServerStaticZoneData
	{
		public int id;
		public string t_title;
		public string t_description;
		public int n_revenue;
		public int n_sec_count_for_revenue;
		public string t_background_id_res;
		/// <summary>
		/// Kept as raw text; nothing here parses it into a time value.
		/// </summary>
		public string t_open_time_of_day;
		public int n_unlocked_girl;
	}
	
	public class ServerStaticZoneRewardData
	{
		public int id_zone;
		public int id_item;
	}
	
	public class ServerStaticZoneOpenConditionData
	{
		public int id;
		public int n_type;
		public int n_value;
		public string t_parameter;	
		public string t_title;
		public int id_zone;
	}

	public class ServerStaticItemData
	{
		public int id;
		public int n_type;
		public string t_title;
		public string t_resource_name;
		public int n_cost;
		public int n_currency_type;
		public int n_power_up_type;
	}
	
	public class ServerStaticGemData
	{
		public int id;		
		public string t_title;
		public string t_description;
        public int n_type;
		public int n_color;
		public int n_base_value;
		public string t_resource_name;
		public int n_weight;
	}

	/// <summary>
	/// Arrives as a list like the other tables, so callers choose which row to read.
	/// </summary>
	public class ServerStaticMainBalanceData
	{
		public float n_girl_arrival_chance;
		public int n_max_energy_cnt;
		public int n_max_girl_energy_cnt;
	}
	
	public class ServerStaticPassionLevelData
	{
		public int id;
		public int n_level;
		public int n_gems_to_next_level;
		public float n_multiplier;
	}
	
	public class ServerStaticSuperDatingItemData
	{
		public int id;
		public int id_girl;
		public int n_super_dating_level;
		public int id_item;
		public int n_item_cnt;
		public int id_photo;
	}	

	public class ServerStaticReplicaData
	{
		public int id;
		public int n_type;
		public string t_value;
	}

	public class ServerStaticQuestionData
	{
		public int id;
		public string t_title;
		public int id_girl;		
	}

	public class ServerStaticAnswerData
	{
		public int id;
		public string t_title;
		public string t_answer;
		public bool b_is_correct;
		/// <summary>
		/// A string that has to equal a ServerStaticDialogStageData.id, which is why it is not an
		/// int like the other links.
		/// </summary>
		public string t_next_id_stage;
		/// <summary>
		/// Nullable, so an answer may arrive with no question attached.
		/// </summary>
		public int? id_question;
	}

	public class ServerStaticDialogStageData
	{
		/// <summary>
		/// The only string primary key among the static tables. It is the target of the
		/// t_next_id_stage and ida_girl_dialog references.
		/// </summary>
		public string id;
		public int n_type;
		public string t_next_id_stage;
		public string t_parameter;
		/// <summary>
		/// Nullable, so a stage need not belong to any girl.
		/// </summary>
		public int? id_girl;
	}

	public class ServerStaticFactData
	{
		public int id;
		public string t_title;
	}

	public class ServerStaticGirlFactData
	{
		public int id_fact;
		public int id_girl;
		public string t_description;
		public string t_question_to_open;
		public string t_next_id_dialog;
	}

	public class ServerStaticDateData
	{
		public int id;
		public int n_level;
		public int n_goal;
	}

	public class ServerStaticGiftData
	{
		public int id;
		public int id_girl;
		public int n_currency_cost_type;
		public int n_currency_cost_value;
		public string t_title;
		/// <summary>
		/// Raw text. ServerStaticGiftModifierData rows also point back at a gift through id_gift,
		/// so a gift's modifiers appear in two places.
		/// </summary>
		public string t_modifiers;
		public string t_icon_resource_id;
	}

	public class ServerStaticGiftModifierData
	{
		public int id;
		public int n_percent_value;
		public int n_type;
		public int id_gift;
	}

	public class ServerStaticQuestData
	{
		public int id;
		public string t_title_key;
		public int n_priority;
		public int n_group;
		/// <summary>
		/// Goals and rewards arrive nested inside each quest row, not as separate top-level tables
		/// like zone_reward or gift_modifier.
		/// </summary>
		public List<ServerStaticQuestGoalData> goals;
		public List<ServerStaticQuestRewardData> rewards;
		public int n_next_quest_id;
		/// <summary>
		/// Parsed from the payload's date text into a DateTime; no time zone handling is applied
		/// here.
		/// </summary>
		public DateTime d_end_time;
		public bool b_is_daily;
	}

	public class ServerStaticQuestGoalData
	{
		public int id;
		public int n_goal_value;
		public int n_type;
		public string t_parameters;
	}

	public class ServerStaticQuestRewardData
	{
		public int n_type;
		public int n_count;
		public string t_parameters;
		public int n_parameter;
	}

	public class ServerStaticShopPackData
	{
		public int id;
		public int n_type;
		public int n_rpoduct_type;
		public int n_discount;
		public string t_price;
		public string t_google_play_id;
		public string t_app_store_id;
		public int n_profit;
		/// <summary>
		/// Each pack carries its own item rows, which repeat the item fields and add a count, so a
		/// pack can be shown without looking up the item table.
		/// </summary>
		public List<ServerStaticShopPackItemData> items;
	}

	public class ServerStaticShopPackItemData
	{
		public int id_item;
		public int n_count;
		public string t_resource_name;
		public string t_title;
		public int n_cost;
		public int n_currency_type;
		public int n_power_up_type;
		public int n_type;
	}
	#endregion
	
	#region ClassesForData and DataServer
	/// <summary>
	/// Envelope pattern used by several responses: errcode sits next to a data object whose own
	/// data field holds the lists. A reward list is therefore reached as
	/// response.data.data.zone_reward, and nothing in these types reads errcode.
	/// </summary>
	public class ServerMatchReward
	{
		public int errcode;
		public ServerMatchRewardData data;
	}

	public class ServerMatchRewardData
	{
		public ServerMatchRewardDataChild data;
	}

	public class ServerMatchRewardDataChild
	{
		public List<ServerMatchRewardItem> zone_reward;
	}

	public class ServerMatchRewardItem
	{
		public int id_item;
		public int n_soft_currency_cnt;
	}

	/// <summary>
	/// Same shape as ServerStartGame, ServerVoidData and ServerClientVersionData: an errcode plus a
	/// plain string payload with no nesting.
	/// </summary>
	public class ServerUpdateProfile
	{
		public int errcode;
		public string data;
	}
	
	public class ServerStartGame
	{
		public int errcode;
		public string data;
	}
	
	public class ServerDynamic
	{
		public int errcode;
		public ServerDynamicData data;
	}

	public class ServerDynamicData
	{
		public ServerDynamicDataChild data;	
	}

	/// <summary>
	/// Per-user state, one list per kind of progress, each row keyed by an id that names a static
	/// row. Lists absent from the JSON stay null.
	/// </summary>
	public class ServerDynamicDataChild
	{
		public List<ServerUserDialogData> user_dialog;
		public List<ServerUserGirlData> user_girl;
		public List<ServerUserGirlFactData> user_girl_fact;
		public List<ServerUserGirlUpgradeData> user_girl_upgrade;
		public List<ServerUserItemData> user_item;
		public List<ServerUserMessageData> user_message;
		public List<ServerUserPhotoData> user_photo;
		public List<ServerUserSkillUpgradeData> user_skill_upgrade;
		public List<ServerUserZoneData> user_zone;
		public List<ServerUserSuperDatingData> user_super_dating_item;
		public List<ServerUserTutorialStepData> user_tutorial_step;
		public List<ServerUserGirlGiftData> user_girl_gift;
		public List<ServerUserQuestData> user_quests;
	}

	public class ServerUserGirlGiftData
	{
		public int id_girl;
		public int id_gift;
		public bool b_owned;
	}

	public class ServerUserTutorialStepData
	{
		public int id_user;
		public int id_tutorial_step;
		public bool b_is_complete;
	}

	public class ServerUserDialogData
	{
		public int id_dialog;
	}

	public class ServerUserGirlData
	{
		public int id_girl;
		public int n_avaliable_status;
		public int n_current_energy;
		public int n_max_energy;
		/// <summary>
		/// Kept as a DateTime so elapsed time can be measured against it. No arithmetic happens
		/// here.
		/// </summary>
		public DateTime d_last_update_date;
		public int n_dating_level;
		public int n_super_dating_level;
		public int n_correct_answer_cnt;
		public bool b_is_open_dialog_finished;
		public int n_current_zone;
		/// <summary>
		/// Separate from n_dating_missing_max_count in ServerStaticGirlData. Nothing here compares
		/// the two.
		/// </summary>
		public int n_dating_missing_count;
	}
	
	public class ServerUserGirlFactData
	{
		public int id_fact;
		public int id_girl;
		public bool b_is_open;
	}
	
	public class ServerUserGirlUpgradeData
	{
		public int id_girl;
		public int n_upgrade_level;
		public int n_gem_type;
	}
	
	public class ServerUserItemData
	{
		public int id_item;
		public int n_count;
	}

	public class ServerUserMessageData
	{
		public int id_message;
		/// <summary>
		/// Shared name with ServerUserPhotoData; each holds an int position per message or photo
		/// row.
		/// </summary>
		public int n_getting_order;
	}

	public class ServerUserPhotoData
	{
		public int id_photo;
		public int n_getting_order;
		public bool b_is_favourite;
	}
	
	public class ServerUserSkillUpgradeData
	{		
		public int id_skill;
		public int n_current_skill_level;
	}
	
	public class ServerUserZoneData
	{
		public int id_zone;
		public bool b_is_avaliable;
		/// <summary>
		/// DateTime stamp per zone. ServerStaticZoneData gives n_sec_count_for_revenue in seconds,
		/// but these types do no calculation with either value.
		/// </summary>
		public DateTime d_last_update_time;
	}

	public class ServerUserSuperDatingData
	{
		public int id_girl;
		public int id_item;
		public int n_level;
	}

	/// <summary>
	/// Reused in both ServerDynamicDataChild and ServerDailyQuestsDataChild, so a change to it
	/// alters both payloads.
	/// </summary>
	public class ServerUserQuestData
	{
		public int id_quest;
		public int n_complete_state;
		/// <summary>
		/// Nested goal progress rows, each carrying id_goal and n_current_progress.
		/// </summary>
		public List<ServerUserQuestGoalsData> goals;
	}

	public class ServerUserQuestGoalsData
	{
		public int id_goal;
		public int n_current_progress;
	}

	public class ServerZoneRevenue
	{
		public int errcode;
		public ServerZoneRevenueData data;
	}
	
	public class ServerZoneRevenueData
	{
		public ServerZoneRevenueChild data;
	}

	public class ServerZoneRevenueChild
	{					
		public List<ServerZoneRevenueItem> zone_revenue;
	}

	public class ServerZoneRevenueItem
	{
		public int n_soft_currency_cnt;
	}
	
	public class ServerCompleteGame
	{
		public int errcode;
		public ServerCompleteGameData data;
	}

	public class ServerCompleteGameData
	{
		public ServerCompleteGameChild data;	
	}

	public class ServerCompleteGameChild
	{		
		/// <summary>
		/// A list of rows wrapping one int each, rather than a bare list of ints.
		/// </summary>
		public List<ServerCompleteGameItem> message;
	}

	public class ServerCompleteGameItem
	{
		public int message_id;
	}

	public class ServerVoidData
	{
		public int errcode;
		public string data;
	}

	/// <summary>
	/// Int-payload envelope, shaped the same as ServerLinkGooglePlayData, ServerQuestData and
	/// ServerIntValueData. A string or decimal value in data would fail to convert.
	/// </summary>
	public class ServerGuestData
	{
		public int errcode;
		public int data;
	}

	public class ServerClientVersionData
	{
		public int errcode;
		public string data;
	}

	public class ServerLinkGooglePlayData
	{
		public int errcode;
		public int data;
	}

	public class ServerQuestData
	{
		public int errcode;
		public int data;
	}

	/// <summary>
	/// Same two-level nesting as ServerDynamic, reached as response.data.data.user_quests.
	/// </summary>
	public class ServerDailyQuests
	{
		public int errcode;
		public ServerDailyQuestsData data;
	}

	public class ServerDailyQuestsData
	{
		public ServerDailyQuestsDataChild data;
	}

	public class ServerDailyQuestsDataChild
	{
		public List<ServerUserQuestData> user_quests;
	}
	
	public class ServerIntValueData
    {
	    public int errcode;
	    public int data;
	}
	
	/// <summary>
	/// The only envelope whose payload is a bool.
	/// </summary>
	public class ServerBoolValueData
	{
		public int errcode;
		public bool data;
	}

	#endregion
}

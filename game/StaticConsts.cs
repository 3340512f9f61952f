using UnityEngine;
using Data;

public class StaticConsts
{
	//! Background sprites
	public const string DAY_MAP_SPRITE = "map_day";
	public const string NIGHT_MAP_SPRITE = "map_night";

	//! Hearts
	public const string HEART_EMPTY = "empty_heart";
	public const string HEART_FULL = "full_heart";

	//! Upgrade icons
	public const string FILL_UPGRADE_ICON = "fill_upgrade_icon";
	public const string EMPTY_UPGRADE_ICON = "empty_upgrade_icon";

	//! Star Icons
	public const string STAR_FULL = "full_star";
	public const string STAR_EMPTY = "empty_star";
	//! Point Icons
	public const string POINT_EMPTY = "empty_point";
	public const string POINT_FULL = "full_point";

	/// <summary>
	/// Item id 0 stands for soft currency.
	/// </summary>
	public const int SOFT_CURRENCY_ITEM_ID = 0;

	public const string FIRST_SCENARIO_DIALOG_ID = "scenario_start";

	//! Очки для прохождения первого уровня
	public const int FIRST_GAME_GOAL = 700;

	//! ---------------------------------------- RESOURCES ----------------------------------------
	//! In-game hard currency
	public const string HARD_CURRENCY_RES_ID = "crystalls";
	//! In-game soft currency
	public const string SOFT_CURRENCY_RES_ID = "money";
	//! currency for ads
	public const string ADS_CURRENCY_RES_ID = "ads_currency";
	//! hard currency bunch
	public const string BUNCH_HARD_CURRENCY_RES_ID = "bunch_crystals";
	//! soft currency bunch
	public const string BUNCH_SOFT_CURRENCY_RES_ID = "bunch_coins";
	//! energy
	public const string ENERGY_RES_ID = "energy_icon";

	//! ---------------------------------------- GAME LOGIC ----------------------------------------
	public const float SERVER_SYNC_TIME = 20f;
	/// <summary>
	/// Default score modifier applied for passion.
	/// </summary>
	public const int PASSION_DEFAULT_SCORE_MODIFIER = 75;
	//! Идентификатор задника для предпросмотра
	public const string OUTFIT_PREVIEW_BACKGROUND_RES_ID = "outfit_preview_background";
	//! Максимальный уровень супер свидания
	public const int MAX_SUPER_DATE_LEVEL = 3;
	//! Определяет количество очков силы 1 уровня
	public const int POWER_UP_0_POINTS = 250;
	//! Определяет количество очков силы 2 уровня
	public const int POWER_UP_1_POINTS = 500;
	//! Определяет количество очков силы 3 уровня
	public const int POWER_UP_2_POINTS = 750;

	public const int ADS_POWER_UP_POINTS = 100;

	//!---------------------------------------- QUESTS RESOURCES ----------------------------------------
	//! Daily quest icon
	public const string QUEST_DAILY_ICON_RES_ID = "quest_daily";
	//! Date quest icon
	public const string QUEST_DATE_ICON_RES_ID = "quest_date";
	//! Super date quest icon
	public const string QUEST_SUPER_DATE_ICON_RES_ID = "quest_super_date";
	//! Unlock zone quest icon
	public const string QUEST_UNLOCK_ZONE_ICON_RES_ID = "quest_unlock_zone";
	//! Open photo quest icon
	public const string QUEST_OPEN_PHOTO_ICON_RES_ID = "quest_open_photo";
	//! Open animated photo quest icon
	public const string QUEST_OPEN_ANIMATED_PHOTO_ICON_RES_ID = "quest_open_animated_photo";
	//! Open secret reward photo quest icon
	public const string QUEST_SECRET_REWARD_ICON_RES_ID = "quest_secret_reward";
	//! Skill upgrade quest icon
	public const string QUEST_SKILL_UPGRADE_ICON_RES_ID = "quest_skill_upgrade";
	//! Complete all quests quest icon
	public const string QUEST_COMPLETE_ALL_QUESTS_ICON_RES_ID = "quest_complete_all_quests";
	//! Event halloween quest icon
	public const string QUEST_EVENT_HALLOWEEN_ICON_RES_ID = "quest_halloween";
	//! Event Casanova quest icon
	public const string QUEST_EVENT_CASANOVA_ICON_RES_ID = "quest_casanova";
	//! Event Lovelace quest icon
	public const string QUEST_EVENT_LOVELACE_ICON_RES_ID = "quest_lovelace";
	//! Event Don Juan quest icon
	public const string QUEST_EVENT_DONJUAN_ICON_RES_ID = "quest_donjuan";
	//! Communicate quest tyne icon
	public const string QUEST_DIALOG_ICON_RES_ID = "quest_dialog";
	//! Give gifts quest type icon
	public const string QUEST_GIFTS_ICON_RES_ID = "quest_gifts";
	//! Items quest type
	public const string QUEST_ITEMS_ICON_RES_ID = "quest_items";
	//! Other quest type icon
	public const string QUEST_OTHER_ICON_RES_ID = "quest_other";
	//! Spend hard currency quest type icon
	public const string QUEST_SPEND_HARD_CURRENCY_ICON_RES_ID = "quest_spend_hard_currency";
	//! New girl quest icon
	public const string QUEST_NEW_GIRL_RES_ID = "quest_new_girl";

	//! main daily quest item
	public const int MAIN_DAILY_QUEST_ID = 57;
	/// <summary>
	/// The main daily quest and its goal share the id 57.
	/// </summary>
	public const int MAIN_DAILY_QUEST_GOAL_ID = 57;

	public const int COMPLETE_ALL_QUESTS_QUEST_ID = 35;
	//! ---------------------------------------- COST ----------------------------------------
	public const int COLLECTABLE_ITEM_COST = 3;
	public const int DIALOG_ENERGY_COST = 1;

	/// <summary>
	/// Ten rolls cost 69 against 90 for ten single rolls at 9 each.
	/// </summary>
	public const int ONE_TIME_GATCHA_ROLL_COST = 9;
	public const int TEN_TIME_GATCHA_ROLL_COST = 69;
	public const int REFILL_GIRL_ENERGY_PRICE = 100;
	public const int REFILL_ENERGY_PRICE = 20;
	public const int MATCH_ENERGY_COST = 4;
	/// <summary>
	/// Favorite and unfavorite gems both use a multiplier of 2.
	/// </summary>
	public const int FAVORITE_GEM_SCORE_MULTYPLIER = 2;
	public const int UNFAVORITE_GEM_SCORE_MULTYPLIER = 2;

	/// <summary>
	/// Maps each of the four colored gems to the user skill of the same color; any other gem yields
	/// UserSkillType.None.
	/// </summary>
	public static UserSkillType GetUserSkill(GemType gemType)
	{
		switch (gemType)
		{
			case GemType.Red:
				{
					return UserSkillType.Red;
				}
			case GemType.Green:
				{
					return UserSkillType.Green;
				}
			case GemType.Blue:
				{
					return UserSkillType.Blue;
				}
			case GemType.Purple:
				{
					return UserSkillType.Purple;
				}
			default:
				{
					return UserSkillType.None;
				}
		}
	}

	/// <summary>
	/// Power-ups without a gem of their own, including DisableUnfavoriteGem, map to GemType.None.
	/// </summary>
	public static GemType PowerUpTypeToGemType(PowerUpType type)
	{
		switch (type)
		{
			case PowerUpType.None: { return GemType.None; }
			case PowerUpType.DisableUnfavoriteGem: return GemType.None
					;
			case PowerUpType.PowerUp250Points: { return GemType.PowerUp250Points; }
			case PowerUpType.PowerUp500Points: { return GemType.PowerUp500Points; }
			case PowerUpType.PowerUp750Points: { return GemType.PowerUp750Points; }
			case PowerUpType.AdsPowerUp: { return GemType.AdsPowerUp; }
			case PowerUpType.RainbowGem: { return GemType.PowerUpRainbowGem; }
			default: return GemType.None;
		}
	}

	/// <summary>
	/// Colors are given in 0–255 channels divided by 255, since Unity Color takes 0–1 floats; for
	/// example 214/255 is about 0.84. Gem types not listed stay white.
	/// </summary>
	public static Color GetSkillColor(GemType type)
	{
		Color returnedColor = Color.white;
		switch (type)
		{
			case GemType.Blue: { returnedColor = new Color(0, 84.0f / 255, 214.0f / 255); } break;
			case GemType.Green: { returnedColor = new Color(0, 164.0f / 255, 28.0f / 255); } break;
			case GemType.Red: { returnedColor = new Color(237.0f / 255, 0, 23.0f / 255); } break;
			// Purple uses the channels 255, 164, 28.
			case GemType.Purple: { returnedColor = new Color(255.0f / 255, 164.0f / 255, 28.0f / 255); } break;
		}

		return returnedColor;
	}
}

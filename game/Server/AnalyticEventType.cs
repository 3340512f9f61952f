/*
 * Analytic event kinds with explicit codes 1 to 38, from register to finish_loading. No member has
 * the value 0, so a default AnalyticEventType names no event.
 */
namespace Server {
	public enum AnalyticEventType {
		register = 1,
		login = 2,
		pay_start = 3,
		pay_complete = 4,
		tutor_complete = 5,
		start_match = 6,
		complete_match = 7,
		open_girl_fact = 8,
		upgrade_user_skill = 9,
		upgrade_girl_skill = 10,
		show_ui_screen = 11,
		talk_girl = 12,
		get_zone_revenue = 13,
		purchase_item = 14,
		unlock_super_date = 15,
		gallery_resize = 16,
		purchase_extra_turns = 17,
		reset = 18,
		unlock_zone = 19,
		buy_energy = 20,
		new_quest = 21,
		take_quest_reward = 22,
		unlock_girl = 23,
		buy_gift = 24,
		show_ads = 25,
		get_ads_reward = 26,
		unlock_part_of_super_date = 27,
		show_rate_me = 28,
		send_rate_me = 29,
		use_promo = 30,
		cancel_promo = 31,
		affection_reward = 32,
		skip_quest = 33,
		take_daily_reward = 34,
		refill_girl_energy = 35,
		roll_gacha = 36,
	    start_loading = 37,
	    finish_loading = 38,
	    /// <summary>
	    /// Takes no explicit value, so it becomes 39, one past finish_loading; inserting a member
	    /// above it shifts this code.
	    /// </summary>
	    finish_ads
	}
}

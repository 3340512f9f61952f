/*
 * Sixteen button kinds numbered 0 (Overview) to 15 (EventQuests); Overview is the default.
 */
namespace UI {
	public enum MenuButtonType {
		Overview,
		Personality,
		Gifts,
		Skills,
		Inventory,
		Settings,
		Photos,
		Messages,
		Girls,
		Sales,
		Crystals,
		Cash,
		Affection,
		NormalQuests,
		DailyQuests,
		EventQuests
	}
}

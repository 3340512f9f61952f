/*
 * Popup kinds with explicit codes 0 to 25, each one higher than the one before. StandartPopup is 0
 * and so is what a default UIpopupType holds; a new kind needs the next unused code, 26, to keep
 * the codes unique.
 */
namespace UI {
	public enum UIpopupType {
		StandartPopup = 0,
		Match3ResultPopup = 1,
		VisitGirlPopup = 2,
		PhotoPopup = 3,
		StartMatchPopup = 4,
		SuperGamePopup = 5,
		ExtraMovesPopup = 6,
		BuyEnergyPopup = 7,
		NotEnoughCrystalsPopup = 8,
		CrystallShopPopup = 9,
		TutorialPopup = 10,
		UnlockZonePopup = 11,
		InformPopup = 12,
		NotEnoughResourcesPopup = 13,
		RateUsPopup = 14,
		PromoPopup = 15,
		BuyGalleryPopup = 16,
		NewPhotoPopup = 17,
		ExtraTutorialPopup = 18,
		EventPopup = 19,
		SkipQuestPopup = 20,
		PolPopup = 21,
		CalendarPopup = 22,
		FeedbackPopup = 23,
		NewGirlPopup = 24,
		GatchaPopup = 25
	}
}

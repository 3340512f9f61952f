/*
 * Declares tutorial categories, tutorial kinds and tutorial stages as three separate enums. Their
 * values do not line up: DestroyBaseGems is 1 as a TutorialType but 4 as a TutorialStageType, and
 * GirlDialog is 11 against 25. Because of this, casting one enum to the other gives the wrong
 * member.
 */
namespace Tutorial {
	public enum TutorialCategory {
		None,
		Match3,
		UI
	}

	public enum TutorialType {
		Match3StartMatch,
		Match3DestroyBaseGems,
		Match3DestroyFavouriteGems,
		Match3DestroyUnFavouriteGems,
		Match3DestroyHearts,
		Match3DestroyFiveGems,
		Match3DestroySixGems,
		Match3DestroySevenGems,
		Match3AdditionalTurnGemAppears,
		Match3RemoveTurnGemAppears,
		Map,
		GirlDialog,
		PhonePhotos,
		PhoneMessages,
		PhoneGirls,
		GirlMenuOverview,
		GirlMenuSkills,
		UserSkills,
		Inventory,
		/// <summary>
		/// None sits in the middle with the value 19, so default(TutorialType) is Match3StartMatch
		/// and not None; Match3GemHighlight follows at 20.
		/// </summary>
		None,
        Match3GemHighlight,
        /// <summary>
        /// Tag-selection tutorials, which StartTutorial ignores; declared last, so they take 21 to 30.
        /// </summary>
        SelectTag, SelectTag1, SelectTag2, SelectTag3, SelectTag4, SelectTag5, SelectTag6, SelectTag7, SelectTag8, SelectTag9
	}

	/// <summary>
	/// Stages run from StartMatch0 at 0 to StartMatchGemHighlight at 32, and multi-step flows take
	/// consecutive values, such as Map0 to Map2 at 13 to 15.
	/// </summary>
	public enum TutorialStageType {
		StartMatch0,
		StartMatch1,
		StartMatch2,
		StartMatch3,
		
		DestroyBaseGems,

		DestroyFavouriteGems,

		DestroyUnFavouriteGems,

		DestroyHearts,

		DestroyFiveGems,

		DestroySixGems,

		DestroySevenGems,

		AdditionalTurnGemAppears,

		RemoveTurnGemAppears,

		Map0,
		Map1,
		Map2,

		Phone0,
		Phone1,
		Phone2,

		GirlMenu0,
		GirlMenu1,
		GirlMenu2,

		Skills0,
		Skills1,
		Skills2,

		GirlDialog,

		GirlMenuOverview1,
		GirlMenuOverview2,

		GirlMenuSkills,
		UserSkills,

		Inventory1,
		Inventory2,

        StartMatchGemHighlight
	}
}

/*
 * Shared enumerations for the game's data model: messages, currencies, daily rewards, girls,
 * items, gems and power-ups, time of day, sound, resources, video rewards, shop packs and promos,
 * zones, quests, outfits and affection. Most enums give explicit numbers, so reordering their
 * members keeps the values. The few without numbers count 0, 1, 2 in declaration order, so
 * inserting a member shifts every later value.
 */
namespace Data
{
	public enum MessageType
	{
		System      = 0,
		GirlIdle    = 1,
		GirlFact    = 2,
		GirlPhoto   = 3
	}

	public enum CurrencyType
	{
		Soft = 0,
		Hard = 1,
		Ads = 2
	}

	/// <summary>
	/// Currency numbers differ between enums: CurrencyType has Soft = 0, here HardCurrency = 0, and
	/// VideoRewardType has SoftCurrency = 1, so the raw numbers do not match across them.
	/// </summary>
	public enum DailyRewardType
	{
		HardCurrency	= 0,
		SoftCurrency	= 1,
		Item			= 2,
		Girl			= 3		
	}

	public enum DailyRewardState
	{
		Locked			= 0,
		ReadyForClaim	= 1,
		Claimed			= 2
	}

	public enum GirlState
	{
		Locked			= 0,
		Avaliable		= 1,
		NotAvaliable	= 2,
		Tired       	= 3,
		Hidden			= 4
	}

	public enum ItemType
	{
		None				= 0,
		Collectable			= 1,
		SoftCurrency		= 2,
		HardCurrency		= 3,
		PowerUp				= 4,
		Outfit				= 5,
		Girl				= 6
	}
	
	/// <summary>
	/// Red through Heart use 1 to 5, the same numbers as GemColor; GemColor then adds All = 6,
	/// where this enum goes on with power-up and special gems.
	/// </summary>
	public enum GemType
	{
		None					= 0,
		Red						= 1,
		Green					= 2,
		Blue					= 3,
		Purple					= 4,
		Heart					= 5,
		AdditionalTurn			= 6,
		RemoveTurn				= 7,
		RemoveColumn			= 8,
		RemoveCross				= 9,
		RemoveBlock				= 10,
		PowerUp250Points		= 11,
		PowerUp500Points		= 12,
		PowerUp750Points		= 13,
		Deplicated              = 14,
		PowerUpRainbowGem       = 15,
		AdsPowerUp              = 16
	}

	/// <summary>
	/// Members are distinct bits and None is 0, so a set combines with OR and is tested with AND:
	/// PowerUp250Points | RainbowGem = 33, and 33 &amp; PowerUp500Points = 0.
	/// </summary>
	[System.FlagsAttribute]    
	public enum PowerUpType
	{
		None				= 0,
		PowerUp250Points	= 1,
		PowerUp500Points	= 2,
		PowerUp750Points	= 4,
		DisableUnfavoriteGem= 8,
		Compliment          = 16,
		RainbowGem          = 32,
        AdsPowerUp          = 64
    }

    public enum PowerUpUsageType
    {
        None = 0,
        All = 1,
        Date = 2,
        SuperDate = 3
    }
    
    public enum GemColor
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Heart = 5,
        All = 6
    }
	
	public enum DayTimeType
	{
		Morning		= 0,		
		Day			= 1,
		Evening		= 2,
		Night		= 3
	}

	public enum SoundType
	{
		SFX			= 0,
		Music		= 1,
		Ambient		= 2
	}
	
	/// <summary>
	/// Unnumbered: Single = 0, Loop = 1, Stretch = 2.
	/// </summary>
	public enum SoundPlaymode
	{
		Single,
		Loop,
		Stretch
	}
	
	/// <summary>
	/// Unnumbered, so EmotionDatabase is 6; adding a member before it changes that.
	/// </summary>
	public enum ResourceType
	{
		Gameobject,
		Sprite,
		Text,
		Sound,
		Material,
		ResourceDatabase,
		EmotionDatabase
	}
	
	public enum GiftModifierType
	{
		None,
		Date,
		Talk
	}
	
	/// <summary>
	/// Unnumbered: None = 0, Red to Purple are 1 to 4 as in GemColor, and Moves is 8.
	/// </summary>
	public enum UserSkillType
	{
		None,
		Red,
		Green,
		Blue,
		Purple,
		Passion,
		Flirt,
		Orgasm,
		Moves
	}
    
    public enum VideoRewardType
    {
        None            = 0,
        SoftCurrency    = 1,
        HardCurrency    = 2,
        Energy          = 3
    }
    
    public enum VideoRewardGroup
    {
        MainMenuReward  = 0,
        EnergyReward    = 1
    }

    /// <summary>
    /// Unnumbered, running from Item = 0 to Animation = 4.
    /// </summary>
    public enum GatchaRewardType
    {
        Item,
        Girl,
        Photo,
        Outfit,
        Animation
    }
    
    public enum ShopPackType
    {
        StarterPack = 0,
        HardCurrency = 1,
        SoftCurrency = 2
    }

    public enum StockType
    {
        None = 0,
        X2 = 1,
        Discount50 = 2,
        Popular = 3
    }

    /// <summary>
    /// Unnumbered: None = 0, Discount = 1, Multiple = 2, unlike PromoType, whose Discount is 0.
    /// </summary>
    public enum ShopPackPromoType
    {
        None,
        Discount,
        Multiple
    }

    public enum PromoType
    {
        Discount = 0,
        HardCost = 1,
        Multiplier = 2,
        NewPack = 3
    }
    
    /// <summary>
    /// Beach to Mall take 0 to 5 while None is 99, so default(ZoneType), which is 0, is Beach, not
    /// None.
    /// </summary>
    public enum ZoneType
    {
        Beach		= 0,        
        NightClub	= 1,
        Square      = 2,
        Airport     = 3,
        Hotel       = 4,
        Mall        = 5,
        None        = 99
    }

    public enum ZoneOpenConditionType
    {
        DateGirl = 0,
        ReachDay = 1,
        Items = 2
    }
    
    public enum QuestCompleteState
    {
        None    = 0,
        InProgress = 1,
        Complete = 2,
        CompleteAndTakeReward = 3       
    }

    /// <summary>
    /// Numbers run from None = 0 to CollectItem = 35 with no gaps.
    /// </summary>
    public enum QuestGoalType {
        None    					    = 0,
        SpendHardCurrency               = 1,
        Date                            = 2,
        SuperDate                       = 3,
        OpenFact                        = 4,
        SpendItems                      = 5,
        BuyGirlGift					    = 6,
        OpenIvyAndNightClub			    = 7,
        
        ResizeGallery				    = 8,
        
        UpgradeUserSkill                = 9,
        UpgradeGirlSkill                = 10,
        FullUpgradeGirlSkill            = 11,

        RechargeEnergy          	    = 12,
        BuyExtraMoves			        = 13,
        SpendSoftCurrency               = 14,
        Dialog                          = 15,
        UsePowerUp                      = 16,
        CompleteAllDailyQuests          = 17,
        UseFirstPowerUp                 = 18,
        UseSecondPowerUp                = 19,
        UseThirdPowerUp                 = 20,
        SpendEnergy                     = 21,
        ActivateFirstSuperGem           = 22,
        ActivateSecondSuperGem          = 23,
        ActivateThirdSuperGem           = 24,
        GetZoneRevenue                  = 25,
        WatchVideo                      = 26,
        GetItemFromDate                 = 27,
        OpenPhoto                       = 28,
        UnlockHotel                     = 29,
        UnlockNighClub                  = 30,
        UnlockBeach                     = 31,
        CompleteAllQuests               = 32,
        DateFarm                        = 33,
        SuperDateFarm                   = 34,
        CollectItem                     = 35
    }
    
    /// <summary>
    /// Numbers skip 13, and CompleteAllQuests sits apart at 99.
    /// </summary>
    public enum QuestGroup
    {
        None = 0,
        SpendHardCurrency = 1,
        Date = 2,
        Dialog = 3,
        Other = 4,
        Items = 5,
        Gifts = 6,
        Daily = 7,
        SuperDate = 8,
        Fact = 9,
        OpenPhoto = 10,
        UnlockZone = 11,
        GirlUpgrade = 12,
        UpgradeUserSkill = 14,
        EventHalloween = 15,
        EventCasanova = 16,
        EventLovelace = 17,
        EventDonjuan = 18,

        CompleteAllQuests = 99
    }
    
	/// <summary>
	/// Only Normal is numbered; Daily and Event follow as 1 and 2.
	/// </summary>
	public enum QuestType
	{
		Normal = 0,
		Daily,
		Event
	}
    
    public enum QuestRewardType {
        None       = 0,
        SoftCurrency = 1,
        HardCurrency = 2,
        Item  = 3,
        Girl = 4,
        Photo = 5,
        Secret = 6,
    }
    
    /// <summary>
    /// For each member, 1 &lt;&lt; value gives the EmotionOutfits bit at the same position, e.g.
    /// EventLovelace 4 gives 16 and Gatcha3 7 gives 128.
    /// </summary>
    public enum OutfitType
    {
        Standart    = 0,
        Party       = 1,
        Beach       = 2,
        //Event
        EventHalloween = 3,
        EventLovelace = 4,
        //Gatcha
        Gatcha1 = 5,
        Gatcha2 = 6,
        Gatcha3 = 7
    }

    public enum AffectionType
    {
        None = 0,
        Facts = 1,
        Gifts = 2,
        Personality = 3,
        SuperDate = 4
    }
    
    /// <summary>
    /// Starts at 1, so default(AffectionCompleteState), which is 0, is no named member.
    /// </summary>
    public enum AffectionCompleteState
    {
        InProgress = 1,
        Complete = 2,
        RewardTaken = 3
    }
}

/*
 * Enumerations for emotion playback (state, kind, target feature, end frame, duration) and two
 * bit-flag sets, zones and outfits, whose members combine with bitwise OR.
 */
namespace Animations
{
	public enum EmotionState
	{
	    Stopped     = 0,
	    Stopping    = 1,
	    Playing     = 2
	}

	public enum EmotionType
	{
		Neutral         = 0,
		Positive        = 1,
		Negative        = 2,
		Talking         = 3
	}

	public enum EmotionTargetType
	{
		Eye = 0,
		Mouth = 1,
		Eyebrows = 2
	}

	public enum EmotionEndFrame
	{
		FirstFrame      = 0,
		LastFrame       = 1
	}

	public enum EmotionDuration
	{
		Onse            = 0,
		Loop            = 1,
		StayFirstFrame  = 2,
		StayLastFrame   = 3
	}
	
	[System.FlagsAttribute]
	public enum EmotionZones
	{
		Beach = 1,
		NightClub = 2,
		Square = 4,
		Airport = 8
	}

	[System.FlagsAttribute]
	public enum EmotionOutfits
	{
		Standart = 1,
		Party = 2,
		Beach = 4,
		EventHelloween = 8,
		EventLovelace = 16,
		Gacha_1 = 32,
		Gacha_2 = 64,
		Gacha_3 = 128
	}
}

/*
 * Match-three enumerations for field touch mode, idle gem animations, gem state, six gem locations
 * listed clockwise from Top, and game modes.
 */
using UnityEngine;

namespace Game.Match3
{
	public enum TouchFieldMode
	{
		NotTouching			= 0,
		Touching			= 1,
		DestroyingGems			= 2
	}

	public enum IdleAnimationType
	{
		FastRotation,
		FastResize,
		Jump,
		FastJump
	}

	public enum GemState
	{
		None = 0,
		Touchable = 1,
		Untouchable =  2,
		Touched = 3
	}

	public enum GemLocation
	{
		Top,
		RightTop,
		RightBot,
		Bot,
		LeftBot,
		LeftTop
	}

    public enum MatchGameMode {
        Game,
        SuperGame,
        FirstGame,
        Tutorial
    }
}

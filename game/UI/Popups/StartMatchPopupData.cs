/*
 * Payload for the start-match popup: the match mode, and whether the close controls are shown.
 */
using Game.Match3;

namespace UI.Popups
{
    public class StartMatchPopupData
    {
        public MatchGameMode mode;

        public bool isClosable;

        public StartMatchPopupData(MatchGameMode mode, bool isClosable = true)
        {
            this.mode = mode;
            this.isClosable = isClosable;
        }
    }
}

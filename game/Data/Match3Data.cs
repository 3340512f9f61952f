/*
 * Holds the live state of a match-3 round: turns left and maximum, score against the goal, passion
 * level with its previous value and progress, interactability, game mode and bought-turns power.
 * Every property setter stores the value and then raises OnMatch3DataChanged. Listeners therefore
 * learn of any property change, but not which property changed, and must re-read what they need.
 */
using Game.Match3;
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class Match3Data
    {
        /// <summary>
        /// Parameterless, and raised on every property assignment, including one that sets the same
        /// value.
        /// </summary>
        public event Action OnMatch3DataChanged;

        private int turnsLeft = 0;
        public int TurnsLeft
        {
            get
            {
                return turnsLeft;
            }
            set
            {
                // The field is assigned before the event is raised, so handlers that read
                // TurnsLeft see the new value.
                turnsLeft = value;

                // The null check skips raising when nothing is subscribed; invoking a null event
                // would throw NullReferenceException.
                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private int maxTurns = 0;
        public int MaxTurns
        {
            get
            {
                return maxTurns;
            }
            set
            {
                maxTurns = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private int score = 0;
        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private int goalScore = 0;
        public int GoalScore
        {
            get
            {
                return goalScore;
            }
            set
            {
                goalScore = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        /// <summary>
        /// PassionLevel is a reference type, so changing fields of the assigned object raises no
        /// event; only assigning a new reference does.
        /// </summary>
        private PassionLevel passionLevel;
        public PassionLevel PassionLevel
        {
            get
            {
                return passionLevel;
            }
            set
            {
                passionLevel = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        /// <summary>
        /// Stored separately: the PassionLevel setter does not update it, so callers set it
        /// themselves.
        /// </summary>
        private PassionLevel previousPassionLevel;
        public PassionLevel PreviousPassionLevel
        {
            get
            {
                return previousPassionLevel;
            }
            set
            {
                previousPassionLevel = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private int passionLevelProgress = 0;
        public int PassionLevelProgress
        {
            get
            {
                return passionLevelProgress;
            }
            set
            {
                passionLevelProgress = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private bool interactable;
        public bool Interactable
        {
            get
            {
                return interactable;
            }
            set
            {
                interactable = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        private MatchGameMode gameMode;
        public MatchGameMode GameMode
        {
            get
            {
                return gameMode;
            }
            set
            {
                gameMode = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }

        /// <summary>
        /// Starts empty; as a plain collection, adding or removing gems here raises no event.
        /// </summary>
        public List<Gem> Gems = new List<Gem>();

        /// <summary>
        /// Keyed by PowerUpType, so it holds at most one PowerUp per type; changes to it raise no
        /// event.
        /// </summary>
        public Dictionary<PowerUpType, PowerUp> PowerUps = new Dictionary<PowerUpType, PowerUp>();

        private int buyTurnsPower;
        public int BuyTurnsPower
        {
            get
            {
                return buyTurnsPower;
            }
            set
            {
                buyTurnsPower = value;

                if (OnMatch3DataChanged != null)
                    OnMatch3DataChanged();
            }
        }
    }
}

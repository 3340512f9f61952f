using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class Match3StaticData
    {
        public int MaxTurns;

        public int DefaultPassionLevelLimit;

        public List<PassionLevel> PassionLevels;
    }
    
    [Serializable]
    public class DateData
    {
        /// <summary>
        /// Уровень. Выбирается в зависимости от скоринга игрока
        /// </summary>
        public int Level;

        /// <summary>
        /// Цель. 
        /// </summary>
        public int GoalScore;
    }
    
    [Serializable]
    public class PassionLevel
    {
        /// <summary>
        /// Уровень
        /// </summary>
        public int Level;

        /// <summary>
        /// На какое количество очков увеличить лимит
        /// </summary>
        public int ToNextLevel;

        /// <summary>
        /// Множитель
        /// </summary>
        public float Multiplyer;
    }
}

using System;

namespace Data
{
    [Serializable]
    public class ConstsData
    {
        public float GirlArrivalChance;

        /// <summary>
        /// Максимальное значение энергии
        /// </summary>
        public int MaxEnergyCount;

        /// <summary>
        /// Максимальное зачение усталости
        /// </summary>
        public int MaxGirlFatigue;

        public int EnergyRefillCost;

        public int PhotoGalleryResizeCost;

        /// <summary>
        /// На сколько увеличивается фотогалерея
        /// </summary>
        public int PhotoGalleryResizeValue = 9;
        public float SuccessfullDateModifier;
        public float SuccessfullSuperDateLevelModifier;

        
        public int ExtraMovesCost = 9;

        public int SuperDateItemUnlock = 9;
        
        /// <summary>
        /// Default cost used when the table does not set one.
        /// </summary>
        public int UnlockZoneCost = 50;
    }
}

/*
 * Runtime state of one zone: availability, a profit timer, its static info and a list of open
 * conditions, with three events. Availability changes raise OnZoneAvaliabilityChanged. Timer, info
 * and condition changes raise OnZoneDataChanged. OnZoneTimerForceChanged fires only through
 * InvokeTimerForceChanged.
 */
using Game;
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class ZoneData
    {
        public event Action OnZoneDataChanged;
        public event Action OnZoneAvaliabilityChanged;

        public event Action OnZoneTimerForceChanged;

        /// <summary>
        /// Lets outside code raise the timer event, since C# allows an event to be raised only
        /// inside its declaring class.
        /// </summary>
        public void InvokeTimerForceChanged()
        {
            if (OnZoneTimerForceChanged != null)
                OnZoneTimerForceChanged();
        }

        private bool isAvaliable;
        public bool IsAvaliable
        {
            get
            {
                return isAvaliable;
            }
            set
            {
                isAvaliable = value;

                if (OnZoneAvaliabilityChanged != null)
                    OnZoneAvaliabilityChanged();
            }
        }

        private float profitTimer;
        /// <summary>
        /// Raises OnZoneDataChanged on every assignment, so a timer updated every frame notifies
        /// its listeners every frame.
        /// </summary>
        public float ProfitTimer
        {
            get
            {
                return profitTimer;
            }
            set
            {
                profitTimer = value;

                if (OnZoneDataChanged != null)
                    OnZoneDataChanged();
            }
        }

        private ZoneStaticData zoneInfo;
        public ZoneStaticData ZoneInfo
        {
            get
            {
                return zoneInfo;
            }
            set
            {
                zoneInfo = value;

                if (OnZoneDataChanged != null)
                    OnZoneDataChanged();
            }
        }

        public List<ZoneOpenCondition> Conditions;

        /// <summary>
        /// Appends without checking for duplicates, then notifies listeners. It throws
        /// NullReferenceException if Conditions is null, because this class gives the list no
        /// initializer.
        /// </summary>
        public void SetZoneOpenCondition(ZoneOpenCondition condition)
        {
            Conditions.Add(condition);

            if (OnZoneDataChanged != null)
                OnZoneDataChanged();
        }
    }
}

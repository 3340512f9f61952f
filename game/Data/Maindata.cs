/*
 * Exposes the player profile in StaticData.Data.Profile as properties that read and write straight
 * through to it, and raises OnMainDataChanged after every assignment so subscribers can refresh.
 * The zone, girl and power-up selections are kept in fields of this object, not in the profile.
 * Setting energy also plays a sound and shows an income tooltip for the difference before storing
 * the value. InvokeDataChanged raises the same event without changing any value.
 */
using Core;
using System;
using Server;
using Sound;
using UI.Tooltip;

namespace Data
{
    [Serializable]
    public class Maindata
    {
        /// <summary>
        /// Raised with no arguments after any setter runs, even when the new value equals the old
        /// one, so handlers must re-read the properties they care about.
        /// </summary>
        public event Action OnMainDataChanged;

        public void InvokeDataChanged()
        {
            OnMainDataChanged?.Invoke();
        }

        public int EnergyCount
        {
            get
            {
                return StaticData.Data.Profile.CurrentEnergy;
            }
            set
            {
                // The sound and tooltip appear only on a real change; the store and the event
                // below run either way.
                if (StaticData.Data.Profile.CurrentEnergy != value)
                {
                    // A decrease plays use_power and an increase plays add_power, so going from 10
                    // to 7 plays use_power.
                    if (StaticData.Data.Profile.CurrentEnergy > value)
                    {
                        SoundManager.Instance.PlaySound("use_power");
                    }
                    else if (StaticData.Data.Profile.CurrentEnergy < value)
                    {
                        SoundManager.Instance.PlaySound("add_power");
                    }
                    // The tooltip text is the signed delta taken before the store: 10 to 7 shows
                    // -3, and 7 to 10 shows 3.
                    TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, (value - StaticData.Data.Profile.CurrentEnergy).ToString(), (UnityEngine.Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("energy_icon").GetResource());
                }
                StaticData.Data.Profile.CurrentEnergy = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public string Nickname
        {
            get
            {
                return StaticData.Data.Profile.Nickname;
            }
            set
            {
                StaticData.Data.Profile.Nickname = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public int SoftCurrency
        {
            get
            {
                return StaticData.Data.Profile.SoftCurrency;
            }
            set
            {
                StaticData.Data.Profile.SoftCurrency = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public int HardCurrency
        {
            get
            {
                return StaticData.Data.Profile.HardCurrency;
            }
            set
            {
                StaticData.Data.Profile.HardCurrency = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public int Day
        {
            get
            {
                return StaticData.Data.Profile.Day;
            }
            set
            {
                StaticData.Data.Profile.Day = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public DayTimeType DayTime
        {
            get
            {
                return StaticData.Data.Profile.TimeOfDay;
            }
            set
            {
                StaticData.Data.Profile.TimeOfDay = value;
                OnMainDataChanged?.Invoke();
            }
        }

        /// <summary>
        /// Held only in this instance and never written to the profile, as are the girl and
        /// power-up selections below.
        /// </summary>
        private ZoneData selectedZone;
        public ZoneData SelectedZone
        {
            get
            {
                return selectedZone;
            }
            set
            {
                selectedZone = value;
                OnMainDataChanged?.Invoke();
            }
        }

        private GirlStaticData selectedGirl;
        public GirlStaticData SelectedGirl
        {
            get
            {
                return selectedGirl;
            }
            set
            {
                selectedGirl = value;
                OnMainDataChanged?.Invoke();
            }
        }

        private PowerUpType selectedPowerUp;
        public PowerUpType SelectedPowerUp
        {
            get
            {
                return selectedPowerUp;
            }
            set
            {
                selectedPowerUp = value;
                OnMainDataChanged?.Invoke();
            }
        }

        public int PhotoMaxCount
        {
            get
            {
                return StaticData.Data.Profile.PhotoMaxCount;
            }
            set
            {
                StaticData.Data.Profile.PhotoMaxCount = value;
                OnMainDataChanged?.Invoke();
            }
        }
    }
}

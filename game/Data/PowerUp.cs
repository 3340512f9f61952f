/*
 * A match-3 power-up's type, its cooldown length, its current cooldown and an active flag.
 */
using System;

namespace Data
{
    [Serializable]
    public class PowerUp
    {
        public PowerUpType Type;
        public int Cooldown;
        public int CurrentCooldown;
        public bool IsActive;
    }
}

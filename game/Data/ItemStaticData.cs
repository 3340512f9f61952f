/*
 * Static definition of an item: title key, id, type, power-up kind and usage, icon id, count, and
 * a cost in a given currency.
 */
using Core;
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ItemStaticData
    {
        public string TitleKey;
        public int Id;
        public ItemType Type;
        public PowerUpType PowerUpType;
        public string IconResourceId;
        public int Count;
        public CurrencyType CostCurrencyType;
        public int Cost;
        public PowerUpUsageType PowerUpUsage;
    }
}

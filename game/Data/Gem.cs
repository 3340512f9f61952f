/*
 * Describes one kind of match-3 gem: its type, color, base value, weight, icon id and localization
 * keys. It also has a lookup that turns the gem color into a display color, and a copy method that
 * duplicates the gem field by field.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class Gem
    {
        public string TitleLocalizationKey;
        public bool IsInteractable;
        public GemType Type;
        public GemColor Color;
        public string DescriptionLocalizationKey;
        public int BaseValue;
        public string IconResourceId;
        public int Weight;

        /// <summary>
        /// Maps the gem color to a Unity color. All, None and any unlisted value give white, and
        /// Heart shows as yellow.
        /// </summary>
        public UnityEngine.Color GetColor()
        {
            switch (Color)
            {
                case GemColor.All:
                    return UnityEngine.Color.white;
                case GemColor.Blue:
                    return UnityEngine.Color.blue;
                case GemColor.Green:
                    return UnityEngine.Color.green;
                case GemColor.Heart:
                    return UnityEngine.Color.yellow;
                case GemColor.None:
                    return UnityEngine.Color.white;
                case GemColor.Purple:
                    return UnityEngine.Color.magenta;
                case GemColor.Red:
                    return UnityEngine.Color.red;
                default:
                    return UnityEngine.Color.white;
            }
        }

        /// <summary>
        /// Returns a new Gem with every field copied. Strings are immutable, so changing a field on
        /// the copy never affects the original.
        /// </summary>
        public Gem Copy()
        {
            return new Gem()
            {
                BaseValue = BaseValue,
                Color = Color,
                DescriptionLocalizationKey = DescriptionLocalizationKey,
                IconResourceId = IconResourceId,
                IsInteractable = IsInteractable,
                TitleLocalizationKey = TitleLocalizationKey,
                Type = Type,
                Weight = Weight
            };
        }
    }
}

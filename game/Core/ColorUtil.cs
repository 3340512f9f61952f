using System.Globalization;
using UnityEngine;

namespace Core
{
    public static class ColorUtil
    {
        /// <summary>
        /// The colour written as "#RRGGBB" or "#RRGGBBAA" (the '#' is optional); `color` is returned
        /// unchanged when the text is no such colour.
        /// </summary>
        public static Color FromHex(this Color color, string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return color;
            }

            hex = hex.TrimStart('#');
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                Debug.LogErrorFormat("Can't parse color {0}", hex);
                return color;
            }

            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }

            return new Color(
                ((value >> 24) & 0xFF) / 255f,
                ((value >> 16) & 0xFF) / 255f,
                ((value >> 8) & 0xFF) / 255f,
                (value & 0xFF) / 255f);
        }
    }
}

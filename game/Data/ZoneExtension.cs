using System.Collections.Generic;
using System.Linq;
using Data.Localization;

namespace Data
{
    public static class ZoneExtension
    {
        /// <summary>
        /// The zones' titles in the player's language, one a line, for a tooltip that says where
        /// an item drops; an empty string for no zones.
        /// </summary>
        public static string GetStringForTooltip(this List<ZoneStaticData> zones)
        {
            if (zones == null || zones.Count == 0)
            {
                return string.Empty;
            }

            return string.Join("\n", zones.Where(zone => zone != null).Select(zone => Locale.Get(zone.TitleKey)));
        }
    }
}

/*
 * Maps a tooltip id to the localization id of its description.
 */
using System;

namespace Data
{
    [Serializable]
    public class TooltipData
    {
        public string Id;
        public string DescriptionLocalizationId;
    }
}

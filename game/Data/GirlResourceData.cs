/*
 * Serializable bundle of resource entries for one girl, named by Name: an icon, a match sprite,
 * and lists of prefabs, emotions, gifts and photos.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    [Serializable]
    public class GirlResourceData
    {
        public string Name;

        public BaseResourceData Icon;

        public BaseResourceData MatchSprite;

        public List<BaseResourceData> Prefabs;

        public List<BaseResourceData> Emotions;

        public List<BaseResourceData> Gifts;

        public List<BaseResourceData> Photos;
    }
}

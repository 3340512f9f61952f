/*
 * Pairs an item's static definition (Info) with a separate Count.
 */
using System;

namespace Data
{
    [Serializable]
    public class Item
    {
        public ItemStaticData Info;
        public int Count;
    }
}

/*
 * Groups the runtime state containers: match-3 state, main data, server data, per-zone data, items
 * and photos keyed by integer id, and a message list.
 */
using System.Collections.Generic;

namespace Data
{
    public class DynamicData
    {
        public ServerData ServerData;
        public Match3Data Match3Data;
        public Maindata MainData;
        public Dictionary<ZoneType, ZoneData> ZonesData;
        public Dictionary<int, Item> Items;
        public List<MessageStaticData> Messages;
        public Dictionary<int, PhotoStaticData> Photos;

        /// <summary>
        /// Creates all seven containers empty, so callers can read or add to them without null
        /// checks right after construction.
        /// </summary>
        public DynamicData()
        {
            Match3Data = new Match3Data();
            
            MainData = new Maindata();

            ZonesData = new Dictionary<ZoneType, ZoneData>();

            Items = new Dictionary<int, Item>();

            ServerData = new ServerData();

            Messages = new List<MessageStaticData>();

            Photos = new Dictionary<int, PhotoStaticData>();
        }
    }
}

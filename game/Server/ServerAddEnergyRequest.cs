/*
 * Request body for adding energy: the outer request holds an item, the item holds a data object,
 * and data carries the amount in value.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerAddEnergyRequest : ServerBaseRequest
    {
        public ServerAddEnergyRequestItem item;
    }

    [Serializable]
    public class ServerAddEnergyRequestItem : ServerActionBaseRequest
    {
        public ServerAddEnergyRequestData data;
    }

    [Serializable]
    public class ServerAddEnergyRequestData
    {
        public int value;
    }
}

/*
 * Request refilling one girl's energy; data carries only girl_id, wrapped in item like the other
 * parameterized requests.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerRefillGirlEnergyRequest : ServerBaseRequest
    {
        public ServerRefillGirlEnergyRequestItem item;
    }

    [Serializable]
    public class ServerRefillGirlEnergyRequestItem : ServerActionBaseRequest
    {
        public ServerRefillGirlEnergyRequestData data;
    }

    [Serializable]
    public class ServerRefillGirlEnergyRequestData
    {
        public int girl_id;
    }
}

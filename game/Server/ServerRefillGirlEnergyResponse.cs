/*
 * Response to a girl energy refill; item uses the empty ServerAddEnergyResponseItem type, so no
 * fields are read from it.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerRefillGirlEnergyResponse : ServerBaseResponse
    {
        public ServerAddEnergyResponseItem item;
    }

    [Serializable]
    public class ServerRefillGirlEnergyResponseItem
    {
        
    }
}

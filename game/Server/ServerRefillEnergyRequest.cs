/*
 * Refill request with no parameters; its item is a ServerActionVoidRequestItem.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerRefillEnergyRequest : ServerBaseRequest
    {
        public ServerActionVoidRequestItem item;
    }
}

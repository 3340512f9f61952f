/*
 * Request to buy extra turns, nested as request, item, then data; power is the only parameter
 * sent.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerBuyExtraTurnsRequest : ServerBaseRequest
    {
        public ServerBuyExtraTurnsRequestItem item;
    }

    [Serializable]
    public class ServerBuyExtraTurnsRequestItem : ServerActionBaseRequest
    {
        public ServerBuyExtraTurnsRequestData data;
    }

    [Serializable]
    public class ServerBuyExtraTurnsRequestData
    {
        public int power;
    }
}

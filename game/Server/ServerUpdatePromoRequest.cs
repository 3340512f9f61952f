/*
 * Request updating promo state: data holds current_promo_id and a hide flag, which is false unless
 * set, nested under item.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpdatePromoRequest : ServerBaseRequest
    {
        public ServerUpdatePromoRequestItem item;
    }

    [Serializable]
    public class ServerUpdatePromoRequestItem : ServerActionBaseRequest
    {
        public ServerUpdatePromoRequestData data;
    }

    [Serializable]
    public class ServerUpdatePromoRequestData
    {
        public int current_promo_id;
        public bool hide;
    }
}

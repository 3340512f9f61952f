/*
 * Request buying an item: data holds item_id and count, both ints that default to zero, wrapped in
 * item as in the other requests.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerPurchaseItemRequest : ServerBaseRequest
    {
        public ServerPurchaseItemRequestItem item;
    }

    [Serializable]
    public class ServerPurchaseItemRequestItem : ServerActionBaseRequest
    {
        public ServerPurchaseItemRequestData data;
    }

    [Serializable]
    public class ServerPurchaseItemRequestData
    {
        public int item_id;
        public int count;
    }
}

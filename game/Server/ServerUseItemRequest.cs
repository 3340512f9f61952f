/*
 * Request using an item: data holds item_id and count, the same pair the purchase request sends.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerUseItemRequest : ServerBaseRequest
    {
        public ServerUseItemRequestItem item;
    }

    [Serializable]
    public class ServerUseItemRequestItem : ServerActionBaseRequest
    {
        public ServerUseItemRequestData data;
    }

    [Serializable]
    public class ServerUseItemRequestData
    {
        public int item_id;
        public int count;
    }
}

/*
 * Request saving a girl's outfit choice: data pairs girl_id with an item_id, nested under item
 * like the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerSaveOutfitRequest : ServerBaseRequest
    {
        public ServerSaveOutfitRequestItem item;
    }

    [Serializable]
    public class ServerSaveOutfitRequestItem : ServerActionBaseRequest
    {
        public ServerSaveOutfitRequestData data;
    }

    [Serializable]
    public class ServerSaveOutfitRequestData
    {
        public int girl_id;
        public int item_id;
    }
}

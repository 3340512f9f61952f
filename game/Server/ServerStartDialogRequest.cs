/*
 * Request starting a dialog with one girl; data carries girl_id, nested inside item as in the
 * other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerStartDialogRequest : ServerBaseRequest
    {
        public ServerStartDialogRequestItem item;
    }

    [Serializable]
    public class ServerStartDialogRequestItem : ServerActionBaseRequest
    {
        public ServerStartDialogRequestData data;
    }

    [Serializable]
    public class ServerStartDialogRequestData
    {
        public int girl_id;
    }
}

/*
 * Request marking a girl's opening dialog as complete; data carries only girl_id, nested under
 * item as in the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerCompleteGirlStartDialogRequest : ServerBaseRequest
    {
        public ServerCompleteGirlStartDialogRequestItem item;
    }

    [Serializable]
    public class ServerCompleteGirlStartDialogRequestItem : ServerActionBaseRequest
    {
        public ServerCompleteGirlStartDialogRequestData data;
    }

    [Serializable]
    public class ServerCompleteGirlStartDialogRequestData
    {
        public int girl_id;
    }
}

/*
 * Request reporting a finished dialog: data names the girl_id and whether the answer was correct,
 * wrapped in item like the other requests.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerCompleteDialogRequest : ServerBaseRequest
    {
        public ServerCompleteDialogRequestItem item;
    }

    [Serializable]
    public class ServerCompleteDialogRequestItem : ServerActionBaseRequest
    {
        public ServerCompleteDialogRequestData data;
    }

    [Serializable]
    public class ServerCompleteDialogRequestData
    {
        public int girl_id;
        public bool is_correct;

    }
}

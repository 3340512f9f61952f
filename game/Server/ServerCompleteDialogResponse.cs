/*
 * Response to a finished dialog; item reports a soft amount as an integer.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerCompleteDialogResponse : ServerBaseResponse
    {
        public ServerCompleteDialogResponseItem item;
    }

    public class ServerCompleteDialogResponseItem
    {
        public int soft;
    }
}

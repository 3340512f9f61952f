/*
 * Response to a completed game: item holds a list of reward items with counts, a soft amount, and
 * lists of message and photo ids. Soft is a float here, while the dialog response uses an int.
 * Each list is null, not empty, when the response omits it.
 */
using System;
using System.Collections.Generic;
namespace Server
{
    [Serializable]
    public class ServerCompleteGameResponse : ServerBaseResponse
    {
        public ServerCompleteGameResponseItem item;
    }

    public class ServerCompleteGameResponseItem
    {
        public List<ServerCompleteGameResponseReward> items;
        public float soft;
        public List<ServerCompleteGameResponseMessage> messages;
        public List<ServerCompleteGameResponsePhoto> photos;
    }

    public class ServerCompleteGameResponseMessage
    {
        public int message_id;
    }

    public class ServerCompleteGameResponsePhoto
    {
        public int photo_id;
    }

    public class ServerCompleteGameResponseReward
    {
        public int item_id;
        public int count;
    }
}

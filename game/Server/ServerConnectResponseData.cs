/*
 * Data returned on connect: a key string, a new-user flag, player_id and ab_group_id.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerConnectResponseData
    {
        public string key;
        public bool is_new_user;
        public int player_id;
        public int ab_group_id;
    }
}

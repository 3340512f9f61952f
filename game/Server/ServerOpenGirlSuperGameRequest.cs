/*
 * Request opening a girl's super game: data carries girl_id, an item_id and an is_force flag,
 * which stays false unless the caller sets it.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerOpenGirlSuperGameRequest : ServerBaseRequest
    {
        public ServerOpenGirlSuperGameRequestItem item;
    }

    [Serializable]
    public class ServerOpenGirlSuperGameRequestItem : ServerActionBaseRequest
    {
        public ServerOpenGirlSuperGameRequestData data;
    }

    [Serializable]
    public class ServerOpenGirlSuperGameRequestData
    {
        public int girl_id;
        public int item_id;
        public bool is_force;
    }
}

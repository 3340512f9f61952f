/*
 * Request unlocking a girl's gift: data carries girl_id, gift_id and an is_owned flag, the same
 * three field names that the profile's gift records hold.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUnlockGirlGiftRequest : ServerBaseRequest
    {
        public ServerUnlockGirlGiftRequestItem item;
    }

    [Serializable]
    public class ServerUnlockGirlGiftRequestItem : ServerActionBaseRequest
    {
        public ServerUnlockGirlGiftRequestData data;
    }

    [Serializable]
    public class ServerUnlockGirlGiftRequestData
    {
        public int girl_id;
        public int gift_id;
        public bool is_owned;
    }
}

/*
 * Profile response: item holds the profile fields, and profile_version sits beside it.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerProfileResponse : ServerBaseResponse
    {
        public ServerProfileResponseData item;
        public string profile_version;
    }
}

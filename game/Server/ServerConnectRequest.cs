using System;
namespace Server
{
    /// <summary>
    /// Opens a session (/api/session/). It is sent without a token.
    /// </summary>
    [Serializable]
    public class ServerConnectRequest : ServerBaseRequest
    {
        public ServerConnectRequestGoogleData item;
    }

    /// <summary>
    /// The credentials of the session; google_id is the Google Play user id, which may be empty
    /// when the player is not signed in.
    /// </summary>
    [Serializable]
    public class ServerConnectRequestGoogleData
    {
        public string login;
        public string password;
        public string google_id;
    }
}

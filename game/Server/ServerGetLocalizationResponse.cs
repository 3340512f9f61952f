using System;
namespace Server
{
    [Serializable]
    public class ServerGetLocalizationResponse : ServerBaseResponse
    {
        public ServerGetLocalizationResponseItem item;
    }

    /// <summary>
    /// content is the localisation table as one JSON text, handed to the caller unparsed.
    /// </summary>
    [Serializable]
    public class ServerGetLocalizationResponseItem
    {
        public string content;
    }
}

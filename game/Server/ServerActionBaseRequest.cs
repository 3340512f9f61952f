using System;
namespace Server
{
    /// <summary>
    /// Base of the item of an /api/action/ request; type names the action, for example
    /// "start_game", and each subclass adds the data it carries.
    /// </summary>
    [Serializable]
    public class ServerActionBaseRequest
    {
        public string type;
    }
}

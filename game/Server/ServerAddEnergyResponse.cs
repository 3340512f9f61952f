/*
 * Response shape for adding energy; the item class is empty, so no item fields are read.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerAddEnergyResponse : ServerBaseResponse
    {
        public ServerAddEnergyResponseItem item;
    }

    [Serializable]
    public class ServerAddEnergyResponseItem
    {
     
    }
}

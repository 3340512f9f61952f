/*
 * Request updating the gallery size; size is a nullable int, so a caller can leave it null rather
 * than send zero.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpdateGallerySizeRequest : ServerBaseRequest
    {
        public ServerUpdateGallerySizeRequestItem item;
    }

    [Serializable]
    public class ServerUpdateGallerySizeRequestItem : ServerActionBaseRequest
    {
        public ServerUpdateGallerySizeRequestData data;
    }

    [Serializable]
    public class ServerUpdateGallerySizeRequestData
    {
        public int? size;
    }
}

/*
 * Request marking a photo as favourite; data holds only photo_id. The Phavorite spelling is part
 * of the type names and must be matched exactly.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerSetPhavoritePhotoRequest : ServerBaseRequest
    {
        public ServerSetPhavoritePhotoRequestItem item;
    }

    [Serializable]
    public class ServerSetPhavoritePhotoRequestItem : ServerActionBaseRequest
    {
        public ServerSetPhavoritePhotoRequestData data;
    }

    [Serializable]
    public class ServerSetPhavoritePhotoRequestData
    {
        public int photo_id;
    }
}

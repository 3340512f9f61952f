/*
 * Holds two request shapes: one completes a game, sending girl, zone, win and super-dating values,
 * and one adds extra currency for a win and an ad, sending only a count. Both follow the same
 * request, item, data nesting and share nothing beyond their base types.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerCompleteGameRequest : ServerBaseRequest
    {
        public ServerCompleteGameRequestItem item;
    }


    [Serializable]
    public class ServerAddAdditionalCurrencyForWinAndAdsRequest : ServerBaseRequest
    {
        public ServerAddAdditionalCurrencyForWinAndAdsRequestItem item;
    }

    [Serializable]
    public class ServerCompleteGameRequestItem : ServerActionBaseRequest
    {
        public ServerCompleteGameRequestData data;
    }

    [Serializable]
    public class ServerAddAdditionalCurrencyForWinAndAdsRequestItem : ServerActionBaseRequest
    {
        public ServerAddAdditionalCurrencyForWinAndAdsRequesData data;
    }

    [Serializable]
    public class ServerCompleteGameRequestData
    {
        public int girl_id;
        public int zone_id;
        public bool is_win;
        public bool is_super_dating;
    }

    [Serializable]
    public class ServerAddAdditionalCurrencyForWinAndAdsRequesData
    {
        public int count;
    }
}

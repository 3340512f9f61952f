using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Shop
{
    /// <summary>
    /// Receipt.
    /// Данный класс используется для парсинга ответов при успешных покупках (IAP)
    /// Предсозданные объекты могут не совпадать по формату с теми, что вы используете, 
    /// поэтому при мебходимости отредактируйте данный класс.
    /// </summary>
    [Serializable]
    public class Receipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    /// <summary>
    /// Payload.
    /// Данный класс используется для парсинга данных для верификации чека,
    /// он один единый для всех платформ.
	/// Предсозданные объекты могут не совпадать по формату с теми, что вы используете, 
    /// поэтому при мебходимости отредактируйте данный класс.
    /// </summary>
    [Serializable]
    public class Payload
    {
        public string json; //data
        public string signature;
    }

    /// <summary>
    /// Данный класс используется для парсинга данных Google Play для верификации чека,
	/// Предсозданные объекты могут не совпадать по формату с теми, что вы используете, 
    /// поэтому при мебходимости отредактируйте данный класс.
    /// </summary>
    [Serializable]
    public class PayloadJSON
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }
}

/*
 * Reads the tab-separated text asset "DataForValidation" from Resources, turns each row into a
 * TempValidationData record, then starts a coroutine over the records. Init must run first: it
 * creates the list, loads the file, parses it and starts the coroutine, in that order. Each row's
 * fourth column holds three nested layers of JSON text, ShopData then Payload then json, which are
 * decoded one after another. A failure at any layer leaves the deeper layers null, but the row is
 * still kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core;
using Newtonsoft.Json;
using Server;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// One row of the file. ParseData fills UserId, Date, PackageName and ShopData; Success is read
/// later but is not set there.
/// </summary>
public class TempValidationData
{
    public string UserId;
    public string Date;
    public AnalyticEventType Type;
    public string PackageName;
    public string parameters;
    public ShopData ShopData;
    public bool Success;
}

[Serializable]
public class ShopData
{
    public string Store;
    public string TransactionID;
    public string Payload;
    /// <summary>
    /// Filled by decoding the JSON text in Payload.
    /// </summary>
    public PayloadRealData PayloadRealData;
}

[Serializable]
public class PayloadRealData
{
    public string json;
    public string signature;
    /// <summary>
    /// Filled by decoding the JSON text in json.
    /// </summary>
    public ParsedJsonData data;
}

[Serializable]
public class ParsedJsonData
{
    public string orderId;
    public string packageName;
    public string productId;
    public string purchaseTime;
    public string purchaseState;
    public string purchaseToken;
}

public class TempPurchaseValidation : Singleton<TempPurchaseValidation>
{
    private TextAsset file;
    
    private List<TempValidationData> data;

    public void Init()
    {
        data = new List<TempValidationData>();
     
        LoadFile();
        ParseData();

        StartCoroutine(ValidateData());
    }

    private void LoadFile()
    {
        file = Resources.Load <TextAsset>("DataForValidation"); 
    }

    private void ParseData()
    {
        // Lines split on '\n' only, so a trailing '\r' stays on each line until CleanValue strips
        // it. Row 0 holds the headers, so parsing starts at row 1.
        string[] lines = file.text.Split('\n');
        string[] headers = lines[0].Split('\t');
        
        for (int i = 1; i < lines.Length; i++)
        {
            TempValidationData tempData = new TempValidationData();

            string[] strData = lines[i].Split('\t');

            for (int j = 0; j < strData.Length; j++)
            {
                strData[j] = CleanValue(strData[j]);
            }

            // Columns are read in the order user id, date, package name, then ShopData JSON.
            tempData.UserId = strData[0];
            tempData.Date = strData[1];
            tempData.PackageName = strData[2];

            try
            {
                tempData.ShopData = JsonConvert.DeserializeObject<ShopData>(strData[3]);

                if (tempData.ShopData != null)
                {
                    tempData.ShopData.PayloadRealData = JsonConvert.DeserializeObject<PayloadRealData>(tempData.ShopData.Payload);
                    
                    if (tempData.ShopData.PayloadRealData != null)
                        tempData.ShopData.PayloadRealData.data = JsonConvert.DeserializeObject<ParsedJsonData>(tempData.ShopData.PayloadRealData.json);
                }
            }
            catch (Exception e)
            {
                Debug.LogFormat("Exception when try to serialize ShopData={0}", strData[3]);
            }
            
            
            data.Add(tempData);
        }
    }

    /// <summary>
    /// Removes every tab, newline and carriage return anywhere in the value, not only at the ends,
    /// e.g. "abc\r" becomes "abc".
    /// </summary>
    private string CleanValue(string value)
    {
        string noHtmlString = Regex.Replace(value, @"[\t\n\r]", string.Empty);
        return noHtmlString;
    }

    private string CleanJson(string value)
    {
        string noHtmlString = Regex.Replace(value, @"\\", @"\");
        return noHtmlString;
    }

    IEnumerator ValidateData()
    {
        // Counts the records whose three JSON layers all parsed; this is the same filter the loop
        // below uses.
        var count = data.Count(x => x.ShopData != null && x.ShopData.PayloadRealData != null  && x.ShopData.PayloadRealData.data != null);
        int currentCount = 0;
        
        bool nextCheck = true;
        foreach (var tempData in data.Where(x => x.ShopData != null && x.ShopData.PayloadRealData != null && x.ShopData.PayloadRealData.data != null))
        {
            while (!nextCheck)
            {
                yield return new WaitForSeconds(0.2f);
            }

            nextCheck = false;
            
        }

        while (currentCount != count)
        {
            yield return new WaitForSeconds(1.0f);   
        }

        var allInvalid = data.Where(x => x.ShopData != null).ToList();
        var allValid = data.Where(x => x.Success).ToList();
        // Records are split by purchaseToken length at 30 characters: a 40-character token goes to
        // allAnonynouseValid and a 20-character one goes to anonynouseValid.
        var allAnonynouseValid = data.Where(x => x.ShopData != null && x.ShopData.PayloadRealData != null && x.ShopData.PayloadRealData.data != null &&
                                                 x.ShopData.PayloadRealData.data.purchaseToken.Length >= 30).ToList();
        
        var anonynouseValid = data.Where(x => x.ShopData != null && x.ShopData.PayloadRealData != null && x.ShopData.PayloadRealData.data != null &&
                                              x.ShopData.PayloadRealData.data.purchaseToken.Length < 30).ToList();
        // Collects distinct user ids, first from short-token records and then from records missing
        // ShopData, the payload or the parsed data. The Contains check keeps each id once, in the
        // order first seen.
        List<string> ids = new List<string>();
        foreach (TempValidationData d in anonynouseValid)
        {
            if (!ids.Contains(d.UserId))
                ids.Add(d.UserId);
        }
        foreach (TempValidationData d in data.Where(x => x.ShopData == null || 
                                                         (x.ShopData == null || x.ShopData.PayloadRealData == null) || 
                                                         (x.ShopData != null && x.ShopData.PayloadRealData != null && x.ShopData.PayloadRealData.data == null)).ToList())
        {
            if (!ids.Contains(d.UserId))
                ids.Add(d.UserId);
        }
    }
}

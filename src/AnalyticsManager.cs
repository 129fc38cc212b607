using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;



public class AnalyticsManager
{
    #region Public Methods

    /// <summary>
    /// Called upon game load to initialize Game Analytics
    /// </summary>
    public static void Init()
    {
        GameAnalytics.Initialize();
    }

  /// <summary>
  /// Sends custom Design Event string to Game Analytics
  /// </summary>
  /// <param name="_name">name of design event</param>
  public static void SendGameAnalyticEvent(string _name) {
    GameAnalytics.NewDesignEvent(_name);
  }

  /// <summary>
  /// Sends custom Design Event string to Game Analytics with value.
  /// </summary>
  /// <param name="_name">name of design event</param>
  /// <param name="_value">point in time of when design event occurred</param>
  public static void SendGameAnalyticEvent(string _name, float _value) {
    GameAnalytics.NewDesignEvent(_name, _value);
  }

  /// <summary>
  /// Sends custom Design Event string to Game Analytics with current session time
  /// </summary>
  /// <param name="_name">name of design event</param>
  public static void SendGameAnalyticEventWithSessionTime(string _name) {
    // Time.time is seconds since startup, so this sends whole minutes. For example, 150 s / 60 =
    // 2.5, which rounds to 2, because Mathf.Round returns the even number at .5.
    float roundedSessionTime = Mathf.Round(Time.time / 60f);

    GameAnalytics.NewDesignEvent(_name, roundedSessionTime);
  }

  /// <summary>
  /// Sends custom Design Event string ( with FTUE: pre-appended ) to Game Analytics with current session time
  /// </summary>
  /// <param name="_name">name of design event</param>
  public static void SendGameAnalyticEventWithSessionTimeFTUE(string _name) {
    // Same minute rounding as above. The name gets the "FTUE:" prefix, so "Intro" is sent as
    // "FTUE:Intro".
    float roundedSessionTime = Mathf.Round(Time.time / 60f);

    GameAnalytics.NewDesignEvent("FTUE:" + _name, roundedSessionTime);
  }


  /// <summary>
  /// Sends custom Progression Event string to Game Analytics
  /// </summary>
  /// <param name="_status">progression status</param>
  /// <param name="_levelType">level type string</param>
  public static void SendProgressionEvent(GAProgressionStatus _status, string _levelType, int _score) {
    GameAnalytics.NewProgressionEvent(_status, _levelType, _score);
  }

  /// <summary>
  /// Sends custom Business Event string to Game Analytics
  /// </summary>
  /// <param name="_product">unity IAP product</param>
  public static void SendBusinessEvent(Product _product) {
    // The localized price is scaled to hundredths before sending, so 0.99 is sent as 99.
    Decimal price = _product.metadata.localizedPrice;
    string currency = _product.metadata.isoCurrencyCode;
    string productID = _product.definition.id;

    // The receipt must decode to JSON with "Store" and "Payload" keys. Payload is itself a JSON
    // string holding "json" and "signature".
    Dictionary<string, object> receiptDict = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);

    if (receiptDict != null) {
      // get the store name
      string store = (string)receiptDict["Store"];
      // get the transaction Payload
      string transactionPayload = (string)receiptDict["Payload"];
      // get the transaction payload name value pairs

      int priceInHundredths = Decimal.ToInt32(price * new Decimal(100));

      Dictionary<string, object> payloadDict = (Dictionary<string, object>)MiniJson.JsonDecode(transactionPayload);
      string signature = (string)payloadDict["signature"];
      string receiptJSON = (string)payloadDict["json"];

      // The raw payload string is the PlayerPrefs key, so a transaction that is processed again is
      // reported only once.
      if (PlayerPrefs.GetInt(transactionPayload) != 1) {

        GameAnalytics.NewBusinessEventGooglePlay(currency, priceInHundredths, Application.productName, productID, "Store", receiptJSON, signature);
      }

      PlayerPrefs.SetInt(transactionPayload, 1);
      PlayerPrefs.Save();


    }
    else {
      Debug.LogError("Could not validate purchase, '" + _product.receipt + "' gave null JSON");
    }
  }

    #endregion
}

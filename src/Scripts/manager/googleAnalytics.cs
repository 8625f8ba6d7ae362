/*
 * Sends in-game activity to Firebase Analytics: tutorial start and end, level-ups, unlocks, panel
 * opens, coin spending, social sharing and each step of an in-app purchase. Each method maps its
 * arguments onto the standard Firebase event and parameter names and makes exactly one LogEvent
 * call, so callers never build Parameter objects themselves. The class keeps no state between
 * calls, so the methods can be called in any order. The purchase events follow a sequence: shop
 * shown, item chosen, checkout begun, then success or failure.
 */
using System;
using Firebase.Analytics;

public static class googleAnalytics
{
    /// <summary>
    /// Sent as the character parameter of every level-up event, so all level-ups are reported under
    /// this one fixed value.
    /// </summary>
    private const string LEVELUP_CHARA = "complete_level";
    /// <summary>
    /// The coin item name and currency name are sent unchanged with every spend, so the amount is
    /// the only field that varies between spend events.
    /// </summary>
    private const string MONEY_ITEM_NAME = "コイン";
    private const string MONEY_VIRTUAL_CURRENCY_NAME = "coin";

    /// <summary> チュートリアル開始 </summary>
    public static void startTutorial()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
    }

    /// <summary> チュートリアル終了 </summary>
    public static void endTutorial()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
    }

    /// <summary> レベルアップ </summary>
    public static void levelUp(int level)
    {
        // The level goes out as an integer parameter, for example levelUp(5) sends level 5 with
        // the fixed character value.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterLevel, level),
            new Parameter(FirebaseAnalytics.ParameterCharacter, LEVELUP_CHARA)
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, parameters);
    }

    /// <summary> アイテムのアンロック </summary>
    public static void unlockItem(string type, string itemName)
    {
        // Uses the single-parameter LogEvent overload, so the event carries one value: type, as
        // the achievement id.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventUnlockAchievement,
            FirebaseAnalytics.ParameterAchievementId, type);
    }

    /// <summary> パネルを開く </summary>
    public static void openPanel(string type)
    {
        // Opening a panel is reported as content selection, with the panel type in the item id
        // slot.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSelectContent, FirebaseAnalytics.ParameterItemId, type);
    }

    /// <summary> 仮想通貨を使ったとき </summary>
    public static void useMoney(double value)
    {
        // For example, useMoney(100) sends the fixed coin name and currency with value 100.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterItemName, MONEY_ITEM_NAME),
            new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, MONEY_VIRTUAL_CURRENCY_NAME),
            new Parameter(FirebaseAnalytics.ParameterValue, value)
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
    }

    /// <summary> SNSで共有したとき </summary>
    public static void share(string type, string socialName)
    {
        // The platform name goes in the item id slot and type in the content type slot.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterContentType, type),
            new Parameter(FirebaseAnalytics.ParameterItemId, socialName)
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventShare, parameters);
    }

    /// <summary> 課金ゾーンを表示 </summary>
    public static void showIAPPage(string type)
    {
        // Showing the purchase area is reported as an item list view, with type as the item
        // category.
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventViewItemList, FirebaseAnalytics.ParameterItemCategory, type);
    }

    /// <summary> 課金アイテムを選択 </summary>
    public static void selectIAPContent(string itemName, string itemCategory, string itemID, int itemPrice,
        string currencyCode, double value)
    {
        // Price is forwarded as an int and value as a double, each unchanged, so the caller
        // decides how they relate.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterItemName, itemName),
            new Parameter(FirebaseAnalytics.ParameterItemCategory, itemCategory),
            new Parameter(FirebaseAnalytics.ParameterItemId, itemID),
            new Parameter(FirebaseAnalytics.ParameterPrice, itemPrice),
            new Parameter(FirebaseAnalytics.ParameterCurrency, currencyCode),
            new Parameter(FirebaseAnalytics.ParameterValue, value)
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAddToCart, parameters);
    }

    /// <summary> 課金の決済開始 </summary>
    public static void startBuyIAP(string currencyCode, double value)
    {
        // The start date is the device's local date in year-month-day form with no time of day, so
        // two checkouts on the same day carry the same date.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterCurrency, currencyCode),
            new Parameter(FirebaseAnalytics.ParameterValue, value),
            new Parameter(FirebaseAnalytics.ParameterStartDate, DateTime.Now.ToString("yyyy-MM-dd"))
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventBeginCheckout, parameters);
    }

    /// <summary> 課金の決済成功 </summary>
    public static void endBuyIAP(string transactionID, string currencyCode, double value)
    {
        // A transaction id is sent with success and with failure, so the outcome of a single
        // purchase can be matched across events.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterTransactionId, transactionID),
            new Parameter(FirebaseAnalytics.ParameterCurrency, currencyCode),
            new Parameter(FirebaseAnalytics.ParameterValue, value),
            new Parameter(FirebaseAnalytics.ParameterEndDate, DateTime.Now.ToString("yyyy-MM-dd"))
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, parameters);
    }

    /// <summary> 課金の決済失敗 </summary>
    public static void failIAP(string transactionID, string currencyCode, double value, string contentType,
        string content)
    {
        // A failure is logged under the purchase refund event, with the end date and the caller's
        // contentType and content describing what went wrong.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterTransactionId, transactionID),
            new Parameter(FirebaseAnalytics.ParameterCurrency, currencyCode),
            new Parameter(FirebaseAnalytics.ParameterValue, value),
            new Parameter(FirebaseAnalytics.ParameterEndDate, DateTime.Now.ToString("yyyy-MM-dd")),
            new Parameter(FirebaseAnalytics.ParameterContentType, contentType),
            new Parameter(FirebaseAnalytics.ParameterContent, content)
        };

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventPurchaseRefund, parameters);
    }
}

// Stand-in for Firebase Analytics' Unity SDK (Firebase.Analytics): writes each logged event, its name and
// parameters, to the log. Nothing is sent.
// The event and parameter names are Firebase's own. Not Google's code.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        /// <summary>The parameter's name.</summary>
        public string Name { get; private set; }
        /// <summary>Its value: a string, a long or a double.</summary>
        public object Value { get; private set; }

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public override string ToString()
        {
            string v = Value is double d ? d.ToString(CultureInfo.InvariantCulture) : Value?.ToString() ?? "null";
            return Name + "=" + v;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAddToCart = "add_to_cart";
        public const string EventBeginCheckout = "begin_checkout";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventLevelUp = "level_up";
        public const string EventPurchaseRefund = "purchase_refund";
        public const string EventSelectContent = "select_content";
        public const string EventShare = "share";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";
        public const string EventViewItemList = "view_item_list";

        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterCharacter = "character";
        public const string ParameterContent = "content";
        public const string ParameterContentType = "content_type";
        public const string ParameterCurrency = "currency";
        public const string ParameterEndDate = "end_date";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string ParameterPrice = "price";
        public const string ParameterStartDate = "start_date";
        public const string ParameterTransactionId = "transaction_id";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        public static void LogEvent(string name) { record(name, new Parameter[0]); }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            record(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            record(name, parameters == null ? new Parameter[0] : parameters.Where(p => p != null).ToArray());
        }

        /// <summary>
        /// Any event name is logged as given here; Firebase Analytics drops events whose name
        /// breaks its rules, such as one over 40 characters or not starting with a letter.
        /// </summary>
        static void record(string name, Parameter[] parameters)
        {
            EngineHost.log("Firebase: event " + name + " {" + string.Join(", ", parameters) + "}");
        }
    }
}

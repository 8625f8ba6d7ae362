// Stand-in for Firebase Analytics' Unity SDK (Firebase.Analytics): records each logged event, its name and
// parameters, in FirebaseAnalytics.loggedEvents (in order) and writes it to the log. Nothing is sent.
// The event and parameter names are Firebase's own. Not Google's code.
using System.Collections.Generic;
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

    /// <summary>One event as the game logged it.</summary>
    public class LoggedEvent
    {
        public string name { get; private set; }
        public IReadOnlyList<Parameter> parameters { get; private set; }
        internal LoggedEvent(string name, Parameter[] parameters) { this.name = name; this.parameters = parameters; }

        /// <summary>A parameter's value by its name, null if the event has none of that name.</summary>
        public object this[string parameterName]
        {
            get { return parameters.FirstOrDefault(p => p.Name == parameterName)?.Value; }
        }

        public override string ToString() { return name + " {" + string.Join(", ", parameters) + "}"; }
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

        /// <summary>Every event logged since the start (or since a test cleared it), in order.</summary>
        public static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();

        public static void LogEvent(string name) { record(name, new Parameter[0]); }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            record(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            record(name, parameters == null ? new Parameter[0] : parameters.Where(p => p != null).ToArray());
        }

        static void record(string name, Parameter[] parameters)
        {
            var e = new LoggedEvent(name, parameters);
            loggedEvents.Add(e);
            EngineHost.log("Firebase: event " + e);
        }
    }
}

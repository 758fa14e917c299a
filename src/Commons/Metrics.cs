/*
 * Static facade that forwards session and event logging to the platform metrics service from
 * NativeFactory, echoing some events to the Unity log. The purchase, UI, level-up and achievement
 * helpers read the current user from ModelService at call time and add its id, and sometimes
 * level, to the parameters.
 */
using System.Collections.Generic;
using Bean;
using Native;
using UnityEngine;
using System.Text;

namespace Commons
{
    /// <summary>
    /// Metrics.
    /// </summary>
    public class Metrics
    {
		public Metrics()
		{
		}
		
		#region Session
		
		/// <summary>
		/// Starts the session.
		/// </summary>
        public static void StartSession()
        {
            NativeFactory.Instance.Metrics.StartSession();
        }
		
		/// <summary>
		/// Ends the session.
		/// </summary>
        public static void EndSession()
        {
            NativeFactory.Instance.Metrics.EndSession();
        }
		
		#endregion //Session
		
		public static void LogEvent(string eventName)
        {
			Debug.Log("METRICS EventName: [" + eventName + "]");
            NativeFactory.Instance.Metrics.LogEvent(eventName);
        }
		
        public static void LogEvent<T>(string key, T data, string eventName)
        {
            // The parameter is added only when data is non-null, so null data logs the event with
            // no parameters; e.g. ("lvl", 3, "x") sends event "x" with {lvl: "3"}.
            Dictionary<string, string> params_ = new Dictionary<string, string>();

            if (data != null)
            {
                params_.Add(key, data.ToString());
            }
            LogEvent(eventName, params_);
        }
		
        public static void LogEvent(string eventName, Dictionary<string, string> _params)
        {
            // The log line lists every parameter for local debugging; the same dictionary is then
            // forwarded unchanged.
            StringBuilder sb = new StringBuilder();

            sb.Append("METRICS eventName: [" + eventName + "]");

            foreach (KeyValuePair<string, string> pair in _params)
            {
                sb.Append(" key: [" + pair.Key + "] value: [" + pair.Value + "]");
            }

            Debug.Log(sb.ToString());

            NativeFactory.Instance.Metrics.LogEvent(eventName, _params);
        }
		
        public static void LogLoginTime(long timeInSeconds)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            // The seconds value is sent as a decimal string and, unlike LogEvent, is not echoed to
            // the Unity log.
            map.Add("time", timeInSeconds.ToString());

            NativeFactory.Instance.Metrics.LogEvent("login.loginTime", map);
        }
		
        public static void LogEventSessionInit()
        {
            // Sent straight to the platform service with no parameters and no local log line.
            NativeFactory.Instance.Metrics.LogEvent("init");
        }

        public static void LogPushNotificationReceived(string notificationType)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("pntype", notificationType);

            NativeFactory.Instance.Metrics.LogEvent("pushNotification.received", map);
        }

        public static void LogEventArticlePurchase(Product product)
        {
            // Price is the country price string; level is sent as a decimal string taken from the
            // user at the moment of purchase.
            UserData user = Net.ModelService.getInstance().GetCurrentUser();
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("art", product.Id);
            map.Add("type", product.Type);
            map.Add("hardP", product.CountryPrice.Price);
            map.Add("u", user.Id);
            map.Add("lvl", user.Level.ToString());

            NativeFactory.Instance.Metrics.LogEvent("purch", map);
        }

        public static void LogEventUIClick(string uiWindow)
        {
            UserData user = Net.ModelService.getInstance().GetCurrentUser();
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("u", user.Id);
            map.Add("win", uiWindow);

            NativeFactory.Instance.Metrics.LogEvent("ui", map);
        }

        public static void LogEventLevelUp()
        {
            UserData user = Net.ModelService.getInstance().GetCurrentUser();
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("u", user.Id);
            map.Add("lvl", user.Level.ToString());

            NativeFactory.Instance.Metrics.LogEvent("lvlup", map);
        }

        public static void LogEventAchievementUnlocked(Achievement achievement)
        {
            UserData user = Net.ModelService.getInstance().GetCurrentUser();
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("u", user.Id);
            map.Add("ach", achievement.Id);

            NativeFactory.Instance.Metrics.LogEvent("ach", map);
        }
    }

    public class Purchase
    {
        public Purchase(string productId, string[] allProductIds, Native.PurchaseResult result)
        { }
    }
}

/*
 * Keeps the most recent push notification's type and list of specifics in static state until
 * notificationHasBeenTreated clears them. The query methods test that state, and receiving a
 * notification also logs a metrics event with the raw type.
 */
using System.Collections.Generic;

namespace Commons
{
    public class PushNotificationHandler
    {
        private const string APP_VISIBLE_TYPE_SPECIFIC = "appVisible";
        private static string lastNotificationType = string.Empty;
        private static List<string> lastNotificationTypeSpecific = new List<string>();

        public static void PushNotificationReceived(string notificationType, List<string> notificationTypeSpecific)
        {
            // A null type is stored as empty so the Trim and Equals calls in the checks never meet
            // null; the list is stored as given and may be null.
            lastNotificationType = notificationType ?? string.Empty;
            lastNotificationTypeSpecific = notificationTypeSpecific;

            Metrics.LogPushNotificationReceived(notificationType);
        }

        public static string getLastNotificationType()
        {
            return lastNotificationType;
        }

        public static List<string> getLastNotificationTypeSpecifics()
        {
            return lastNotificationTypeSpecific;
        }

        public static bool isAppVisible()
        {
            // True only while the specifics of the last notification include the appVisible
            // marker.
            return hasTypeSpecific(APP_VISIBLE_TYPE_SPECIFIC);
        }

        public static bool isTypeOf(string notificationType)
        {
            return hasNotification() && lastNotificationType.Equals(notificationType);
        }

        public static bool hasTypeSpecific(string notificationTypeSpecific)
        {
            return hasNotificationTypeSpecifics() &&
            lastNotificationTypeSpecific.Contains(notificationTypeSpecific);
        }

        public static void notificationHasBeenTreated()
        {
            lastNotificationType = string.Empty;

            if (lastNotificationTypeSpecific != null)
            {
                // The stored list is the caller's own instance, so clearing it empties that list
                // too.
                lastNotificationTypeSpecific.Clear();
            }
        }

        public static bool hasNotification()
        {
            // A type made only of whitespace counts as no notification.
            return lastNotificationType != null &&
            lastNotificationType.Trim().Length > 0;
        }

        public static bool hasNotificationTypeSpecifics()
        {
            return lastNotificationTypeSpecific != null &&
            lastNotificationTypeSpecific.Count > 0;
        }
    }
}

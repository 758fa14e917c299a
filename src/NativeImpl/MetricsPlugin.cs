/*
 * Sends session and event metrics to the GA API. StartSession registers the user with a gender
 * mapped from the user model, and LogEvent turns an event name plus an optional parameter into a
 * design event.
 */
using Native;
using Commons;
using UnityEngine;
using System.Collections.Generic;

namespace NativeImpl
{
    public sealed class MetricsPlugin : IMetricsPlugin
    {
        void IMetricsPlugin.StartSession()
        {
            GA_User.Gender gender = GA_User.Gender.Unknown;
            // Only the exact strings "m" and "f" map to Male and Female; any other value stays
            // Unknown.
            if (ModelLocator.instance.UserInfo.Gender == "m")
            {
                gender = GA_User.Gender.Male;
            }
            else if (ModelLocator.instance.UserInfo.Gender == "f")
            {
                gender = GA_User.Gender.Female;
            }

            GA.API.User.NewUser(gender, 0, 0);
        }

        void IMetricsPlugin.EndSession()
        {
        }

        void IMetricsPlugin.LogEvent(string eventName)
        {
            (this as IMetricsPlugin).LogEvent(eventName, null);
        }

        void IMetricsPlugin.LogEvent(string eventName, Dictionary<string, string> eventParams)
        {
            // Only the first value the dictionary enumerates is used, and a null or empty
            // dictionary leaves value null. For example, {x:"5"} sends (name, 5), {x:"abc"} sends
            // ("name:abc", 1), and no parameters sends (name, 1).
            string value = null;
            if (eventParams != null)
            {
                foreach (var pair in eventParams)
                {
                    value = pair.Value;
                    break;
                }
            }

            int amount;
            // int.TryParse returns false for null, so the no-parameter case falls through to the
            // checks below.
            if (int.TryParse(value, out amount))
            {
                GA.API.Design.NewEvent(eventName, (float)amount);
                return;
            }

            if (value == null)
            {
                GA.API.Design.NewEvent(eventName, 1f);
            }
            else
            {
                GA.API.Design.NewEvent(eventName + ":" + value, 1f);
            }
        }
    }
}

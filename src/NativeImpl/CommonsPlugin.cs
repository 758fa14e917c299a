/*
 * Implements ICommonsPlugin on Android by forwarding each request to one AndroidIntegration
 * component created by Init, along with the configured Android package prefix. Methods that expect
 * an answer first store the caller's callback on that component and then trigger the Java call.
 * Init must run first: only AppStatusChanged checks the initialized flag, and the other members
 * dereference the component directly, so before Init they throw a NullReferenceException.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Bean;
using Native;
using Commons;
using UnityEngine;

namespace NativeImpl
{
    //Android Implementation
    public sealed class CommonsPlugin : ICommonsPlugin
    {
        bool initialized = false;
        /// <summary>
        /// Repeated calls skip setup and only invoke the callback, so this instance creates a
        /// single AndroidIntegration object.
        /// </summary>
        void ICommonsPlugin.Init(Action callback)
        {
            if (initialized)
            {
                callback();
                return;
            }

            // Set before the callback runs. A nested Init from inside the callback then returns at
            // once, and the AppStatusChanged call below passes its guard.
            initialized = true;

            // Create Integration Android instance
            var gameObject = new GameObject();
            // Gives the object a fixed name and adds DontDestroyMe alongside the integration
            // component.
            gameObject.name = "AndroidIntegration";
            gameObject.AddComponent<AndroidIntegration>();
            gameObject.AddComponent<DontDestroyMe>();

            // The component reference is kept in a field, and every later request on this plugin
            // goes through it.
            _androidIntegration = gameObject.GetComponent<AndroidIntegration>();

            // The callback runs before the first foreground report, which then uses the same path
            // as later status changes.
            callback();

            (this as ICommonsPlugin).AppStatusChanged(true);
        }

        void ICommonsPlugin.AppStatusChanged(bool goingForeground)
        {
            // Calls made before Init are ignored, rather than failing on the still-null component.
            if (!initialized)
                return;

            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.AppStatusChanged(goingForeground, package);
        }

        void ICommonsPlugin.CheckAppPreviouslyInstalled(string appName, Action<bool> callback)
        {
            // The callback is stored before the request and replaces any earlier one. The answer
            // later reaches it through AndroidIntegration.AppInstallationChecker.
            _androidIntegration.ApplicationInstalledResult = callback;
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.CheckAppInstallation(appName, package);
        }

        void ICommonsPlugin.CreateShortcut()
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.CreateShortcut(package);
        }

        void ICommonsPlugin.DeviceCountry(Action<string> callback)
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();

            // Same store-then-request order; the country code reaches the callback through
            // AndroidIntegration.ReceiveCountryCode.
            _androidIntegration.CountryResult = callback;
            _androidIntegration.GetCountry(package);
        }

        void ICommonsPlugin.RegisterDevice(Action<string> callback)
        {
            var config = ConfigFactory.Instance.GetGameConfig;
            var package = config.GetAndroidPackagePrefix();
            var senderId = config.GetGCMProjectId();
        }

        void ICommonsPlugin.RegisterPushReceiver(Action<string, List<string>> callback)
        {
            // Only stores the handler. AndroidIntegration.MessageReceived parses and delivers
            // messages, and drops them while no handler is set.
            _androidIntegration.MessageReceivedCallback = callback;
        }

        private AndroidIntegration _androidIntegration;

        void ICommonsPlugin.OpenMarket()
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.OpenMarket(package);
        }

        bool ICommonsPlugin.SendReportEMail(UserData user, string toAddress, string subject, ReportCategory reportCategory)
        {
            IConfig gameInfo = ConfigFactory.Instance.GetGameConfig;

            StringBuilder sb = new StringBuilder();
            // Three leading breaks leave blank lines above a block of diagnostic lines, each of
            // which starts with <BR>.
            sb.Append("<BR><BR><BR>");
            sb.Append("<BR>-------DON'T CLEAR THIS TEXT!-------");
            // DateTime.UtcNow is appended using its default formatting, which depends on the
            // current culture.
            sb.Append("<BR>UTC Time: ").Append(DateTime.UtcNow);
            sb.Append("<BR>Game: ").Append(gameInfo.GetGameName());
            sb.Append("<BR>Version: ").Append(gameInfo.GetGameVersion());
            sb.Append("<BR>PlayerID: ").Append(user.Id);
            sb.Append("<BR>Category: ").Append(reportCategory.ToString());
            sb.Append("<BR>Language: ").Append(user.Language);
            sb.Append("<BR>Device Model: ").Append(SystemInfo.deviceModel);
            sb.Append("<BR>Device Type: ").Append(SystemInfo.deviceType);
            sb.Append("<BR>Platform and OS Version: ").Append(SystemInfo.operatingSystem);
            sb.Append("<BR>Processor Type: ").Append(SystemInfo.processorType);
            sb.Append("<BR>Processors Count: ").Append(SystemInfo.processorCount);
            sb.Append("<BR>System Memory Size: ").Append(SystemInfo.systemMemorySize);
            sb.Append("<BR>Graphics Device Name: ").Append(SystemInfo.graphicsDeviceName).Append("(").Append(SystemInfo.graphicsDeviceVendor).Append(")");
            sb.Append("<BR>Graphics Memory Size: ").Append(SystemInfo.graphicsMemorySize);
            sb.Append("<BR>Supports 3DTextures: ").Append(SystemInfo.supports3DTextures);
            sb.Append("<BR>Supports Image Effects: ").Append(SystemInfo.supportsImageEffects);
            sb.Append("<BR>Supports Shadows: ").Append(SystemInfo.supportsShadows);
            sb.Append("<BR>Max Texture Size: ").Append(SystemInfo.maxTextureSize);
            sb.Append("<BR>-----------------------------------");

            string text = sb.ToString();

            // Sent with isHTML true so the <BR> tags act as line breaks. The return value is
            // whatever ShowEMailComposer returns.
            return (this as ICommonsPlugin).ShowEMailComposer(toAddress, subject, text, true);
        }

        bool ICommonsPlugin.ShowEMailComposer(string toAddress, string subject, string body, bool isHTML)
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.ShowEMailComposer(package, toAddress, subject, body, isHTML);

            // Returns true without any answer from the Java side, so true only means the request
            // was handed over.
            return true;
        }

        public void Log(string message)
        {
        }

        public void ScheduleNotification(long secondsFromNow, string title, string message, string icon)
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.ScheduleNotification(package, secondsFromNow, title, message, icon);
        }
        public void CancelAllScheduledNotifications()
        {
            var package = ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
            _androidIntegration.CancelAllScheduledNotifications(package);
        }
    }
}

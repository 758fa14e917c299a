/*
 * Implements IAdPlugin on Android by driving two Java ad objects, one for banners and one for
 * interstitials. Each object is created on first use from the configured package prefix and then
 * reused. Requests call into those objects inside try/catch, so a Java failure is logged instead
 * of propagating. The on* methods handle clicks, dismissals and load failures, and pass clicks and
 * closes to callbacks stored by the matching request. Each stored callback runs at most once and
 * is then cleared. The web banner and AdColony members only log or do nothing.
 */
using System;

using Bean;
using Commons;
using Facebook.MiniJSON;
using Native;
using NativePlugins;
using UnityEngine;

namespace NativeImpl
{
    public class AdPlugin : IAdPlugin
    {

        private Action<string> _customBannerActionCallback;
        private Action<string> _customInterstitalActionCallback;
        private Action<bool> _interstitalCloseCallback;

        #region Lazy Initializers

        AndroidJavaObject _adBannerObject;
        /// <summary>
        /// Creates the Java object only on the first read, and later reads return the same
        /// instance. If construction throws, the field stays null, the exception reaches the
        /// caller's try/catch, and the next read tries again.
        /// </summary>
        AndroidJavaObject adBannerObject
        {
            get
            {
                if (_adBannerObject == null)
                {
                    _adBannerObject = new AndroidJavaObject(ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix() + ".AdMobBannerPlugin");
                }
                return _adBannerObject;
            }
        }

        AndroidJavaObject _adInterstitalObject;
        AndroidJavaObject adInterstitalObject
        {
            get
            {
                if (_adInterstitalObject == null)
                {
                    _adInterstitalObject = new AndroidJavaObject(ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix() + ".AdMobInterstitalPlugin");
                }
                return _adInterstitalObject;
            }
        }

        #endregion

        #region IAdPlugin implementation

        public void createBanner(
            string adUnitId,
            AdPlacement adPlacement,
            AdTarget adTarget,
            UserData userData,
            Action<string> customActionCallback)
        {
            try
            {
                adBannerObject.Call("createBanner", adUnitId, adPlacement.value, adTarget.value, getUserDataString(userData));
                // The callback is stored only after the Java call returns. If the call throws, the
                // previously stored callback stays in place.
                _customBannerActionCallback = customActionCallback;
            }
            catch (Exception e)
            {
                Debug.LogError("AdPlugin: Exception received when creating banner");
                Debug.LogError(e);
            }
        }

        public void destroyBanner()
        {
            try
            {
                adBannerObject.Call("destroyBanner");
            }
            catch (Exception e)
            {
                Debug.LogError("AdPlugin: Exception received when destroying banner");
                Debug.Log(e);
            }
        }

        public void refreshBanner()
        {
            try
            {
                adBannerObject.Call("refreshBanner");
            }
            catch (Exception e)
            {
                Debug.LogError("AdPlugin: Exception received when refreshing banner");
                Debug.Log(e);
            }
        }

        public void displayInterstital(
            Action<bool> closeCallback,
            Action<string> customActionCallback)
        {
            // Both callbacks are stored before the Java call, so the failure path below can still
            // reach the close callback when the call throws.
            _interstitalCloseCallback = closeCallback;
            _customInterstitalActionCallback = customActionCallback;

            bool result = false;

            try
            {
                result = adInterstitalObject.Call<bool>("displayInterstital");
            }
            catch(Exception e)
            {
                Debug.LogError("AdPlugin: Exception received when trying to display interstital");
                Debug.Log(e);
            }

            // result stays false both when the Java side returns false and when the call throws.
            // In either case the close callback fires right away with false.
            if(result == false)
            {
                Debug.LogError("AdPlugin: Interstital is not ready for be viewed, is network down?");
                invokeInterstitalCloseCallback(false);
            }
        }

        public void prepareInterstital(string interstitialUnitId,
                                       UserData userData)
        {
            try
            {
                adInterstitalObject.Call("prepareInterstital", interstitialUnitId, getUserDataString(userData));
            }
            catch (Exception e)
            {
                Debug.LogError("AdPlugin: Exception received when preparing interstital");
                Debug.Log(e);
            }
        }

        public void onFailedToReceiveBannerAd(string errorCode)
        {
            Debug.Log("AdPlugin: failed to receive banner AD. Error code is " + errorCode);
        }

        public void onFailedToReceiveInterstitalAd(string errorCode)
        {
            Debug.Log("AdPlugin: failed to receive banner AD. Error code is " + errorCode);
        }

        public void onDismissInterstitalScreen()
        {
            Debug.Log("AdPlugin: dismiss interstital AD");
            // A dismissed interstitial reports true to the close callback. This is the counterpart
            // of the false sent when display fails.
            invokeInterstitalCloseCallback(true);
        }

        public void onBannerClicked(string customActionOrAdUnitId)
        {
            Debug.Log("AdPlugin: banner Ad clicked - " + customActionOrAdUnitId);

            // The metric name joins a prefix and the received string; for example, "home" gives
            // "bannerClicked_home".
            NativeFactory.Instance.Metrics.LogEvent("bannerClicked_" + customActionOrAdUnitId);

            // Clearing after the call makes the banner callback one-shot. A second click still
            // logs the metric but invokes nothing until createBanner stores a new callback.
            if (_customBannerActionCallback != null)
            {
                _customBannerActionCallback(customActionOrAdUnitId);
                _customBannerActionCallback = null;
            }
        }

        public void onInterstitalClicked(string customActionOrAdUnitId)
        {
            Debug.Log("AdPlugin: interstital Ad clicked - " + customActionOrAdUnitId);

            // Same pattern as banner clicks: for example, "home" logs "interstitalClicked_home",
            // and the stored callback then runs once and is cleared.
            NativeFactory.Instance.Metrics.LogEvent("interstitalClicked_" + customActionOrAdUnitId);

            if (_customInterstitalActionCallback != null)
            {
                _customInterstitalActionCallback(customActionOrAdUnitId);
                _customInterstitalActionCallback = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds three pipe-separated fields: a fixed first field, the user's gender, and an empty
        /// last field after the trailing pipe. userData must not be null, since Gender is read from
        /// it.
        /// </summary>
        string getUserDataString(UserData userData)
        {
            return "01/01/1988" + "|" + userData.Gender + "|";
        }

        /// <summary>
        /// Used by both the display-failure path and the dismiss event. The null check plus
        /// clearing means the close callback runs at most once even if both happen.
        /// </summary>
        void invokeInterstitalCloseCallback(bool wasShowedUp)
        {
            if(_interstitalCloseCallback == null)
            {
                return;
            }

            _interstitalCloseCallback(wasShowedUp);
            _interstitalCloseCallback = null;
        }


        public void createWebBanner(
            string adUnitId,
            double colliderX,
            double colliderY,
            UserData userData,
            Action<Texture2D> textureCallback)
        {
            Debug.Log("WebBanner does not work on mobile.");
        }

        public void closeWebBanner(string adUnitId)
        {
            Debug.Log("WebBanner does not work on mobile.");
        }

        #endregion

        #region AdColony v4vc
        public void configureAdcolony(string userId, string appId, params string[] zoneIds)
        {
        }

        /// <summary>
        /// Always returns false, so no AdColony zone is ever reported as available here.
        /// </summary>
        public bool checkAdColonyAvailable(string zoneId)
        {
            return false;
        }

        string _videoZoneId;
        Action<string, int, Exception> _videoResultCallback;

        public void showAdColonyVideo(string zoneId, Action<string, int, Exception> resultCallback)
        {
        }

        void OnV4VCResult(bool success, string currencyName, int amount)
        {
        }
        #endregion

        /// <summary>
        /// Joins the configured game version with a fixed store name; for example, version "1.2"
        /// gives "version:1.2,store:google".
        /// </summary>
        string GetAppVersion()
        {
            string store = null;

            store = "google";

            return "version:" + ConfigFactory.Instance.GetGameConfig.GetGameVersion() + ",store:" + store;
        }
    }
}

/*
 * Native bridge for advertising. It creates, refreshes and destroys banners, prepares and shows
 * interstitials, renders web banners into a texture at given collider coordinates, and configures
 * and plays video zones. Results come back through callbacks: a bool when an interstitial closes,
 * custom action strings, and a string, int and exception for video results.
 */
using System;
using Bean;
using UnityEngine;

namespace Native {

	public interface IAdPlugin {
		void createBanner(string adUnitId, AdPlacement adPlacement, AdTarget adTarget, UserData userData, Action<string> customActionCallback);
		void destroyBanner();
		void refreshBanner();
		void prepareInterstital(string interstitialUnitId, UserData userData);
		void displayInterstital(Action<bool> closeCallback, Action<string> customActionCallback);
		void createWebBanner(string adUnitId, double colliderX, double colliderY, UserData userData, Action<Texture2D> textureCallback);
		void closeWebBanner(string adUnitId);
		void configureAdcolony(string userId, string appId, params string[] zoneIds);
		bool checkAdColonyAvailable(string zoneId);
		void showAdColonyVideo(string zoneId, Action<string, int, Exception> resultCallback);
	}
}

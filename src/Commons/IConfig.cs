/*
 * Supplies the game's configuration: the backend URL, game name and version, and the IDs, keys and
 * secrets for the social, push, analytics, ad and currency services, with separate values per
 * platform where those differ. It also hands out a shared handler for network failures.
 */
using System;

using Net;

namespace Commons {
    public interface IConfig{

		string GetGaeUrl();
		string GetGameName();
		string GetGameVersion();
		
		string GetGCMProjectId();
		
		string GetTwitterConsumerSecret();
		string GetTwitterConsumerKey();
		
		string GetTapjoyCurrencyId();
		string GetTapjoySecretId();
		string GetTapjoyAppId();

		string GetGoogleABKey();
		
		string GetFacebookAppName();

		string GetAndroidFlurryAPIKey();
		string GetAndroidFlurryProjectId();
		string GetIOSFlurryAPIKey();
		string GetIOSFlurryProjectId();
		string GetWebPlayerFlurryAPIKey();
		string GetWebPlayerFlurryProjectId();
		
		string GetFacebookAppSite();
		
		string GetAndroidPackagePrefix();
		string GetAndroidAdMobPublisherId();
		string GetIOSAdMobPublisherId();
		
		string GetAdColonyAppId();

		string GetJavaScriptCommonsURL();

		string GetIOSAppID();

		/// <summary>
		/// The returned handler takes the failed request, the exception and one extra object.
		/// </summary>
		System.Action<AbstractRequest, System.Exception, object> GetGenericNetworkProblemsHandler();
	}
}

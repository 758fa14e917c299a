/*
 * Supplies the build's fixed settings through the Commons.IConfig methods. These cover app and
 * game identifiers, the backend host, the version text, and the keys and ids for analytics,
 * advertising, social and push services. Most methods return a constant. The backend host can be
 * overridden by an environment variable, and the network-error handler is read from the shared
 * ModelLocator. Some getters return null or zero, and callers receive those values as they are.
 */
using System;

public sealed class GameConfiguration : Commons.IConfig
{
	public GameConfiguration ()
	{
	}

    /// <summary>
    /// This field is public, static and not readonly, so any code can change it at run time.
    /// </summary>
    public static int FRAME_RATE = 60;

	public string GetAndroidPackagePrefix ()
	{
		return "com.valnelio.ldm";
	}

	/// <summary>
	/// The environment variable GAME_SERVER_URL (e.g. the server stand-in's http://127.0.0.1:8787)
	/// replaces the fixed host.
	/// </summary>
	public string GetGaeUrl ()
	{
		// The fallback host is used only when the variable is not set at all, because
		// GetEnvironmentVariable then returns null. A set variable is returned unchanged.
		return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-backend.example";
	}

	public string GetGameVersion ()
    {
        return "1.7.0.263";
	}

	/// <summary>
	/// These two flags are static, unlike the interface members, so callers can read them without
	/// an instance. Both are fixed to false.
	/// </summary>
	public static bool IsTopGoalsVersion(){
		return false;
	}

	public static bool IsSandbox()
    {
		return false;
	}

	public string GetGameName()
    {
		return "LittleDom";
	}

	public string GetAndroidFlurryAPIKey () {
            return "YOUR_FLURRY_API_KEY";
	}

	public string GetAndroidFlurryProjectId ()
    {
            return "YOUR_FLURRY_PROJECT_ID";
	}

	/// <summary>
	/// Both slot numbers are zero, and the matching app id below is null.
	/// </summary>
	public long GetInMobySlotFull()
    {
        return 0L;
	}

	public long GetInMobySlot()
    {
        return 0L;
	}

	public string GetInMobyAppId()
    {
		return null;
	}

	public string GetTapjoyCurrencyId()
    {
        return null;
	}

	public string GetTapjoySecretId()
    {
        return null;
	}

	public string GetTapjoyAppId()
    {
        return null;
	}

	public string GetFacebookAppSite()
	{
		return "https://play.google.com/store/apps/details?id=com.facebook.katana";
	}

	public string GetFacebookAppName()
	{
        return "littledom";
	}

	public string GetGoogleABKey()
    {
        return "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	}

	public string GetGCMProjectId()
    {
        return "YOUR_GCM_PROJECT_ID";
	}

	public string GetIOSAppID()
	{
        return "YOUR_IOS_APP_ID";
	}

    public Action<Net.AbstractRequest, Exception, object> GetGenericNetworkProblemsHandler()
    {
        // The handler is read from the ModelLocator singleton at call time, so
        // ModelLocator.instance must already exist when this is called.
        return ModelLocator.instance.GenericNetworkErrorHandler;
    }

	public string GetAndroidAdMobPublisherId(){
        return "YOUR_ADMOB_PUBLISHER_ID";
	}

    public string GetAndroidAdColonyAppId(){
        return "YOUR_ANDROID_ADCOLONY_APP_ID";
    }
    public string GetIOSAdColonyAppId(){
        return "YOUR_IOS_ADCOLONY_APP_ID";
    }
    /// <summary>
    /// This always returns the Android id, whatever the platform. The iOS id is reachable only
    /// through GetIOSAdColonyAppId.
    /// </summary>
    public string GetAdColonyAppId(){
        return GetAndroidAdColonyAppId();
    }
    public string GetIOSAdMobPublisherId(){
        return "YOUR_IOS_ADMOB_PUBLISHER_ID";
    }
    public string GetTwitterConsumerKey(){
        return "YOUR_TWITTER_CONSUMER_KEY";
    }
    public string GetTwitterConsumerSecret(){
        return "YOUR_TWITTER_CONSUMER_SECRET";
    }
    public string GetIOSFlurryAPIKey(){
        return "YOUR_IOS_FLURRY_API_KEY";
    }
    public string GetIOSFlurryProjectId(){
        return "YOUR_IOS_FLURRY_PROJECT_ID";
    }
    public string GetWebPlayerFlurryAPIKey(){
        return "YOUR_WEBPLAYER_FLURRY_API_KEY";
    }
    public string GetWebPlayerFlurryProjectId(){
        return "YOUR_WEBPLAYER_FLURRY_PROJECT_ID";
    }
    public string GetJavaScriptCommonsURL(){
        return "YOUR_JAVASCRIPT_COMMONS_URL";
    }
}

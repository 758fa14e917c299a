/*
 * Static interstitial-ad entry points; ShowInterstitial just invokes its callback synchronously,
 * so callers resume at once and a null callback throws.
 */
using System;

public static class FyberHelper
{
    private const string APP_ID = "YOUR_FYBER_APP_ID";
    private const string SECURITY_TOKEN = "YOUR_FYBER_SECURITY_TOKEN";

    public static void Initialize()
    {

    }

    public static void PrepareInterstitial() {

    }

    public static void ShowInterstitial(Action callback) {
        callback.Invoke();
    }
}

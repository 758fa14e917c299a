/*
 * Connects Unity to Java helper classes. Each request method builds a Java class name from the
 * caller's package prefix plus a fixed suffix, creates a short-lived proxy, calls one method on it
 * and disposes it. Answers come back through the public single-string methods, which pass them to
 * the Action fields a caller sets beforehand. Each field holds one handler, so a new request
 * replaces the handler of any earlier request still pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class AndroidIntegration : MonoBehaviour
{
    /// <summary>
    /// Only MessageReceived checks its handler for null before calling it. CountryResult,
    /// DeviceRegistrationResult and ApplicationInstalledResult must be set before their answers
    /// arrive.
    /// </summary>
    public Action<string> CountryResult;
    public Action<string, List<string>> MessageReceivedCallback;
    public Action<string> DeviceRegistrationResult;
    public Action<bool> ApplicationInstalledResult;
    
    
    public void AppStatusChanged(bool onForeground, string package) {
        // For package "p" this creates "p.VisibilityMonitorService". The using block releases the
        // Java reference as soon as the single call returns.
        using(AndroidJavaObject androidServiceNotifier = new AndroidJavaObject(package + ".VisibilityMonitorService" )) {
            if(onForeground) {
                androidServiceNotifier.Call("activityResumed", string.Empty );
            }else {
                androidServiceNotifier.Call("activityPaused", string.Empty );
            }
        }   
	}
    public void CheckAppInstallation(string appPackageName, string package) {
        using(AndroidJavaObject androidAppChecker = new AndroidJavaObject(package + ".AppInstallationChecker" )) {
            androidAppChecker.Call("isAppInstalled", appPackageName );
        }   
    }
    /// <summary>
    /// Only the exact, case-sensitive string "true" yields true. "True", "1" or an empty string all
    /// yield false.
    /// </summary>
    public void AppInstallationChecker (string appIsInstalled) {
        if(appIsInstalled.Equals("true")) {
            ApplicationInstalledResult( true );            
        }else {
            ApplicationInstalledResult( false );
        }
    }
    
    

    //Create Shortcut
    public void CreateShortcut(string package) {
        using( AndroidJavaObject androidShortcutIntentReceiver = new AndroidJavaObject(package + ".ShortcutIntentReceiver" ) ) {
            androidShortcutIntentReceiver.Call("addShortcut", string.Empty );
        }
    }

    //Get Country
    public void GetCountry(string package) {
        using(AndroidJavaObject androidCountryManager = new AndroidJavaObject(package + ".CountryManager" )) {
            androidCountryManager.Call("GetCountry", string.Empty );
        }
    }
    public void ReceiveCountryCode( string countryCode ) {
        CountryResult( countryCode );
    }

    //Push Notification
    public void RegisterDevice(string senderId, string package)  {
        using(AndroidJavaObject androidPushNotificationPipe = new AndroidJavaObject(package + ".AndroidPushNotification")) {
            androidPushNotificationPipe.Call("registerDevice", senderId); 
        }
    }
    public void RegistrationReceived (string registrationId) {
        DeviceRegistrationResult( registrationId );
    }
    /// <summary>
    /// Expects "state|name1, name2": the part before the first '|' becomes the state, and the
    /// second part is split on commas and trimmed. For example, "on|a, b ,c" gives state "on" and
    /// names [a, b, c]. A message with no '|' makes the componentes[1] lookup throw, and any text
    /// after a second '|' is dropped.
    /// </summary>
    public void MessageReceived( string message ) {
        
        // With no handler registered, the message is discarded before any parsing happens.
        if( MessageReceivedCallback == null ) {
            return;
        }
        
        var componentes = message.Split('|');
        var state = componentes[0];
        var nameStates = new List<string>();

        var states = componentes[1].Split(',');
      
        foreach(string s in states) {
            nameStates.Add(s.Trim());
        }
        
      
        MessageReceivedCallback( state, nameStates );
    }

    //Notification Scheduled
    public void ScheduleNotification( string package, long secondsFromNow, string title, string message, string icon ) {       
        // Uses AndroidJavaClass with CallStatic, so the Java methods are invoked as static methods
        // rather than on an instance.
        using(AndroidJavaClass notificationUtils = new AndroidJavaClass(package + ".NotificationUtils"))  {
            notificationUtils.CallStatic("scheduleNotification", secondsFromNow, title, message, icon);
        }
    }
    public void CancelAllScheduledNotifications(string package) {
        using(AndroidJavaClass notificationUtils = new AndroidJavaClass(package + ".NotificationUtils"))  {
            notificationUtils.CallStatic("cancelAllScheduledNotifications");
        }
    }

    //Open Market
    public void OpenMarket(string package) {
        using(AndroidJavaClass googlePlay = new AndroidJavaClass(package + ".GooglePlay")) {
            googlePlay.CallStatic("OpenGooglePlay", string.Empty);
        }
    }
    
    //Send Email
    public void ShowEMailComposer(string package, string toAddress, string subject, string text, bool isHTML) {
       
        // The four setters run before showEmailComposer, so the Java object already holds the
        // address, subject, body and format when the composer is requested.
        using(var email = new AndroidJavaObject(package + ".Email")) {

            email.Call("setToAddress", toAddress);
            email.Call("setSubject", subject);
            email.Call("setText", text );
            email.Call("setIsHTML", isHTML);       

            email.Call("showEmailComposer", string.Empty );
        }
       
    }

}

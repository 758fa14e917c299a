/*
 * Runs the startup sequence by asking InitAPI for login data and handing it two handlers. The
 * data-version handler builds game data and localization texts from each item, then sets the
 * parsed flag. The user handler waits for the end of the frame, saves and parses the user data,
 * and runs the stored finish callback once. That callback initializes native commons, starts a
 * metrics session, logs session init and only then invokes the caller's okCallback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Net;
using UnityEngine;

public sealed class InitService
{
    private bool _dataVerWasParsed = false;

    public bool dataVerWasParsed
    {
        get
        {
            return this._dataVerWasParsed;
        }
    }

    public void InitSequence(SharedObject input, Action okCallback, AbstractRequest.HandleServiceError errorHandler)
    {
        ModelLocator.instance.IsFacebookAppInstalled = false;

        Action<string> deviceRegistered = (deviceId) =>
        {
            Debug.Log("PN - Device registered with id: " + deviceId);
            // The registration id is kept in a static on RemoteService.
            RemoteService.DeviceRegistrationId = deviceId;
        };

        Action<bool> checkFacebookAppCallback = (result) =>
        {
            ModelLocator.instance.IsFacebookAppInstalled = result;
        };

        // The callback is stored in a field instead of being called here, so it runs only after
        // WorkOnUserResult has saved and parsed the user data.
        initFinishedCallback = () =>
        {
            // Initialize the PushNotifications and other services
            var nc = Native.NativeFactory.Instance.Commons;

            nc.Init(() =>
            {
                                
                Debug.Log("PN - Calling register Device");
                nc.RegisterDevice(deviceRegistered);
                nc.RegisterPushReceiver(Commons.PushNotificationHandler.PushNotificationReceived);
            });

            // Initialize Metrics
            Native.NativeFactory.Instance.Metrics.StartSession();
            Commons.Metrics.LogEventSessionInit();

            okCallback();
        };                        

        Action onForceUpdate = () =>
        {
            Debug.Log("onForceUpdate called after RetrieveLoginDataFromServer. Must implement method!!!");
        };

        ModelLocator.instance.InitAPI.RetrieveLoginDataFromServer(string.Empty, string.Empty, false, errorHandler, this.WorkOnDataVerResult, this.WorkOnUserResult, ModelLocator.instance.FriendsAPI, onForceUpdate, input);
    }

    private void WorkOnDataVerResult(SharedObject gameParamsSharedObject)
    {
        // Every child item adds its texts to this map, which then replaces the localization texts
        // in one call.
        var texts = new Dictionary<string, Dictionary<string, string>>();

        foreach (var child in gameParamsSharedObject.Items)
        {
            GameDataFactory.Build(child, texts);
        }

        ModelLocator.instance.localizationManager.ChangeTexts(texts);
        // The flag is set only after the texts are replaced, so a true value means the new texts
        // are in place.
        this._dataVerWasParsed = true;
    }

    private IEnumerator WorkOnUserResult(SharedObject gameParamsSharedObject)
    {
        var modelLocator = ModelLocator.instance;

        // Everything below runs only when the enumerator is advanced past this yield, so the
        // method must be driven as a coroutine.
        yield return new WaitForEndOfFrame();

        ((LocalModelService)Net.ModelService.getInstance()).SaveUserGameData(gameParamsSharedObject, modelLocator.UserInfo);
        modelLocator.InitAPI.ParseUserData(gameParamsSharedObject, modelLocator.UserInfo);

        // Checking for null and then clearing the field makes the finish callback run at most
        // once, even if user data is handled again.
        if (initFinishedCallback != null)
        {
            this.initFinishedCallback();
            this.initFinishedCallback = null;
        }
    }

    private Action initFinishedCallback;
}

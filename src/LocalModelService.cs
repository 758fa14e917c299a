/*
 * Stores user info and user game data in Memory.Database under fixed keys, and loads, checks and
 * removes them. GetCurrentUser prefers the in-memory user and falls back to the stored copy when
 * the in-memory Id is null. SaveUserGameData stamps the current user's id and token into the game
 * data when either is missing, before storing it. After a forced data version update, a download
 * screen is opened if asset bundles are still missing; otherwise the continuation runs at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;  
using Net;

public class LocalModelService : ModelService
{
    DorviLor.SectionDefinition _loaderDownload;

    private const string USER_INFO_KEY = "c_usr";
    private const string USER_GAME_DATA_KEY = "c_usrgd";
    private const string USER_CACHE_KEY = "c_bscache";

    public override void SpecificGameMetricsLogError(string message, string stackTrace)
    {
        var logMessage = message + stackTrace;
        Reporting.ClientError(logMessage, string.Empty);
    }

    public override Bean.UserData LoadPersistentUserData()
	{
        var userInfo = Memory.Database<UserInfo>.Instance.Get(USER_INFO_KEY, false);
        // Transient fields are cleared on the loaded copy before it is returned.
        ClearTransientFields(userInfo);
		return userInfo;
	}

	public override bool ExistsPersistentUserData()
	{
		return Memory.Database<UserInfo>.Instance.Exists(USER_INFO_KEY);
	}

	public override void SavePersistentUserData(Bean.UserData user)
	{
		Memory.Database<UserInfo>.Instance.Put (USER_INFO_KEY, (UserInfo)user, false);
    }

    public override void SetNoBackupFlag(string filePath)
    {
        //There is no need to flag the file to avoid icloud backup for Android, So this method has no effect in it.
    }

    public override Bean.UserData GetCurrentUser()
    {
		var usr = ModelLocator.instance.UserInfo;
		return (usr.Id != null)? usr: LoadPersistentUserData();
    }

    public override void RemoveLocalUserData(Bean.UserData user)
    {
        // All three keys are removed, including the cache key, which nothing else shown here
        // writes.
        Memory.Database<SharedObject>.Instance.Remove(USER_CACHE_KEY);
        Memory.Database<UserInfo>.Instance.Remove(USER_INFO_KEY);
		Memory.Database<SharedObject>.Instance.Remove(USER_GAME_DATA_KEY);
   }

    protected override void PostForceUpdateDataVersion(Action callback)
    {
        Debug.Log("Finishing UPDATE DataVer......");
        if (AssetPiece.AreAllAssetsBundlesAlreadyDownloaded() == false)
        {
            // The section definition is created on first need and reused on later updates.
            if (this._loaderDownload == null)
            {
                this._loaderDownload = ModelLocator.instance.navigationManager.CreateDefinition("LoadingDownload", "Prefabs/SinglePlayer/Loading/LoaderDownload", SectionDefinition.CreationType.ON_DEMAND_VOLATILE, "Loading", false);
            }
            // callback is handed to the loading screen's data instead of being called here, so it
            // runs only when that screen invokes it.
            ModelLocator.instance.navigationManager.OpenSection(this._loaderDownload, new LoadingDownloading.ScreenData(callback));
        }
        else
        {
            callback();
		}
    }

	public void SaveUserGameData(SharedObject so, UserInfo user)
	{
		// If either value is missing, both are overwritten with the current user's values; for
		// example, a present id with a missing token still has its id replaced.
		if (so.ObjectVar.getString("usrid") == null || so.ObjectVar.getString("usrt") == null) {
			so.ObjectVar.set ("usrid", user.Id);
			so.ObjectVar.set ("usrt", user.Token);
		}

		Memory.Database<SharedObject>.Instance.Put (USER_GAME_DATA_KEY, so, false);
	}

	public SharedObject LoadUserGameData()
	{
		return Memory.Database<SharedObject>.Instance.Get (USER_GAME_DATA_KEY, false);
	}

	public bool ExistsUserGameData()
	{	
		return Memory.Database<SharedObject>.Instance.Exists (USER_GAME_DATA_KEY);
	}
}

/*
 * Loads the game parameters and the user at startup through two chains of remote calls on one
 * shared singleton. InitializeSequence asks "ds" for a blob-store URL and downloads and parses the
 * game parameters. It then logs in through "lscaus", saves the updated user and ends in the ok
 * callback, with each step reading its handlers from lastUsedCallbackParams. The
 * RetrieveLoginDataFromServer overloads instead send one "aios" request, after a Facebook login on
 * web players, then download and parse the parameters and the user in coroutines. Their handlers
 * and progress live in _callbackParams, which the reconnection overload reuses.
 */
using System;
using System.Collections;
using Bean;
using Commons;
using Native;
using UnityEngine;
using System.Diagnostics;
using ValterenResources;


namespace Net
{
	public class InitAPI : AbstractAPI
	{
		/// <summary>
		/// The only instance. The private constructor prevents others, so both login chains share
		/// the fields below.
		/// </summary>
		public static readonly InitAPI Instance = new InitAPI();
		
		private InitAPI()
		{
		}
		
		/// <summary>
		/// Optional hook, run after the game parameters are parsed in the InitializeSequence chain;
		/// null skips it.
		/// </summary>
		private MockGameData _mockGameData;
		public void setMockGameData(MockGameData mockGame)
		{
			_mockGameData = mockGame;
		}
		
		/// <summary>
		/// Optional hook, given the in-memory user after LoginUserResult updates and saves it; null
		/// skips it.
		/// </summary>
		private MockUserData _mockUserData;
		public void setMockUserData(MockUserData mockUser)
		{
			_mockUserData = mockUser;
		}
		
		/// <summary>
		/// Replaces the final callback of the last InitializeSequence call. It dereferences
		/// lastUsedCallbackParams, so before any InitializeSequence call it throws
		/// NullReferenceException.
		/// </summary>
		public void ChangeFinalOkCalback(Action okCallback)
		{
			lastUsedCallbackParams.okCallback = okCallback;
		}
		
		/// <summary>
		/// A second InitializeSequence call overwrites these, so replies still pending from the
		/// first chain then use the new handlers.
		/// </summary>
		private CallbackParams lastUsedCallbackParams;
		
		public void InitializeSequence(Action okCallback,
			WorkOnDataVerResult _workOnDataVerResult,
			UserData _memoryUser, 
			WorkOnUserResult _workOnUserResult, 
			AbstractRequest.HandleServiceError errorHandler)
		{
			this.lastUsedCallbackParams = new CallbackParams() {
				okCallback = okCallback,
				workOnDataVerResult = _workOnDataVerResult,
				errorHandler = errorHandler,
				memoryUser = _memoryUser,
				workOnUserResult = _workOnUserResult
			};
			
			// Starts the chain with an empty request to "ds". The reply goes to GetDataVerResult
			// and failures go to the caller's error handler.
			ServiceProvider.Instance.getRemoteService().Call(
					(SharedObject)null,
					"ds",
					GetDataVerResult, 
					lastUsedCallbackParams.errorHandler,
					null,
					false,
					false);
		}

		private void GetDataVerResult(SharedObject resultObj, object internalParams)
		{
			string url = resultObj.ObjectVar.getString("d_ap");
            
			ServiceProvider.Instance.getWebResourceService().CallForBlobStore(url, 
                                                                              GameParamsResult, 
                                                                              lastUsedCallbackParams.errorHandler);
		}

		private void GameParamsResult(byte[] resultObj, object internalParams)
		{
			SharedObject gameParamsSharedObject = WebResourceService.ParseSharedObject(resultObj);
			// The caller parses the parameters before the mock hook and the login request run, so
			// both see the new data.
			lastUsedCallbackParams.workOnDataVerResult(gameParamsSharedObject);
			
			if (_mockGameData != null)
			{	
				_mockGameData();
			}
			
			//call lscaus service
			LoginUser();
		}

		/// <summary>
		/// Public, yet it still uses the handlers of the last InitializeSequence call. Without a
		/// saved user that has an id, the request carries no "u" or "t".
		/// </summary>
		public void LoginUser()
		{
			SharedObject reqSO = new SharedObject();
			
			ObjectVar reqOV = reqSO.ObjectVar;
			UserData user = ModelService.getInstance().LoadPersistentUserData();
			
			if(user != null && user.Id != null)
			{
				reqOV.set("u", user.Id);
				reqOV.set("t", user.Token);
			}
			
			ServiceProvider.Instance.getRemoteService().Call(
					reqSO,
					"lscaus",
					LoginUserResult, 
					lastUsedCallbackParams.errorHandler,
					null,
					false,
					false);
		}
		
		private void LoginUserResult(SharedObject resultObj, object internalParams)
		{
			ModelService srvModel = ModelService.getInstance();
			// The reply updates the inventory of the user given to InitializeSequence, and that
			// user is saved as the persistent user before the caller's handler sees the reply.
			lastUsedCallbackParams.memoryUser.UpdateInventory(resultObj);
			
			
			srvModel.SavePersistentUserData(lastUsedCallbackParams.memoryUser);
			
			lastUsedCallbackParams.workOnUserResult(resultObj);
			
			if (_mockUserData != null)
			{
				_mockUserData(lastUsedCallbackParams.memoryUser);
			}
			
			// Runs last, so the caller regains control only after the user is stored and parsed.
			lastUsedCallbackParams.okCallback();
		}
		
		
		// utilzado en reconexion
		public void RetrieveLoginDataFromServer(Action replaceDataCallback)
		{
			// Reconnection path. It keeps the handlers of the last full call and only adds
			// replaceDataCallback, so a full overload must run first or _callbackParams is null.
			// It resends the request object saved by the last full call that had input, or null if
			// none had.
			this._callbackParams.replaceDataCallback = replaceDataCallback;
			
			this.InternalRetrieveLoginDataFromServer(null, null, false, this._initialSharedObject);
		}
		// Utilizado en la gran mayoria de los casos
		private AllInOneCallbackParams _callbackParams = null;
		/// <summary>
		/// Passes no input, so the request object saved for reconnection is left as it was.
		/// </summary>
		public void RetrieveLoginDataFromServer(string fakeFacebookId,
		                                        string fakeFacebookAuth, 
		                                        bool reautorizeWithPublishPermissions,
		                                        AbstractRequest.HandleServiceError errorCallback,
		                                        WorkOnDataVerResult workOnDataVerResult,
		                                        Func<SharedObject, IEnumerator> workOnUserResult,
		                                        FriendsAPI friendsAPI,
		                                        Action onUpdateBuild)
		{
			this.RetrieveLoginDataFromServer(fakeFacebookId, fakeFacebookAuth, reautorizeWithPublishPermissions, errorCallback, workOnDataVerResult, workOnUserResult, friendsAPI, onUpdateBuild, null);
		}
		private SharedObject _initialSharedObject = null;
		public void RetrieveLoginDataFromServer(string fakeFacebookId,
		                                        string fakeFacebookAuth, 
		                                        bool reautorizeWithPublishPermissions,
		                                        AbstractRequest.HandleServiceError errorCallback,
		                                        WorkOnDataVerResult workOnDataVerResult,
		                                        Func<SharedObject, IEnumerator> workOnUserResult,
		                                        FriendsAPI friendsAPI,
		                                        Action onUpdateBuild,
			                                    SharedObject input)
		{
			// Each full call gets a fresh holder, so dataVerIsParsed starts false, the parameters
			// and user are parsed again, and any pending replaceDataCallback is dropped.
			this._callbackParams = new AllInOneCallbackParams();
			this._callbackParams.errorHandler = errorCallback;
			this._callbackParams.workOnDataVerResult = workOnDataVerResult;
			this._callbackParams.workOnUserResult = workOnUserResult;
			this._callbackParams.friendsAPI = friendsAPI;
			this._callbackParams.onUpdateBuild = onUpdateBuild;
			
			this.InternalRetrieveLoginDataFromServer(fakeFacebookId, fakeFacebookAuth, reautorizeWithPublishPermissions, input);
		}
		
		private void InternalRetrieveLoginDataFromServer(string fakeFacebookId,
		                                                 string fakeFacebookAuth, 
		                                                 bool reautorizeWithPublishPermissions,
		                                                 SharedObject input)
		{
			SharedObject reqSO = new SharedObject();
			// With input, the caller's own object is sent and the fields below are written into
			// it. _initialSharedObject keeps a separate new object that input was merged into
			// before those writes.
			if(input != null)
			{
				//this is done because also the server will use that object
				//for callback when you change an online user
				this._initialSharedObject = reqSO;
				this._initialSharedObject.mergeWith(input);
				
				reqSO = input;
			}
	
			ObjectVar reqOV = reqSO.ObjectVar;
			
			if (ModelService.getInstance().ExistsPersistentUserData())
			{
				UserData user = ModelService.getInstance().GetCurrentUser();
				
				if(user != null && user.Id != null)
				{
					reqOV.set("u", user.Id);
					reqOV.set("t", user.Token);
				}
				// A saved user that can't be read gets the default language, as with none saved.
				reqOV.set("lan", user != null ? user.Language : "en");
			}
			else
			{
				//Setting default value
				reqOV.set("lan", "en");
			}
			
			reqOV.set("bv", ConfigFactory.Instance.GetGameConfig.GetGameVersion());

            // Platform code is "a" unless the player is an iPhone ("i") or a Windows or OS X web
            // player ("w"), so editors and desktop builds also send "a".
            string platform = "a";
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) platform = "i";
            if (UnityEngine.Application.platform == RuntimePlatform.WindowsWebPlayer || UnityEngine.Application.platform == RuntimePlatform.OSXWebPlayer) platform = "w";
            reqOV.set("pl", platform);

            // False for a new full call; on reconnection it is true once
            // AfterRetrieveLoginDataResult has run.
            reqOV.set("dvp", this._callbackParams.dataVerIsParsed);
			reqOV.set("q", 20);
			
			reqOV.set("dlang", UnityEngine.Application.systemLanguage.ToString());
			reqOV.set("gpn", ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix());
			
			// Web players log in through Facebook
			if(UnityEngine.Application.platform == RuntimePlatform.OSXWebPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				// Facebook problems go to the caller's error handler with no request, and nothing
				// is sent. On success the id and token are added and the request goes out.
				LoginResult fbLoginResult = new LoginResult((fbId, fbAuthToken, problems) => {
					if(problems != null)
					{
						this._callbackParams.errorHandler(null, problems, null);
						return;
					}
					
					reqOV.set("fi", fbId);
					reqOV.set("fat", fbAuthToken);
					
					this.callAllInOneService(reqSO);
				});
				NativeFactory.Instance.Facebook.Login(fakeFacebookId, fakeFacebookAuth, fbLoginResult, reautorizeWithPublishPermissions);
			}
			else
			{
				this.callAllInOneService(reqSO);
			}
		}
		
		private void callAllInOneService(SharedObject reqSO)
		{
			// Both handlers stop the watch, but only a successful reply logs the time.
			Stopwatch stopWatch = new Stopwatch();
			
			stopWatch.Start();
			
			RemoteService.HandleServiceResult handleResult = (SharedObject resultObj, object internalParams) => {
				stopWatch.Stop();
				
				// Logs the Seconds component of the elapsed time, so 2.7 s logs 2 and 65 s logs 5.
				Metrics.LogLoginTime(stopWatch.Elapsed.Seconds);
				
				this.RetrieveLoginDataFromServerResult(resultObj, internalParams);
			};
			
			AbstractRequest.HandleServiceError handleError = (AbstractRequest originalRequest, System.Exception exception, object internalParams) => {
				stopWatch.Stop();
				
				this._callbackParams.errorHandler(originalRequest, exception, internalParams);
			};
			
			ModelService srvModel = ModelService.getInstance();
			
			ServiceProvider.Instance.getRemoteService().Call(reqSO,
					"aios", 
					handleResult, 
					handleError,
					null,
					// Sends the saved user's id and token, when the saved user can be read.
					srvModel.ExistsPersistentUserData() && srvModel.GetCurrentUser() != null,
					false,
					25);
		}
		
		private void RetrieveLoginDataFromServerResult(SharedObject resultObj, object internalParams)
		{
			// Kept for the user parsing done later, either in AfterRetrieveLoginDataResult or in
			// the reconnection branch.
			this._callbackParams.loginData = resultObj;
			
			// A reply flagged "ubv" runs onUpdateBuild, or logs an error when none was given.
			// Loading goes on either way.
			if (resultObj.ObjectVar.getBooleanNullIsFalse("ubv"))
			{
				if (this._callbackParams.onUpdateBuild != null)
				{
					this._callbackParams.onUpdateBuild();
				}
				else
				{
					UnityEngine.Debug.LogError("Device build must be updated, but the callback was null!");
				}
			}
			
			// Reconection scenario, user data was already parsed
			if(this._callbackParams.replaceDataCallback != null 
			   && this._callbackParams.dataVerIsParsed)
			{
				// The user parsing only waits for the frame's end, so it is run to its end here, before
				// the callback.
				IEnumerator userParsing = this._callbackParams.workOnUserResult(this._callbackParams.loginData);
				while (userParsing.MoveNext()) { }
				
				this._callbackParams.replaceDataCallback();
				// Cleared, so the next reply handled with this holder takes the coroutine branch.
				this._callbackParams.replaceDataCallback = null;
			}
			else
			{
				// Covers the first login, and also a reconnection made before the parameters were
				// parsed.
				MonoBehaviourUtils.ExecuteCoroutine(UpdateDataVersion(resultObj, null));
			}
		}
		
		/// <summary>
		/// Public, so the parameters can be reloaded from another reply with a callback. Download
		/// errors go to the error handler of the last full call.
		/// </summary>
		public IEnumerator UpdateDataVersion(SharedObject resultObj, Action callback)
		{
			// Cuando esta iteracion termina, el objeto ya esta inicializado.
			yield return new WaitForEndOfFrame();
			
			string paramUrl = resultObj.ObjectVar.getString("d_ap");
			
			WebResourceService.ResultHandler blobStoreCallback = (byte[] resultObject, object internalParams) => {
				MonoBehaviourUtils.ExecuteCoroutine(AfterRetrieveLoginDataResult(resultObject, callback));
			};
			
			ServiceProvider.Instance.getWebResourceService().CallForBlobStore(paramUrl, 
                                                                              blobStoreCallback,
                                                                              this._callbackParams.errorHandler);
		}
		
		private IEnumerator AfterRetrieveLoginDataResult(byte[] resultObj, Action callback)
		{
			yield return new WaitForEndOfFrame();
			// Cuando esta iteracion termina, el objeto ya esta inicializado.
			SharedObject gameParamsSharedObject = WebResourceService.ParseSharedObject(resultObj);
				
			// 1) Game Params Parsing
			this._callbackParams.workOnDataVerResult(gameParamsSharedObject);
			
			// The caller goes on once the new data is parsed, so its bundles are seen as missing.
			if(callback != null)
			{
				callback();
			}
			
			// The flag is read before it is set, so only the first run after a full call parses
			// the user; later runs through UpdateDataVersion skip it.
			bool userIsParsed = this._callbackParams.dataVerIsParsed;
			this._callbackParams.dataVerIsParsed = true;
			
			// 2) User Data Parsing, at login only: a later data refresh keeps the user as the replies since then left it
			if (!userIsParsed)
				yield return MonoBehaviourUtils.ExecuteCoroutine(this._callbackParams.workOnUserResult(this._callbackParams.loginData));//waits untill the coroutine ends --> than would return
			
			// Runs after the user is parsed; a current user with a Facebook id gets a friends
			// fetch.
			if (ModelService.getInstance().GetCurrentUser().FacebookId != null)
			{
				this._callbackParams.friendsAPI.TryGetFriends(false);
			}
			
			// Used on a reconnection whose parameters were not yet parsed; it runs here after both
			// parsings.
			if(this._callbackParams.replaceDataCallback != null)
			{
				this._callbackParams.replaceDataCallback();
			}
		}
		
		//modifica el user pasado por parametro!
		public void ParseUserData(SharedObject resultObj, UserData user)
		{
			// Same update and save as LoginUserResult, but for a reply and a user the caller
			// supplies.
			ModelService srvModel = ModelService.getInstance();
			user.UpdateInventory(resultObj);

			srvModel.SavePersistentUserData(user);
		}
		
		private sealed class CallbackParams
		{
			public AbstractRequest.HandleServiceError errorHandler;
			public Action okCallback;
			public WorkOnDataVerResult workOnDataVerResult;
			public UserData memoryUser;
			public WorkOnUserResult workOnUserResult;
		}
		
		/// <summary>
		/// State of one full RetrieveLoginDataFromServer call: its handlers, the last login reply
		/// and whether the parameters were parsed.
		/// </summary>
		private sealed class AllInOneCallbackParams
		{
			public AbstractRequest.HandleServiceError errorHandler;
			public SharedObject loginData;
			public Func<SharedObject, IEnumerator> workOnUserResult;
			public Action replaceDataCallback;
			public WorkOnDataVerResult workOnDataVerResult;
			public FriendsAPI friendsAPI;
			public Action onUpdateBuild;
			public bool dataVerIsParsed;
		}
	}
}

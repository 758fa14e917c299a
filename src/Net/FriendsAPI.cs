/*
 * Loads and caches the user's Facebook friends, split into those with and without the app, and
 * handles Facebook login and account upgrade. TryGetFriends asks the server at most once until
 * InvalidateCache resets its two guard flags. The response rebuilds both lists and raises
 * FriendsLoaded. FacebookLogin stores the init API and callbacks in fields that FBLoginHandler and
 * AfterFbLogin read later. For a known user the identity is switched and login data reloaded
 * before the callbacks; otherwise the callbacks run and the friends carried in the login response
 * are loaded.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Bean;

namespace Net
{
    public class FriendsAPI : AbstractAPI
    {
        /// <summary>
        /// Set by FacebookLogin and read by its response handler; a second login before the first
        /// answers overwrites them.
        /// </summary>
        private InitAPI initAPI;
        private Action<bool> afterFbAuthCallback;
        private Action afterReplaceDataCallback;
        private Action friendsLoadedAction;

        /// <summary>
        /// Calling blocks overlapping requests and called blocks repeats after success; both are
        /// cleared by InvalidateCache and by the Facebook failure handler.
        /// </summary>
        private bool friendRemoteServiceCalling = false;
        private bool friendRemoteServiceCalled = false;
        private readonly List<ActiveUser> _facebookFriendsWithApp = new List<ActiveUser>(50);
        private readonly List<ActiveUser> _facebookFriendsWithoutApp = new List<ActiveUser>(200);

        public FriendsAPI() : base() { }

        public event Action FriendsLoaded
        {
            add { friendsLoadedAction += value; }
            remove { friendsLoadedAction -= value; }
        }

        /// <summary>
        /// Both list properties return copies, so callers cannot change the cached lists.
        /// </summary>
        public List<ActiveUser> FriendsWithApp
        {
            get { return new List<ActiveUser>(_facebookFriendsWithApp); }
        }

        public List<ActiveUser> FriendsWithOutApp
        {
            get { return new List<ActiveUser>(_facebookFriendsWithoutApp); }
        }

        public void TryGetFriends(bool useNormalProblemsHandler)
        {
            if (friendRemoteServiceCalling || friendRemoteServiceCalled)
            {
                return;
            }
            friendRemoteServiceCalling = true;
            // With the Facebook handler a failed request only resets the flags, so a later
            // TryGetFriends can ask again.
            AbstractRequest.HandleServiceError problemsHandler = (useNormalProblemsHandler) ?
                    (AbstractRequest.HandleServiceError)GenericNetworkProblemsHandler :
                    (AbstractRequest.HandleServiceError)FacebookProblemsHandler;

            ServiceProvider.Instance.getRemoteService().Call(
                    null,
                    "sffss",
                    InternalGetFriendsResponse,
                    problemsHandler,
                    null,
                    true, false, 60, 3
            );
        }

        public void FacebookLogin(string userFacebookId, string fbAccessToken, InitAPI _initAPI, Action<bool> okCallback, Action _afterReplaceDataCallback)
        {
            this.initAPI = _initAPI;
            this.afterFbAuthCallback = okCallback;
            this.afterReplaceDataCallback = _afterReplaceDataCallback;

            SharedObject request = new SharedObject();

            ObjectVar requestObjVar = request.ObjectVar;
            requestObjVar.set("fi", userFacebookId);
            requestObjVar.set("fat", fbAccessToken);

            ServiceProvider.Instance.getRemoteService().Call(
                request,
                "rfiss",
                FBLoginHandler,
                GenericNetworkProblemsHandler,
                null,
                true, true, 45, 2
            );
        }

        public void UpgradeToFacebookAccount(string userFacebookId, string fbAccessToken, Action okCallback)
        {
            SharedObject request = new SharedObject();

            ObjectVar requestObjVar = request.ObjectVar;
            requestObjVar.set("fi", userFacebookId);
            requestObjVar.set("fat", fbAccessToken);

            ServiceProvider.Instance.getRemoteService().Call(
                request,
                "utfa",
                GenericEmptyResponse,
                GenericNetworkProblemsHandler,
                okCallback
            );
        }

        public void InvalidateCache()
        {
            friendRemoteServiceCalled = false;
            friendRemoteServiceCalling = false;
        }

        public List<ActiveUser> GetFriendsCurrentlyAtLevel(string lastLevelId, int maxQty, string mapKey)
        {
            List<ActiveUser> result = new List<ActiveUser>();
            foreach (ActiveUser friend in _facebookFriendsWithApp)
            {
                // A friend matches when the level recorded under mapKey equals lastLevelId, or
                // when their last level done does. Scanning stops once maxQty matches are found.
                // With maxQty 0 the count never equals it, so every match is returned.
                if ((mapKey != null && friend.LastLevelsDoneMap.ContainsKey(mapKey)
                        && lastLevelId.Equals(friend.LastLevelsDoneMap[mapKey])) || lastLevelId.Equals(friend.LastLevelDone))
                {
                    result.Add(friend);
                    if (maxQty == result.Count)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private void FBLoginHandler(SharedObject resultObj, object internalParams)
        {
            // "peu" is read as false when absent.
            bool existsUser = resultObj.ObjectVar.getBooleanNullIsFalse("peu");
            Action afterLoggedAction = () => { AfterFbLogin(existsUser); };

            if (existsUser)
            {
                // The user logs in with another userid
                UserData user = ModelService.getInstance().GetCurrentUser();

                // set the user (id and token)
                string userId = resultObj.ObjectVar.getString("_i");
                string userToken = resultObj.ObjectVar.getString("t");
                // The current user is switched to the id and token of the existing account and
                // saved before the login data is reloaded. Because the callbacks are passed to the
                // reload, they run only afterwards.
                user.Id = userId;
                user.Token = userToken;

                // Invalidate user data
                ModelService.getInstance().SavePersistentUserData(user);

                // Get persisted level status
                initAPI.RetrieveLoginDataFromServer(afterLoggedAction);
            }
            else
            {
                // It uses 'afterFbAuthCallback' without calling replace user
                // that is what 'anonymous user' need
                afterLoggedAction();
                // Here the callbacks run before the friend lists are refilled; FriendsLoaded is
                // raised afterwards. The true argument is ignored by the handler.
                InternalGetFriendsResponse(resultObj, true);
            }
        }

        private void InternalGetFriendsResponse(SharedObject resultObj, object internalParams)
        {
            // Each response fully replaces both lists.
            _facebookFriendsWithApp.Clear();
            _facebookFriendsWithoutApp.Clear();

            var objectsToRemove = new List<ObjectVar>();
            foreach (ObjectVar obj in resultObj.Items)
            {
                string type = obj.getString("_t");
                // Both item types become friends, but only "friend" items are removed from the
                // shared result; "actusr" items stay for other consumers.
                if ("actusr".Equals(type) || "friend".Equals(type))
                {
                    ActiveUser activeUser = new ActiveUser(obj);
                    if (activeUser.HasAppInstalled)
                    {
                        _facebookFriendsWithApp.Add(activeUser);
                    }
                    else
                    {
                        _facebookFriendsWithoutApp.Add(activeUser);
                    }
                }
                // else: Unknown objects are ignored
                if ("friend".Equals(type))
                {
                    objectsToRemove.Add(obj);
                }
            }

            foreach (ObjectVar o in objectsToRemove)
            {
                resultObj.removeItem(o);
            }

            Debug.Log("FriendsAPI: friendsCached");
            // Marks the cache filled so TryGetFriends makes no further calls until
            // InvalidateCache.
            friendRemoteServiceCalled = true;
            friendRemoteServiceCalling = false;

            if (friendsLoadedAction != null)
            {
                friendsLoadedAction();
            }
        }

        private void AfterFbLogin(bool existsUser)
        {
			// The replace-data callback always runs before the auth callback, and either may be
			// null.
			if (afterReplaceDataCallback != null)
            {
				afterReplaceDataCallback();
            }

			if (afterFbAuthCallback != null)
            {
				afterFbAuthCallback(existsUser);
            }
        }

        private void FacebookProblemsHandler(AbstractRequest originalRequest, Exception exception, object internalParams)
        {
            InvalidateCache();
        }
    }
}

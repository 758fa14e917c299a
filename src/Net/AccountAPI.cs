/*
 * Account and settings requests to the remote service. Each public method packs its arguments into
 * a SharedObject under short keys, calls one named remote operation, and passes the caller's
 * callback as internalParams so the success handler can invoke it. Most replies are ignored
 * through GenericEmptyResponse; VerifyAccountResponse and GetProfilesResultHandler parse the reply
 * before calling back. Plain setting changes share ModifyAccountDataValuesImpl, whose failure
 * handler only logs.
 */
using System;
using System.Collections.Generic;
using Bean;
using SmoothMoves;

namespace Net {
    public class AccountAPI : AbstractAPI {
        public AccountAPI() {
        }
        
        public void ChangeLanguage(string lang, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("l", lang);
            // Uses the shared failure handler from the game config, unlike the settings calls
            // below, which only log failures.
            ServiceProvider.Instance.getRemoteService().Call(keys, "chllanms",
                                                      GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }
        
        public void SetAccountData(string nick, string pass, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("nn", nick);
            keys.ObjectVar.set("pw", pass);
            ServiceProvider.Instance.getRemoteService().Call(keys, "macs",
                                                      GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }
        
        public void SaveUserGenericData(UserData user, Dictionary<string, string> completeDict, Action callback) {
            // The dictionary is flattened into one string, with '|' and '=' as the separators
            // handed to the helper, and sent as a single value.
            string prefsString = ObjectVar.GetStringFromStringStringDictionary(completeDict, '|', '=');
            var keys = new SharedObject();
            keys.ObjectVar.set("v", prefsString);
            ServiceProvider.Instance.getRemoteService().Call(keys, "chguprss",
                                                      GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }
        
        public void SendLogs(List<LogHook.ClientLogEntry> logs, Action okCallback) {
            // Failures go to the logging-only handler, so a failed send is only logged.
            var request = new SharedObject();
            
            string userIdVar = null;
            string userAsSoString = null;
            
            var user = ModelService.getInstance().GetCurrentUser();
            // With no current user both fields are sent as null; otherwise c carries the whole
            // user serialized through SharedObject's ToString.
            if (user != null) {
                userIdVar = user.Id;
                userAsSoString = new SharedObject(user).ToString();
            }
            
            request.ObjectVar.set("u", userIdVar);
            request.ObjectVar.set("c", userAsSoString);
            
            foreach (LogHook.ClientLogEntry entry in logs) {
                // Each log entry becomes one list item on the request, in the order of logs,
                // holding its type, text and stack.
                var itemOfList = new ObjectVar();
                request.addItem(itemOfList);
                
                itemOfList.set("t", entry.Type);
                itemOfList.set("l", entry.Log);
                itemOfList.set("s", entry.Stack);
            }
            
            // La gente muchas veces esta perdida para mandar los reportes
            // cortamos el response cycle pero dejamos armado por si alguna vez se puede hacer algo 
            ServiceProvider.Instance.getRemoteService().Call(request, "clsvice", GenericEmptyResponse, GenericEmptyNetworkProblemsHandler, okCallback, false, false);
        }
        
        /// <summary>
        /// The callback receives, in order, whether du and ip were set and the values under _i and
        /// t.
        /// </summary>
        public void VerifyAccount(string email, string pass, Action<bool, bool, string, string> callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("em", email);
            keys.ObjectVar.set("pw", pass);
            //Verify is used to check the validity of the email, password and returns whether we should prompt a confirmation dialog first
            ServiceProvider.Instance.getRemoteService().Call(keys, "vacs",
            VerifyAccountResponse, GenericNetworkProblemsHandler, callback);
        }
        
        /// <summary>
        /// Missing du or ip flags read as false, while _i and t may come back null. internalParams
        /// must be the Action&lt;bool, bool, string, string&gt; from VerifyAccount, since otherwise
        /// the as-cast yields null and the call throws.
        /// </summary>
        protected void VerifyAccountResponse(SharedObject resultObj, object internalParams) {
            var ov = resultObj.ObjectVar;
            var deleteUser = ov.getBooleanNullIsFalse("du");
            var isPaidUser = ov.getBooleanNullIsFalse("ip");

            var accId = ov.getString("_i");
            var accType = ov.getString("t");

            (internalParams as Action<bool, bool, string, string>).Invoke(deleteUser, isPaidUser, accId, accType);
        }
        
        public void PushNotificationChangeState(bool enabled, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("v", enabled);
            ServiceProvider.Instance.getRemoteService().Call(keys, "cppsfu",
                                                      GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }
        
        public void ModifyWatchedVideoValue(bool watchedVideo, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("wvd", watchedVideo);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        public void ModifyLeftModeValue(bool leftModeOn, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("lmo", leftModeOn);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        public void ModifyFacebookLikeValue(bool facebookLike, Action callback) {
            var keys = new SharedObject();
            // hack: ignore the value and send the contrary one
            keys.ObjectVar.set("fbl", !facebookLike);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        public void ModifyMusicAndFxValues(bool musicOn, bool fxOn, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("ms", musicOn);
            keys.ObjectVar.set("fx", fxOn);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        /// <summary>
        /// Sends all three flags in one request, with the same keys the single-setting methods send
        /// separately.
        /// </summary>
        public void ModifySettings(bool leftModeOn, bool musicOn, bool fxOn, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("lmo", leftModeOn);
            keys.ObjectVar.set("ms", musicOn);
            keys.ObjectVar.set("fx", fxOn);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        public void ModifyLeaderboardRewardsWatched(Action callback) {
            var keys = new SharedObject();
            // The value is always true, so this only ever sets the flag.
            keys.ObjectVar.set("lrw", true);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        public void ModifyCountry(string newCountryId, Action callback) {
            var keys = new SharedObject();
            keys.ObjectVar.set("nci", newCountryId);
            ModifyAccountDataValuesImpl(keys, callback);
        }
        
        /// <summary>
        /// Every settings change goes through one remote operation with the logging-only failure
        /// handler, so a failed change is logged and that handler does not run the callback.
        /// </summary>
        private void ModifyAccountDataValuesImpl(SharedObject reqSO, Action callback) {
            ServiceProvider.Instance.getRemoteService().Call(reqSO, "masms",
                                                      GenericEmptyResponse, GenericEmptyNetworkProblemsHandler, callback);
        }
        
        public void GetProfileForUser(string anotherUserId,
                                      bool sendAlsoMyself, 
                                      Action<List<UserProfile>> okCallback) {
            var request = new SharedObject();
            request.ObjectVar.set ("aui", anotherUserId);
            request.ObjectVar.set ("sam", sendAlsoMyself);
            
            ServiceProvider.Instance.getRemoteService().Call(request, "gps", 
                                                      GetProfilesResultHandler, 
                                                      GenericNetworkProblemsHandler,
                                                      okCallback);
        }
        
        /// <summary>
        /// Sends an empty request and ignores the reply here, running only okCallback.
        /// </summary>
        public void UpdateUserInventoryFromServer(Action okCallback) {
            var request = new SharedObject();
            ServiceProvider.Instance.getRemoteService().Call(request, "eevvss", 
                                                      GenericEmptyResponse,
                                                      GenericNetworkProblemsHandler,
                                                      okCallback);
        }
        
        /// <summary>
        /// Keeps only reply items whose _t equals UserProfile.PROFILE_TYPE, in reply order, so
        /// other record kinds are skipped and the list may be empty. A null callback is skipped,
        /// but a callback of another type makes the as-cast null and the call throws.
        /// </summary>
        private void GetProfilesResultHandler(SharedObject resultObj, object internalParams) {
            var profiles = new List<UserProfile>();

            // procesamos desde el array
            foreach (var ov in resultObj.Items) {
                String poolType = ov.getString("_t");
                if (UserProfile.PROFILE_TYPE.Equals(poolType)) {
                    profiles.Add (new UserProfile(ov));
                }
            }
            
            if (internalParams != null) {
                (internalParams as Action<List<UserProfile>>).Invoke(profiles);
            }
        }
    }
}

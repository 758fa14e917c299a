/*
 * Wraps the remote calls for challenges and keeps two client-side caches. One is the challenge
 * list, which is refetched when empty, forced, or older than CHALLENGE_CACHE_TIME. The other is a
 * queue of random opponents, filled from the server in pages and consumed from the front. Callers'
 * callbacks travel to the response handlers as internalParams and are cast back there.
 * SetChallenges and SetOpponentsCache feed server data received elsewhere through the same
 * handlers with no callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Native;

using Bean;

namespace Net
{
    public class ChallengeAPI : AbstractAPI
    {
        public const int OPPONENTS_PAGE_SIZE = 20;

        /// <summary>
        /// Age in seconds after which the parameterless GetChallenges refetches the challenge list.
        /// </summary>
        private const int CHALLENGE_CACHE_TIME = 80; // seconds

        /// <summary>
        /// Opponents already fetched but not yet handed out; GetRandomChallengeOpponent removes
        /// what it returns, so no opponent is served twice from one fetch.
        /// </summary>
        private readonly List<ActiveUser> opponentsCache = new List<ActiveUser>();
        /// <summary>
        /// Quantity asked for by the call that triggered the latest server fetch. The response
        /// handler reads it, so overlapping requests overwrite each other's value.
        /// </summary>
        private int lastAskedOpponentsQty = 1;
        private readonly List<MiniChallengeMessage> _challengesCache = new List<MiniChallengeMessage>();
        /// <summary>
        /// Not running until the first challenge response, so the list never expires by age before
        /// that.
        /// </summary>
        private System.Diagnostics.Stopwatch lastTimeChallengesCacheModified = new System.Diagnostics.Stopwatch();

        public ChallengeAPI() : base() { }

        public void GetChallenges(bool forceNotUseCache, Action<List<MiniChallengeMessage>> callback)
        {
            UserData user = ModelService.getInstance().GetCurrentUser();

            // Users without PvP get an empty list and no server call is made.
            if (!user.HasUnlockedPvp)
            {
                callback(new List<MiniChallengeMessage>(0)); // Returns an empty list
                return;
            }

            // An empty cache also forces a fetch, so when the server has no challenges every call
            // goes back to the server.
            if (forceNotUseCache || _challengesCache.Count == 0)
            {
                ServiceProvider.Instance.getRemoteService().Call(
                    null,
                    "chs",
                    GetChallengesResponse,
                    GenericNetworkProblemsHandler,
                    callback
                );
            }
            else
            {
                // A copy is returned so callers cannot change the cache.
                callback(new List<MiniChallengeMessage>(_challengesCache));
            }
        }

        public void GetChallenges(Action<List<MiniChallengeMessage>> callback)
        {
            // Example: 81 seconds after the last refill, 81 > 80 forces a fetch. At 80 seconds or
            // less the cached list is used if it is not empty.
            bool forceNotUseCache = lastTimeChallengesCacheModified.IsRunning && lastTimeChallengesCacheModified.Elapsed.TotalSeconds > CHALLENGE_CACHE_TIME;
            GetChallenges(forceNotUseCache, callback);
        }

        private void GetChallengesResponse(SharedObject resultObj, object internalParams)
        {
            List<MiniChallengeMessage> challenges = new List<MiniChallengeMessage>();
            // The cache is replaced, not merged, and keeps only items typed "mcm"; other items are
            // skipped.
            _challengesCache.Clear();
            foreach (ObjectVar obj in resultObj.Items)
            {
                string type = obj.getString("_t");
                if ("mcm".Equals(type))
                {
                    challenges.Add(new MiniChallengeMessage(obj));
                }
            }
            _challengesCache.AddRange(challenges);
            // Restarting from zero dates the cache age from this refill.
            lastTimeChallengesCacheModified.Reset();
            lastTimeChallengesCacheModified.Start();
            // Null when called through SetChallenges, in which case only the cache is updated.
            if (internalParams != null)
            {
                ((Action<List<MiniChallengeMessage>>)internalParams)(challenges);
            }
        }

        public void GetMatchMeOpponentOrChallenge(Action<ActiveUser, ChallengeMessage> callback)
        {
            SharedObject userRequest = new SharedObject();
            // The server answers with either an opponent to play or an existing challenge.
            ServiceProvider.Instance.getRemoteService().Call(userRequest, "gmmeos", HandleGetMatchMeOpponentOrChallengeResult, GenericNetworkProblemsHandler, callback);
        }

        private void HandleGetMatchMeOpponentOrChallengeResult(SharedObject resultObj, object internalParams)
        {

            ActiveUser activeUser = null;
            ChallengeMessage challengeInfo = null;
            ObjectVar resultObjVar = resultObj.ObjectVar;
            // Exactly one of the two callback arguments is non-null. An "actusr" result is built
            // from the object var, anything else as a ChallengeMessage from the whole result.
            if ("actusr".Equals(resultObjVar.getString("_t")))
            {
                activeUser = new ActiveUser(resultObjVar);
            }
            else
            {
                challengeInfo = new ChallengeMessage(resultObj);
            }
            ((Action<ActiveUser, ChallengeMessage>)internalParams)(activeUser, challengeInfo);
        }

        public void GetChallengeInfo(string challengeId, Action<ChallengeMessage> callback)
        {
            SharedObject request = new SharedObject();
            request.ObjectVar.set("id", challengeId);
            ServiceProvider.Instance.getRemoteService().Call(request, "gci", GetChallengeInfoResponse, GenericNetworkProblemsHandler, callback);
        }

        /// <summary>
        /// Variant for callers that supply their own result handler and parameters instead of a
        /// typed callback.
        /// </summary>
        public void GetChallengeInfo(string challengeId, RemoteService.HandleServiceResult processResultAction, object internalParams)
        {
            SharedObject request = new SharedObject();
            request.ObjectVar.set("id", challengeId);
            ServiceProvider.Instance.getRemoteService().Call(request, "gci", processResultAction, GenericNetworkProblemsHandler, internalParams);
        }

        private void GetChallengeInfoResponse(SharedObject resultObj, object internalParams)
        {
            ((Action<ChallengeMessage>)internalParams)(new ChallengeMessage(resultObj));
        }

        public void GetRandomChallengeOpponent(string lang, int qty, Action<List<ActiveUser>> okCallback)
        {
            // Serves from the front of the queue when it holds enough. For example, with 5 cached
            // and qty 3, three are returned and two remain. With 2 cached and qty 3, a full page
            // is fetched instead.
            if (opponentsCache.Count >= qty)
            {
                List<ActiveUser> activeUsers = new List<ActiveUser>(opponentsCache.GetRange(0, qty));
                opponentsCache.RemoveRange(0, qty);
                okCallback(activeUsers);
            }
            else
            {
                // The server is always asked for a full page, not qty, and the remembered qty
                // decides how many are served once it answers.
                lastAskedOpponentsQty = qty;
                GetRandomChallengeOpponentFromServer(lang, OPPONENTS_PAGE_SIZE, okCallback);
            }
        }

        private void GetRandomChallengeOpponentFromServer(string lang, int qty, Action<List<ActiveUser>> okCallback)
        {
            SharedObject request = new SharedObject();
            ObjectVar requestObjectVar = request.ObjectVar;
            requestObjectVar.set("lan", lang);
            requestObjectVar.set("q", qty);

            ServiceProvider.Instance.getRemoteService().Call(
                request,
                "gchosm",
                InternalGetAChallegeResponse,
                GenericNetworkProblemsHandler,
                okCallback
            );
        }

        private void InternalGetAChallegeResponse(SharedObject resultObj, object internalParams)
        {
            // Every opponent in the response is tagged with the response's "clan" value.
            string clan = resultObj.ObjectVar.getString("clan");
            List<ObjectVar> objectsToRemove = new List<ObjectVar>();
            foreach (ObjectVar obj in resultObj.Items)
            {
                string type = obj.getString("_t");
                if ("actusr".Equals(type))
                {
                    ActiveUser actUser = new ActiveUser(obj);
                    actUser.set("clan", clan);
                    opponentsCache.Add(actUser);
                    // Consumed opponent items are collected and removed after the loop, so Items
                    // isn't modified while it is iterated. Items of other types stay in the shared
                    // result.
                    objectsToRemove.Add(obj);
                }
                // else: Unknown objects are ignored
            }

            foreach (ObjectVar o in objectsToRemove)
            {
                resultObj.removeItem(o);
            }

            if (internalParams != null)
            {
                // Because the quantity passed is never above the queue size, the cache branch is
                // always taken and the clan passed as language is not used. An empty response
                // yields an empty list.
                Action<List<ActiveUser>> userOkCallback = (Action<List<ActiveUser>>)internalParams;
                // Serves up to lastAskedOpponentsQty opponents from the refilled queue; no more than
                // it holds are asked for, so the call doesn't go to the server again. If the server
                // returned fewer, the caller gets what is available.
                GetRandomChallengeOpponent(clan, Math.Min(opponentsCache.Count, lastAskedOpponentsQty), userOkCallback);
            }
        }

        public void SetChallenges(SharedObject sharedObject)
        {
            // Also restarts the cache age, exactly as a fetched response would.
            GetChallengesResponse(sharedObject, null);
        }

        public void SetOpponentsCache(SharedObject sharedObject)
        {
            // Appends to the opponent queue rather than replacing it.
            InternalGetAChallegeResponse(sharedObject, null);
        }

        public void InvalidateOpponentsCache()
        {
            opponentsCache.Clear();
        }

        /// <summary>
        /// The next GetChallenges fetches because the list is empty; the stopwatch keeps running.
        /// </summary>
        public void InvalidateChallengesCache()
        {
            _challengesCache.Clear();
        }

        public void StartChallenge(string opponentId, GameplayData gameplay, string lang, Action callback)
        {
            // The request carries the opponent id and language in its object var and the played
            // gameplay as an item.
            var so = new SharedObject();

            var soVar = so.ObjectVar;
            soVar.set("f", opponentId);
            soVar.set("lan", lang);

            so.addItem(gameplay);

            ServiceProvider.Instance.getRemoteService().Call(so, "fch",
                    GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }

        public void EndChallenge(string challengeId, List<GameplayData> gameplays, Action callback)
        {
            var so = new SharedObject();

            so.ObjectVar.set("id", challengeId);

            // Every gameplay is attached as an item of one request.
            foreach (GameplayData gd in gameplays)
            {
                so.addItem(gd);
            }
            ServiceProvider.Instance.getRemoteService().Call(so, "etr",
                    GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }

        public void ResignChallenge(string challengeId, Action callback)
        {
            ResignChallenge(challengeId, new SharedObject(), callback);
        }

        public void ResignChallenge(string challengeId, SharedObject reqSO, Action callback)
        {
            // Sets "id" on the caller's request object, overwriting any "id" it already had.
            reqSO.ObjectVar.set("id", challengeId);
            ServiceProvider.Instance.getRemoteService().Call(reqSO, "rch",
                    GenericEmptyResponse, GenericNetworkProblemsHandler, callback);
        }

        public void RemindChallenge(string challengeId, Action<bool> callback)
        {
            SharedObject request = new SharedObject();
            request.ObjectVar.set("id", challengeId);

            // anonym RemoteService.HandleServiceResult
            // "mes": 'message', "refi": "FbRequestID"
            RemoteService.HandleServiceResult handleServiceResult = (SharedObject sharedObject, object internalParams) =>
            {
                // "pkst" is read as false when absent; it is the value reported to the callback
                // unless a Facebook request is sent.
                bool pkst = sharedObject.ObjectVar.getBooleanNullIsFalse("pkst");
                if (pkst)
                {
                    // Only supported in the web player
                    if (Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer)
                    {
                        // Outside the web player a true flag is reported directly and no Facebook
                        // request is sent.
                        callback(pkst);
                        return;
                    }

                    string fbRequestTitle = sharedObject.ObjectVar.getString("tit");
                    string fbRequestMessage = sharedObject.ObjectVar.getString("mes");
                    string fbRequestRefId = sharedObject.ObjectVar.getString("refi");
                    // Without a non-empty request reference id, control falls through and the
                    // callback receives true.
                    if (fbRequestRefId != null && fbRequestRefId.Length > 0)
                    {
                        SendRequestResult sendTinyFbResult = (friendFbIDsRequestSent) =>
                        {
                            // The reminder counts as successful when the Facebook request was sent
                            // to at least one friend.
                            bool successful = friendFbIDsRequestSent.Count > 0;
                            callback(successful);
                        };
                        NativeFactory.Instance.Facebook.SendRequest(fbRequestTitle, fbRequestMessage, null, fbRequestRefId, sendTinyFbResult);
                        return;
                    }
                }
                callback(pkst);
            };

            // No internalParams are needed because the handler captures callback.
            ServiceProvider.Instance.getRemoteService().Call(request, "rmcs", handleServiceResult, GenericNetworkProblemsHandler, null);
        }
    }
}

/*
 * Fetches leaderboards from the "lrbs" service and splits the reply into ranked lists. Each public
 * overload fills a request and a CallbackHolder with its one callback. GetLeaderboardImpl then
 * adds the shared size fields and sends both. The holder comes back as internalParams to
 * InternalGetLeaderboardResponse, which sorts reply items by their "_t" tag and calls whichever
 * callback was stored. Network failures go to the base class's generic handler, and
 * LeaderboardCountry reads a country item's wins and losses.
 */
using System.Collections.Generic;
using Bean;
using UnityEngine;

namespace Net
{
    public class LeaderboardAPI : AbstractAPI
    {
        public LeaderboardAPI()
        : base()
        {
        }
        
        /// <summary>
        /// List order: all-time top, all-time neighbours, weekly top, weekly neighbours.
        /// </summary>
        public delegate void GetLeaderboardCallback(List<ActiveUser> allTimesTopPlayers,
                                                    List<ActiveUser> allTimesNeighboursUsers, 
                                                    List<ActiveUser> weeklyTopPlayers,
                                                    List<ActiveUser> weeklyNeighboursUsers);
        
        public delegate void GetLeaderboardWithCountriesCallback(List<ActiveUser> allTimesTopPlayers, 
                                                                 List<ActiveUser> allTimesNeighboursUsers,
                                                                 List<ActiveUser> weeklyTopPlayers, 
                                                                 List<ActiveUser> weeklyNeighboursUsers, 
                                                                 List<LeaderboardCountry> countries);
        
        private static Dictionary<string, int> rg;

        /// <summary>
        /// Sends "id" with the given user id; the overload below sends no id.
        /// </summary>
        public void GetLeaderboard(int topQty, int neighboursRange, string userId, GetLeaderboardCallback okCallback)
        {
            SharedObject reqSO = new SharedObject();
            reqSO.ObjectVar.set("id", userId);
            CallbackHolder callback = new CallbackHolder();
            callback.GetLeaderboardCallback = okCallback;
            GetLeaderboardImpl(reqSO, topQty, neighboursRange, callback);
        }

        public void GetLeaderboard(int topQty, int neighboursRange, GetLeaderboardCallback okCallback)
        {
            CallbackHolder callback = new CallbackHolder();
            callback.GetLeaderboardCallback = okCallback;
            GetLeaderboardImpl(new SharedObject(), topQty, neighboursRange, callback);
        }
        
        /// <summary>
        /// Only this overload sends "cy" and "ctq", and only its callback receives the countries
        /// parsed from the reply.
        /// </summary>
        public void GetLeaderboard(int topQty, int neighboursRange, int topCountriesQty, GetLeaderboardWithCountriesCallback okCallback)
        {
            SharedObject reqSO = new SharedObject();
            ObjectVar reqOV = reqSO.ObjectVar;
            
            reqOV.set("cy", true);
            reqOV.set("ctq", topCountriesQty);
            CallbackHolder callback = new CallbackHolder();
            callback.GetLeaderboardWithCountriesCallback = okCallback;
            GetLeaderboardImpl(reqSO, topQty, neighboursRange, callback);
        }

        /// <summary>
        /// Adds the neighbour range and top count to every request. It passes the holder as
        /// internalParams so the response handler knows which callback to use.
        /// </summary>
        private void GetLeaderboardImpl(SharedObject reqSO, int topQty, int neighboursRange, CallbackHolder okCallback)
        {
            ObjectVar reqOV = reqSO.ObjectVar;
            
            reqOV.set("nr", neighboursRange);
            reqOV.set("tq", topQty);
            
            ServiceProvider.Instance.getRemoteService().Call(
                    reqSO,
                    "lrbs",
                    InternalGetLeaderboardResponse,
                    GenericNetworkProblemsHandler,
                    okCallback);            
        }
        
        private void InternalGetLeaderboardResponse(SharedObject resultObj, object internalParams)
        {
            List<ActiveUser> allTimesTopPlayers = new List<ActiveUser>();
            List<ActiveUser> allTimesNeighboursUsers = new List<ActiveUser>();
            List<ActiveUser> weeklyTopPlayers = new List<ActiveUser>();
            List<ActiveUser> weeklyNeighboursUsers = new List<ActiveUser>();
            List<LeaderboardCountry> countries = new List<LeaderboardCountry>();
            
            // Null items are skipped and unknown "_t" tags are ignored. For example, items tagged
            // "att", "wn" and "ct" add one entry each to the all-time top, weekly neighbour and
            // country lists.
            foreach (ObjectVar d in resultObj.Items)
            {
                if (d == null) continue;

                string type = d.getString("_t");
                switch (type)
                {
                    case "att": allTimesTopPlayers.Add(new ActiveUser(d)); break;
                    case "wt":  weeklyTopPlayers.Add(new ActiveUser(d)); break;
                    case "atn": allTimesNeighboursUsers.Add(new ActiveUser(d)); break;
                    case "wn":  weeklyNeighboursUsers.Add(new ActiveUser(d)); break;
                    case "ct": countries.Add(new LeaderboardCountry(d)); break;
                }
            }

            // When the plain callback is set, countries parsed from the reply are dropped;
            // otherwise the country callback receives all five lists.
            if (internalParams != null)
            {
                CallbackHolder callback = (CallbackHolder)internalParams;
                if (callback.GetLeaderboardCallback != null)
                {
                    callback.GetLeaderboardCallback(allTimesTopPlayers, allTimesNeighboursUsers, weeklyTopPlayers, weeklyNeighboursUsers);
                }
                else
                {
                    callback.GetLeaderboardWithCountriesCallback(allTimesTopPlayers, allTimesNeighboursUsers, weeklyTopPlayers, weeklyNeighboursUsers, countries);
                }
            }
        }

        /// <summary>
        /// Each public overload sets just one of these two fields.
        /// </summary>
        private class CallbackHolder
        {
            public GetLeaderboardCallback GetLeaderboardCallback;
            public GetLeaderboardWithCountriesCallback GetLeaderboardWithCountriesCallback;
        }

        /// <summary>
        /// Read-only view of one country item from the reply.
        /// </summary>
        public class LeaderboardCountry : WithIdObjectVar
        {
            public LeaderboardCountry(ObjectVar other)
            : base(other)
            {
            }

            public int Victories
            {
                get
                {
                    return getNotNullInteger("vi");
                }
            }

            public int Defeats
            {
                get
                {
                    return getNotNullInteger("de");
                }
            }

            public int TotalPlayed
            {
                get
                {
                    // Sum of "vi" and "de", recomputed on every read.
                    return Victories + Defeats;
                }
            }

            public float Effectivity
            {
                get
                {
                    // Percentage of games won. For example, 3 victories and 1 defeat give 300 / 4
                    // = 75. With no games, float 0 / 0 gives NaN.
                    return Victories * 100f / TotalPlayed;
                }
            }
        }
    }
}

/*
 * Holds the signed-in user's state as keyed values in the inherited ObjectVar, with typed
 * properties reading those keys and falling back to defaults. UpdateInventory is the entry point
 * for server data: it merges the response, flags level-ups, syncs server time and the
 * soft-currency timer, then rebuilds local achievement, article and leaderboard-table caches from
 * typed items. It strips the consumed items from the response before a subclass hook handles what
 * is left. Soft currency is the stored value plus an offline amount from OfflineAdditionalData,
 * and subclasses supply the unit generation period and the PvP unlock rule.
 */
using System;
using System.Collections.Generic;
using Commons;
using Net;

namespace Bean
{
	public abstract class UserData : WithIdSharedObject
	{
        /// <summary>
        /// _newEarned is a queue of achievement ids drained by getAndRemoveNew; the other
        /// collections are lookup caches rebuilt from scratch on each UpdateInventory.
        /// </summary>
        protected readonly List<string> _newEarned = new List<string>();
		protected readonly List<string> _earned = new List<string>();
		protected readonly Dictionary<string, int> _inProgress = new Dictionary<string, int>();
		protected readonly Dictionary<string, int> _articles = new Dictionary<string, int>();
		
		protected bool _leveledUp;
        /// <summary>
        /// Local clock reading in milliseconds at the last UpdateInventory; only differences
        /// against it are used, as in TimeLeftForLeaderboardClosure.
        /// </summary>
        protected long _deviceSoftCurrencyUpdatedAt;
        /// <summary>
        /// Snapshot of the new-achievement count taken during UpdateInventory, so draining
        /// _newEarned does not lower NewAchievementsQuantity until CleanNewAchievementsQuantity is
        /// called.
        /// </summary>
        protected int _newQty;
        /// <summary>
        /// Static, so it is shared by every UserData instance and cleared by any instance's
        /// UpdateInventory.
        /// </summary>
        protected static readonly List<LeaderBoardDinamicTable> _leaderboardDinamicTables = new List<LeaderBoardDinamicTable>();
		
        protected UserData()
		{
		}
		
        private TimedResource _timedSoftCurrencyResource;

        public TimedResource TimedSoftCurrencyResource
        {
            get
            {
                // Created lazily on first access with the period from the subclass and seeded from
                // this user's stored remaining time; UpdateInventory refreshes it only once it
                // exists.
                if (_timedSoftCurrencyResource == null)
                {
                    long millis = GetMillisForASoftCurrencyUnitGeneration();
                    _timedSoftCurrencyResource = new TimedResource(millis);

                    _timedSoftCurrencyResource.UpdateMillisLeftToGiveNextResource(ObjectVar.getNotNullLong("usrrtncu"));
                }
                return _timedSoftCurrencyResource;
            }
        }
		
        public void UpdateInventory(SharedObject inventorySO)
        {
			// Read before the merge so the new level can be compared; the flag is only ever set
			// here and stays set across updates until ResetLevelUpMark.
			int previousLevel = ObjectVar.getIntegerNullIsZero("usrl");
			mergeWith(inventorySO, "usr");
			
			if (Level > previousLevel) {
				_leveledUp = true;
			}

            TimeUtils.UpdateServerTime(inventorySO.ObjectVar.getNotNullLong("usrct"));

            // TimeSpan.FromTicks turns local ticks into milliseconds since DateTime's epoch; only
            // the difference to a later reading matters.
            _deviceSoftCurrencyUpdatedAt = (long)TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds;

            if (this._timedSoftCurrencyResource != null)
            {
                this._timedSoftCurrencyResource.UpdateMillisLeftToGiveNextResource(inventorySO.ObjectVar.getNotNullLong("usrrtncu"));
            }

            // Clear
            _earned.Clear();
            _newEarned.Clear();
            _inProgress.Clear();
            _articles.Clear();
            _leaderboardDinamicTables.Clear();

            // Consumed items are collected here and removed after the loop so the loop does not
            // alter the collection it is walking.
            List<ObjectVar> itemsToRemove = new List<ObjectVar>(inventorySO.Items.Count);

			foreach (ObjectVar item in inventorySO.Items) {
				if (!item.hasKey("_t")) {
					continue;
				}
				
				string type = item.getString("_t");
				if (type == "usrar") {
					int quantity = item.getNotNullInteger("aq");
					string articleId = item.getString("ai");
					// On duplicate article ids the first item wins, as for in-progress
					// achievements below; the earned lists skip repeats instead.
					if (!_articles.ContainsKey(articleId)) {
                        _articles.Add(articleId, quantity);
					}
					itemsToRemove.Add(item);
				} else if (type == "usraco") {
                    string achievementId = item.getString("ai");
                    if (!_inProgress.ContainsKey(achievementId))
                    {
                        int quantity = item.getNotNullInteger("aq");
                        _inProgress.Add(achievementId, quantity);
                    }
					itemsToRemove.Add(item);
				} else if (type == "usraca") {
					// COMPLETED ACHIEVEMENT
					string achievementId = item.getString("ai");
					if (!_earned.Contains(achievementId)) {
						_earned.Add(achievementId);
					}
					itemsToRemove.Add(item);
				} else if (type == "usrnaa") {
					// NEW ACHIEVEMENT RECENTLY RECEIVED
					string achievementId = item.getString("ai");
					if (!_newEarned.Contains(achievementId)) {
						_newEarned.Add(achievementId);
					}
					itemsToRemove.Add(item);
				} else if (type == "usrldt") {
                    // Leaderboard table items are not added to itemsToRemove, so they stay in the
                    // response and reach GameUpdateInventory.
                    _leaderboardDinamicTables.Add(new LeaderBoardDinamicTable(item));
                }
			}

            // Taken after the rebuild, so it counts the new achievements of this response only.
            this._newQty = this._newEarned.Count;

            foreach (ObjectVar itemToRemove in itemsToRemove)
            {
                inventorySO.removeItem(itemToRemove);
            }
	
			// When the flag is set, the offline soft-currency amount is reset and the flag is
			// cleared on the response.
			if (inventorySO.ObjectVar.getBooleanNullIsFalse("usrrco")) {
				OfflineAdditionalData.Reset();
				
				inventorySO.ObjectVar.set("usrrco", false);
			}
			
			// VERIFICA SE TEM ALGUM DADO QUE DEVE SER TREATADO EM JOGO
			foreach (ObjectVar item in GameUpdateInventory(inventorySO))
			{
				inventorySO.removeItem(item);
			}
		}

        /// <summary>
        /// Generic packs: Name and Values of different packs
        /// </summary>
        public Dictionary<string, string> GetGenericStringStringDataDictionary()
        {
            return this.ObjectVar.GetStringStringDictionary("usrgvs", '|', '=');
        }

        public string GetGenericStringStringDataValue(string key)
        {
            // Reparses the whole stored string on every call; a missing key returns null.
            Dictionary<string, string> values = GetGenericStringStringDataDictionary();

            return values.ContainsKey(key)
                        ? values[key]
                        : null;
        }

		public string Token
		{
			get { return ObjectVar.getString("usrt"); }
			set { ObjectVar.set("usrt", value); }
		}
		
		/// <summary>
		/// Overrides the base Id with the value stored under the user's own key.
		/// </summary>
		public override string Id
		{
			get { return ObjectVar.getString("usrid"); }
			set { ObjectVar.set("usrid", value); }
		}
		
		public string DataVerId
		{
            get { return ObjectVar.getString("usrdvi"); }
            set { ObjectVar.set("usrdvi", value); }
		}
		
		public string ShowableName
		{
            get { return ObjectVar.getString("usrn"); }
		}
		
		public string CompleteName
		{
			get { return ObjectVar.getString("usrcn"); }
		}
		
		public string Country
		{
			get { return ObjectVar.getString("usruc"); }
		}
		
		public string Language
		{
            get { return ObjectVar.getString("usrlan"); }
		}

        public string Email
        {
            get { return ObjectVar.getString("usrem"); }
        }
		
		public string AvatarId
		{
            get { return ObjectVar.getString("usravt"); }
		}
		
		public string Gender {
            get { return ObjectVar.getString("usrg"); }
		}
		
		public string FacebookToken
		{
            get { return ObjectVar.getString("usrfat"); }
		}
		
		public string FacebookId 
		{
			get { return ObjectVar.getString("usrfi"); }
		}
		
		public abstract bool HasUnlockedPvp { get; }

		public int DaysSinceRegistration
		{
            get { return ObjectVar.getNotNullInteger("usrdsr"); }
		}

        public ClientLevel ClientLevel
        {
            get { return ClientLevel.ValueOf(ObjectVar.getString("usrclv")); }
        }
		
		public bool FacebookLikeNotDone
        {
			get { return ObjectVar.getBooleanNullIsFalse("usrfbl"); }
		}

        public int TimesPvpBattlesWonToday
        {
            get { return ObjectVar.getIntegerNullIsZero("usrtpbwt"); }
        }

        public int NewChallengesCounter
        {
            get { return ObjectVar.getIntegerNullIsZero("pend"); }
            set { ObjectVar.set("pend", value); }
        }

        /// <summary>
        /// Defaults to true when the key is absent, as do CountryWasChanged and PushNotifications;
        /// the other flags here default to false.
        /// </summary>
        public bool LeaderboardRewardsWatched
        {
			get { return ObjectVar.getBooleanNullIsTrue("usrlrw"); }
		}

        public bool CountryWasChanged
        {
			get { return ObjectVar.getBooleanNullIsTrue("usrcwc"); }
		}

        public bool FxOn
        {
            get { return ObjectVar.getBooleanNullIsFalse("usrifo"); }
        }

        public bool SaveDebugLog
        {
            get { return ObjectVar.getBooleanNullIsFalse("usrscgd"); }
        }

        public bool MusicOn
        {
            get { return ObjectVar.getBooleanNullIsFalse("usrimo"); }
        }

        public bool PushNotifications
        {
            get { return ObjectVar.getBooleanNullIsTrue("usrapn"); }
        }

        public bool isSuperUser
        {
            get { return ObjectVar.getBooleanNullIsFalse("usrche"); }
        }

		public bool isLeveledUp {
			get { return _leveledUp; }
		}

		public void ResetLevelUpMark()
        {
			_leveledUp = false;
		}

		public int SoftCurrency {
			// Stored amount plus the offline amount, e.g. stored 100 and offline 20 give 120;
			// AddTokens(5) then gives 125, since only the stored part changes.
			get { return ObjectVar.getIntegerNullIsZero("usrsc") + OfflineAdditionalData.Get(); }
		}
		
		private void SetSoftCurrency(int v)
        {
            ObjectVar.set("usrsc", v);
		}

        public virtual int HardCurrency
        {
            get { return ObjectVar.getNotNullInteger("usrhc"); }
        }

        public TimeSpan TimeSinceLastModification
        {
            // The stored number is read as minutes, so 90 gives 1 h 30 min.
            get { return TimeSpan.FromMinutes(ObjectVar.getNotNullInteger("usrmlm")); }
        }

        public bool ShowForceUpdate()
        {
			return ObjectVar.getBooleanNullIsFalse("usrgsvss");
		}

        public abstract long GetMillisForASoftCurrencyUnitGeneration();

        public int Experience
        {
            get { return ObjectVar.getNotNullInteger("usrxp"); }
        }

        public int Level
        {
            get { return ObjectVar.getNotNullInteger("usrl"); }
        }

        public int TimesTopRanked
        {
            get { return ObjectVar.getNotNullInteger("usrttr"); }
        }

        public int TotalPvpVictories
		{
            get { return ObjectVar.getNotNullInteger("usrtpv"); }
		}
		
		public int TotalPvpDefeats
        {
            get { return ObjectVar.getNotNullInteger("usrtpd"); }
		}

        public int WeeklyPvpVictories
        {
            get { return ObjectVar.getNotNullInteger("usrwpv"); }
        }
		
		public int PvpVictories
        {
            get { return ObjectVar.getNotNullInteger("usrpvic"); }
		}

		public int PvpDefeats
        {
            get { return ObjectVar.getNotNullInteger("usrpdef"); }
		}

        public int WeeklyPvpDefeats
        {
            get { return ObjectVar.getNotNullInteger("usrwpd"); }
        }

        public int WeeklyRanking
        {
            get { return GetRanking("usrwr"); }
            set { ObjectVar.set("usrwr", value); }
        }

        public int AllTimesRanking
        {
            get { return GetRanking("usratr"); }
            set { ObjectVar.set("usratr", value); }
        }

        private int GetRanking(string rankingType)
        {
            // A missing ranking yields -1, keeping it apart from a real value of 0.
            int? value = ObjectVar.getInteger(rankingType);

            if (value != null)
            {
                return value.Value;
            }
            else
            {
                return -1;
            }
        }
		
		public string LatLong
		{
            get { return ObjectVar.getString("usrll"); }
		}

        public string LastLevelDone
        {
            get { return ObjectVar.getString("usrlld"); }
        }
        public Dictionary<string, string> LastLevelsDoneMap
        {
            get
            {
                Dictionary<string, string> map = new Dictionary<string, string>();
                // Entries are separated by '|' and each is "key,value", e.g. "w1,3|w2,5" gives
                // {w1:3, w2:5}; without any comma or value an empty map is returned. An entry
                // lacking a comma or a repeated key throws.
                if (LastLevelDone != null && LastLevelDone.Contains(","))
                {
                    string[] vals = LastLevelDone.Split('|');

                    foreach (string v in vals)
                    {
                        string[] v2 = v.Split(',');
                        map.Add(v2[0], v2[1]);
                    }
                }

                return map;
            }
        }

		public bool LeftModeOn
		{
			get { return ObjectVar.getBooleanNullIsFalse("usrlmo"); }
		}

        public long LoginCounter
        {
            get { return ObjectVar.getLongNullIsZero("usrlct"); }
        }

        public TimeSpan TimeLeftForLeaderboardClosure
        {
            // Stored remaining milliseconds minus local time elapsed since the last update, e.g.
            // 60000 stored and 15000 elapsed give 45 s; it turns negative once the stored time has
            // run out.
            get { return TimeSpan.FromMilliseconds(ObjectVar.getLongNullIsZero("usrtlc") - (TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds - _deviceSoftCurrencyUpdatedAt)); }
        }
		
		public bool HasAchievement(string achievementId)
        {
			return _earned.Contains(achievementId);
		}

        public int AchievementProgress(string achievementId)
        {
            int progress = 0;
            // TryGetValue leaves 0 for unknown ids, so unknown achievements report no progress.
            _inProgress.TryGetValue(achievementId, out progress);
            return progress;
		}

        public int ArticleQuantity(string articleId)
        {
            int quantity = 0;
            // Unknown articles report a quantity of 0 the same way.
            _articles.TryGetValue(articleId, out quantity);
			return quantity;
		}

        protected string getAndRemoveNew()
        {
            // Returns and removes the oldest queued new achievement id, or an empty string once
            // the queue is empty.
            string newString = String.Empty;
			
            if (_newEarned.Count > 0)
            {
                newString = _newEarned[0];
                _newEarned.RemoveAt(0);
            }
			
			return newString;
		}

        public int NewAchievementsQuantity()
        {
            return _newQty;
		}
		
        public void CleanNewAchievementsQuantity()
        {
            _newQty = 0;
		}
		
		public void AddTokens(int tokensToAdd)
        {
            // The offline amount stays apart from the stored value until the server has taken it
            // ("usrrco"), so only the stored value changes here.
            int bank = ObjectVar.getIntegerNullIsZero("usrsc") + tokensToAdd;

			SetSoftCurrency(bank);
		}
		
		public void RemoveTokens(int tokensToRemove)
        {
            // Works on the stored amount only, mirroring AddTokens.
            int bank = ObjectVar.getIntegerNullIsZero("usrsc") - tokensToRemove;

            SetSoftCurrency(bank);
        }

        public virtual void AddDataForEveryRequest(SharedObject sharedObject)
        {
            // The data version id is attached only once known; subclasses can add more fields by
            // overriding.
            if (this.DataVerId != null)
            {
                sharedObject.ObjectVar.set("dvi", this.DataVerId);
            }
        }

        /// <summary>
        /// Hook for game-specific items left in the response after the shared ones are stripped;
        /// UpdateInventory removes every item returned, and the base returns none.
        /// </summary>
        protected virtual List<ObjectVar> GameUpdateInventory(SharedObject inventorySO)
        {
            return new List<ObjectVar>();
        }
    }
}

/*
 * Represents one two-player tournament match built from a server object. The constructor decodes
 * packed strings into private collections: user slots, game ids, per-game results and per-user
 * text keys. The other members answer questions about that state. Tier, winner and timed-out users
 * are read from the underlying keys on each access. TournamentSummaryController compares old and
 * new instances through HasChanges and uses the won, lost, wait and not-played checks to decide
 * what to show next.
 */
using System;
using System.Collections.Generic;

namespace Bean
{
	public class TournamentMatch : Net.WithIdObjectVar
	{
		public const string TOURNAMENT_MATCH_TYPE = "toma";

		private const string TIMEOUT_USER_ID = "NoWinner";
        private const string NO_TEXT = "NoText";
        private const int USERS_COUNT = 2;

		/// <summary>
		/// Slots are indexed by the position given in "us", and a slot stays null until a user
		/// fills it.
		/// </summary>
		private readonly ActiveUser[] _users = new ActiveUser[USERS_COUNT];
		private readonly List<string> _gameIds = new List<string>();
		/// <summary>
		/// Maps user id to a map of game id to score. The constructor creates entries only for
		/// users found in "us".
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, int>> _results = new Dictionary<string, Dictionary<string, int>>();
        private readonly Dictionary<string, string> _textsLocaleKeys = new Dictionary<string, string>();

        private string UserIdsTimeOuted { get { return getString("uito"); } }

        public TournamentMatch(List<ActiveUser> allUsers, Net.ObjectVar other) : base(other)
        {
			// Each "us" entry has the form id:slot, so "u1:0;u2:1" puts u1 in slot 0. The user
			// object comes from allUsers, and an entry with no matching user leaves its slot null.
			string[] userIdsStatus = getString("us").Split(';');

			foreach(string idStatus in userIdsStatus)
			{
				foreach(ActiveUser au in allUsers)
				{
					ActiveUser finalUser = null;
					int index = -1;
					string[] stringIdSeparated = idStatus.Split(':');

					if(stringIdSeparated[0] == au.Id)
					{
						index = int.Parse(stringIdSeparated[1]);
						finalUser = au;

						_users[index] = finalUser;

						// Inicializamos mapa de resultados
						Dictionary<string, int> map = null;
						if(_results.TryGetValue(finalUser.Id, out map))
						{
							map.Clear();
						}
						else
						{
							_results.Add(finalUser.Id, new Dictionary<string, int>());
						}

						break;
					}
				}
			}

			string gameIds = getString("gm");
			string[] gamesString = gameIds.Split(';');
			foreach(string gameId in gamesString)
			{
				_gameIds.Add(gameId);
			}

			// Results are '|'-separated entries of the form id:game,score;game,score, so
			// "u1:g1,10;g2,5" gives u1 scores for g1 and g2. An entry with no ':' adds no scores.
			string results = getString("res");
			string[] res = results.Split('|');
			foreach(string result in res)
			{
				string[] kv = result.Split(':');
				string uid = kv[0];
				Dictionary<string, int> map = _results.ContainsKey(uid) ? _results[uid] : new Dictionary<string, int>();

				if(kv.Length == 2)
				{
					string[] gamesResultsString = kv[1].Split(';');
					foreach(string gameRes in gamesResultsString)
					{
						string[] gind = gameRes.Split(',');
						map.Add(gind[0], int.Parse(gind[1]));
					}
				}
			}

            // Text keys are ';'-separated id:key pairs. Empty entries and any entry containing
            // NO_TEXT are skipped, and when an id repeats, its last key wins.
            string textLocaleKeys = getString("ret");
            string[] textsRewarding = textLocaleKeys.Split(';');
            foreach (string tr in textsRewarding)
            {
                if (!(tr != null && !tr.Equals(string.Empty) && !tr.Contains(NO_TEXT)))
                    continue;

                string[] kv = tr.Split(':');
                if (_textsLocaleKeys.ContainsKey(kv[0]))
                {
                    _textsLocaleKeys.Remove(kv[0]);
                }
                _textsLocaleKeys.Add(kv[0], kv[1]);
            }
        }
		
		public int Tier { get { return getNotNullInteger("mn"); } }

		public List<string> Games { get { return _gameIds; } }

		/// <summary>
		/// Returns a copy, so callers cannot replace the match's slots.
		/// </summary>
		public ActiveUser[] Users { get { ActiveUser[] res = new ActiveUser[USERS_COUNT]; _users.CopyTo(res, 0); return res; } }

		public Dictionary<string, Dictionary<string, int>> Results { get { return _results; } }

		public string WinnerId { get { return getString("wi"); } }

        /// <summary>
        /// Returns null when no keys were parsed, both slots are empty, or the id is empty or has
        /// no key.
        /// </summary>
        public string GetLocaleKeyForUser(string userId)
        {
            if (_textsLocaleKeys.Count == 0 || (_users[0] == null && _users[1] == null) || userId == string.Empty || !_textsLocaleKeys.ContainsKey(userId))
                return null;
            string textKey = _textsLocaleKeys[userId];
            return (textKey == NO_TEXT) ? null : textKey;
        }

		/// <summary>
		/// Reports a change when a slot gains a user, loses one or changes id, when a user's result
		/// count differs, or when the new instance has a winner and this one has none. Slots are
		/// compared by index.
		/// </summary>
		internal bool HasChanges(TournamentMatch newTournamentMatch)
		{
			for(int i = 0; i < USERS_COUNT; i++)
			{
				ActiveUser oldUser = this.Users[i];
				ActiveUser newUser = newTournamentMatch.Users[i];

				// Puede ser que en el nuevo torneo no haya usuarios
				if(oldUser == null && newUser != null)
				{
					return true;
				}

				if(oldUser == null)
					continue;

				if(newUser == null || oldUser.Id != newTournamentMatch.Users[i].Id)
					return true;

				// Veo si tienen resultados nuevos
				if(this.Results.ContainsKey(oldUser.Id) &&
					newTournamentMatch.Results.ContainsKey(oldUser.Id) &&
					this.Results[oldUser.Id].Count != newTournamentMatch.Results[oldUser.Id].Count)
					return true;
			}

			// Veo si finalizó (si en la versión vieja no había ganador y por el otro lado si)
			if(!this.HasWinner() && newTournamentMatch.HasWinner())
				return true;

			return false;
		}

		/// <summary>
		/// A missing user or game gives 0, and stored scores come back as absolute values, so -7
		/// reads as 7.
		/// </summary>
		public int GetResult(string userId, string gameId)
		{
			if(!this.Results.ContainsKey(userId) || !this.Results[userId].ContainsKey(gameId))
				return 0;
			else
				return Math.Abs(this.Results[userId][gameId]);
		}

		/// <summary>
		/// Timed-out ids are stored joined by '_', as in "u1_u2".
		/// </summary>
		public bool IsUserTimeOuted(string userId)
		{
			if(this.UserIdsTimeOuted == null)
				return false;

			string[] users = this.UserIdsTimeOuted.Split('_');

			foreach(string id in users)
			{
				if(id == userId)
					return true;
			}

			return false;
		}

		public ActiveUser GetWinner()
		{
			foreach(ActiveUser user in _users)
			{
				if(user != null && user.Id == this.WinnerId)
					return user;
			}

			return null;
		}
		
		public bool IsFull(){
			foreach(ActiveUser user in _users)
			{
				if(user == null)
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// A timed-out user never wins. Otherwise the user wins by being the winner id, or when the
		/// opponent slot holds the TIMEOUT_USER_ID placeholder.
		/// </summary>
		public bool UserWon(UserData user)
		{
			if(!HasWinner() || IsUserTimeOuted(user.Id))
				return false;
			
			if(this.WinnerId == user.Id)
				return true;

			ActiveUser opponent = GetOpponentFor(user);

			// El rival abandonó, por lo que gana el usuario
			return opponent.Id == TIMEOUT_USER_ID;
		}

		/// <summary>
		/// Once a winner exists, the user has lost if the winner is someone else or if the user
		/// timed out, even when named as the winner.
		/// </summary>
		public bool UserLost(UserData user)
		{
			return HasWinner() && (this.WinnerId != user.Id || IsUserTimeOuted(user.Id));
		}

		/// <summary>
		/// Requires a results entry for the user, since the indexer throws otherwise. The user
		/// waits after playing every game until both slots are filled and a winner is set.
		/// </summary>
		public bool UserShouldWaitForOpponent(UserData user)
		{
			return this._results[user.Id].Count == this._gameIds.Count && (!IsFull() || !HasWinner());
		}

		/// <summary>
		/// Has the same precondition as UserShouldWaitForOpponent: the user needs a results entry.
		/// </summary>
		public bool UserHasNotPlayedBefore(UserData user)
		{
			return this._results[user.Id].Count == 0 && !HasWinner();
		}

		public bool HasWinner()
		{
			return this.WinnerId != null;
		}

        public bool HasBothUsers()
        {
            return _users[0] != null && _users[1] != null;
        }

		public ActiveUser GetOpponentFor(UserData user)
		{
			// Este método asume que se le pasa un usuario que pertenece a este match
			if(_users[0] != null && _users[0].Id == user.Id)
				return _users[1];
			else
				return _users[0];
		}
	}
}

/*
 * Wraps a key-value object as a player record. The two constructors tag it with the active-user
 * type under "_t". The static builders copy fields from a UserData or a ChallengeMessage into
 * short keys, and the properties read those keys back, falling back to defaults when a value is
 * missing. Played counts and win percentages are recomputed from the stored counts on every read,
 * and the map properties parse packed strings. Equality and hashing both use HasAppInstalled,
 * FacebookId and Id.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Bean
{
	public class ActiveUser : Net.WithIdObjectVar
	{
		public const string ACTIVE_USER_TYPE = "actusr";
		public const string FRIEND_TYPE = "friend";

		/// <summary>
		/// Sets the type tag after the base constructor runs, so whatever "_t" the source held is
		/// replaced with the active-user tag.
		/// </summary>
		public ActiveUser(Net.ObjectVar other) : base(other)
        {
			this.set("_t", ActiveUser.ACTIVE_USER_TYPE);
		}

		public ActiveUser()
		{
			this.set("_t", ActiveUser.ACTIVE_USER_TYPE);
		}

		public int TotalStars { get { return getIntegerNullIsZero("tsrs"); } }

		/// <summary>
		/// Builds a record for the local player, with the app-installed and game-specific-friend
		/// flags forced to true.
		/// </summary>
		public static ActiveUser BuildFromUserData(UserData userData)
		{
			ActiveUser user = new ActiveUser();
			user.set("_i", userData.Id);
			user.set("osn", userData.ShowableName);
			user.set("ocn", userData.CompleteName);
			user.set("ofi", userData.FacebookId);
			user.set("otpv", userData.TotalPvpVictories);
			user.set("otpd", userData.TotalPvpDefeats);
			user.set("owpv", userData.WeeklyPvpVictories);
			user.set("owpd", userData.WeeklyPvpDefeats);
			user.set("opvic", userData.PvpVictories);
			user.set("opdef", userData.PvpDefeats);
			user.set("osn", userData.ShowableName);
			user.set("oai", userData.AvatarId);
			user.set("oci", userData.Country);
			user.set("ottr", userData.TimesTopRanked);
			// The cast truncates toward zero, so 90.7 minutes is stored as 90, and
			// MinutesSinceLastAccess reads this key back.
			user.set("omsla", (int)userData.TimeSinceLastModification.TotalMinutes);
			user.set("oli", userData.Level);
			user.set("oha", true);
			user.set("osgf", true);
			user.set("lld", userData.LastLevelDone);

			return user;
		}

		/// <summary>
		/// Builds the opponent from a challenge message. The leaderboard counts fill both the
		/// weekly keys and the plain PvP keys. No level or last-access value is set, so LevelId
		/// falls back to 1 and MinutesSinceLastAccess to -1 for such users.
		/// </summary>
		public static ActiveUser BuildFromChallengeMessage(ChallengeMessage cm)
		{
			ActiveUser opponent = new ActiveUser();
			opponent.set("_i", cm.OpponentId);
			opponent.set("osn", cm.OpponentName);
			opponent.set("ocn", cm.OpponentCompleteName);
			opponent.set("ofi", cm.OpponentFacebookId);
			opponent.set("owpv", cm.OpponentLeaderboardVictories);
			opponent.set("owpd", cm.OpponentLeaderboardDefeats);
			opponent.set("opvic", cm.OpponentLeaderboardVictories);
			opponent.set("opdef", cm.OpponentLeaderboardDefeats);
			opponent.set("osn", cm.OpponentName);
			opponent.set("oai", cm.OpponentAvatarId);
			opponent.set("owr", cm.OpponentWeeklyRanking);
			opponent.set("oar", cm.OpponentAllTimesRanking);
			opponent.set("oci", cm.OpponentCountryId);
			opponent.set("ottr", cm.OpponentTimesTopRanked);
			opponent.set("oha", true);
			opponent.set("osgf", true);
			return opponent;
		}

		public string FacebookId { get { return getString("ofi"); } }

		public int TotalPvpVictories { get { return getNotNullInteger("otpv"); } set { set("otpv", value); } }

		public int TotalPvpDefeats { get { return getNotNullInteger("otpd"); } }

		public int TotalPvpPlayed { get { return this.TotalPvpVictories + this.TotalPvpDefeats; } }

		/// <summary>
		/// Win percentage in the range 0 to 100, guarded against zero games played: 3 wins and 1
		/// defeat give 3*100/4 = 75. WeeklyPvpEffectivity uses the same formula.
		/// </summary>
		public float TotalPvpEffectivity { get { return this.TotalPvpPlayed == 0 ? 0f : ((float)this.TotalPvpVictories * 100f / (float)this.TotalPvpPlayed); } }

		public int WeeklyPvpVictories { get { return getNotNullInteger("owpv"); } set { set("owpv", value); } }

		public int WeeklyPvpDefeats { get { return getNotNullInteger("owpd"); } }

		public int WeeklyPvpPlayed { get { return this.WeeklyPvpVictories + this.WeeklyPvpDefeats; } }

		public float WeeklyPvpEffectivity { get { return this.WeeklyPvpPlayed == 0 ? 0f : ((float)this.WeeklyPvpVictories * 100f / (float)this.WeeklyPvpPlayed); } }

		public int PvpVictories { get { return getNotNullInteger("opvic"); } set { set("opvic", value); } }

		public int PvpDefeats { get { return getNotNullInteger("opdef"); } }
		
		public string ShowableName { get { return getString("osn"); } }

		public string CompleteName { get { return getString("ocn"); } }

		public string AvatarId { get { return getString("oai"); } }

		public string CountryId { get { return getString("oci"); } }

		public int TimesTopRanked { get { return getNotNullInteger("ottr"); } }

		public bool HasAppInstalled { get { return getBooleanNullIsFalse("oha"); } }

		public bool isGameSpecificFriend { get { return getBooleanNullIsFalse("osgf"); } }

		public int LevelId
		{
			get
			{
				int? res = getInteger("oli");
				if(res != null)
					return res.Value;
				return 1;
			}
		}

		/// <summary>
		/// Returns -1 when no value is stored, which makes TimeSinceLastAccess a negative
		/// one-minute span.
		/// </summary>
		public int MinutesSinceLastAccess
		{
			get
			{
				int? res = getInteger("omsla");
				if(res != null)
					return res.Value;
				return -1;
			}
		}

		public string LastLevelDone { get { return getString("lld"); } }

		public int SpecificLevelScore { get { return getNotNullInteger("osc"); } }

		public int SpecificLevelStars{ get { return getNotNullInteger("ost"); } }

		/// <summary>
		/// Parses LastLevelDone as '|'-separated bundle,level pairs, so "a,1|b,3" gives {a:1, b:3}.
		/// Every segment needs a comma and no bundle may repeat, because Add throws on a duplicate
		/// key.
		/// </summary>
		public Dictionary<string, string> LastLevelsDoneMap
		{
			get
			{
				Dictionary<string, string> res = new Dictionary<string, string>();

				// No comma, or no value at all, means no bundle pairs.
				if(this.LastLevelDone == null || !this.LastLevelDone.Contains(","))
					return res;

				string[] lastLevelsDonePerBundle = this.LastLevelDone.Split('|');
				foreach(string lastLevelBundle in lastLevelsDonePerBundle)
				{
					string[] kv = lastLevelBundle.Split(',');
					res.Add(kv[0], kv[1]);
				}

				return res;
			}
		}

		/// <summary>
		/// Reads "tsm" through GetStringIntDictionary with '|' and ':' as separators and converts
		/// each key with BasicTournamentType.ValueOf. Two keys resolving to the same type would
		/// make Add throw.
		/// </summary>
		public Dictionary<BasicTournamentType, int> TournamentScoresMap
		{
			get
			{
				Dictionary<BasicTournamentType, int> res = new Dictionary<BasicTournamentType, int>();
				
				foreach(KeyValuePair<string, int> scorePerType in this.GetStringIntDictionary("tsm", '|', ':'))
				{
					res.Add(BasicTournamentType.ValueOf(scorePerType.Key), scorePerType.Value);
				}
				
				return res;
			}
		}

		public TimeSpan TimeSinceLastAccess { get { return TimeSpan.FromMinutes(this.MinutesSinceLastAccess); } }

		/// <summary>
		/// Missing rankings read as -1, here and in AllTimesRanking.
		/// </summary>
		public long WeeklyRanking
		{
			get
			{
				long? res = getLong("owr");
				
				if(res == null)
					return -1;
				else
					return res.Value;
			}
		}
		
		public long AllTimesRanking
		{
			get
			{
				long? res = getLong("oar");
				
				if(res == null)
					return -1;
				else
					return res.Value;
			}
		}

		public bool IsFake { get { return getBooleanNullIsFalse("ofk"); } }

		/// <summary>
		/// Two users are equal when HasAppInstalled, FacebookId and Id all match, with two nulls
		/// counting as a match. List.Contains in TournamentWaitingController depends on this
		/// comparison.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(this == obj)
				return true;
		
			if(obj == null)
				return false;

			ActiveUser other = (ActiveUser)obj;

			return (this.HasAppInstalled == other.HasAppInstalled &&
					(this.FacebookId != null ? this.FacebookId.Equals(other.FacebookId) : other.FacebookId == null) &&
					(this.Id != null ? this.Id.Equals(other.Id) : other.Id == null));
		}

        /// <summary>
        /// Joins the same three fields as Equals with '-' (for example "True-123-abc"), so users
        /// that are equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
			StringBuilder sb = new StringBuilder(30);
			sb.Append (this.HasAppInstalled);
			sb.Append ("-");
			sb.Append (this.FacebookId);
			sb.Append ("-");
			sb.Append (this.Id);

			return sb.ToString().GetHashCode();
        }
    }
}

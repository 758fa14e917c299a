/*
 * Reads each opponent field on demand from its own copy of a record, by short key.
 */
using Net;

namespace Bean
{
	/// <summary>
	/// A challenge as the challenge services answer it; the opponent fields use the keys that
	/// ActiveUser uses for them.
	/// </summary>
	public class ChallengeMessage : SharedObject
	{
		/// <summary>
		/// The base copies so's entries, so later changes to so's record are not seen here.
		/// </summary>
		public ChallengeMessage(SharedObject so) : base(so)
		{
		}

		public string OpponentId { get { return ObjectVar.getString("oi"); } }

		public string OpponentName { get { return ObjectVar.getString("osn"); } }

		public string OpponentCompleteName { get { return ObjectVar.getString("ocn"); } }

		public string OpponentFacebookId { get { return ObjectVar.getString("ofi"); } }

		/// <summary>
		/// An absent key, or a string such as "3", gives 0, since the getters do not parse text.
		/// </summary>
		public int OpponentLeaderboardVictories { get { return ObjectVar.getIntegerNullIsZero("owpv"); } }

		public int OpponentLeaderboardDefeats { get { return ObjectVar.getIntegerNullIsZero("owpd"); } }

		public int OpponentTimesTopRanked { get { return ObjectVar.getIntegerNullIsZero("ottr"); } }

		/// <summary>
		/// A value stored as int is widened to long; an absent key gives 0.
		/// </summary>
		public long OpponentWeeklyRanking { get { return ObjectVar.getLongNullIsZero("owr"); } }

		public long OpponentAllTimesRanking { get { return ObjectVar.getLongNullIsZero("oar"); } }

		public string OpponentAvatarId { get { return ObjectVar.getString("oai"); } }

		public string OpponentCountryId { get { return ObjectVar.getString("oci"); } }
	}
}

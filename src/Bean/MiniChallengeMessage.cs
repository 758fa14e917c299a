using System;
using Net;

namespace Bean
{
	/// <summary>
	/// A challenge in the list that "chs" answers (items tagged "mcm"): "_i" is its id, "oi" and
	/// "osn" the opponent, "st" the state name (PENDING, WAITING or ENDED).
	/// </summary>
	public class MiniChallengeMessage : WithIdObjectVar
	{
		public MiniChallengeMessage(ObjectVar ov) : base(ov)
		{
		}

		public string OpponentId { get { return getString("oi"); } }

		public string OpponentName { get { return getString("osn"); } }

		public ChallengeState State { get { return (ChallengeState)Enum.Parse(typeof(ChallengeState), getString("st"), true); } }
	}
}

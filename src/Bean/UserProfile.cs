/*
 * Extends ActiveUser with read-only profile statistics read from its own keyed values, and
 * ToString builds a multi-line dump prefixed by the base description.
 */
using System.Text;

namespace Bean
{
	public class UserProfile : ActiveUser
	{
		public static readonly string PROFILE_TYPE = "usrpfl";
		
		public UserProfile()
		{
		}
		
		public UserProfile(Net.ObjectVar other) : base(other)
		{
		}

        public int TotalChallengesEnded
        {
            get { return getNotNullInteger("tce"); }
        }

        public int Effectivity
        {
            get { return getNotNullInteger("ef"); }
        }

		/// <summary>
		/// Uses the null-is-zero reader, so an absent key gives 0; this value is also left out of
		/// ToString.
		/// </summary>
		public int WinsAgainsOtherUser
        {
            get { return getIntegerNullIsZero("wao"); }
        }

        public int BestPvpScore
        {
            get { return getNotNullInteger("bps"); }
        }

        public int AveragePvpScore
        {
            get { return getNotNullInteger("avg"); }
        }

        public long RankingPosition
        {
            get { return getNotNullLong("rp"); }
        }

        public long BestRankingPosition
        {
            get { return getNotNullLong("brp"); }
        }

		public override string ToString()
		{
			// 200 is only the starting capacity; the builder grows as needed.
			StringBuilder builder = new StringBuilder(200);
			builder.Append("UserProfile:")
			.Append("Active User [").Append(base.ToString()).Append("]\n")
			.Append(" Total Challenges Ended [").Append(this.TotalChallengesEnded).Append("]\n")
			.Append(" Effectivity [").Append(this.Effectivity).Append("]\n")
			.Append(" Best Pvp Score [").Append(this.BestPvpScore).Append("]\n")
			.Append(" Average Pvp Score [").Append(this.AveragePvpScore).Append("]\n")
			.Append(" Ranking Position [").Append(this.RankingPosition).Append("]\n")
			.Append(" Best Ranking Position [").Append(this.BestRankingPosition).Append("]\n");
			return builder.ToString();
		}
	}
}

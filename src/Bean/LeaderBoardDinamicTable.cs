using Net;

namespace Bean
{
	/// <summary>
	/// A leaderboard table of the inventory (items tagged "usrldt").
	/// </summary>
	public class LeaderBoardDinamicTable : WithIdObjectVar
	{
		public LeaderBoardDinamicTable(ObjectVar other) : base(other)
		{
		}
	}
}

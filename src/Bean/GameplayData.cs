using Net;

namespace Bean
{
	/// <summary>
	/// The stats of one game, in the keys that PvpGameData writes; build it from that record, e.g.
	/// new GameplayData(pvpGameData.ObjectVar). GamePlayDataExtension reads it.
	/// </summary>
	public class GameplayData : ObjectVar
	{
		public GameplayData(ObjectVar other) : base(other)
		{
		}
	}
}

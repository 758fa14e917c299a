/*
 * Extends an active user with the numbers shown for a suggested opponent: rank, trophies won or
 * lost, and coins on a win, each read from the ObjectVar; a missing coin value reads as zero.
 */
using Net;
using Bean;

public class RecommendedOpponent : ActiveUser {

	public RecommendedOpponent ()
	{
	}
	
	public RecommendedOpponent (ObjectVar other) : base (other)
	{

	}
	
	public long Rank {
		get { return getNotNullLong ("ork"); }
	
	}
	
	public int TrophiesToWin {
		get { return getNotNullInteger ("tpw"); }
	
	}
	
	public int TrophiesToLose {
		get { return getNotNullInteger ("tpl"); }
	
	}
	
	public int CoinsToWin {
		get { return getIntegerNullIsZero ("cw"); }
	
	}
	
	public const string RECOMMENDED_OPPONENT_TYPE = "reop";
}

/*
 * Reads one battle log entry from the key/value data of its ObjectVar base, exposing opponent
 * details, rankings, trophies, rewards and used cards. Nothing is cached, so each property reads
 * its key again on every access, and GameResult and ToString are built from the other properties.
 */
using System;
using System.Collections.Generic;
using Net;

public class BattleLog : WithIdObjectVar
{
	public const string BATTLE_LOG_TYPE = "adl";
	
	public BattleLog()
	{
	}

	public BattleLog (ObjectVar other) : base (other)
	{
	}
	
	public List<string> UsedCards 
	{
		get
	    {
		    List<string> usedCards = new List<string>();
		    // The "uc" value is a '|'-separated list, so "a_1|b_2" yields two entries and a
		    // missing key yields an empty list. An empty string still yields one empty entry,
		    // because Split returns it.
		    string usedIds = getString("uc");
		    if(usedIds == null)
		    {
			    return new List<string>();
		    }
		    string[] splittedUsedIds = usedIds.Split(new char[] { '|' });
		 
    	    foreach( string usedId in splittedUsedIds )
		    {
			    usedCards.Add(usedId);
		    }

		    return usedCards;
		}
	}
	
	public List<string> OpponentUsedCards 
	{
		get
	    {
		    List<string> usedCards = new List<string>();
		    // Parsed the same way as UsedCards, but from the opponent's "ouc" key.
		    string usedIds = getString("ouc");
		    if(usedIds == null)
		    {
			    return new List<string>();
		    }
		    string[] splittedUsedIds = usedIds.Split(new char[] { '|' });
		 
    	    foreach( string usedId in splittedUsedIds )
		    {
			    usedCards.Add(usedId);
		    }

		    return usedCards;
		}
	}
	
	public string OpponentId
	{
		get { return getString("oi"); }
	}
	
	public string OpponentName
	{
		get { return this.getString("on"); }
	}
	
	public string OpponentFacebookId {
		get { return this.getString("ofi"); }
	}
	
	public long OpponentRanking {
		get { return getNotNullLong("or"); }
	}
	
	public long UserRanking
	{
		get { return getLongNullIsZero("ur"); }
	}
	
	public int OpponentTrophies
	{
		get { return getNotNullInteger("ot"); }
	}
		
	public int UserTrophies
	{
		get { return getIntegerNullIsZero("ut"); }
	}
	
	public GameResultType GameResult
	{
		// Only a negative trophy change counts as a loss: -5 gives LOSE, while 0 or 12 give WIN.
		get { return TrophiesWon < 0 ? GameResultType.LOSE : GameResultType.WIN; }
	}
	
	public int TrophiesWon
	{
		get { return getNotNullInteger("tw"); }
	}
	
	public bool RevengeDone
	{
		get { return getBooleanNullIsFalse("rd"); }
	}
	
	public LogTypeEnum Type
	{
		// Resolves through LogTypeEnum.valueOf, which throws for any "lt" value other than "0" or
		// "1", including a missing one.
		get { return LogTypeEnum.valueOf( getString("lt")); }
	}
	
	public int CoinsReward
	{
		get { return getIntegerNullIsZero("cw"); }
	}
	
	public TimeSpan GetTimeSinceLastAccess
	{
		get 
		{ 
			// Stored as whole minutes, so 90 becomes a TimeSpan of 1 hour 30 minutes.
			int minutesSinceLastAccess = getNotNullInteger("tla");
			return TimeSpan.FromMinutes(minutesSinceLastAccess);
		}
	}
	
	public override string ToString() 
	{
		System.Text.StringBuilder log = new System.Text.StringBuilder(100);
		log.Append("AttackDefenseLog\n")
			.Append("log type [")
			.Append(this.Type)
			.Append("]\ngame result [")
			.Append(this.GameResult)
			.Append("]\ntrophies won [")
			.Append(this.TrophiesWon)
			.Append("]\nrevenge done [")
			.Append(this.RevengeDone)
			.Append("]\ncoins reward [")
			.Append(this.CoinsReward)
			.Append("]\nopponent id [")
			.Append(this.OpponentId)
			.Append("]\nopponent facebook id [")
			.Append(this.OpponentFacebookId)
			.Append("]\nopponent name [")
			.Append(this.OpponentName)
			.Append("]\nopponent ranking [")
			.Append(this.OpponentRanking)
			.Append("]\nopponent trophies [")
			.Append(this.OpponentTrophies)
			.Append("]\nused cards [\n");
		
		foreach (string usedCard in this.UsedCards) 
		{
			// Each entry is read as id_level, so "c12_3" prints id c12 and level 3.
			log.Append("\tid: ")
				.Append(usedCard.Split(new char[]{'_'})[0])
				.Append("| level: ")
				.Append(usedCard.Split(new char[]{'_'})[1])
				.Append("\n");
		}
		
		log.Append("]");
		
		return log.ToString();
	}
}

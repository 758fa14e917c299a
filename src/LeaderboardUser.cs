/*
 * Read-only view of one leaderboard row stored in a server object, exposing identity, rank, points
 * and the player's team as cards. NewLeaderboardUser builds such a row locally and packs card ids
 * into the same '|'-joined "cds" string that CardDeckTeam splits again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Net;

public sealed class LeaderboardUser : Net.WithIdObjectVar {
	public LeaderboardUser(ObjectVar other) : base(other) { }

	public static LeaderboardUser NewLeaderboardUser(string id, string showableName, long rank, int eventPoints, params string[] cardIds) {
		// Appends a '|' after every id and then trims the last one, so ("a", "b") gives "a|b" and
		// no ids gives an empty string.
		string ids = string.Empty;
		foreach(string aCardId in cardIds) {
			ids += aCardId + "|";
		}
		ids = ids.Length > 0 ? ids.Substring(0, ids.Length - 1) : string.Empty;
		
		ObjectVar ov = new ObjectVar();
		ov.set("_i", id);
		ov.set("osn", showableName);
		ov.set("ra", rank);
		ov.set("ep", eventPoints);
		ov.set("cds", ids);
		
		return new LeaderboardUser(ov);
	}

	public string FacebookId {
		get { return getString("ofi"); }
	}
	
	public string MobageId {
		get { return getString("mid"); }
	}

	public string ShowableName {
		get { return getString("osn"); }
	}
	
	public string CountryId {
		get { return getString("oci"); }
	}

	public int LevelId {
		get { return getNotNullInteger("lev"); }
	}
	
	public int EventPoints {
		// A missing value reads as zero, unlike LevelId and MinutesSinceLastAccess, which use the
		// not-null getter.
		get { return getIntegerNullIsZero("ep"); }
	}
	
	public int MinutesSinceLastAccess {
		get { return getNotNullInteger("mflas"); }
	}

	public long Rank {
		get { return getNotNullLong("ra"); }
	}

	public List<Card> CardDeckTeam {
		get {
			string deckTeam = getString("cds");
			List<Card> toReturn = new List<Card>();
			
			// Returns an empty list when the string is blank or its first id is blank. Otherwise
			// every segment is looked up, including later empty ones.
			if (deckTeam != null && deckTeam.Trim().Length > 0) {
				string[] cardIds = deckTeam.Split(new char[] { '|' });
				if (cardIds != null && cardIds.Length > 0 && cardIds[0].Trim().Length > 0) {
					foreach(string aCardId in cardIds) {
						toReturn.Add(ModelLocator.instance.Cards.Get(aCardId));
					}
				}
			}
			
			return toReturn;
		}
	}

	public override bool Equals(object obj) {
		if (this == obj) return true;
		if (obj == null) return false;

		// The argument is cast to ObjectVar and wrapped, so any object var with matching keys can
		// compare equal.
		LeaderboardUser test = new LeaderboardUser((ObjectVar) obj);

		// Equal when FacebookId and Id each match, with two nulls counting as a match.
		return !(FacebookId != null ? !FacebookId.Equals(test.FacebookId) : test.FacebookId != null) 
			&& !(Id != null ? !Id.Equals(test.Id) : test.Id != null);
	}

	public override int GetHashCode() {
		// Hashes "FacebookId-Id", the same two fields Equals compares, so equal users hash alike.
		StringBuilder sb = new StringBuilder(30);
		sb.Append(FacebookId);
		sb.Append("-");
		sb.Append(Id);
		return sb.ToString().GetHashCode();
	}
}

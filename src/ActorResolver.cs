/*
 * Turns an actor code such as "player_best" into a Card. The part before the underscore chooses a
 * card lookup by id or a ranking of the player's cards. For players, the battle's cards are
 * copied, stripped of nulls, sorted strongest first with PlayerActorComparer, and then indexed by
 * rank.
 */
using System;
using System.Collections.Generic;

public class ActorResolver {
	public ActorResolver() { }
	
	private static readonly PlayerActorComparer playerActorComparer = new PlayerActorComparer();
	
	public static Card GetActor(string actorCode, SinglePlayerGameData battleData) {
		// Only the first two underscore-separated parts are read. A card or player code with no
		// underscore makes actorInfo[1] throw IndexOutOfRangeException.
		string[] actorInfo = actorCode.Split('_');
		ActorType actorType = ActorType.ValueOf(actorInfo[0]);
		// An unknown type yields null rather than an exception; enemy and the rank names parse but
		// reach the throw below.
		if(actorType.Equals(ActorType.UNKNOWN)) { return null; }
		if(actorType.Equals(ActorType.CARD)) {
			return ModelLocator.instance.Cards.Get(actorInfo[1]);
		}
		
		if(actorType.Equals(ActorType.PLAYER)) {
			return GetPlayerActor(actorInfo[1], battleData);
		}
		
		throw new Exception("Invalid actor type [" + actorType + "].");
	}
	
	private static void DeleteNulls(List<UserCard> list) {
		//Remove the nulls
		int i = 0;
		// Walks backwards so that RemoveAt never shifts an element that has not been checked yet.
		for(i = list.Count - 1; i >= 0; i--) {
			if(list[i] == null) {
				list.RemoveAt(i);
			}
		}
	}
	
	private static Card GetPlayerActor(string playerActorType, SinglePlayerGameData battleData) {
		// Sorting a copy leaves the order of battleData.playerCards untouched.
		List<UserCard>  cardsCopy = new List<UserCard>(battleData.playerCards);
		DeleteNulls(cardsCopy);
		
		cardsCopy.Sort(playerActorComparer);
		
		int count = cardsCopy.Count;
		ActorType actorType = ActorType.ValueOf(playerActorType);
		
		if(actorType.Equals(ActorType.BEST)) {
			return cardsCopy[0].Card;
		}
		// With fewer cards than the rank needs, this falls back to the last, weakest card; for
		// example, one card and "second" gives index 0. An empty list makes every rank throw on
		// the index.
		if(actorType.Equals(ActorType.SECOND)) {
			if(count >= 2) { return cardsCopy[1].Card; }
			return cardsCopy[cardsCopy.Count - 1].Card;
		}
		if(actorType.Equals(ActorType.THIRD)) {
			if(count >= 3) { return cardsCopy[2].Card; }
			return cardsCopy[cardsCopy.Count - 1].Card;
		}
		if(actorType.Equals(ActorType.WORST)) {
			return cardsCopy[cardsCopy.Count - 1].Card;
		}
		
		throw new Exception("Invalid player actor type [" + actorType + "].");
	}
}

/*
 * Starts single-player, PvP, continued and revenge games through remote calls. Each request gets
 * the selected cards appended as items by BuildCommonSO, plus its own mode-specific keys. Each
 * result handler turns response items of the opponent card type into UserCard objects and passes
 * them, together with the integer under "hcn", to the caller's callback. The callback reaches the
 * handler as the untyped internalParams argument and is cast back there to the matching Action
 * type.
 */
using System;
using System.Collections.Generic;

using Net;
using Bean;

public sealed class StartGameService : AbstractAPI 
{
	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StartGameService" /> class.
	/// </summary>
	public StartGameService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods
	
	/// <summary>
	/// Starts the single player game.
	/// </summary>
	public void StartSinglePlayerGame
	(
		List<UserCard> selectedUCards, 
		string locationId,
		Action<SinglePlayerGameData> okCallback
	)
	{
		var inputSO = new SharedObject();
		inputSO.ObjectVar.set("loc", locationId);
		
		ModelLocator locator = ModelLocator.instance;
		// The tutorial card id is sent only while one is set, and the single-player result handler
		// clears it once the response arrives.
		if(locator.GetTutorialMainCharactedSelectedCardId() != null)
		{
			inputSO.ObjectVar.set("scftci", locator.GetTutorialMainCharactedSelectedCardId() );
		}
		
		
		this.BuildCommonSO(inputSO, selectedUCards);
		
		ServiceProvider.Instance.getRemoteService()
			.Call(inputSO, "sspgs", StartSinglePlayerGameResult, GenericNetworkProblemsHandler, okCallback);
	}
	
	private void StartSinglePlayerGameResult (SharedObject resultObj, object internalParams)
	{
		//Resets the tutorial main character selected card id after the response is received
		ModelLocator.instance.ResetTutorialMainCharactedSelectedCardId();
		
		// The whole response is merged into a fresh SinglePlayerGameData rather than parsed item
		// by item.
		SinglePlayerGameData result = new SinglePlayerGameData();
		result.mergeWith(resultObj);
		
		(internalParams as Action<SinglePlayerGameData>)(result);
	}
	
	/// <summary>
	/// Starts the pvp game.
	/// </summary>
	public void StartPvpGame
	(
		string opponentId, 
		List<UserCard> selectedUCards,
		Action<List<UserCard>, int> okCallback
	) 
	{
		var inputSO = new SharedObject();
		inputSO.ObjectVar.set("oi", opponentId);
		
		this.BuildCommonSO(inputSO, selectedUCards);
		
		ServiceProvider.Instance.getRemoteService()
			.Call(inputSO, "qxspgs", StartPvpGameResult, GenericNetworkProblemsHandler, okCallback);
	}

	private void StartPvpGameResult (SharedObject resultObj, object internalParams) 
	{
		// Collects the opponent's cards in response order; an empty list is passed when none are
		// returned.
		var opponentUCards = new List<UserCard>();
		
		foreach (ObjectVar item in resultObj.Items) 
		{
			if ( UserCard.OPPONENT_USER_CARD_TYPE.Equals( item.getString("_t") ) )
			{
				opponentUCards.Add( new UserCard(item) );	
			}
		}
		
		(internalParams as Action<List<UserCard>, int>)(
			opponentUCards, resultObj.ObjectVar.getNotNullInteger( "hcn" ) );
	}
	
		
	/// <summary>
	/// Continues the pvp game.
	/// </summary>
	/// <param name="selectedUCards">Selected ucards.</param>
	/// <param name="challenge">Challenge.</param>
	/// <param name="okCallback">Ok Callback delegate.</param>
	public void ContinuePvpGame(
		List<UserCard> selectedUCards,
		MiniChallengeMessage challenge,
		Action<List<UserCard>, ChallengeMessage, int> okCallback)
	{
		var inputSO = new SharedObject();
		ObjectVar inputObjVar = inputSO.ObjectVar;
		this.BuildCommonSO(inputSO, selectedUCards);
		
		// The challenge supplies both the id of the game being continued and its opponent id.
		inputObjVar.set("id", challenge.Id);
		inputObjVar.set("oi", challenge.OpponentId);
		
		
		ServiceProvider.Instance.getRemoteService()
			.Call(inputSO, "cpgs", ContinuePvpGameResult, GenericNetworkProblemsHandler, okCallback);
	}
	
	/// <summary>
	/// Prepares the pvp revenge.
	/// </summary>
	public void PreparePvpRevenge(List<UserCard> selectedUCards, string revengeOpponentId, Action<RecommendedOpponent, List<UserCard>, int> okCallback)
	{
		var inputSO = new SharedObject();
		this.BuildCommonSO(inputSO, selectedUCards);
		
		inputSO.ObjectVar.set("oi", revengeOpponentId);
		
		ServiceProvider.Instance.getRemoteService()
			.Call(inputSO, "pprs", PreparePvpRevengeResultHandler, GenericNetworkProblemsHandler, okCallback);
	}
	
	public void PreparePvpRevengeResultHandler(SharedObject resultObj, object internalParams)
	{
		// Stays null when no "reop" item arrives; if several arrive, the last one wins.
		RecommendedOpponent recommendedAdversaire = null;
		var opponentUCards = new List<UserCard>();
		
		foreach (ObjectVar item in resultObj.Items) 
		{
			// Items of other types fall through the switch unhandled.
			switch(item.getString("_t"))
			{
			case "reop":
				recommendedAdversaire = new RecommendedOpponent(item);
				break;
			case UserCard.OPPONENT_USER_CARD_TYPE:
				opponentUCards.Add( new UserCard(item) );
				break;
			}
		}
		
		if(internalParams != null) 
		{
			(internalParams as Action<RecommendedOpponent, List<UserCard>, int>)(
				recommendedAdversaire, opponentUCards, 
				resultObj.ObjectVar.getNotNullInteger("hcn"));
		}
	}

	/// <summary>
	/// Calls an empty service.
	/// </summary>
	public void CallEmptyService(Action okCallback)
	{
		// There is nothing to add
		ServiceProvider.Instance.getRemoteService()
			.Call(null, "emps", GenericEmptyResponse, GenericNetworkProblemsHandler, okCallback);
	}
		
	private void ContinuePvpGameResult(SharedObject resultObj, object internalParams)
	{
		var opponentUCards = new List<UserCard>();
		var opponentUCardObjVars = new List<ObjectVar>();
		
		foreach (ObjectVar item in resultObj.Items) 
		{
			string type = item.getString("_t");
			if ( UserCard.OPPONENT_USER_CARD_TYPE.Equals(type) )
			{
					opponentUCards.Add( new UserCard(item) );	
					opponentUCardObjVars.Add(item);
			} 
		}
		
		
		//Removes opponent cards since it's different of the message strategy
		foreach(ObjectVar item in opponentUCardObjVars)
		{
			// Opponent card items are stripped from the response before it becomes a
			// ChallengeMessage, so the message sees only the remaining items. The removal runs in
			// this second loop, not inside the first, so Items is not changed while it is being
			// enumerated.
			resultObj.removeItem(item);
		}
	
		opponentUCardObjVars.Clear();
		
		(internalParams as Action<List<UserCard>, ChallengeMessage, int>).Invoke(
			opponentUCards, new ChallengeMessage(resultObj), resultObj.ObjectVar.getNotNullInteger( "hcn" ) );
	}

	/// <summary>
	/// Adds one item per selected card, in list order, holding the card id under "ucid"; an empty
	/// list adds none, and the request then carries only its mode keys.
	/// </summary>
	private void BuildCommonSO(SharedObject reqSO, List<UserCard> selectedUCards)
	{
		foreach (UserCard card in selectedUCards) 
		{
			ObjectVar selectedUCard = new ObjectVar();
			// Each card item is tagged "usrc", the same value as UserCard.USER_CARD_TYPE.
			selectedUCard.set("_t", "usrc");
			selectedUCard.set("ucid", card.Id);
			reqSO.addItem(selectedUCard);
		}
	}

	#endregion // Service API specific methods
}

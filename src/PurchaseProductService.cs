using System;
using System.Collections.Generic;

using Net;
using UnityEngine;

/// <summary>
/// Card-collection service calls. Most go through the shared "ccs" remote service with the specific
/// operation id sent in "_i"; product purchase uses its own "purpsv" service. All calls pass
/// AllowDataVersionUpdate(false) on the remote service.
/// </summary>
public sealed class PurchaseProductService : AbstractAPI 
{
	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PurchaseProductService" /> class.
	/// </summary>
	public PurchaseProductService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods
	
	/// <summary>
	/// Resurrects the cards.
	/// </summary>
	public void Resurrect(UserCard[] cards, Action okCallback) 
	{
		List<string> cardIds = new List<string>();
		foreach (UserCard card in cards) 
		{
			// Null entries in the array are skipped, so the request holds only the non-null cards;
			// an all-null array still sends a request with no items.
			if (card != null) 
			{
				cardIds.Add(card.Id);
			}
		}
		Resurrect(cardIds, okCallback);
	}
	
	/// <summary>
	/// Resurrects the cards.
	/// </summary>
	public void Resurrect(List<string> cards, Action okCallback)
	{
		var inputSO = new SharedObject();
		
		// Each card id becomes its own item under "uci", so duplicates in the list are sent as
		// duplicate items.
		foreach (string cardId in cards) 
		{
			ObjectVar uccItem = new ObjectVar();
			uccItem.set("uci", cardId);
			inputSO.addItem(uccItem);
		}
		
		this.Call("res", inputSO, okCallback);		
	}
	
	/// <summary>
	/// Calculates the price by selling an UserCards list.
	/// </summary>
	public int SellPrice(List<UserCard> cards)
	{
		// Unlike Resurrect, a null card here throws when its Id is read.
		List<string> cardIDs = new List<string>();
		foreach (UserCard card in cards) 
		{
			cardIDs.Add( card.Id );
		}
			
		return SellPrice(cardIDs);
	}
	
	/// <summary>
	/// Calculates the price by selling an UserCards list.
	/// </summary>
	public int SellPrice(List<string> cards)
	{
		ModelLocator locator = ModelLocator.instance;
		UserInfo userInfo = locator.UserInfo;
		
		//Initialize the price totals per rarity
    	Dictionary<string, int[]> sellTotal = new Dictionary<string, int[]> {};
		// Every rarity gets a zeroed slot up front so the lookup by rarity id below cannot miss
		// for a known rarity.
		foreach(Rarity rarity in Rarity.GetAll() )
		{
			//array[0] -> levelTotal
			//array[1] -> basePriceTotal
			int[] array = new int[2] { 0, 0 };
			sellTotal.Add(rarity.Id, array );
		}
      
		foreach(string uid in cards)
		{
			// Each id must belong to a card the user owns; the price reads per-rarity level and
			// base prices from localization text, and int.Parse throws if that text is not a whole
			// number.
			UserCard ucard = userInfo.GetCardById(uid);
			Card card = ucard.Card;
			Rarity rarity = card.Rarity;
			int[] sellTotalRArry = sellTotal[rarity.Id];
			
        	// SELL PRICE = CARD LEVEL * LEVEL PRICE + BASE PRICE 
			//sellTotal LevelPrice
			int levelPrice = int.Parse ( locator.localizationManager.GetText("CardSellLevelPrice", rarity.Id) );
			// The level comes from GetLevel, worked out from Xp, not from the stored "lvl".
			// Example: a level 3 card with level price 20 and base price 50 adds 60 here and 50
			// below, 110 in all.
			sellTotalRArry[0] += ucard.GetLevel() * levelPrice;

			
			//sellTotal BasePrice
			int cardBasePrice = int.Parse( locator.localizationManager.GetText("CardSellBasePrice", rarity.Id) );
			sellTotalRArry[1] += cardBasePrice;
			
			
		}
		
		// Summing both per-rarity totals gives the same result as pricing each card alone; an
		// empty list returns 0.
		int totalPrice = 0;
		foreach(int[] array in sellTotal.Values)
		{
			totalPrice += array[0] +( array[1] );
			
		}
		
		return totalPrice;
				
	}
	
		
	/// <summary>
	/// Sells the cards. Centralized method.
	/// </summary>
	public void Sell(List<UserCard> cards, Action okCallback)
	{
		List<string> cardIds = new List<string>();
		foreach (UserCard card in cards) 
		{
			cardIds.Add(card.Id);
		}
		Sell(cardIds, okCallback);
	}
		
	
	/// <summary>
	/// Sells the cards. Centralized method.
	/// </summary>
	public void Sell(List<string> cards, Action okCallback)
	{
		var inputSO = new SharedObject();
		
		foreach (string cardId in cards) 
		{
			ObjectVar sscItem = new ObjectVar();
			sscItem.set("uci", cardId);
			inputSO.addItem(sscItem);
		}
		
		this.Call("ucssvc", inputSO, okCallback);		
	}
	
	/// <summary>
	/// Product purchase.
	/// </summary>
	public void ProductPurchase(Product product, Action<PurchaseProductResult> okCallback) 
	{
		ProductPurchase(product.Id, okCallback);
	}
	
	/// <summary>
	/// Product purchase.
	/// </summary>
	public void ProductPurchase(string productId, Action<PurchaseProductResult> okCallback) 
	{
		var inputSO = new SharedObject();
		ObjectVar inputObjVar = inputSO.ObjectVar;
		
		inputObjVar.set("pi", productId);
	
		ServiceProvider.Instance.getRemoteService()
			.AllowDataVersionUpdate(false)
			.Call(inputSO, "purpsv", ProductPurchaseResult, GenericNetworkProblemsHandler, okCallback);
	}
	
	/// <summary>
	/// Handles the product purchase service result.
	/// </summary>
	/// <param name="resultObj">Contains the service response.</param>
	/// <param name="internalParams">Contains delegates in the expected types</param>  
	private void ProductPurchaseResult(SharedObject resultObj, object internalParams) 
	{
		// Unmarshall the response into specific bean classes
		var okCallback = (Action<PurchaseProductResult>) internalParams;
		// Summoned cards are looked up in the local user info, so the returned ids must already be
		// present there when this handler runs.
		var result = new PurchaseProductResult(resultObj.ObjectVar);
		
		UserInfo userInfo = ModelLocator.instance.UserInfo;
		
		foreach (ObjectVar obj in resultObj.Items) 
		{
			string cardInstanceId = obj.getString("ci");
			// Response can be null on product that doesn't summon a card
			// such as Card Resurrection. Therefore we don't process it.
			if (cardInstanceId != null) {
				result.SummmonedCards.Add( userInfo.GetCardById(cardInstanceId) );
			}
		}
		
		//invokes with the resulting code and the message
		okCallback(result);
	}
	
	/// <summary>
	/// Recommended card purchase.
	/// </summary>
	public void RecommendedCardPurchase(string recommendedCardId, Action okCallback)
	{
		var inputSO = new SharedObject();
		ObjectVar inputObjVar = inputSO.ObjectVar;
		
		inputObjVar.set("rc", recommendedCardId);
		
		this.Call("reccar", inputSO, okCallback);
	}
	
	/// <summary>
	/// Refills the energy.
	/// </summary>
	public void RefillEnergy(Action okCallback)
	{
		this.Call("enre", new SharedObject(), okCallback);
	}
	
	/// <summary>
	/// Premiums the recall purchase.
	/// </summary>
	public void PremiumRecallPurchase(Action okCallback) 
	{
		this.Call("pcrcal", new SharedObject(), okCallback);
	}
	
	/// <summary>
	/// Adapts a no-argument callback to the result handler signature; the response content is
	/// dropped.
	/// </summary>
	private void Call(string serviceId, SharedObject inputSO, Action okCallback) 
	{
		this.Call(serviceId, inputSO, delegate(SharedObject resultObj, object internalParams) 
		{			
			okCallback();
		});
	}
	
	private void Call(string serviceId, SharedObject inputSO, RemoteService.HandleServiceResult resultHandler) 
	{
		// The operation id travels inside the request as "_i", and every call through here targets
		// the single "ccs" service.
		inputSO.ObjectVar.set("_i", serviceId);
		
		ServiceProvider.Instance.getRemoteService()
			.AllowDataVersionUpdate(false)
			.Call(inputSO, "ccs", resultHandler, GenericNetworkProblemsHandler);
	}
	
	#endregion // Service API specific methods
}

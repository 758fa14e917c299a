/*
 * Counts new cards and potions by keeping a baseline quantity for each in its own table and
 * subtracting it from the user's current total. InitializedHastables must run before either
 * getter, which unboxes the stored baseline and throws if it is missing. The setters and
 * MarkNoNewsForCards replace a baseline without that risk.
 */
using SocialEvents.Data;

public class NotificationsManager {
	
	public const string PREV_STATE_CARDS = "prevStateCards";
	public const string PREV_STATE_POTIONS = "prevStatePotions";
	private readonly System.Collections.Hashtable cardsNotification = new System.Collections.Hashtable();
	private readonly System.Collections.Hashtable potionsNotification = new System.Collections.Hashtable();

	/// <summary>
	/// Hashtable.Add throws on an existing key, so a second call fails. Use the setters to move a
	/// baseline afterwards.
	/// </summary>
	public void InitializedHastables(){
		cardsNotification.Add(PREV_STATE_CARDS, ModelLocator.instance.UserInfo.Cards.Count);
		potionsNotification.Add(PREV_STATE_POTIONS, ModelLocator.instance.UserInfo.GetPotionsAmountQty());
	}

    public int GetAmountPotions() {
		// Example: 12 potions now against a stored baseline of 9 returns 3. The result goes
		// negative if the total has dropped below the baseline.
		return ModelLocator.instance.UserInfo.GetPotionsAmountQty() - (int)potionsNotification[PREV_STATE_POTIONS];
	}
	
	public void SetPrevStatePotions(int amount){	
		if(potionsNotification.ContainsKey(PREV_STATE_POTIONS))
			potionsNotification.Remove(PREV_STATE_POTIONS);
		potionsNotification.Add(PREV_STATE_POTIONS, amount);
	}

    public int GetAmountCards() {
		return ModelLocator.instance.UserInfo.Cards.Count - (int)cardsNotification[PREV_STATE_CARDS];
	}
	
	/// <summary>
	/// Resets the card baseline to the current count, so GetAmountCards returns 0 until more cards
	/// arrive.
	/// </summary>
	public void MarkNoNewsForCards(){
		cardsNotification.Clear();		
		cardsNotification.Add(PREV_STATE_CARDS, ModelLocator.instance.UserInfo.Cards.Count);
	}

	public void SetPrevStateCards(int amount){
		if(cardsNotification.ContainsKey(PREV_STATE_CARDS))
			cardsNotification.Remove(PREV_STATE_CARDS);
		cardsNotification.Add(PREV_STATE_CARDS, amount);
	}
}

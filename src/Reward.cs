/*
 * Describes one reward item by type, id and quantity, either built directly or parsed from a
 * "type;id;quantity" string. Construction always ends in CompleteInstantiation, which looks up the
 * card or potion in the model, sets the display text and picks the sprite. So the card and potion
 * containers and the localization manager must be ready before any Reward is made. Card and Potion
 * then return the looked-up object, and Code rebuilds a type_id_quantity key.
 */
using System;
using DorviLor;

public sealed class Reward {
	private Card _card;
	private Potion _potion;

	public readonly int Quantity;
	public readonly string ItemType, ItemId;
	public static readonly SpriteData IMG_SOFT_CURRENCY = new SpriteData("BattleGameOverMessage", "Coins");
	public static readonly SpriteData IMG_HARD_CURRENCY = new SpriteData("BattleGameOverMessage", "Gema");
	public static readonly SpriteData IMG_BOOSTER = new SpriteData("Botones", "Icono_Shop");
	public static readonly SpriteData IMG_EP = new SpriteData("Botones", "EP_Icon");
	
	public SpriteData spriteData;
	
	public SpriteData SpriteData {
		get{ return this.spriteData;}
	}
	
	public Reward (string _itemType, string _itemId, int _qty)
	{
		this.ItemType = _itemType;
		this.ItemId = _itemId;
		this.Quantity = _qty;
		this.CompleteInstantiation ();
	}

	/// <summary>
	/// Needs at least three ';'-separated parts with an integer third part, or the indexing and
	/// int.Parse throw. "SoftCash; ;50" gives ItemType "SoftCash", ItemId null after the blank
	/// check, and Quantity 50.
	/// </summary>
	public Reward (string rewardAsString)
	{
		string [] splitedString = rewardAsString.Split(';');
		this.ItemType = splitedString[0];
		this.ItemId = splitedString[1];
		this.Quantity = int.Parse (splitedString[2]);
		if (this.ItemId.Trim().Length == 0) {
			this.ItemId = null;
		}
		
		this.CompleteInstantiation ();
		
	}
	
	
	/// <summary>
	/// Stays null for "EP" rewards, which set only the sprite.
	/// </summary>
	private string stringRepresentation;
	
	public string StringRepresentation {
		get {return this.stringRepresentation;} 
		
	}
	
	
	public bool IsCard {
		get {return "Card".Equals (ItemType);}
	}	
	
	public bool IsSoftCash {
		get {return "SoftCash".Equals (ItemType);}
	}
	
	public bool IsHardCash {
		get {return "HardCash".Equals (ItemType);}
	}

	/// <summary>
	/// Card and Potion throw unless CompleteInstantiation resolved that kind of item, so check
	/// IsCard or IsPotion first.
	/// </summary>
	public Card Card {
		get 
		{
			if (this._card == null) {
				throw new Exception ("Reward is being treated as card.. but it is not. Reward is [" + this.Code + "]");
			}
			return this._card;
		}
		
	}
	public Potion Potion {
		get 
		{
			if (this._potion == null) {
				throw new Exception ("Reward is being treated as potion.. but it is not. Reward is [" + this.Code + "]");
			}
			return this._potion;
		}
		
	}	
	
	public bool IsPotion {
		get {return "Potion".Equals (ItemType);}
	}
	
	
	/// <summary>
	/// A null ItemId joins as empty text, so the SoftCash example above gives "SoftCash__50".
	/// </summary>
	public string Code {
		get {
			return this.ItemType + "_" + this.ItemId + "_" + this.Quantity;
		}
		
	}
	
	/// <summary>
	/// Unknown types throw. For cards, only the text before the first '_' in ItemId is the card id,
	/// so "c7_gold" looks up "c7". Card and potion sprites use a null atlas name with the item's
	/// Id, while currencies and EP use the shared static sprites.
	/// </summary>
	private void CompleteInstantiation ()
	{
		
		switch (this.ItemType)
		{
			case "Card":

				string[] cardSplit = this.ItemId.Split('_');
				this._card = ModelLocator.instance.Cards.Get(cardSplit[0]);
				this.stringRepresentation = this._card.Name;
				this.spriteData = new SpriteData((string)null, _card.Id);
				break;
				
			case "Potion":
				this._potion = ModelLocator.instance.Potions.Get (this.ItemId);
				this.stringRepresentation = this._potion.Name;

				this.spriteData = new SpriteData((string)null, _potion.Id);
				break;
				
			case "SoftCash":
				this.stringRepresentation = ModelLocator.instance.localizationManager.GetText("CurrencyPopUp.SoftCurrency");
				this.spriteData = IMG_SOFT_CURRENCY;
				break;
				
			case "HardCash":
				this.spriteData = IMG_HARD_CURRENCY;
				this.stringRepresentation = ModelLocator.instance.localizationManager.GetText("CurrencyPopUp.HardCurrency");
				break;
			case "EP":
				this.spriteData = IMG_EP;
				break;
				
			default:
				throw new Exception ("Invalid reward [" + this.ItemType + "]");
		}	
		
	}
	
}

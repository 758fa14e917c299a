using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Net;

/// <summary>
/// Class that represents the cards per the the USER
/// </summary>
public sealed class UserCard : AbstractGameData 
{
	public const string USER_CARD_TYPE = "usrc";
	
	public const string EVOLVED_USER_CARD_TYPE = "usrevo";

	public const string OPPONENT_USER_CARD_TYPE = "oppuc";

	#region Instance Fields

	/// <summary>
	/// The special moves targets.
	/// </summary>
	private readonly List<SpecialMoveTarget> targetDatas = new List<SpecialMoveTarget>(); 

	#endregion
	
	#region Constructors

	/// <summary>
	/// The type tag is always reset to "usrc", even for opponent ("oppuc") items, so the original
	/// tag is lost once wrapped.
	/// </summary>
	public UserCard(ObjectVar other) : base(other) 
	{
		this.set("_t", USER_CARD_TYPE);
	}
	
	public UserCard()
	{
		this.set("_t", USER_CARD_TYPE);
	} 
	
	#endregion // Constructors
	
	#region Properties
	
	/// <summary>
	/// The level of this card.
	/// </summary>
	public int Level
	{
		get { return getNotNullInteger("lvl"); } 
	}
	
	/// <summary>
	/// Works the level out from Xp through the card's level class, which can differ from the stored
	/// "lvl" used by Level and ReachLevelLimit.
	/// </summary>
	public int GetLevel()
	{
		return Card.CardLevelClass.GetLevelForXp(this.Xp);
	}
	
	public bool ReachLevelLimit {
		get { return (Level >= Card.MaxLevel); }
	}
	
	/// <summary>
	/// The card that this UserCard represents.
	/// </summary>
	public Card Card
	{
		// Looked up in the model on every read from "c"; an unknown card id yields whatever
		// Model.Cards.Get gives back for a miss.
		get { return Model.Cards.Get(this.getString("c")); }
	}
	
	/// <summary>
	/// The card xp.
	/// </summary>
	public int Xp
	{
		get { return this.getNotNullInteger("xp"); }
	}
	
	/// <summary>
	/// The attack.
	/// </summary>
	public int Attack
	{
		get { return this.getNotNullInteger("at"); }
	}
	
	/// <summary>
	/// The damage.
	/// </summary>
	public int Damage
	{
		get { return this.getNotNullInteger("dmg"); }
	}
	
	/// <summary>
	/// The Maximum hit points during battle.
	/// </summary>
	public int HitPoints
	{
		get { return this.getNotNullInteger("hp"); }
	}
	
	/// <summary>
	/// The current hit points.
	/// </summary>
	public int RemainingHP
	{
		get 
		{ 
			int? remainingHpNullable = this.getInteger("rmhp");
			// A missing "rmhp" means the card is undamaged, so full HitPoints is returned.
			return ( remainingHpNullable.HasValue ? remainingHpNullable.Value : HitPoints ); 
		}
	}
	
	/// <summary>
	/// The defense.
	/// </summary>
	public int Defense
	{
		get { return this.getNotNullInteger("de"); }
	}
	
	/// <summary>
	/// The power (used in special attacks).
	/// </summary>
	public int Power
	{
		get { return this.getNotNullInteger("pw"); }
	}
	
	/// <summary>
	/// The energy used in the game.
	/// </summary>
	public int Energy
	{
		get { return this.getNotNullInteger("en"); }
	}
	
	/// <summary>
	/// The quality of the card (critical hit, yeah)
	/// </summary>
	public int Quality
	{
		get { return this.getIntegerNullIsZero("qlty"); }
	}
	
	/// <summary>
	/// Low xp limit for this level.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int LowXpLimit 
	{
		get { return this.getNotNullInteger("lxp"); }
	}
	
	/// <summary>
	/// High xp limit for this level.
	/// </summary>
	public int HighXpLimit 
	{
		get { return this.getNotNullInteger("hxp"); }
	}
	
	/// <summary>
	/// If true then the card is shown as new when shown after a booster purchase.
	/// </summary>
	/// <returns>
	/// The show as new when show after a booster purchase.
	/// </returns>
	public bool ShowAsNewWhenShowingAfterABoosterPurchase
	{
		get { return getBooleanNullIsFalse("sanwsb"); }
	}
	
	/// <summary>
	/// Returns the list of SpecialMoveTarget.
	/// </summary>
	public List<SpecialMoveTarget> TargetDatas
	{
		get 
		{ 
			// Built on first use and cached. Targets are read from "tg_0", "tg_1", and so on until
			// the first missing or blank entry, so a gap ends the list. An empty result is rebuilt
			// on each read.
			if (targetDatas.Count == 0) 
			{		
				int position = 0;
				while (true) {
					if (getString("tg_" + position) == null || getString("tg_" + position).Trim().Length == 0) {
						break;
					}
					targetDatas.Add(new SpecialMoveTarget(this, position));
					position++;
				}
			}
		
			return targetDatas; 
		}
	}
	
	#endregion
	
	public override string ToString() 
	{
		StringBuilder str = new StringBuilder(100);
		str.Append("USER CARD INFO\n");
		str.Append("Id: [" + this.Id + "]"              );
		str.Append("Attack: [" + Attack + "]"      		);
		str.Append("Quality: [" + Quality + "]"        	);
		str.Append("Defense: [" + Defense + "]"    		);
		str.Append("Hit Points: [" + HitPoints + "]"	);
		str.Append("Power: [" + Power + "]"         	);
		str.Append("Energy: [" + Energy + "]"           );
		str.Append("Damage: [" + Damage + "]"      		);
		str.Append("Xp: [" + Xp + "]"                 	);
		str.Append("Level: [" + Level + "]"            	);
		str.Append("Rarity: [" + Card.Rarity + "]"      );
		str.Append("CardId: [" + Card.Id + "]"         );
		return str.ToString();
	}
	
	/// <summary>
	/// User cards are not added to the model through this path; calling it always throws.
	/// </summary>
	public override void AddNewInstanceToModel ()
	{
		throw new Exception("Unimplemented. This method should not be called for UserCard");
	}
	
	/// <summary>
	/// allItems is not read; only the single item is merged into a new card.
	/// </summary>
	public static UserCard Load(ObjectVar itemToLoad, IList<ObjectVar> allItems)
	{
		var userCard = new UserCard();
		userCard.mergeWith(itemToLoad);
		return userCard;
	}
	
	/// <summary>
	/// Builds a local card with fixed placeholder stats and "sanwsb" true, so it shows as new after
	/// a booster purchase.
	/// </summary>
	public static UserCard NewUserCard(string cardId)
	{
		var userCardItem = new ObjectVar();
		
		userCardItem.set("c", cardId);
		userCardItem.set("lvl", 5);
		userCardItem.set("xp", 5);
		userCardItem.set("at", 10);
		userCardItem.set("dmg", 10);
		userCardItem.set("hp", 10);
		userCardItem.set("de", 10);
		userCardItem.set("pw", 10);
		userCardItem.set("en", 10);
		userCardItem.set("qlty", 10);
		userCardItem.set("lxp", 10);
		userCardItem.set("hxp", 10);
		userCardItem.set("sanwsb", true);
		
		return new UserCard(userCardItem);
	}
}

/*
 * Exposes one card's static definition, read from a server data object by short keys. Every
 * property reads and converts its key on each access, with no caching, so the list and dictionary
 * properties build a new collection on every call. Several properties resolve ids against other
 * model tables, such as collections, level classes, special moves and element relations, or go
 * through the localization manager, so those must be loaded before they are read. GameDataFactory
 * creates cards for rows typed "car", and AddNewInstanceToModel places them in the cards table.
 */
using System;
using System.Collections.Generic;
using IxvoDex.Commons;
using IxvoDex.Net.P31RestKit;
using Net;
using UnityEngine;
using Dictionary = System.Collections.Generic.Dictionary<string,object>;

public class Card : AbstractGameData
{
  public const string CLASS_FIGHTER = "Fighter";
  public const string CLASS_TANK = "Tank";
  public const string CLASS_MAGE = "Mage";
  public const string CLASS_ASSASSIN = "Assassin";

  public const string ELEMENT_FIRE = "FIRE";
  public const string ELEMENT_WATER = "WATER";
  public const string ELEMENT_LIFE = "LIFE";
  public const string ELEMENT_ELECTRO = "ELECTRO";
  public const string ELEMENT_ETHER = "ETHER";
  public const string ELEMENT_VOID = "VOID";

  public const string BADGES_PATH = "AssetBundles/Badges";

  #region Constructors
  public Card(ObjectVar other) : base(other) { }
  #endregion

  #region Strings Properties
  public string Name
  {
    // The localization key is built from the id, so id "12" gives "char12.name"; Title and Lore
    // follow the same pattern.
    get { return Model.localizationManager.GetText("char" + this.Id + ".name"); }
  }

  public string Title
  {
    get { return Model.localizationManager.GetText("char" + this.Id + ".title"); }
  }

  public string Lore
  {
    get { return Model.localizationManager.GetText("char" + this.Id + ".lore"); }
  }

  public string AssetsId
  {
    get
    {
      // Falls back to the card id when "omi" reads as null; PadLeft only widens, so "7" becomes
      // "0007" while "12345" stays as it is.
      var s = getString("omi") ?? this.Id;
      return s.PadLeft(4, '0');
    }
  }

  public string MaterialId
  {
    get { return "skin" + this.AssetsId; }
  }

  public List<string> Types
  {
    get { return GetStringList("tps", '|'); }
  }

  public Rarity Rarity
  {
    get { return Rarity.ValueOf(getString("ra")); }
  }

  public List<string> CollectionIds
  {
    get { return GetStringList("co", ','); }
  }

  public List<CardCollection> Collections
  {
    get
    {
      // Each id is resolved in turn, so the result keeps the order of the "co" list.
      var constCollections = this.CollectionIds;
      var collections = new List<CardCollection>(constCollections.Count);

      foreach (var id in constCollections)
      {
        collections.Add(Model.CardCollections.Get(id));
      }

      return collections;
    }
  }

  public bool IsBoss
  {
    // Compares the whole "co" string, so a card listed under "boss" plus any other collection is
    // not a boss.
    get { return getString("co") == "boss"; }
  }

  public string AnimationModel
  {
    get { return getString("am"); }
  }

  public string Element
  {
    get { return getString("el"); }
  }

  public float GetElementsRelationDamageRation(Card targetCard)
  {
    return GetElementsRelationDamageRation(targetCard.Element);
  }

  public float GetElementsRelationDamageRation(string targetElement)
  {
    // Scans all relations and returns the first whose source is this card's element and whose
    // target matches; with no matching row the ratio is a neutral 1.
    var sourceElement = Element;
    ModelLocator ml = ModelLocator.instance;
    var elementsRelations = ml.ElementsRelations.GetAll();

    foreach (var eRelation in elementsRelations)
    {
      if (eRelation.SourceElement.Equals(sourceElement) && eRelation.TargetElement.Equals(targetElement))
      {
        return eRelation.DamageRatio;
      }
    }
    return 1f;
  }

  public AttackType AttackType
  {
    get
    {
      throw new Exception("Unsupported anymore! Use AttackTypes");
    }
  }

  public List<AttackType> AttackTypes
  {
    get
    {
      List<AttackType> attackTypes = new List<AttackType>();
      foreach (var attackType in GetStringList("atts", '|'))
      {
        attackTypes.Add(AttackType.ValueOf(attackType));
      }
      return attackTypes;
    }
  }

  public int JumpParabola
  {
    get { return this.getNotNullInteger("jp"); }
  }
  #endregion

  #region Integer Properties
  public int MaxAttack
  {
    get { return this.getNotNullInteger("mat"); }
  }
  public int MaxHP
  {
    get { return this.getNotNullInteger("mhp"); }
  }
  public int Attack
  {
    get { return this.getNotNullInteger("at");}
  }

  public int Damage
  {
    get { return this.getNotNullInteger("dmg");}
  }

  public int HitPoints
  {
    get { return this.getNotNullInteger("hp");}
  }

  public Dictionary<string, float> Resistence
  {
    get
    {
      var result = new Dictionary<string, float>();

      // The format is pairs joined by '|', each "state:ratio" with an invariant-culture ratio, so
      // "stun:0.25|burn:0.5" gives stun 0.25 and burn 0.5. A repeated state makes Dictionary.Add
      // throw, and a pair without ':' throws on index 1.
      string resistenceCsv = getString("res");
      if (resistenceCsv != null && resistenceCsv.Length > 0)
      {
        string[] resistences = resistenceCsv.Split('|');
        for (int i = 0; i < resistences.Length; i++)
        {
          string[] resistenceContent = resistences[i].Split(':');
          result.Add(resistenceContent[0], float.Parse(resistenceContent[1], System.Globalization.CultureInfo.InvariantCulture));
        }
      }

      return result;
    }
  }

  public int TryGetStateResitance(string state)
  {
    float result;
    // The state is lowercased before lookup, so only lowercase keys in "res" can match; the ratio
    // becomes a whole percentage, so 0.25 gives 25, and an unknown state gives 0.
    if (this.Resistence.TryGetValue(state.ToLower(), out result))
    {
      return Mathf.RoundToInt(result * 100f);
    }

    return 0;
  }

  public int MaxLevel
  {
    get { return this.getNotNullInteger("ml"); }
  }

  public int Defense
  {
    get { return this.getNotNullInteger("de"); }
  }

  public int PowerGain
  {
    get
    {
      throw new Exception("Must not use PowerGain!! Use Power or Energy instead!!");
    }
  }

  public int Power
  {
    get { return this.getNotNullInteger("pw"); }
  }

  public int CriticalAttackChances
  {
    get { return this.getNotNullInteger("cac"); }
  }

  public int AnimationSpeed
  {
    get { return this.getNotNullInteger("ans"); }
  }

  public int Energy
  {
    get { return this.getNotNullInteger("en"); }
  }

  public string CardClass
  {
    get { return getString("cc"); }
  }
  
  public CardLevelClass CardLevelClass
  {
    get { return ModelLocator.instance.CardLevelClasses.Get(getString("clci")); }
  }

  /// <summary>
  /// Orders classes Fighter, Tank, Mage, Assassin, where a negative result means this card's class
  /// comes first. Equal class strings give 0, and an unrecognized class on this side sorts after
  /// the other, as Assassin does.
  /// </summary>
  public int CompareClass(Card other)
  {
    if (this.CardClass == other.CardClass)
    {
      return 0;
    }

    switch (this.CardClass)
    {
      case CLASS_FIGHTER:
        return -1;
      case CLASS_TANK:
        return other.CardClass == CLASS_FIGHTER ? 1 : -1;
      case CLASS_MAGE:
        return other.CardClass == CLASS_ASSASSIN ? -1 : 1;
      case CLASS_ASSASSIN:
      default:
        return 1;
    }
  }

  public SpecialMove SpecialMove
  {
    get { return Model.SpecialMoves.Get(getString("sm")); }
  }

  public int SpecialMoveAnimationSpeed
  {
    get
    {
      // A negative special move speed means the move has none of its own, so the card's
      // AnimationSpeed is used instead; -1 falls back to "ans".
      var animationSpeed = this.SpecialMove.AnimationSpeed;
      return animationSpeed < 0 ? AnimationSpeed : animationSpeed;
    }
  }

  public string RegionBackground
  {
    get { return getString("rb"); }
  }
  #endregion

  #region IGameData Implementation
  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.Cards.Add(this);
  }
  #endregion

  #region System.Object Overriding
  public override string ToString()
  {
    // Builds a debug dump; Name and Title go through the localization manager, so it needs that to
    // be loaded.
    var sb = new System.Text.StringBuilder(100)
      .Append("USER CARD INFO\nId: [").Append(Id)
      .Append("]Name: [").Append(this.Name)
      .Append("]Titles: [").Append(this.Title)
      .Append("]Rarity: [").Append(this.Rarity.ToString())
      .Append("]Attack: [").Append(this.Attack)
      .Append("]Defense: [").Append(this.Defense)
      .Append("]Hit Points: [").Append(this.HitPoints)
      .Append("]Damage: [").Append(this.Damage)
      .Append("]RegionBackground: [").Append(this.RegionBackground)
      .Append("]");
    return sb.ToString();
  }
  #endregion

  public bool HasType(string type)
  {
    return this.Types.Contains(type);
  }

	public string Badge
	{
		get { return getString( "bad" ); }
	}
	
	public void SetPowerUpIcon(AssetBundleComponent badge)
	{
		// With a "bad" value the badge object is shown and loaded from BADGES_PATH using the name
		// and the name plus "_a"; without one it is hidden, so a reused badge component is reset
		// for cards that have no badge.
		if (this.Badge != null)
		{
			badge.gameObject.SetActive( true );
			badge.SetAssetBundleImage( BADGES_PATH, this.Badge, this.Badge + "_a" );
		}			
		else {
			badge.gameObject.SetActive( false );
		}
	}

	public int? FuseXpValue
	{
	  // Unlike the getNotNullInteger properties this returns a nullable value, so callers must
	  // handle null.
	  get { return this.getInteger("fxpv"); }
	}
}

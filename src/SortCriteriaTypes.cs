/*
 * Defines a fixed set of sort criteria for user cards. Each criterion pairs a name, a
 * Comparison<UserCard> and a localization key. Callers pick a criterion from the static fields,
 * from AllSortCriterias, or by name with GetFromValue. They then call SortUserCardsByStat to
 * reorder a list in place. Display text comes from LocatorStatName, which asks the localization
 * manager on every read.
 */
using System;
using System.Collections.Generic;
using DorviLor;
using IxvoDex.Commons;

public class SortCriteriaTypes {
    public static readonly SortCriteriaTypes Rarity = new SortCriteriaTypes(
        "Rarity",
        (userCard1, userCard2) => userCard1.Card.Rarity.GetStarsCount().CompareTo(userCard2.Card.Rarity.GetStarsCount()),
        "Rarity");
    public static readonly SortCriteriaTypes Element = new SortCriteriaTypes(
        "Element",
        (userCard1, userCard2) => userCard1.Card.Element.CompareTo(userCard2.Card.Element),
        "Element");
    public static readonly SortCriteriaTypes Class = new SortCriteriaTypes(
        "Class",
        (userCard1, userCard2) => userCard1.Card.CardClass.CompareTo(userCard2.Card.CardClass),
        "Class");
    public static readonly SortCriteriaTypes Level = new SortCriteriaTypes(
        "Level",
        (userCard1, userCard2) => userCard1.Level.CompareTo(userCard2.Level),
        "Level");
    public static readonly SortCriteriaTypes Attack = new SortCriteriaTypes(
        "Attack",
        (userCard1, userCard2) => userCard1.Attack.CompareTo(userCard2.Attack),
        "NameAtt");
    public static readonly SortCriteriaTypes HP = new SortCriteriaTypes(
        "HP",
        (userCard1, userCard2) => userCard1.HitPoints.CompareTo(userCard2.HitPoints),
        "NameHP");

    /// <summary>
    /// Static fields initialize in text order, so the six criteria above already exist here; moving
    /// this list above them would fill it with nulls.
    /// </summary>
    public static readonly List<SortCriteriaTypes> AllSortCriterias = new List<SortCriteriaTypes>(){
        Rarity,
        Element,
        Class,
        Level,
        Attack,
        HP
    };  
     /// <summary>
     /// Calls Transform with a selector that picks each criterion's SortStatName, so it depends on
     /// AllSortCriterias being initialized on the line before.
     /// </summary>
     public static readonly List<string> AllSortCriteriaNames = AllSortCriterias.Transform(sortCriteria => sortCriteria.SortStatName);
    public string SortStatName;
    /// <summary>
    /// Looks the key up in the CardAttribute group on each read; Attack and HP use NameAtt and
    /// NameHP rather than their sort names.
    /// </summary>
    public string LocatorStatName { get {return ModelLocator.instance.localizationManager.GetText("CardAttribute", _cardAttributeInLocator);}}
    private string _cardAttributeInLocator;
    private Comparison<UserCard> _userCardComparer;
    
    private SortCriteriaTypes(string sortCriteriaName, Comparison<UserCard> userCardUserCardComparer, string cardAttributeInLocator) {
        SortStatName = sortCriteriaName;
        _userCardComparer = userCardUserCardComparer;
        _cardAttributeInLocator = cardAttributeInLocator;
    }

    /// <summary>
    /// Linear, case-sensitive match on SortStatName: "HP" returns HP, while "hp" or an unknown name
    /// returns null, so callers must handle null.
    /// </summary>
    public static SortCriteriaTypes GetFromValue(string value)
    {
        foreach (SortCriteriaTypes type in AllSortCriterias)
        {
            if (type.SortStatName == value)
            {
                return type;
            }
        }

        return null;
    }

    public void SortUserCardsByStat(List<UserCard> userCards) {
        userCards.Sort(_userCardComparer);
    }

    public bool IsRarity() {
        return SortStatName.Equals(Rarity.SortStatName);
    }

    public bool IsElement() {
        return SortStatName.Equals(Element.SortStatName);
    }

    public bool IsClass() {
        return SortStatName.Equals(Class.SortStatName);
    }

    public bool IsLevel() {
        return SortStatName.Equals(Level.SortStatName);
    }

    public bool IsAttack() {
        return SortStatName.Equals(Attack.SortStatName);
    }

    public bool IsHP() {
        return SortStatName.Equals(HP.SortStatName);
    }
}

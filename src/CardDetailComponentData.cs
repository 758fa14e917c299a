/*
 * Serialized values CardDetailComponent displays. SetCard and SetUserCard overwrite them, and the
 * defaults serve only as placeholder content.
 */
using UnityEngine;

public class CardDetailComponentData : RalvoNo.AbstractComponentData
{
    public string CardId = "0";
    public string CardName = "CARD NAME";
    /// <summary>
    /// A star count, as written from GetStarsCount.
    /// </summary>
    public int Rarity = 5;
    public string Element = "FIRE";
    public string Class = "Fighter";
    public int AttackNumber = 999;
    public int MaxAttackNumber = 99999;
    public int HPNumber = 999;
    public int MaxHPNumber = 99999;
    public string SpecialMoveName = "SPECIAL MOVE";
    public string SpecialMoveInfo = "Info Info Info Info Info Info Info Info Info";
    public int SpecialMoveLevel = 3;
    public int SpecialMoveMaxLevel = 7;
    public string Lore = "Lore Lore Lore Lore Lore Lore Lore Lore";
    public int Level = 9;
    public int MaxLevel = 99;
}

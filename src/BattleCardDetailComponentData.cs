/*
 * Holds the card fields that BattleCardDetailComponent's SetUserCard fills and its ApplyProperties
 * turns into labels, stat bars and sprites.
 */
using RalvoNo;

public class BattleCardDetailComponentData : AbstractComponentData
{
    public string CardId = "183";
    public string CardName = "CARD NAME";
    public int Rarity = 5;
    /// <summary>
    /// Element is used as-is for the frame sprite id but lowercased for the special move icon id.
    /// </summary>
    public string Element = "FIRE";
    public string Class = "Tank";
    public int AttackNumber = 120;
    public int MaxAttackNumber = 99999;
    public int HPNumber = 500;
    public int MaxHPNumber = 99999;
    public string SpecialMoveName = "SPECIAL MOVE";
    public string SpecialMoveInfo = "Info Info Info Info Info Info Info Info Info";
    public int SpecialMoveLevel = 3;
    public int SpecialMoveMaxLevel = 7;
    public int Level = 6;
}

/// <summary>
/// Holds the values TeamUnitComponent draws. The initialisers are the defaults shown before
/// SetUserCard fills them, and the sort criterion starts on rarity.
/// </summary>
public class TeamUnitComponentData : RalvoNo.AbstractComponentData
{
    public string CardId = "0091";
    public string Element = "FIRE";
    public string Name = "Character Name";
    public string Class = "Tank";
    public int Level = 27;
    public int Rarity = 5;
    public int Attack = 999;
    public int HP = 999;
    public string SpecialMoveName = "Special Move";
    public int SpecialMoveLevel = 4;
    public string SortCriteriaName = SortCriteriaTypes.Rarity.SortStatName;
    public bool ShowSpecialMove = true;
}

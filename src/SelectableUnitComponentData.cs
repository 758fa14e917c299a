/*
 * Card values shown by SelectableUnitComponent, with sample defaults. The sort criterion starts as
 * rarity, so stars show until SetUserCard gives another criterion.
 */
using DorviLor;
using RalvoNo;

public class SelectableUnitComponentData :
	AbstractComponentData
{
	public string CardId = "91";
	public int Level = 15;
	public string Element = "FIRE";
	public string Name = "Character Name";
	public string Class = "Tank";
	public int Rarity = 5;
	public int Attack = 999;
	public int HP = 999;
	public string SortCriteriaName = SortCriteriaTypes.Rarity.SortStatName;
}

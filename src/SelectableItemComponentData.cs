/*
 * Potion id, count and name shown by SelectableItemComponent, with sample defaults.
 */
using UnityEngine;
using RalvoNo;

public class SelectableItemComponentData :
	AbstractComponentData
{
	public string ItemId = "pot1";
	public int Quantity = 3;
	public string Name = "Item Name";
}

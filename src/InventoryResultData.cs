/*
 * Records used inventory items and counts how many times each item id was used for a chosen
 * article type.
 */
using System;
using System.Collections.Generic;

public class InventoryResultData
{
	readonly List<string> _itemsUsed = new List<string>();

	public void AddItemUsed(string itemId, ArticleType type)
	{
		// Stored as the numeric article type, an underscore, then the item id.
		_itemsUsed.Add(((int)type)+"_"+itemId);
	}

	/// <summary>
	/// Keys are the text after the first underscore. For example, entries "2_a", "2_a" and "3_b"
	/// queried with type 2 give {a: 2}. A type with no entries gives an empty dictionary.
	/// </summary>
	public Dictionary<string,int> GetItemsUsedWithType(ArticleType type)
	{
		var itemsUsedWithType = new Dictionary<string, int>();
		foreach(var item in _itemsUsed)
		{
			var itemSplit = item.Split('_');
			if(itemSplit[0].Equals(((int)type).ToString()))
			{
				
				if(itemsUsedWithType != null && itemsUsedWithType.Keys.Count != 0 && itemsUsedWithType.ContainsKey(itemSplit[1]))
				{
					var count = itemsUsedWithType[itemSplit[1]];
					count++;
					itemsUsedWithType.Remove(itemSplit[1]);
					itemsUsedWithType.Add(itemSplit[1],count);
				}
				else 
				{
					itemsUsedWithType.Add(itemSplit[1],1);
				}
			}
		}

		return itemsUsedWithType;
	}
}

/*
 * Holds the settings and current selection for the card screen, and derives its mode from them: a
 * non-null save list means selection, and none of the four mode flags means unit mode. AddSaveList
 * and the add and remove methods also write the list's size to ModelLocator.TotalSelectedCards,
 * which the screen reads when it walks the selection.
 */
using System.Collections.Generic;

public class PopupPicCardScreenState
{
	public PopupPicCardScreen.SortMode sortMode;
	public bool showDefenders;
	public int cardsMax;
	public int cardsMin;
	public int startCardIndex;
	public bool isDeckSelection;
	public bool isSale;
	public bool isFusion;
	public List<UserCard> totalList;
	public List<UserCard> cardsToShowList;
	public object selectionData;
	/// <summary>
	/// Null outside selection mode; this is the caller's own list, so additions and removals here
	/// change it.
	/// </summary>
	private List<UserCard> _saveList;
	public SinglePlayerGameData battleData;
	public string title = string.Empty;
	public string subTitle = string.Empty;
	public string okText = string.Empty;
	
	#region Accessors
	public bool isUnitMode
	{
		get{ return !isSelection && !isDeckSelection && !isSale && !isFusion; }
	}
	
	public bool isSelection
	{
		get{ return _saveList != null; }
	}

	public void AddSaveList(List<UserCard> list)
	{
		_saveList = list;
		ModelLocator.instance.TotalSelectedCards = _saveList != null ? _saveList.Count : 0;
	}

	public void ClearSaveList()
	{
		if (_saveList != null) {
			_saveList.Clear ();
		}
	}
	
	public UserCard[] GetSavedListArray()
	{
		return _saveList != null ? _saveList.ToArray() : null;
	}

	public void AddUserCardToSave (UserCard card)
	{
		// Needs a save list, so AddSaveList must have set one.
		_saveList.Add(card);
		ModelLocator.instance.TotalSelectedCards = _saveList.Count;
	}

	public void RemoveUserCardToSave (UserCard card)
	{
		_saveList.Remove(card);
		ModelLocator.instance.TotalSelectedCards = _saveList.Count;
	}

	public UserCard GetUserCardSaved (int id)
	{
		// Returns null when there is no list or it is empty; otherwise id must be below Count.
		return _saveList != null && _saveList.Count > 0 && _saveList[id] != null ? _saveList[id] : null;
	}
	
	public int selectedCardAmount
	{
		get
		{
			int selectedCardAmount = 0;
			for(int i=0; isSelection && i<_saveList.Count; i++)
			{
				if(_saveList[i] != null)
				{
					selectedCardAmount ++;
				}
			}
			return selectedCardAmount;
		}
	}
	
	public bool isSelectedTotalCard
	{
		get
		{
			return isSelection && (selectedCardAmount >= cardsMax);
		}
	}

	#endregion
}

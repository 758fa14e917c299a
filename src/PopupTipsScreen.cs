/*
 * Paged tips popup: on opening it creates a single tip tile under layer and then reuses it. The
 * next and previous buttons step a page index and refill the tile with that index and the page
 * count. The index wraps in both directions and lives in a field that Reset leaves unchanged.
 */
using DorviLor;
using System.Collections.Generic;
using UnityEngine;

public class PopupTipsScreen : ScreenWithBack<PopupTipsScreenState>
{
    public GameObject tilePrefabs;

	private int _index;

    public int totalPages = 4;

	public GameObject layer;

    public Button next;
    public Button prev;

    TilePopupTipsScreen _tile;

	public override void Reset()
	{
		
	}

	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters (parameters);
	}
	
	protected override PopupTipsScreenState GetNewStateData ()
	{
		return new PopupTipsScreenState (); 
	}

	protected override void BackClicked()
	{
		Close ();
	}

	protected override void Opening ()
	{
		base.Opening ();

        InitTile();
	}

    protected void InitTile()
    {
        SectionDefinition tileSlot = null;
        // The section is built from the prefab at this resource path under layer, and its Section
        // is cast to TilePopupTipsScreen, so the prefab must carry that component.
        tileSlot = ModelLocator.instance.CreateSection(layer, "TileTipsPopup", "Prefabs/SinglePlayer/PopupTips/TileTipsPopup");

        _tile = (TilePopupTipsScreen)tileSlot.Section;
        TileTipsScreenData tileData = new TileTipsScreenData();
        tileData.sectionId = _index;
        tileData.totalPages = totalPages;

        FillTile(_tile, tileData);
        ForceUpdateTexts();
    }

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
        RegisterButton(next, GotoNextPage);
        RegisterButton(prev, GotoPrevPage);
	}

    private void GotoNextPage()
    {
        // Wraps past the last page: with totalPages 4, index 3 becomes 0. This method uses _tile
        // without a null check, so it relies on Opening having run.
        _index++;
        if (_index > totalPages-1)
        {
            _index = 0;
        }

        Debug.Log(string.Empty + _index);

        TileTipsScreenData tileData = new TileTipsScreenData();
        tileData.sectionId = _index;
        tileData.totalPages = totalPages;

        FillTile(_tile, tileData);
        _tile.ForceUpdateTexts();
    }

    private void GotoPrevPage()
    {
        // Wraps below zero: with totalPages 4, index 0 becomes 3.
        _index--;
        if (_index < 0)
        {
            _index = totalPages -1;
        }
        
        Debug.Log(string.Empty + _index);

        TileTipsScreenData tileData = new TileTipsScreenData();
        tileData.sectionId = _index;
        tileData.totalPages = totalPages;

        FillTile(_tile, tileData);
        _tile.ForceUpdateTexts();
    }

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);

        // Texts can refresh before Opening creates the tile, hence the null check.
        if (_tile != null)
        {
            _tile.ForceUpdateTexts();
        }
	}

    protected void FillTile(TilePopupTipsScreen tile, TileTipsScreenData dataObj)
    {
        TileTipsScreenData secData = dataObj;

        tile.Fill(secData);
    }

    protected void ClearTile(TilePopupTipsScreen tile)
    {
        tile.Clear();
    }
}

public class PopupTipsScreenState
{
}

/*
 * Base for screens that page through data items shown in a grid of totalRows by totalCols tiles.
 * One extra page of tiles is built in the scroll direction. The tiles are grouped into columns
 * when scrolling horizontally or rows when vertically, and the groups are handed to the
 * PageScrollable from GetScroll. The data is split into groups shaped the same way, and the scroll
 * fills each tile through TryFillTile. Initialize creates the texture manager before
 * base.Initialize runs CreateTiles. Opening reloads the data and the next/prev locks, and scroll
 * start and end events turn interactivity off and back on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorviLor;

public abstract class ScreenWithScrollTiles<StateData, TileType, TileDataType> : ScreenWithTiles<StateData, TileType>
	where TileType : Section
{
	public int totalRows;
	public int totalCols;
	/// <summary>
	/// Added to every tile whose column or row reaches colLimitToOffset or rowLimitToOffset when
	/// positions are laid out.
	/// </summary>
	public Vector2 nextPageOffset;
	public string tileSectionId;
	public string tilePrefabPath;
	public bool tileCreatorRecursive;
	public Button btnNext;
	public Button btnPrev;
	private TileDataType[] _fillData;
	private Group<TileType>[] _tileGroups;
	private Group<TileDataType>[] _dataGroups;
	private PageScrollable<TileType, TileDataType> _scroll;
	private TextureManager _textureManager;
	
	/// <summary>
	/// A negative limit switches the nextPageOffset shift off for that axis.
	/// </summary>
	public int rowLimitToOffset = -1;
	public int colLimitToOffset = -1;

	public ScrollablePanel.ScrollOrientation orientation = ScrollablePanel.ScrollOrientation.Horizontal;

	public bool calculateScrollBounce = true;
	public bool calculateScrollBounceRecursive = true;
	public bool calculateScrollBounceIgnoreDeactivate = true;
	public bool tileCreatorIgnoreDeactivate = true;
	
	protected ScreenWithScrollTiles() : base() { }
	
	/// <summary>
	/// One dimension is doubled to hold the extra page, e.g. 2x3 horizontal gives 2 rows by 6
	/// columns and vertical gives 4 by 3.
	/// </summary>
	protected int scrollTotalRows { get { return totalRows + (orientation == ScrollablePanel.ScrollOrientation.Horizontal ? 0 : totalRows); } }
	protected int scrollTotalCols { get { return totalCols + (orientation == ScrollablePanel.ScrollOrientation.Horizontal ? totalCols : 0); } }
	protected TextureManager textureManager { get { return _textureManager; } }
	
	public override void Initialize()
	{
		// Created first so that InitTile overrides, reached through base.Initialize and
		// CreateTiles, can already use textureManager.
		CreateTextureManager();
		base.Initialize();
	}
	
	protected virtual void CreateTextureManager()
	{
		// The first argument is twice the built tile count, e.g. 2 by 6 tiles gives 24.
		_textureManager = new TextureManager(scrollTotalRows * scrollTotalCols * 2, loc.bundlesManager.storage, false);
	}
	
	protected abstract PageScrollable<TileType, TileDataType> GetScroll();
	protected abstract TileDataType[] GetFillData();
	
	protected void UpdateFillData()
	{
		// Needs _scroll, so this is valid only after CreateTiles has run InitScroll.
		_fillData = GetFillData();
		InitDataGroups(_fillData);
		_scroll.fillData = _dataGroups;
	}

	private void InitDataGroups(TileDataType[] datas)
	{
		// Rounded up so a partial last page still gets groups, e.g. 7 items at 2x3 give 2 pages;
		// no items give no groups.
		int pageAmount = (int)Math.Ceiling((double)datas.Length / (double)(totalRows * totalCols));
		List<Group<TileDataType>> dataGroups = new List<Group<TileDataType>>();
		bool horizontal = orientation == ScrollablePanel.ScrollOrientation.Horizontal;

		int pos = -1;
		for (int p = 0; p < pageAmount; p++)
		{
			for (int row = 0; row < totalRows; row++)
			{
				for (int col = 0; col < totalCols; col++)
				{
					// One group per column (per row when vertical) per page, as the tile groups;
					// group index is column plus page times columns, and each group holds one
					// entry per row.
					int i = horizontal ? col + totalCols * p : row + totalRows * p;
					if (i >= dataGroups.Count)
						dataGroups.Add(new Group<TileDataType>(horizontal ? totalRows : totalCols));

					// Data fills each page row by row, and slots past the end get default values.
					// For example, 7 items at 2x3 fill page 0 and only the first slot of page 1.
					dataGroups[i].objs[horizontal ? row : col] = ++pos < datas.Length ? datas[pos] : default(TileDataType);
				}
			}
		}

		_dataGroups = dataGroups.ToArray();
	}

	protected sealed override void CreateTiles()
	{
		// The grid includes the extra page, and UpdatePositions shifts tiles past the limits by
		// nextPageOffset.
		_tiles = new TilesCreator<TileType>(scrollTotalRows, scrollTotalCols, tileSectionId, tilePrefabPath, tilesLayer, iconsSpacing, tileCreatorRecursive, tileCreatorIgnoreDeactivate);
		_tiles.UpdatePositions(iconsSpacing, new Vector2(0.5f, 0.5f), tileCreatorRecursive, tileCreatorIgnoreDeactivate, new Vector2(colLimitToOffset, rowLimitToOffset), nextPageOffset);

		InitTileGroups();
		
		// The extra page is deactivated while the layer bounds and scroll collider are measured,
		// so measurements that ignore deactivated objects see one page; it is reactivated
		// afterwards.
		SetPageBufferActive(false);
		UpdateTilesLayerPos(calculateScrollBounceRecursive, calculateScrollBounceIgnoreDeactivate);
		InitScroll();
		SetPageBufferActive(true);
	}
	
	private void SetPageBufferActive(bool active)
	{
		// The buffer page is the last amount groups, each holding one column or row of tiles.
		int amount = orientation == ScrollablePanel.ScrollOrientation.Horizontal ? totalCols : totalRows;
		// The extra page is the last amount groups, e.g. groups 3 to 5 of 6 for 2x3 horizontal.
		for (int t = _tileGroups.Length - amount; t < _tileGroups.Length; t++)
		{
			Group<TileType> group = _tileGroups[t];

			int i = -1;
			while (++i < group.objs.Length)
				group.objs[i].SetActive(active);
		}
	}

	private void InitTileGroups()
	{
		List<Group<TileType>> tileGroups = new List<Group<TileType>>();
		bool horizontal = orientation == ScrollablePanel.ScrollOrientation.Horizontal;

		for (int row = 0; row < scrollTotalRows; row++)
		{
			for (int col = 0; col < scrollTotalCols; col++)
			{
				// Groups follow the scroll direction: one per column holding totalRows tiles when
				// horizontal, one per row holding totalCols tiles when vertical.
				int g = horizontal ? col : row;
				// For 2x3 horizontal this yields 6 groups of 2 tiles, indexed by column.
				if (g >= tileGroups.Count)
					tileGroups.Add(new Group<TileType>(horizontal ? totalRows : totalCols));

				TileType t = _tiles.GetTile(row, col);
				tileGroups[g].objs[horizontal ? row : col] = t;

				InitTile(t, row, col);
			}
		}

		_tileGroups = tileGroups.ToArray();
	}

	protected abstract void InitTile(TileType tile, int row, int col);
	
	private void InitScroll()
	{
		_scroll = GetScroll();

		_scroll.onScrollStart += ScrollStarted;
		_scroll.onScrollEnd += ScrollEnded;

		_scroll.tiles = _tileGroups;

		if (calculateScrollBounce)
			_scroll.UpdateColliderAreaSize(tilesLayer, calculateScrollBounceRecursive, calculateScrollBounceIgnoreDeactivate);

		// Counts groups per page, matching how the data groups were split.
		_scroll.amountPerPage = orientation == ScrollablePanel.ScrollOrientation.Horizontal ? totalCols : totalRows;

		_scroll.fill = TryFillTile;
	}

	public override void Dispose()
	{
		// Assumes CreateTiles ran; _scroll is used without a null check.
		_scroll.onScrollStart -= ScrollStarted;
		_scroll.onScrollEnd -= ScrollEnded;

		if (_textureManager != null)
		{
			_textureManager.Dispose();
			_textureManager = null;
		}

        base.Dispose();
	}

	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);
		
		_scroll.enableScroll = enabled;
	}
	
	protected override void DoInAnimation()
	{
		// The scroll stays disabled through in and out animations and the off state, and comes
		// back only after base.GoOnState completes.
		_scroll.enabled = false;
        base.DoInAnimation();
    }

	protected override void DoOutAnimation()
	{
		_scroll.enabled = false;
        base.DoOutAnimation();
    }

	protected override void GoOffState()
	{
		_scroll.enabled = false;
        base.GoOffState();
	}

	protected override void GoOnState()
	{
        base.GoOnState();
        _scroll.enabled = true;
	}
	
	protected void SetOutTileVisibility(bool visible)
	{
		bool horizontal = orientation == ScrollablePanel.ScrollOrientation.Horizontal;
		// Targets the tiles offset by one page in the scroll direction unless ShouldHideFirstPage
		// returns true, in which case it targets the first page.
		int bufferCol = horizontal && !_scroll.ShouldHideFirstPage() ? totalCols : 0;
		int bufferRow = !horizontal && !_scroll.ShouldHideFirstPage() ? totalRows : 0;
		for (int row = 0; row < totalRows; row++)
			for (int col = 0; col < totalCols; col++)
				_tiles.GetTile(row + bufferRow, col + bufferCol).SetVisibility(visible);
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();

		if (btnNext != null)
			RegisterButton(btnNext, GoToNextPage);

		if (btnPrev != null)
			RegisterButton(btnPrev, GoToPrevPage);
	}

	protected override void Opening()
	{
		base.Opening();

		RefreshTiles(true);
		UpdateNextPrevButtons();
	}


	public void RefreshTiles(bool resetToZero = true)
	{
		// Rebuilds the data groups before the scroll redraws, so the tiles see the new data.
		UpdateFillData();
		_scroll.RefreshTiles(resetToZero);
	}

	protected virtual void UpdateNextPrevButtons()
	{
		if (btnPrev != null)
			btnPrev.locked = !_scroll.hasPrevPage;

		if (btnNext != null)
			btnNext.locked = !_scroll.hasNextPage;
	}

	protected virtual void ScrollStarted()
	{
		SetInteractivity(false);
	}

	protected virtual void ScrollEnded()
	{
		SetInteractivity(true);
		UpdateNextPrevButtons();
	}

	/// <summary>
	/// Converts an item index to its page, e.g. index 7 at 2x3 is page 1.
	/// </summary>
	protected void GoToPage(int dataIndex) { _scroll.ChangePage(dataIndex / (totalCols * totalRows)); }
	protected void GoToNextPage() { _scroll.GoToNextPage(); }
	protected void GoToPrevPage() { _scroll.GoToPrevPage(); }

	protected abstract void FillTile(TileType tile, TileDataType data);
	protected abstract void ClearTile(TileType tile);
	
	protected void ForEachTile<T>(Action<T> action) where T : Section
	{
		// Reads the tiles through GetScroll() rather than _scroll; the as cast hands null to the
		// action for tiles that are not T.
		foreach (var tileGroup in GetScroll().tiles)
			foreach (var tile in tileGroup.objs)
				action(tile as T);
	}

	private void TryFillTile(TileType tile, TileDataType data)
	{
		// For a value-type TileDataType the padding slots are never null, so they reach FillTile
		// with default values instead of ClearTile.
		if (data != null)
			FillTile(tile, data);
		else
			ClearTile(tile);
	}
}

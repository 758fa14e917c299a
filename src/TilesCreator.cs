/*
 * Builds a rows by cols grid of sections under a layer and stores them row-major in _tiles, with
 * their definitions in _tilesDefs. It lays them out with UpdatePositions and forwards reset, open,
 * active state and interactivity to each tile. _enabled holds the interactivity last applied to
 * the tiles. While locked, SetInteractivity is ignored, and unlocking restores the state in effect
 * when the lock began. Dispose destroys the prefabs and nulls _tiles, after which
 * SetInteractivity, SetActive and Open throw.
 */
using System;
using UnityEngine;
using DorviLor;

public class TilesCreator<TileType> : IDisposable
	where TileType : Section
{
	private int _rows;
	private int _cols;
	private TileType[] _tiles;
	private SectionDefinition[] _tilesDefs;

	private bool _enabled;
	private bool _locked;
	private bool _lastEnabled;

	protected ModelLocator loc { get { return ModelLocator.instance; } }
	
	public int rows { get { return _rows; } }
	public int cols { get { return _cols; } }

	public bool locked
	{
		get { return _locked; }
		set
		{
			// Setting the same lock state again leaves the saved state untouched.
			if (value == _locked)
				return;

			if (value)
			{
				// The state is saved and the tiles are disabled before _locked is set, because
				// SetInteractivity returns early once locked.
				_lastEnabled = _enabled;
				SetInteractivity(false);
			}

			_locked = value;

			// _locked is cleared first so the restoring SetInteractivity call is not blocked; e.g.
			// lock while enabled, then unlock, and the tiles end up enabled.
			if (!_locked)
				SetInteractivity(_lastEnabled);
		}
	}
	
	public TileType[] Tiles { get { return _tiles; } }
	
	/// <summary>
	/// The shorter overloads default to a 0.5,0.5 ratio, non-recursive sizing that ignores
	/// deactivated objects, and no per-tile parameters.
	/// </summary>
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing) : this(rowAmount, colAmount, sectionId, prefabPath, iconsLayer, iconsSpacing, new Vector2(0.5f, 0.5f), false, true, null) { }
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing, Func<int, int, object> parametersDelegate) : this(rowAmount, colAmount, sectionId, prefabPath, iconsLayer, iconsSpacing, new Vector2(0.5f, 0.5f), false, true, parametersDelegate) { }
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing, bool sizeRecursive, bool sizeIgnoreDeactivate) : this(rowAmount, colAmount, sectionId, prefabPath, iconsLayer, iconsSpacing, new Vector2(0.5f, 0.5f), sizeRecursive, sizeIgnoreDeactivate, null) { }
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing, bool sizeRecursive, bool sizeIgnoreDeactivate, Func<int, int, object> parametersDelegate) : this(rowAmount, colAmount, sectionId, prefabPath, iconsLayer, iconsSpacing, new Vector2(0.5f, 0.5f), sizeRecursive, sizeIgnoreDeactivate, parametersDelegate) { }
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing, Vector2 sizeOffsetRatio) : this(rowAmount, colAmount, sectionId, prefabPath, iconsLayer, iconsSpacing, sizeOffsetRatio, false, true, null) { }
	public TilesCreator(int rowAmount, int colAmount, string sectionId, string prefabPath, GameObject iconsLayer, Vector3 iconsSpacing, Vector2 sizeOffsetRatio, bool sizeRecursive, bool sizeIgnoreDeactivate, Func<int, int, object> parametersDelegate)
	{
		_rows = rowAmount;
		_cols = colAmount;
		_enabled = true;

		_tiles = new TileType[rowAmount * colAmount];
		_tilesDefs = new SectionDefinition[rowAmount * colAmount];

		for (int row = 0; row < rowAmount; row++)
		{
			for (int col = 0; col < colAmount; col++)
			{
				// The optional delegate supplies creation parameters per cell.
				object parameters = parametersDelegate != null ? parametersDelegate(row, col) : null;
				
				SectionDefinition def = loc.CreateSection(iconsLayer, sectionId, prefabPath, parameters);
				// Row-major index, e.g. with 3 columns row 1 col 2 is slot 5; GetTile reads the
				// same layout.
				_tilesDefs[row * colAmount + col] = def;

				// An explicit cast, so a section that is not a TileType throws
				// InvalidCastException.
				var tile = (TileType)def.Section;
				_tiles[row * colAmount + col] = tile;
			}
		}

		UpdatePositions(iconsSpacing, sizeOffsetRatio, sizeRecursive, sizeIgnoreDeactivate);
	}

	public Bounds GetBounds(bool sizeRecursive, bool sizeIgnoreDeactivate)
	{
		// Seeded from tile 0,0 rather than an empty Bounds so the origin is not forced into the
		// result; that tile is skipped below. At least one tile is required.
		Bounds bounds = GetTile(0, 0).gameObject.CalculateBounds(sizeRecursive, sizeIgnoreDeactivate);

		for (int row = 0; row < _rows; row++)
		{
			for (int col = 0; col < _cols; col++)
			{
				Bounds curBounds = GetTile(row, col).gameObject.CalculateBounds(sizeRecursive, sizeIgnoreDeactivate);
				if (row != 0 || col != 0)
					bounds.Encapsulate(curBounds);
			}
		}

		return bounds;
	}

	public void UpdatePositions(Vector3 iconsSpacing)
	{
		UpdatePositions(iconsSpacing, new Vector2(0.5f, 0.5f));
	}

	public void UpdatePositions(Vector3 iconsSpacing, Vector2 sizeOffsetRatio)
	{
		UpdatePositions(iconsSpacing, sizeOffsetRatio, false, true);
	}
	
	public void UpdatePositions(Vector3 iconsSpacing, Vector2 sizeOffsetRatio, bool sizeRecursive, bool sizeIgnoreDeactivate)
	{
		UpdatePositions(iconsSpacing, sizeOffsetRatio, sizeRecursive, sizeIgnoreDeactivate, new Vector2(-1, -1), Vector2.zero);
	}
	
	public void UpdatePositions(Vector2 iconsSpacing, Vector2 sizeOffsetRatio, bool sizeRecursive, bool sizeIgnoreDeactivate, Vector2 limitsToOffset, Vector2 offset)
	{
        for (int row = 0; row < _rows; row++)
        {
            for (int col = 0; col < _cols; col++)
            {
                TileType t = GetTile(row, col);

                Bounds size = t.gameObject.CalculateBounds(sizeRecursive, sizeIgnoreDeactivate);
                // Each tile is measured on its own; e.g. width 2, spacing 0.5, col 2 and ratio 0.5
                // give x = 2.5*2 + 1 = 6. Rows go downwards with negative y.
                float x = (size.size.x + iconsSpacing.x) * col + size.size.x * sizeOffsetRatio.x;
                float y = (size.size.y + iconsSpacing.y) * -row - size.size.y * sizeOffsetRatio.y;

                // With limit 3, columns 3 and beyond get offset.x added; a negative limit disables
                // the shift.
                if (limitsToOffset.x >= 0 && col >= limitsToOffset.x)
                    x += offset.x;
                if (limitsToOffset.y >= 0 && row >= limitsToOffset.y)
                    y += offset.y;

                t.transform.localPosition = new Vector3(x, y, 0);
            }
        }
	}

	public TileType GetTile(int row, int col)
	{
		return _tiles[row * _cols + col];
	}

	public void Reset()
	{
		if (_tiles != null)
		{
			for (int t = 0; t < _tiles.Length; t++)
				_tiles[t].Reset();
		}
	}

	public void Dispose()
	{
        if (_tiles != null)
        {
            for (int t = 0; t < _tiles.Length; t++)
            {
                if (_tilesDefs[t] != null)
                    _tilesDefs[t].TryDestroyPrefab();
            }
        }
        _tiles = null;
	}

	public void SetInteractivity(bool enabled)
	{
		// Calls that do not change the state do not touch the tiles.
		if (_locked || enabled == _enabled)
			return;

		_enabled = enabled;

		for (int t = 0; t < _tiles.Length; t++)
			_tiles[t].SetInteractivity(enabled);
	}

	public void SetActive(bool enabled)
	{
		for (int t = 0; t < _tiles.Length; t++)
			_tiles[t].SetActive(enabled);
	}

	public void Open()
	{
		for (int t = 0; t < _tiles.Length; t++)
			_tiles[t].Open();
	}
}

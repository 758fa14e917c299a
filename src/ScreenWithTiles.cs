/*
 * Base for screens whose tiles sit under tilesLayer. Initialize runs base setup first and then
 * CreateTiles, which must assign _tiles. Reset, Dispose, interactivity, active state and Opening
 * are then forwarded to that tile set.
 */
using UnityEngine;
using DorviLor;

public abstract class ScreenWithTiles<StateData, TileType> : ScreenWithBottomBar<StateData>
	where TileType : Section
{
	public GameObject tilesLayer;
	public Vector2 iconsSpacing;
	public Vector2 tilesPosOffset;
	
	protected TilesCreator<TileType> _tiles;
	
	protected abstract void CreateTiles();

	protected ScreenWithTiles() : base() { }
	
	public override void Initialize()
	{
		base.Initialize();
		CreateTiles();
	}

	protected void UpdateTilesLayerPos(bool recursive, bool ignoreDeactivated)
	{
		UpdateTilesLayerPos(recursive, ignoreDeactivated, new Vector2(0.5f, 0.5f));
	}
	
	protected void UpdateTilesLayerPos(bool recursive, bool ignoreDeactivated, Vector2 sizeOffsetRatio)
	{
		Bounds layerBounds = tilesLayer.CalculateBounds(recursive, ignoreDeactivated);
		Vector3 pos = tilesLayer.transform.position;
		// Shifts the layer by fractions of its own bounds plus tilesPosOffset, e.g. width 10 at
		// ratio 0.5 moves it 5 left. The shift adds to the current position, so repeated calls
		// accumulate.
		pos.x += tilesPosOffset.x - layerBounds.size.x * sizeOffsetRatio.x;
		pos.y += tilesPosOffset.y + layerBounds.size.y * sizeOffsetRatio.y;
		tilesLayer.transform.position = pos;
	}

	public override void Reset()
	{
		_tiles.Reset();
	}

	public override void Dispose()
	{
		_tiles.Dispose();
		_tiles = null;

        base.Dispose();
	}

	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);

        _tiles.SetInteractivity(enabled);
	}

	public override void SetActive(bool enabled)
	{
		base.SetActive(enabled);

		_tiles.SetActive(enabled);
	}

	protected override void Opening()
	{
		base.Opening();

		_tiles.Open();
	}
}

/*
 * Builds a row with a fixed number of tiles under a new GameObject named TileRow and fills it from
 * an item list. New creates the tiles through a TilesContainer, filling each as empty, and
 * captures typed callbacks that index into the created tile list. FillRow then fills every tile,
 * either with an item or as empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvoDex.Commons;
using RalvoNo;

public class TileRow : MonoBehaviour
{
    private Action<object, int> _fillDelegate;
    private Action<int> _fillEmptyDelegate;
    private int _tilesPerRow;

    public static TileRow New<TTile, TItem>(Action<TTile, TItem> fillTileDelegate, Action<TTile, TileData> fillEmptyTileDelegate, int tilesPerRow, TileData defaultTileData) where TTile : Component
    {
        GameObject tileRowGameObject = new GameObject();
        tileRowGameObject.name = "TileRow";
        tileRowGameObject.transform.localPosition = Vector3.zero;
        List<TTile> tiles = CreateTiles<TTile>(tileRowGameObject, tilesPerRow, fillEmptyTileDelegate, defaultTileData);
        TileRow instance = tileRowGameObject.AddComponent<TileRow>();
        instance._tilesPerRow = tilesPerRow;
        // Items arrive boxed and are cast back to TItem; the index selects the tile.
        instance._fillDelegate = (item, index) => fillTileDelegate(tiles[index], (TItem) item);
        instance._fillEmptyDelegate = index => fillEmptyTileDelegate(tiles[index], defaultTileData);
        return instance;
    }
    public void FillRow<TItem>(List<TItem> items)
    {
        for (int i = 0; i < _tilesPerRow; i++)
        {
            // Fills from the end: with 4 tiles and items a, b, c, tiles 3, 2 and 1 get c, b and a,
            // and tile 0 is filled as empty. With more items than tiles, only the last
            // _tilesPerRow items are shown.
            int tileIndex = _tilesPerRow - i - 1;
            if (i < items.Count)
            {
                TItem item = items[(items.Count - i) - 1];
                _fillDelegate(item, tileIndex);
            }
            else
            {
                _fillEmptyDelegate(tileIndex);
            }
        }
    }
    private static List<TTile> CreateTiles<TTile>(GameObject tileRowGameObject, int tilesPerRow, Action<TTile, TileData> fillEmptyTileDelegate, TileData defaultTileData) where TTile : Component
    {
        TilesContainer<TTile> container = TilesContainer<TTile>.TilesContainerBuilder.New()
            .WithItemsPerRow(tilesPerRow)
            .WithDefaultTileData(defaultTileData)
            .WithTilesHolder(tileRowGameObject)
            .Build();
        // Adds tiles until the container holds tilesPerRow, each filled as empty with the default
        // data, and then lays them out.
        while (container.TileDatas.Count < tilesPerRow)
        {
            container.AddNewTile(tile => fillEmptyTileDelegate(tile, defaultTileData));
        }
        container.RefreshTilesPosition();
        string typeName = typeof (TTile).Name;
        // Finds each tile's TTile component by its type name.
        List<TTile> tiles = container.TileDatas.Transform(tileData => (TTile) tileData.TileInstance.GetComponent(typeName));
        return tiles;
    }
}

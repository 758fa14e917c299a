/*
 * Lays out Unity tile objects in a grid. A builder collects the layout settings into
 * TilesContainerData, checks them and creates the container. Tiles are added one at a time:
 * TilesContainerData.CreateTile produces each TileData, a caller delegate fills the tile's TTile
 * component, and the tile stays inactive. RefreshTilesPosition then activates every tile and
 * places it row by row. The container keeps the TileData list and disposes entries when they are
 * removed or when the container is disposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RalvoNo
{
	public sealed class TilesContainer<TTile> : TilesContainer, IDisposable where TTile : Component
	{
		#region TilesContainerBuilder

		/// <summary>
		/// Usage: New(), then the With... setters chained, then Build(); the private constructor
		/// forces New().
		/// </summary>
		public class TilesContainerBuilder
		{
			private readonly TilesContainerData _tilesContainerData = new TilesContainerData();

			#region Construction

			private TilesContainerBuilder()
			{
			}

			public static TilesContainerBuilder New()
			{
				return new TilesContainerBuilder();
			}

			#endregion

			#region Build

			public TilesContainer<TTile> Build()
			{
				ValidateDataSanity();
				return new TilesContainer<TTile>(_tilesContainerData);
			}

			public TilesContainerBuilder WithFillOrientationType(FillOrientationType fillOrientationType)
			{
				_tilesContainerData.FillOrientationType = fillOrientationType;
				return this;
			}

			public TilesContainerBuilder WithItemsPerRow(int itemsPerRow)
			{
				_tilesContainerData.ItemsPerRow = itemsPerRow;
				return this;
			}

			public TilesContainerBuilder WithTilesHolder(GameObject tilesHolder)
			{
				_tilesContainerData.TilesHolder = tilesHolder;
				return this;
			}

			public TilesContainerBuilder WithSectionIdAndPrefab(string sectionId, string prefabPath)
			{
				_tilesContainerData.SectionId = sectionId;
				_tilesContainerData.PrefabPath = prefabPath;
				return this;
			}

			public TilesContainerBuilder WithDefaultTileData(TileData defaultTileData)
			{
				_tilesContainerData.DefaultTileData = defaultTileData;
				return this;
			}

			#endregion

			#region Validations

			private void WithDefaultSectionIdAndPrefab()
			{
				var sectionId = typeof(TTile).ToString();
			    WithSectionIdAndPrefab(sectionId, "Prefabs/Sections/" + sectionId);
			}

			/// <summary>
			/// An unset ItemsPerRow (-1) throws before any defaults are applied; a missing section
			/// id or prefab path gets defaults from TTile's full type name, e.g.
			/// "Prefabs/Sections/RalvoNo.ShopTile".
			/// </summary>
			private void ValidateDataSanity()
			{
				string variableName = null;

				if (_tilesContainerData.ItemsPerRow == -1)
				{
					variableName = "ItemsPerRow";
				}
				else if (_tilesContainerData.SectionId == null || _tilesContainerData.PrefabPath == null)
				{
					WithDefaultSectionIdAndPrefab();
				}

				if (variableName != null)
				{
					throw new ArgumentNullException("You must specify '" + variableName + "' to build a TilesContainer");
				}
			}

			#endregion
		}

		#endregion

		private static Action<TileData> tp;

		private readonly TilesContainerData _tilesContainerData;
		private readonly List<TileData> _tileDatas = new List<TileData>();

		private TilesContainer(TilesContainerData tilesContainerData)
		{
			_tilesContainerData = tilesContainerData;
		}

        public override List<TileData> TileDatas { get { return _tileDatas; } }
	    public override GameObject TilesHolder { get { return _tilesContainerData.TilesHolder; } }

	    public void Dispose()
		{
			RemoveAllTiles();
		}

		#region AddTiles

		public void AddNewTiles<TItem>(List<TItem> items, Action<TTile, TItem> fillTileDelegate)
		{
			AddNewTiles(items, fillTileDelegate, null);
		}

		public void AddNewTiles<TItem>(List<TItem> items, Action<TTile, TItem> fillTileDelegate, TileData tileData)
		{
			// Each item is wrapped in a one-tile delegate that calls fillTileDelegate with that
			// item, and AddNewTile invokes it immediately.
			foreach (var item in items)
			{
				TItem auxItem = item;
				var fillTileDelegateAux = fillTileDelegate;
				Action<TTile> createItemDelegate = tile =>
				                                   {
				                                       fillTileDelegateAux(tile, auxItem);
				                                   };
				AddNewTile(createItemDelegate, tileData);
			}
		}

		public void AddNewTile(Action<TTile> fillTileDelegate)
		{
			AddNewTile(fillTileDelegate, null);
		}

		public void AddNewTile(Action<TTile> fillTileDelegate, TileData tileData)
		{
			// A null tileData falls back to the container default; data that already owns an
			// instance is cloned, so tiles never share one TileData.
			tileData = _tilesContainerData.CreateTile(tileData);
			_tileDatas.Add(tileData);

			var tTile = (TTile) tileData.TileInstance.GetComponent(typeof(TTile));
			fillTileDelegate(tTile);
			// Hidden until RefreshTilesPosition activates and places it.
			tTile.gameObject.SetActive(false);
		}
		#endregion

		#region Positioning

		public override void RefreshTilesPosition()
		{
			var itemsPerRow = 0;
			var accX = 0f;
			var accY = 0f;

			var biggestAccY = 0f;
			// ToRightDown walks the list forwards and other orientations walk it backwards.
			// Positions are offset by size times pivot plus the tile's offsets. Example with
			// ItemsPerRow 2, tiles 100x50, spacing 10, pivot and offsets 0, and an x factor of 1:
			// x is 0, then 110, then back to 0 on the next row.
			for (var i = 0; i < _tileDatas.Count; i++)
			{
				var index = _tilesContainerData.FillOrientationType == FillOrientationType.ToRightDown ? i : _tileDatas.Count - i - 1;
				var tileData = _tileDatas[index];

				tileData.TileInstance.gameObject.SetActive(true);

				var size = tileData.GetSize();
				var sectionTransform = tileData.TileInstance.transform;
				sectionTransform.localPosition = new Vector3(accX - size.x * tileData.TilesPivot.x + tileData.PositionOffsetX,
				                                             accY + size.y * tileData.TilesPivot.y + tileData.PositionOffsetY);

				accX += (size.x + tileData.TilesSpacing.x) * _tilesContainerData.FillOrientationType.x;
				// The row advance uses the tallest tile seen in the current row, so mixed heights
				// do not overlap.
				biggestAccY = Mathf.Max(size.y, biggestAccY);

				if (++itemsPerRow == _tilesContainerData.ItemsPerRow)
				{
					accY += (biggestAccY + tileData.TilesSpacing.y) * _tilesContainerData.FillOrientationType.y;
					accX = 0;
					itemsPerRow = 0;
					biggestAccY = 0;
				}
			}
		}
		#endregion

		#region Removal

		public void RemoveAllTiles()
		{
			// Each TileData is disposed before the list is cleared, so no disposed entry stays in
			// the container.
			_tileDatas.ForEach(tileData => tileData.Dispose());
			_tileDatas.Clear();
		}

		public void RemoveTileAt(int index)
		{
			// An index out of range already throws from the list indexer; the null check only
			// catches an empty slot.
			var tileData = _tileDatas[index];
			if (tileData == null) throw new ArgumentOutOfRangeException("The index has no corresponding tile.");
			_tileDatas.Remove(tileData);
			tileData.Dispose();
		}
		#endregion
	}

	/// <summary>
	/// Defaults: ToLeftDown fill, and ItemsPerRow -1, which marks the value as unset and makes
	/// Build throw.
	/// </summary>
	public class TilesContainerData
	{
		#region Data

		public FillOrientationType FillOrientationType = FillOrientationType.ToLeftDown;
		public int ItemsPerRow = -1;
		public GameObject TilesHolder;

		public string SectionId;
		public string PrefabPath;

		public TileData DefaultTileData;
		#endregion

		public TileData CreateTile(TileData tileData)
		{
			// The default TileData is built once, on the first call that passes no data, and
			// reused afterwards.
			if (tileData == null && DefaultTileData == null) DefaultTileData = TileData.TileDataBuilder.New().Build();
			if (tileData == null) tileData = DefaultTileData;

			if (tileData.TileInstance != null) tileData = tileData.Clone();

			// A holder named "TilesHolder" is created on demand, so one exists before the tile is
			// instantiated.
			if (TilesHolder == null)
			{
				TilesHolder = new GameObject();
				TilesHolder.name = "TilesHolder";
			}

			tileData.InstanciateTile(this);

			return tileData;
		}
	}
}

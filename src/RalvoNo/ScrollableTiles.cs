/*
 * Makes the scrollable panel a recycling list. Only enough tile instances to cover the viewport
 * plus one are created, and _firstVisibleTileIndex records which entity the first tile shows. Each
 * frame MovePanel lets the base class move the panel. UpdateVisibleTiles then moves tiles that
 * have scrolled out at one end to the other end, refills them with the next entities and shifts
 * Position back by the same length. The base limits apply only at the first and last index, so the
 * panel moves freely in between. The generic Init must run first: it builds and fills the tiles
 * and starts the base Init coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvoDex.Commons;

namespace RalvoNo
{
    public class ScrollableTiles : ScrollablePanel
    {
        /// <summary>
        /// Index into _entities of the entity shown by _tiles[0]; valid values run from 0 to
        /// MaxFirstVisibleIndexPossible.
        /// </summary>
        private int _firstVisibleTileIndex = 0;
        private List<object> _entities;
        private Action<Component, object> _fillTile;
        private Vector2 _tileSize;
        /// <summary>
        /// Tile instances in display order; UpdateVisibleTiles rotates this list as tiles are
        /// recycled.
        /// </summary>
        private List<Component> _tiles;
        private TilesContainer _tilesContainer;
        public ScrollableTiles()
        {
        }
        protected int TilesCount { get { return _tiles.Count; } }
        /// <summary>
        /// Example: 20 entities and 7 tiles allow first indexes 0 to 13.
        /// </summary>
        protected int MaxFirstVisibleIndexPossible { get { return _entities.Count - _tiles.Count; } }
        public override float GetPositionRatio()
        {
            // Measures a virtual offset: the whole tiles already passed plus how far the tiles'
            // leading edge extends beyond the visible area, divided by the same offset at the last
            // index. Vertical example: tile height 100, maximum index 13, index 5 and aligned
            // edges give 500 / 1300, about 0.38.
            if (MaxFirstVisibleIndexPossible == 0) { return 0; }
            if (Orientation == ScrollOrientation.Horizontal)
            {
                float minX = GetBounds().min.x;
                float visibleAreaMinX = VisibleScrollableAreaBounds.min.x - minX;
                return GetRatio(_firstVisibleTileIndex * _tileSize.x + visibleAreaMinX, 0, _tileSize.x * MaxFirstVisibleIndexPossible + visibleAreaMinX);
            }
            float maxY = GetBounds().max.y;
            float visibleAreaMaxY = maxY - VisibleScrollableAreaBounds.max.y;
            return GetRatio(_firstVisibleTileIndex * _tileSize.y + visibleAreaMaxY, 0, _tileSize.y * MaxFirstVisibleIndexPossible + visibleAreaMaxY);
        }
        public void Init<TTile, TEntity>(tk2dCamera mainCamera, List<TEntity> entities, Action<TTile, TEntity> fillTile, TileData tileData, Vector3 positionOffset) where TTile : Component
        {
            // An empty list only disables scrolling. No tiles are created and the base Init never
            // starts, so Update stays idle.
            if (entities.Count == 0) { EnableScroll = false; return; }
            _tilesContainer = CreateTilesContainer(mainCamera, entities, fillTile, tileData);
            // _tiles must be set before RefreshEntities, which fills every tile.
            _tiles = _tilesContainer.TileDatas.Transform(data => data.TileInstance);
            // Boxes the typed fill callback, so recycling can refill tiles without knowing their
            // types.
            _fillTile = (tile, entity) => fillTile((TTile) tile, (TEntity) entity);
            PanelToScroll = _tilesContainer.TilesHolder;
            RefreshEntities(entities);
            // The tiles are already filled when the base setup starts.
            StartCoroutine(Init(_tilesContainer, mainCamera, positionOffset));
        }
        public override void SetPositionFromRatio(float positionRatio)
        {
            // Clamps the ratio to 0..1 and truncates it to an index: 0.5 with maximum 13 gives 6.
            // Only tile contents change, not Position.
            FillAllTilesFrom((int)(Mathf.Clamp01(positionRatio) * MaxFirstVisibleIndexPossible));
        }
        public void RefreshEntities<TEntity>(List<TEntity> entities)
        {
            _entities = entities.Transform(entity => (object)entity);
            // Horizontal entities are kept reversed, and FillAllTilesFrom mirrors the index to match.
            if (Orientation == ScrollOrientation.Horizontal) { _entities.Reverse(); }
            // Every refresh restarts at index 0, which becomes the maximum index when horizontal.
            FillAllTilesFrom(0);
        }
        /// <summary>
        /// Left empty, so scrolling is never switched off here; the bounds it receives describe
        /// only the instantiated tiles, not the whole entity list.
        /// </summary>
        protected override void DeactivateScrollIfNotNeeded(Bounds layerBounds)
        {
        }
        protected override Bounds GetBounds()
        {
            // Builds a box from tile size and count instead of measuring renderers, treating the
            // holder's world position as the centre of the first tile. Horizontal example: width
            // 100 and 7 tiles give size 700 centred 300 right of the holder, spanning 50 left of
            // it to 650 right.
            Vector3 itemsHolderSize;
            Vector3 itemsHolderPosition;
            if (Orientation == ScrollOrientation.Horizontal)
            {
                itemsHolderSize = new Vector3(_tileSize.x * TilesCount, _tileSize.y);
                itemsHolderPosition = PanelToScroll.transform.position + new Vector3((itemsHolderSize.x - _tileSize.x) / 2, 0, 0);
            }
            else
            {
                itemsHolderSize = new Vector3(_tileSize.x, _tileSize.y * TilesCount);
                itemsHolderPosition = PanelToScroll.transform.position + new Vector3(0, (itemsHolderSize.y - _tileSize.y) / 2, 0);
            }
            return new Bounds(itemsHolderPosition, itemsHolderSize);
        }
        protected override void MovePanel()
        {
            // Tiles are recycled in the same frame, before Update copies Position to the
            // transform.
            base.MovePanel();
            UpdateVisibleTiles();
        }
        protected override void ReallocatePanelIfOutOfBottomLeftLimits()
        {
            // In the middle of the list the panel is not held back, because recycling keeps tiles
            // in view; the base high-side easing applies only at the last index.
            if (_firstVisibleTileIndex == MaxFirstVisibleIndexPossible)
            {
                base.ReallocatePanelIfOutOfBottomLeftLimits();
            }
        }
        protected override void ReallocatePanelIfOutOfTopRightLimits()
        {
            // Likewise, the low-side limit applies only at index 0.
            if (_firstVisibleTileIndex == 0)
            {
                base.ReallocatePanelIfOutOfTopRightLimits();
            }
        }
        private TilesContainer CreateTilesContainer<TTile, TEntity>(tk2dCamera mainCamera, List<TEntity> entities, Action<TTile, TEntity> fillTile, TileData tileData) where TTile : Component
        {
            // Vertical lists get one tile per row; horizontal lists put every entity in one row.
            int tilesPerRow = Orientation == ScrollOrientation.Vertical ? 1 : entities.Count;
            TilesContainer<TTile> container = TilesContainer<TTile>.TilesContainerBuilder.New().WithItemsPerRow(tilesPerRow).Build();
            // The first tile is filled with the first entity and measured, and its size drives the
            // tile count.
            container.AddNewTile(tile => fillTile(tile, entities.First()), tileData);
            _tileSize = container.TileDatas[0].GetSize();
            // Tiles needed to cover the viewport plus one: viewport height 960 and tile height 100
            // give 10 + 1 = 11.
            int tilesVisibleQuantity;
            if (Orientation == ScrollOrientation.Horizontal)
            {
                tilesVisibleQuantity = Mathf.CeilToInt(mainCamera.viewportRegion.z / _tileSize.x) + 1;
            }
            else
            {
                tilesVisibleQuantity = Mathf.CeilToInt(mainCamera.viewportRegion.w / _tileSize.y) + 1;
            }
            // Adds the remaining tiles for entities from index 1 onward, so the total equals
            // tilesVisibleQuantity.
            container.AddNewTiles(entities.SubList(1, tilesVisibleQuantity - 1), fillTile, tileData);
            return container;
        }
        private void FillAllTilesFrom(int index)
        {
            // The index must stay within 0..MaxFirstVisibleIndexPossible or the loop reads past
            // the end of _entities. Horizontal mirrors it, so with maximum 13 an index of 0
            // becomes 13.
            if (Orientation == ScrollOrientation.Horizontal)
            {
                index = MaxFirstVisibleIndexPossible - index;
            }
            _firstVisibleTileIndex = index;
            foreach (Component component in _tiles)
            {
                _fillTile(component, _entities[index]);
                ++index;
            }
        }
        private void UpdateVisibleTiles()
        {
            int deltaTilesPosition;
            Func<Vector3, float> GetPosition;
            Func<Vector3, float, Vector3> SetPosition;
            if (Orientation == ScrollOrientation.Horizontal)
            {
                // Converts the offset of the tiles' leading edge from the visible edge into tile
                // lengths: horizontally at the left edges, rounded up; vertically at the top
                // edges, rounded down. Vertical example: a top edge 250 above with height 100
                // gives 2.5, floored to 2, so two tiles have left through the top.
                float deltaVertexPosition = (GetBounds().min.x - VisibleScrollableAreaBounds.min.x) / _tileSize.x;
                deltaTilesPosition = Mathf.CeilToInt(deltaVertexPosition);
                GetPosition = GameObjectUtils.GetX;
                SetPosition = GameObjectUtils.SetX;
            }
            else
            {
                float deltaVertexPosition = (GetBounds().max.y - VisibleScrollableAreaBounds.max.y) / _tileSize.y;
                deltaTilesPosition = Mathf.FloorToInt(deltaVertexPosition);
                GetPosition = GameObjectUtils.GetY;
                SetPosition = GameObjectUtils.SetY;
            }
            // First index after the shift.
            float finalMissingTilePosition = _firstVisibleTileIndex + deltaTilesPosition;
            // Trims a jump so the first index cannot go past the first or last valid index.
            while (deltaTilesPosition > 1 && finalMissingTilePosition > MaxFirstVisibleIndexPossible)
            {
                --finalMissingTilePosition;
                --deltaTilesPosition;
            }
            while (deltaTilesPosition < -1 && finalMissingTilePosition < 0)
            {
                ++finalMissingTilePosition;
                ++deltaTilesPosition;
            }
            // Trimming stops at ±1, and this check then skips any shift still out of range. Index
            // 11, maximum 13 and delta 4 are trimmed to delta 2; index 13 with delta 3 is trimmed
            // to 1 and skipped.
            if (Mathf.Abs(deltaTilesPosition) > 0 && finalMissingTilePosition >= 0 && finalMissingTilePosition <= MaxFirstVisibleIndexPossible)
            {
                // Position moves back by the shifted length while every tile moves forward by it
                // in local space, so each tile's offset plus the holder's position stays the same.
                float tilePositionOffset = GetPosition(_tileSize) * deltaTilesPosition;
                Position = SetPosition(Position, GetPosition(Position) - tilePositionOffset);
                foreach (Component component in _tiles)
                {
                    component.transform.localPosition = SetPosition(component.transform.localPosition, GetPosition(component.transform.localPosition) + tilePositionOffset);
                }
                while (deltaTilesPosition != 0)
                {
                    // Positive delta: the first tile is placed one tile length below the last
                    // tile's coordinate, appended, and filled with the entity after the current
                    // last one.
                    if (deltaTilesPosition > 0)
                    {
                        Component removedComponent = _tiles.RemoveFirst();
                        Component lastComponent = _tiles[_tiles.Count - 1];
                        removedComponent.transform.localPosition = SetPosition(removedComponent.transform.localPosition, GetPosition(lastComponent.transform.localPosition) - GetPosition(_tileSize));
                        _tiles.Insert(_tiles.Count, removedComponent);
                        _fillTile(removedComponent, _entities[_firstVisibleTileIndex + _tiles.Count]);
                        ++_firstVisibleTileIndex;
                        --deltaTilesPosition;
                    }
                    else
                    {
                        // Negative delta: the last tile is placed one tile length above the first
                        // tile's coordinate, prepended, and filled with the entity before the
                        // first.
                        Component firsComponent = _tiles[0];
                        Component lastComponent = _tiles.RemoveLast();
                        lastComponent.transform.localPosition = SetPosition(lastComponent.transform.localPosition, GetPosition(firsComponent.transform.localPosition) + GetPosition(_tileSize));
                        _tiles.Insert(0, lastComponent);
                        _fillTile(lastComponent, _entities[_firstVisibleTileIndex - 1]);
                        --_firstVisibleTileIndex;
                        ++deltaTilesPosition;
                    }
                }
            }
        }
    }
}

/*
 * Paging variant of ScrollableTiles. Each tile is made at least as wide or as tall as the camera
 * viewport, so one tile fills a page. When the base class asks for reallocation, the panel is
 * snapped to a page boundary. The direction of the last movement sets how far past a boundary the
 * panel must be before it advances to the next page.
 */
using System;

using UnityEngine;

namespace RalvoNo {
    public class ScrollablePages : ScrollableTiles {
        public float ScrollingPageRatio = 0.1f;

        private float _lastPosition;

        /// <summary>
        /// The tileData argument is always replaced. This method hides the base Init rather than
        /// overriding it, so it runs only when the caller's static type is ScrollablePages.
        /// </summary>
        public void Init<TTile, TEntity>( tk2dCamera mainCamera, System.Collections.Generic.List<TEntity> entities, Action<TTile, TEntity> fillTile, TileData tileData, Vector3 positionOffset ) where TTile : Component {
            if( Orientation == ScrollOrientation.Horizontal ) {
                tileData = TileData.TileDataBuilder.New()
                                   .WithMinimumWidth( mainCamera.viewportRegion.z )
                                   .Build();
            }
            else {
                tileData = TileData.TileDataBuilder.New()
                                   .WithMinimumHeight( mainCamera.viewportRegion.w )
                                   .Build();
            }

            base.Init( mainCamera, entities, fillTile, tileData, positionOffset );
        }

        protected override void ReallocatePanelIfOutOfLimits() {
            var panelBounds = GameObjectUtils.GetBoundsRecursively( PanelToScroll );
            float containerSize, containerPosition;
            if( Orientation == ScrollOrientation.Horizontal ) {
                containerSize = VisibleScrollableAreaBounds.size.x;
                containerPosition = VisibleScrollableAreaBounds.min.x - panelBounds.min.x;
            }
            else {
                containerSize = VisibleScrollableAreaBounds.size.y;
                containerPosition = panelBounds.max.y - VisibleScrollableAreaBounds.max.y;
            }

            // Example: page 400, offset 500 gives remainder 100 and quotient 1. Moving forward
            // with ratio 0.1, 100 > 40, so the target becomes page 2 (800). Moving back, the
            // threshold is 360, so the target stays at page 1 (400).
            var remainder = containerPosition % containerSize;
            var quotient = (int)( containerPosition / containerSize );
            if( Math.Abs( remainder ) > containerSize * GetScrollingPageRatio( containerPosition ) ) {
                // move to next position
                quotient++;
            }
            // Page indexes run from 0 to TilesCount - 1, so past the last page the target is
            // clamped to it.
            if( quotient >= TilesCount ) {
                // keep in Range
                quotient = TilesCount - 1;
            }
            // An offset exactly on a page boundary is left alone, and its movement is not stopped.
            if( Math.Abs( remainder ) > 0 ) {
                // adjust is the gap between the current offset and the position
                // GetACloserPositionTo picks for the target page. The panel's movement is stopped
                // before Position is shifted.
                var adjust = containerPosition - GetACloserPositionTo( containerPosition, containerSize * quotient );
                SetMovement( Vector3.zero );
                if( Orientation == ScrollOrientation.Horizontal ) {
                    Position.x += adjust;
                }
                else {
                    // Vertically, the offset is measured downward from the top, so it is
                    // subtracted from y.
                    Position.y -= adjust;
                }
            }
        }

        private float GetScrollingPageRatio( float position ) {
            // Moving forward since the last call uses ScrollingPageRatio and moving back uses its
            // complement. The call also updates _lastPosition, so each reallocation must call it
            // once; the first call compares against 0.
            var scrollingPageRatio = _lastPosition < position ? ScrollingPageRatio : 1 - ScrollingPageRatio;
            _lastPosition = position;
            return scrollingPageRatio;
        }
    }
}

/*
 * Fluent builder that creates a "Scroll" GameObject under a section and adds one scroll component
 * to it: a panel, tiles or pages. Option setters only store values, so call them before a Build
 * method; CreateScroll reads the orientation and the scroll bar at build time. Without a camera
 * mask, the main tk2dCamera's viewport is clipped to a screen-sized collider on the scroll object.
 * With a camera mask, a separate camera is created that renders only the "Scroll" layer and is
 * clipped to the given collider. Every Build call adds another component, and another camera or
 * collider, to the same object.
 */
using System;
using System.Collections.Generic;
using DorviLor;
using UnityEngine;

namespace RalvoNo {
    public class ScrollBuilder {
        private readonly GameObject _scrollGameObject;
        private BoxCollider _boxCollider;
        private float _positionOffsetX;
        private float _positionOffsetY;
        private ScrollBar _scrollBar;
        private ScrollOrientation _scrollOrientation;

        private ScrollBuilder( ISection parentSection ) {
            // The scroll object sits under the section at its local origin, so it moves with the
            // section.
            _scrollGameObject = new GameObject {
                                                     name = "Scroll",
                                                     transform = {
                                                                     parent = parentSection.transform,
                                                                     localPosition = Vector3.zero
                                                                 }
                                               };
        }

        public static ScrollBuilder New( ISection parentSection ) {
            return new ScrollBuilder( parentSection );
        }

        public ScrollBuilder WithScrollBar( ScrollBar scrollBar ) {
            _scrollBar = scrollBar;
            return this;
        }

        public ScrollBuilder WithCameraMask( BoxCollider boxCollider ) {
            _boxCollider = boxCollider;
            // Only this setter changes the layer, and CreateScrollCamera builds its culling mask
            // from that layer, so the dedicated camera always sees the "Scroll" layer.
            _scrollGameObject.layer = LayerMask.NameToLayer( "Scroll" );
            return this;
        }

        public ScrollBuilder WithOrientation( ScrollOrientation scrollOrientation ) {
            _scrollOrientation = scrollOrientation;
            return this;
        }

        public ScrollBuilder WithPositionOffsetX( float positionOffsetX ) {
            _positionOffsetX = positionOffsetX;
            return this;
        }

        public ScrollBuilder WithPositionOffsetY( float positionOffsetY ) {
            _positionOffsetY = positionOffsetY;
            return this;
        }

        public ScrollablePanel BuildScrollablePanel<TTile>( TilesContainer<TTile> tilesContainer ) where TTile : Component {
            var scrollablePanelComponent = CreateScroll<ScrollablePanel>();
            // By the time this check runs, CreateScroll has already added the component and hooked
            // up the scroll bar.
            if( tilesContainer.TileDatas.Count == 0 ) {
                throw new Exception( "Tile container has no tiles, avoid creating the scroll." );
            }

            // Init runs as a coroutine, so initialisation can still be in progress when the panel
            // is returned.
            MonoBehaviourUtils.ExecuteCoroutine( scrollablePanelComponent.Init( tilesContainer, GetMainCamera(), new Vector3( _positionOffsetX, _positionOffsetY ) ) );
            return scrollablePanelComponent;
        }

        public ScrollableTiles BuildScrollableTiles<TTile, TEntity>( List<TEntity> entities, Action<TTile, TEntity> fillTile ) where TTile : Component {
            // Delegates with a null tileData.
            return BuildScrollableTiles( entities, fillTile, null );
        }

        public ScrollableTiles BuildScrollableTiles<TTile, TEntity>( List<TEntity> entities, Action<TTile, TEntity> fillTile, TileData tileData ) where TTile : Component {
            var scrollableTilesComponent = CreateScroll<ScrollableTiles>();
            scrollableTilesComponent.Init( GetMainCamera(), entities, fillTile, tileData, new Vector3( _positionOffsetX, _positionOffsetY ) );
            return scrollableTilesComponent;
        }

        public ScrollableTiles BuildScrollablePages<TTile, TEntity>( List<TEntity> entities, Action<TTile, TEntity> fillTile, TileData tileData ) where TTile : Component {
            // The static type is ScrollablePages, so its Init hides the base one and replaces the
            // given tileData with one sized to the camera viewport.
            var scrollableTilesComponent = CreateScroll<ScrollablePages>();
            scrollableTilesComponent.Init( GetMainCamera(), entities, fillTile, tileData, new Vector3( _positionOffsetX, _positionOffsetY ) );
            return scrollableTilesComponent;
        }

        /// <summary>
        /// Returns the camera the scroll renders through; this is the main camera only when no
        /// camera mask was given.
        /// </summary>
        private tk2dCamera GetMainCamera() {
            if( _boxCollider == null ) {
                var tk2dCamera = Camera.main.GetComponent<tk2dCamera>();
                var boxCollider = _scrollGameObject.AddComponent<BoxCollider>();
                // A collider the size of the native resolution, centred on the main camera's view,
                // makes the main camera's viewport cover the whole screen area.
                boxCollider.center = GetCameraCenter( tk2dCamera );
                boxCollider.size = new Vector3( tk2dCamera.nativeResolutionWidth, tk2dCamera.nativeResolutionHeight );
                // This changes viewportRegion on the shared main camera, not on a copy.
                AttachCameraTo( tk2dCamera, boxCollider );
                return tk2dCamera;
            }
            else {
                // This branch runs only after WithCameraMask, so the scroll object is already on
                // the "Scroll" layer.
                var tk2dCamera = CreateScrollCamera( _scrollGameObject );
                AttachCameraTo( tk2dCamera, _boxCollider );
                return tk2dCamera;
            }
        }

        private static Vector3 GetCameraCenter( tk2dCamera camera ) {
            // Example for a non-centred origin: a 1136 by 640 resolution with the camera at (10,
            // 0) gives a centre of (578, 320).
            if( camera.CameraSettings.orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.Center ) {
                return camera.transform.position;
            }
            // For a non-centred origin the centre is half the resolution offset by the camera
            // position, with both x and y added.
            return new Vector3( camera.nativeResolutionWidth / 2f + camera.transform.position.x,
                                camera.nativeResolutionHeight / 2f + camera.transform.position.y
                    );
        }

        private T CreateScroll<T>() where T : ScrollablePanel {
            // This must run before CreateScrollCamera, which looks up the ScrollablePanel on this
            // object. Each Build method calls CreateScroll before GetMainCamera.
            var scroll = _scrollGameObject.AddComponent<T>();
            scroll.Orientation = _scrollOrientation;
            if( _scrollBar != null ) {
                // The bar is hooked before Init. SetScroll reads EnableScroll right away and may
                // hide the bar.
                _scrollBar.SetScroll( scroll );
            }
            return scroll;
        }

        private static tk2dCamera CreateScrollCamera( GameObject gameObject ) {
            var scrollCameraGameObject = new GameObject {
                                                                name = "ScrollCamera",
                                                                transform = {
                                                                                parent = gameObject.transform
                                                                            }
                                                        };

            var cameraComponent = scrollCameraGameObject.AddComponent<Camera>();
            // This raw layer index is replaced below by the bit mask 1 << layer; for example,
            // layer 8 gives mask 256.
            cameraComponent.cullingMask = gameObject.layer;
            // Clearing only depth lets this camera draw on top of the image already rendered by
            // lower-depth cameras.
            cameraComponent.clearFlags = CameraClearFlags.Depth;

            var scrollTk2DCamera = scrollCameraGameObject.AddComponent<tk2dCamera>();
            scrollTk2DCamera.InheritConfig = Camera.main.GetComponent<tk2dCamera>();
            scrollTk2DCamera.GetComponent<Camera>().cullingMask = 1 << gameObject.layer;
            scrollTk2DCamera.GetComponent<Camera>().orthographic = true;
            // Depth 3 while scrolling is enabled; the handler at the end of this method switches
            // between 3 and 1.
            scrollTk2DCamera.GetComponent<Camera>().depth = 3f;
            scrollTk2DCamera.GetComponent<Camera>().orthographicSize = 480f;
            scrollTk2DCamera.GetComponent<Camera>().nearClipPlane = 0.3f;
            scrollTk2DCamera.GetComponent<Camera>().farClipPlane = 100f;
            scrollTk2DCamera.GetComponent<Camera>().fieldOfView = 150f;
            scrollTk2DCamera.GetComponent<Camera>().useOcclusionCulling = true;
            scrollTk2DCamera.CameraSettings.projection = tk2dCameraSettings.ProjectionType.Orthographic;
            scrollTk2DCamera.CameraSettings.orthographicOrigin = tk2dCameraSettings.OrthographicOrigin.Center;
            scrollTk2DCamera.viewportClippingEnabled = true;
            // The camera is placed on z at the object's z minus half the field-of-view value. With
            // the object at z 0, the camera goes to z -75.
            scrollTk2DCamera.gameObject.transform.position = new Vector3( 0, 0, gameObject.transform.position.z - ( scrollTk2DCamera.GetComponent<Camera>().fieldOfView / 2 ) );

            var cameraResizer = scrollCameraGameObject.AddComponent<CameraResizer>();
            cameraResizer.fullArea.x = 1136f;
            cameraResizer.fullArea.y = 640f;

            var scrollablePanel = gameObject.GetComponent<ScrollablePanel>();
            // The lambda captures the camera, and the null check covers a camera destroyed before
            // the panel raises the event.
            scrollablePanel.OnScrollEnabledChanged += value => {
                                                          if( scrollTk2DCamera != null ) {
                                                              scrollTk2DCamera.GetComponent<Camera>().depth = value ? 3 : 1;
                                                          }
                                                      };
            return scrollTk2DCamera;
        }

        private static void AttachCameraTo( tk2dCamera camera, BoxCollider boxCollider ) {
            // viewportRegion takes the lower-left corner in x and y and the width and height in z
            // and w. Example: bounds centred at (0, 0) with size 400 by 300 give (-200, -150, 400,
            // 300).
            camera.viewportRegion.x = boxCollider.bounds.center.x - boxCollider.bounds.extents.x;
            camera.viewportRegion.y = boxCollider.bounds.center.y - boxCollider.bounds.extents.y;
            camera.viewportRegion.z = boxCollider.bounds.size.x;
            camera.viewportRegion.w = boxCollider.bounds.size.y;
        }
    }
}

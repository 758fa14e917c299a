/*
 * Keeps a thumb in step with a ScrollablePanel and turns touches on the bar back into scroll
 * positions. LateUpdate maps the panel's position ratio, clamped to 0 to 1, onto the thumb's
 * travel range. EasyTouch drags on the thumb and touch starts on the slider area do the reverse:
 * they map the touch point to a ratio and pass it to SetPositionFromRatio. Awake must run before
 * SetScroll, because it creates the collider that SetScroll resizes. The travel range is
 * recomputed each time scrolling becomes enabled.
 */
using UnityEngine;

namespace RalvoNo {
    public class ScrollBar : MonoBehaviour {
        /// <summary>
        /// Along the scroll axis the collider is this many times the slider sprite's size, so a
        /// 100-unit horizontal slider gets a 250-unit-wide collider while keeping its height.
        /// </summary>
        private static readonly float COLLIDER_SIZE_RATIO = 2.5f;
        public GameObject SliderArea;
        public GameObject Thumb;
        private float _maxPosition;
        private float _minPosition;

        private ScrollablePanel _scroll;
        private BoxCollider _sliderAreaCollider;

        public void SetScroll( ScrollablePanel scroll ) {
            // Unhooks the old panel before switching, so that panel no longer toggles this bar.
            // Removing and re-adding the EasyTouch handlers also keeps them from being subscribed
            // twice.
            if( _scroll != null ) {
                RemoveListeners();
            }
            _scroll = scroll;
            AddListeners();
            var dimensions = SliderArea.GetComponent<tk2dSlicedSprite>().dimensions;
            _sliderAreaCollider.size = _scroll.Orientation == ScrollOrientation.Horizontal
                                           ? new Vector3( dimensions.x * COLLIDER_SIZE_RATIO, dimensions.y, 1 )
                                           : new Vector3( dimensions.x, dimensions.y * COLLIDER_SIZE_RATIO, 1 );
            // Applies the panel's current enabled state at once, which computes _minPosition and
            // _maxPosition from the collider that was just resized.
            ScrollOnOnScrollEnabledChanged( scroll.EnableScroll );
        }

        private void Awake() {
            _sliderAreaCollider = SliderArea.AddComponent<BoxCollider>();
            _sliderAreaCollider.center = Vector3.zero;
        }

        private void OnDestroy() {
            // EasyTouch events are static, so the handlers must be removed here or they would keep
            // firing into a destroyed bar.
            RemoveListeners();
        }

        private void LateUpdate() {
            if( _scroll != null && _scroll.EnableScroll ) {
                // Clamping keeps overscroll from pushing the thumb past either end of its travel.
                var positionRatio = Mathf.Clamp01( _scroll.GetPositionRatio() );
                var thumbPosition = Thumb.transform.position;
                if( _scroll.Orientation == ScrollOrientation.Horizontal ) {
                    // Example: _minPosition -115, _maxPosition 115, ratio 0.5 gives x = 0.5 * 230
                    // - 115 = 0.
                    thumbPosition.x = positionRatio * ( _maxPosition - _minPosition ) + _minPosition;
                }
                else {
                    // Vertical ratio 0 puts the thumb at _maxPosition, the top. Example: min 0,
                    // max 100, ratio 0.25 gives 0.25 * (0 - 100) + 100 = 75.
                    thumbPosition.y = positionRatio * ( _minPosition - _maxPosition ) + _maxPosition;
                }
                Thumb.transform.position = thumbPosition;
            }
        }

        private void AddListeners() {
            EasyTouch.On_Drag += Dragging;
            EasyTouch.On_TouchStart += TouchStart;
            if( _scroll != null ) {
                _scroll.OnScrollEnabledChanged += ScrollOnOnScrollEnabledChanged;
            }
        }

        private void Dragging( Gesture source ) {
            // Reacts only when the touched object is the thumb itself, not one of its children.
            if( _scroll.EnableScroll && source.pickObject != null && source.pickObject.gameObject == Thumb ) {
                _scroll.SetPositionFromRatio( GetPositionRatio( source.GetTouchToWordlPoint( 0 ) ) );
            }
        }

        private float GetPositionRatio( Vector3 touchPosition ) {
            if( _scroll.Orientation == ScrollOrientation.Horizontal ) {
                return GetRatio( touchPosition.x, _sliderAreaCollider.bounds.min.x, _sliderAreaCollider.bounds.max.x );
            }
            // Passing the top bound as the start and the bottom bound as the end makes a touch at
            // the top yield 0, which matches the inverted mapping in LateUpdate.
            return GetRatio( touchPosition.y, _sliderAreaCollider.bounds.max.y, _sliderAreaCollider.bounds.min.y );
        }

        private float GetRatio( float value, float minValue, float maxValue ) {
            // In the vertical case diff is negative. Example: top 100, bottom 0, touch y 75 gives
            // (75 - 100) / -100 = 0.25.
            var diff = maxValue - minValue;
            return Mathf.Clamp01( ( value - minValue ) / diff );
        }

        private void RemoveListeners() {
            EasyTouch.On_Drag -= Dragging;
            EasyTouch.On_TouchStart -= TouchStart;
            if( _scroll != null ) {
                _scroll.OnScrollEnabledChanged -= ScrollOnOnScrollEnabledChanged;
            }
        }

        private void ScrollOnOnScrollEnabledChanged( bool value ) {
            // A disabled scroll hides the whole bar, and LateUpdate then stops running until the
            // bar is re-enabled.
            gameObject.SetActive( value );
            if( value ) {
                UpdateDimensionsAndLimits();
            }
        }

        private void TouchStart( Gesture source ) {
            if( _scroll.EnableScroll && source.pickObject != null && source.pickObject.gameObject == SliderArea ) {
                _scroll.SetPositionFromRatio( GetPositionRatio( source.GetTouchToWordlPoint( 0 ) ) );
            }
        }

        private void UpdateDimensionsAndLimits() {
            // Half the thumb's size is inset at both ends, so the thumb's edge, not its centre,
            // stops at the collider bound. Example: collider x from -125 to 125 with a 20-wide
            // thumb gives -115 to 115.
            var thumbBounds = GameObjectUtils.GetBoundsRecursively( Thumb );
            switch( _scroll.Orientation ){
            case ScrollOrientation.Horizontal:
                var width = thumbBounds.size.x / 2;
                _minPosition = _sliderAreaCollider.bounds.min.x + width;
                _maxPosition = _sliderAreaCollider.bounds.max.x - width;
                break;
            case ScrollOrientation.Vertical:
                var height = thumbBounds.size.y / 2;
                _minPosition = _sliderAreaCollider.bounds.min.y + height;
                _maxPosition = _sliderAreaCollider.bounds.max.y - height;
                break;
            }
        }
    }
}

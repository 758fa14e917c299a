/*
 * Scrolls a child object along one axis under EasyTouch drag gestures, with inertia and an eased
 * return inside computed limits. The Init coroutine sets everything up: it reparents the tiles
 * holder, derives the visible area from the camera viewport, computes the limits, resets the
 * position, subscribes to the gestures and gates each ButtonBase under the panel. Update does
 * nothing until that finishes. The gesture handlers write _movement. Each frame Update decays and
 * clamps that movement into Position, copies Position to the panel's local position and, while no
 * drag is active, pulls Position back toward the limits. Dispose removes the subscriptions before
 * destroying the object.
 */
using SmoothMoves;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

namespace RalvoNo
{
    public class ScrollablePanel : MonoBehaviour, IDisposable, IUIInteractiveComponent
    {
        public GameObject PanelToScroll;
        /// <summary>
        /// Target local position of PanelToScroll. Movement and limit easing change it, and Update
        /// copies it to the transform.
        /// </summary>
        protected Vector3 Position;
        /// <summary>
        /// Fraction of _movement lost each frame in MovePanel: with 0.08, a movement of 10 becomes
        /// 9.2, then about 8.46.
        /// </summary>
        public float DragInertia = 0.08f;
        /// <summary>
        /// Per-frame step caps: steps larger than MaxVelocity in magnitude are clamped to it, and
        /// steps below MinVelocity drop to zero. MinVelocity also ends the easing in
        /// GetACloserPositionTo.
        /// </summary>
        public float MaxVelocity = 35;
        public float MinVelocity = 0.1f;
        /// <summary>
        /// Fraction of the remaining distance to a limit that is covered each frame while the panel
        /// eases back.
        /// </summary>
        public float RelocateInertia = 0.15f;
        /// <summary>
        /// Buttons under the panel whose CanPressDelegate points at this instance, kept so the
        /// delegate can be unhooked later.
        /// </summary>
        private readonly List<ButtonBase> _buttons = new List<ButtonBase>();
        private bool _enableScroll = true;
        private bool _initialized = false;
        private bool _isInteractive = true;
        private bool _isScrolling = false;
        /// <summary>
        /// Limits for Position, both offset by _positionOffset. On the scroll axis _minPosition
        /// holds the smaller value; CalculateLimits shows which end each limit is.
        /// </summary>
        private Vector3 _maxPosition;
        private Vector3 _minPosition;
        /// <summary>
        /// Per-frame step, already masked to the scroll axis and scaled by SetMovement.
        /// </summary>
        private Vector3 _movement;
        private Action<bool> _onScrollEnabledChanged;
        /// <summary>
        /// Holds (0, 1) for vertical and (1, 0) for horizontal; multiplying by it drops movement on
        /// the other axis.
        /// </summary>
        private Vector2 _orientationVector;
        private Vector3 _positionOffset;
        /// <summary>
        /// Inverse of the camera's first resolution override scale, applied to every gesture delta.
        /// </summary>
        private float _scale;
        /// <summary>
        /// World rectangle built from the camera viewport region; drag starts, touches and button
        /// presses count only inside it. It has zero depth, so a point must have z equal to 0 to be
        /// contained.
        /// </summary>
        private Bounds _visibleScrollableAreaBounds;
        public Bounds VisibleScrollableAreaBounds { get { return _visibleScrollableAreaBounds; } }
        public ScrollablePanel()
        {
            // Orientation defaults to vertical. Set it before Init, because the limits, reset
            // position and clip area are computed for the orientation in effect at that time.
            Orientation = ScrollOrientation.Vertical;
        }
        public event Action<bool> OnScrollEnabledChanged
        {
            add { _onScrollEnabledChanged += value; }
            remove { _onScrollEnabledChanged -= value; }
        }
        public ScrollOrientation Orientation
        {
            get { return _orientationVector.x == 1 ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical; }
            set
            {
                // Vertical stores (0, 1) and Horizontal stores (1, 0); the getter checks only the
                // x component.
                _orientationVector = new Vector2(value == ScrollOrientation.Vertical ? 0 : 1, value == ScrollOrientation.Horizontal ? 0 : 1);
            }
        }
        public bool IsScrolling { get { return _isScrolling; } }
        public virtual bool EnableScroll
        {
            get { return _enableScroll; }
            set
            {
                // Listeners are notified on every assignment, even when the value does not change.
                _enableScroll = value;
                if (_onScrollEnabledChanged != null)
                {
                    _onScrollEnabledChanged(value);
                }
            }
        }
        private void OnApplicationPause(bool pauseStatus)
        {
            //NOTE: setting scrolling to false if we move app to background and comeback
            if (pauseStatus) { _isScrolling = false; }
        }
        private void Update()
        {
            // Stays idle until the Init coroutine has finished.
            if (!_initialized) { return; }
            MovePanel();
            PanelToScroll.transform.localPosition = Position;
            // Limits are enforced only while no drag is active, so the panel can be pulled past an
            // end and eases back after release. The corrected Position reaches the transform on
            // the next frame.
            if (!_isScrolling) { ReallocatePanelIfOutOfLimits(); }
        }
        public void Dispose()
        {
            // Button delegates and gesture handlers are removed before destruction; the EasyTouch
            // events are static and would otherwise keep this component's handlers.
            gameObject.SetActive(false);
            RemoveButtonReferences();
            RemoveDragListeners();
            Destroy(gameObject);
        }
        public void SetInteractivity(bool value)
        {
            // Turning interactivity off also disables scrolling and ends any drag in progress;
            // CanPressButtonInsideScrollDelegate then rejects every press.
            _isInteractive = value;
            EnableScroll = value;
            if (!EnableScroll) { _isScrolling = false; }
        }
        public virtual float GetPositionRatio()
        {
            // The horizontal ratio is 0 at _maxPosition.x and 1 at _minPosition.x. The vertical
            // ratio is 0 at _minPosition.y and 1 at _maxPosition.y. In both orientations, 0 is the
            // ResetPosition state.
            if (Orientation == ScrollOrientation.Horizontal)
            {
                return GetRatio(Position.x, _maxPosition.x, _minPosition.x);
            }
            return GetRatio(Position.y, _minPosition.y, _maxPosition.y);
        }
        public IEnumerator Init(TilesContainer tilesContainer, tk2dCamera mainCamera, Vector3 positionOffset)
        {
            // Setup waits for the end of the current frame; Update stays idle until _initialized
            // is set below.
            yield return new WaitForEndOfFrame();
            tilesContainer.TilesHolder.transform.parent = gameObject.transform;
            tilesContainer.TilesHolder.transform.localPosition = Vector3.zero;
            tilesContainer.RefreshTilesPosition();
            _positionOffset = positionOffset;
            PanelToScroll = tilesContainer.TilesHolder;
            GameObjectUtils.MoveToLayerOf(PanelToScroll, gameObject);
            // Example: an override scale of 2 gives _scale 0.5, so a gesture delta of 10 moves the
            // panel 5.
            _scale = 1f / mainCamera.resolutionOverride[0].scale;
            // viewportRegion is read as (x, y, width, height): the region (0, 0, 640, 960) gives
            // centre (320, 480) and size (640, 960).
            float cameraCenterX = mainCamera.viewportRegion.x + (mainCamera.viewportRegion.z / 2);
            float cameraCenterY = mainCamera.viewportRegion.y + (mainCamera.viewportRegion.w / 2);
            _visibleScrollableAreaBounds = new Bounds(new Vector3(cameraCenterX, cameraCenterY), new Vector3(mainCamera.viewportRegion.z, mainCamera.viewportRegion.w));
            Position = PanelToScroll.transform.localPosition;
            // The clip area is widened after the visible bounds are taken, so the bounds use the
            // unwidened region.
            SetMobileClipArea(mainCamera);
            // Order matters: the limits need PanelToScroll and the visible bounds, ResetPosition
            // needs the limits, and the listeners are added once both are ready.
            CalculateLimits();
            ResetPosition();
            AddDragListeners();
            _initialized = true;
            PanelToScroll.transform.localPosition = Position;
            SaveButtonReferences();
            // Listeners receive the final EnableScroll value, which CalculateLimits may have
            // turned off.
            if (_onScrollEnabledChanged != null) { _onScrollEnabledChanged(_enableScroll); }
        }
        public void ResetPosition()
        {
            // Moves to the start of the content. Horizontally the left edges line up, vertically
            // the top edges, as set up in CalculateLimits.
            switch (Orientation)
            {
                case ScrollOrientation.Horizontal:
                    Position.x = _maxPosition.x;
                    Position.y = _maxPosition.y;
                    break;
                case ScrollOrientation.Vertical:
                    Position.x = _minPosition.x;
                    Position.y = _minPosition.y;
                    break;
            }
        }
        public virtual void SetPositionFromRatio(float positionRatio)
        {
            // Inverse of GetPositionRatio. Horizontally, ratio 0 maps to _maxPosition.x and 1 maps
            // to _minPosition.x; the ratio is not clamped.
            if (Orientation == ScrollOrientation.Horizontal)
            {
                Position.x = positionRatio * (_minPosition.x - _maxPosition.x) + _maxPosition.x;
                return;
            }
            // Vertically, 0 maps to _minPosition.y and 1 maps to _maxPosition.y.
            Position.y = positionRatio * (_maxPosition.y - _minPosition.y) + _minPosition.y;
        }
        protected virtual void DeactivateScrollIfNotNeeded(Bounds scrollableAreaBounds)
        {
            // Can only turn scrolling off. Content no larger than the visible area on the scroll
            // axis disables it; larger content leaves the current setting.
            bool needScroll;
            if (Orientation == ScrollOrientation.Vertical)
            {
                needScroll = scrollableAreaBounds.extents.y > _visibleScrollableAreaBounds.extents.y;
            }
            else
            {
                needScroll = scrollableAreaBounds.extents.x > _visibleScrollableAreaBounds.extents.x;
            }
            EnableScroll = EnableScroll && needScroll;
        }
        protected virtual float GetACloserPositionTo(float current, float limit)
        {
            // Example: current -10, limit 0 and RelocateInertia 0.15 give a step of 1.5, so the
            // result is -8.5. Once the step falls below MinVelocity (here within about 0.67 of the
            // limit), the value snaps to the limit.
            float movement = (limit - current) * RelocateInertia;
            return Mathf.Abs(movement) < MinVelocity ? limit : current + movement;
        }
        protected float GetRatio(float value, float minValue, float maxValue)
        {
            // Returns |(value - minValue) / range|, or 0 when the range is smaller than 0.001 in
            // magnitude. With min 0 and max -20, value -5 gives 0.25. Values outside the range are
            // not clamped.
            float range = maxValue - minValue;
            return Math.Abs(Math.Abs(range) < 0.001f ? 0 : (value - minValue) / range);
        }
        protected virtual void MovePanel()
        {
            // Movement decays every frame whether or not a drag is active; during a drag, each
            // drag event replaces it.
            _movement *= 1 - DragInertia;
            Position.x += GetValidVelocity(_movement.x);
            Position.y += GetValidVelocity(_movement.y);
        }
        protected virtual void ReallocatePanelIfOutOfLimits()
        {
            // Top/right handles the low side of the limits and bottom/left the high side; they are
            // separate overridable steps, so a subclass can gate each end.
            ReallocatePanelIfOutOfTopRightLimits();
            ReallocatePanelIfOutOfBottomLeftLimits();
        }
        protected virtual void ReallocatePanelIfOutOfTopRightLimits()
        {
            if (Orientation == ScrollOrientation.Vertical)
            {
                // Vertically, y below _minPosition.y means the content sits lower than its
                // top-aligned start. It eases back, and any remaining inertia is cleared.
                if (Position.y < _minPosition.y)
                {
                    Position.y = GetACloserPositionTo(Position.y, _minPosition.y);
                    SetMovement(Vector2.zero);
                }
                return;
            }
            // Horizontally, x below _minPosition.x means the panel has moved past the far end of
            // the content.
            if (Orientation == ScrollOrientation.Horizontal
                && Position.x < _minPosition.x)
            {
                Position.x = GetACloserPositionTo(Position.x, _minPosition.x);
                SetMovement(Vector2.zero);
            }
        }
        protected virtual void ReallocatePanelIfOutOfBottomLeftLimits()
        {
            if (Orientation == ScrollOrientation.Vertical)
            {
                // y above _maxPosition.y means the panel has scrolled past the bottom of the
                // content.
                if (Position.y > _maxPosition.y)
                {
                    Position.y = GetACloserPositionTo(Position.y, _maxPosition.y);
                    SetMovement(Vector2.zero);
                }
                return;
            }
            // x above _maxPosition.x means the content's left edge has moved right of the visible
            // area's left edge.
            if (Orientation == ScrollOrientation.Horizontal
                && Position.x > _maxPosition.x)
            {
                Position.x = GetACloserPositionTo(Position.x, _maxPosition.x);
                SetMovement(Vector2.zero);
            }
        }
        protected void SetMovement(Vector2 deltaPosition)
        {
            // The delta is masked to the scroll axis and scaled: vertical orientation with _scale
            // 0.5 turns delta (6, 10) into (0, 5).
            _movement.x = deltaPosition.x * _orientationVector.x * _scale;
            _movement.y = deltaPosition.y * _orientationVector.y * _scale;
        }
        private void StartDrag(Gesture source)
        {
            if (EnableScroll)
            {
                // A drag scrolls only when the scroll axis dominates its first delta and it
                // started inside the visible area. Vertically, (3, 8) scrolls but (8, 3) does not,
                // and equal components never scroll.
                Vector2 movement = new Vector2(Mathf.Abs(source.deltaPosition.x), Mathf.Abs(source.deltaPosition.y));
                Vector2 startPosition =
                    EasyTouch.GetCamera().ScreenToWorldPoint(new Vector3(source.startPosition.x, source.startPosition.y)).ToVector2();
                _isScrolling = ((Orientation == ScrollOrientation.Horizontal && movement.x > movement.y)
                                || (Orientation == ScrollOrientation.Vertical && movement.y > movement.x))
                               && _visibleScrollableAreaBounds.Contains(startPosition);
            }
        }
        private void Dragging(Gesture source)
        {
            // Each drag event replaces the movement with its own delta instead of adding to it, so
            // after release the last delta decays as inertia.
            if (_isScrolling && source.deltaPosition.sqrMagnitude > 0)
            {
                SetMovement(source.deltaPosition);
            }
        }
        private void EndDrag(Gesture source)
        {
            // _movement is left as it is, which gives the fling after release.
            _isScrolling = false;
        }
        private void ScreenTouched(Gesture source)
        {
            Vector3 touchPoint = source.GetTouchToWordlPoint(0);
            // z is zeroed because the visible bounds have no depth.
            touchPoint.z = 0;
            // A touch inside the visible area stops any remaining inertia.
            if (EnableScroll && _visibleScrollableAreaBounds.Contains(touchPoint))
            {
                SetMovement(Vector2.zero);
            }
        }
        private void AddDragListeners()
        {
            // Each subscription here must be undone in RemoveDragListeners.
            EasyTouch.On_DragStart += StartDrag;
            EasyTouch.On_Drag += Dragging;
            EasyTouch.On_DragEnd += EndDrag;
            EasyTouch.On_TouchStart += ScreenTouched;
        }
        private void CalculateLimits()
        {
            Bounds bounds = GetBounds();
            switch (Orientation)
            {
                case ScrollOrientation.Horizontal:
                    // minX lines the content's left edge up with the visible area's left edge;
                    // when the content is wider, maxX shifts left by the overflow. Example:
                    // visible width 10, content width 25 and minX 0 give maxX -15, so
                    // _minPosition.x is -15 and _maxPosition.x is 0.
                    float minX = _visibleScrollableAreaBounds.min.x - bounds.min.x;
                    float maxX = minX;
                    if (bounds.size.x > _visibleScrollableAreaBounds.size.x)
                    {
                        maxX -= bounds.size.x - _visibleScrollableAreaBounds.size.x;
                    }
                    // The cross axis is fixed with the bottom edges aligned.
                    float verticalPosition = _visibleScrollableAreaBounds.min.y - bounds.min.y;
                    _minPosition = new Vector3(maxX, verticalPosition) + _positionOffset;
                    _maxPosition = new Vector3(minX, verticalPosition) + _positionOffset;
                    break;
                case ScrollOrientation.Vertical:
                    // The cross axis is fixed with the left edges aligned.
                    float horizontalPosition = _visibleScrollableAreaBounds.min.x - bounds.min.x;
                    // minY lines the top edges up, and maxY adds the overflow: content height 30
                    // in visible height 10 gives maxY = minY + 20. Without overflow, both limits
                    // coincide.
                    float minY = _visibleScrollableAreaBounds.max.y - bounds.max.y;
                    float maxY = minY;
                    if (bounds.size.y > _visibleScrollableAreaBounds.size.y)
                    {
                        maxY += bounds.size.y - _visibleScrollableAreaBounds.size.y;
                    }
                    _minPosition = new Vector3(horizontalPosition, minY) + _positionOffset;
                    _maxPosition = new Vector3(horizontalPosition, maxY) + _positionOffset;
                    break;
            }
            DeactivateScrollIfNotNeeded(bounds);
        }
        /// <summary>
        /// A button inside the panel accepts a press only while the panel is interactive and the
        /// screen point maps into the visible area, so buttons outside that area cannot be pressed.
        /// </summary>
        private bool CanPressButtonInsideScrollDelegate(Vector2 position, Camera camera)
        {
            Vector2 worldPosition = camera.ScreenToWorldPoint(position).ToVector2();
            return _isInteractive && _visibleScrollableAreaBounds.Contains(worldPosition);
        }
        protected virtual Bounds GetBounds()
        {
            // Measures everything under PanelToScroll; subclasses can replace this with a computed
            // box.
            return GameObjectUtils.GetBoundsRecursively(PanelToScroll);
        }
        private float GetValidVelocity(float value)
        {
            // With the defaults, 0.05 becomes 0, 50 becomes 35, -50 becomes -35 and 12 stays 12.
            return Mathf.Abs(value) < MinVelocity ? 0 : value > MaxVelocity ? MaxVelocity : value < -MaxVelocity ? -MaxVelocity : value;
        }
        private void RemoveButtonReferences()
        {
            // Uses -=, so only this panel's delegate is removed from each button.
            foreach (ButtonBase button in _buttons)
            {
                button.CanPressDelegate -= CanPressButtonInsideScrollDelegate;
            }
            _buttons.Clear();
        }
        private void RemoveDragListeners()
        {
            EasyTouch.On_DragStart -= StartDrag;
            EasyTouch.On_Drag -= Dragging;
            EasyTouch.On_DragEnd -= EndDrag;
            EasyTouch.On_TouchStart -= ScreenTouched;
        }
        private void SaveButtonReferences()
        {
            // Clears earlier registrations first, so a repeated call does not list buttons twice.
            RemoveButtonReferences();
            PanelToScroll.ForEachChildDoRecursively<ButtonBase>(button =>
            {
                _buttons.Add(button);
                // Assignment replaces any delegate the button already had instead of combining
                // with it.
                button.CanPressDelegate = CanPressButtonInsideScrollDelegate;
            });
        }
        private void SetMobileClipArea(tk2dCamera mainCamera)
        {
            // Runs only when the camera clips its viewport. The region is widened across the
            // scroll direction by the CameraResizer's extra resolution, half on each side.
            // Vertical example: an extra width of 40 moves x back by 20 and adds 40 to the width.
            if (mainCamera.viewportClippingEnabled)
            {
                Vector4 clippingArea = mainCamera.viewportRegion;
                Vector2 extraResolution = mainCamera.GetComponent<CameraResizer>().extraResolution;
                switch (Orientation)
                {
                    case ScrollOrientation.Horizontal:
                        clippingArea.y -= extraResolution.y / 2;
                        clippingArea.w += extraResolution.y;
                        break;
                    case ScrollOrientation.Vertical:
                        clippingArea.x -= extraResolution.x / 2;
                        clippingArea.z += extraResolution.x;
                        break;
                }
                mainCamera.viewportRegion = clippingArea;
            }
        }
    }
}

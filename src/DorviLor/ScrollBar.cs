/*
 * Drives a scroll thumb along a track for a ScrollablePanel. Touches and drags on the track
 * collider set the panel's position ratio, and every LateUpdate the thumb is placed from the
 * panel's current ratio. Awake reads the track and thumb bounds once to get the thumb's local end
 * positions on the chosen axis, then disables the thumb's collider. The bar object is shown or
 * hidden whenever the panel's enableScroll changes.
 */
using UnityEngine;

namespace DorviLor
{
	public class ScrollBar : MonoBehaviour
	{
		public BoxCollider trackArea;
		public GameObject thumb;
		public ScrollablePanel scroll;
		public ScrollablePanel.ScrollOrientation orientation;
		protected Vector3 _minPos;
		protected Vector3 _maxPos;
		protected Vector3 _position;
		protected Vector2 _thumbHalfSize;
		
		private void Awake ()
		{
			Bounds trackBounds = trackArea.bounds;
			Bounds thumbBounds = thumb.collider.bounds;
			
			thumb.collider.enabled = false;
			// Holds the full size until the next two lines halve it.
			_thumbHalfSize = thumbBounds.size;
			_thumbHalfSize.x *= 0.5f;
			_thumbHalfSize.y *= 0.5f;
			
			Vector3 localPos = thumb.transform.localPosition;
			_position = localPos;
			
			switch (orientation) 
			{
				case ScrollablePanel.ScrollOrientation.Horizontal :
					_minPos.y = _maxPos.y = localPos.y;
					// The ends are the local positions where the thumb's edge meets the track's
					// edge. Example: a thumb at local x 0 spanning 2..4 inside a track spanning
					// 0..10 gives min -2 and max 6.
					_minPos.x = localPos.x - thumbBounds.min.x + trackBounds.min.x;
					_maxPos.x = localPos.x + trackBounds.max.x - thumbBounds.max.x;
					break;
				case ScrollablePanel.ScrollOrientation.Vertical :
					_minPos.x = _maxPos.x = localPos.x;
					// _maxPos.y is where the thumb's top meets the track's top, and _minPos.y is
					// where the bottoms meet.
					_maxPos.y = localPos.y + (trackBounds.max.y - thumbBounds.max.y);
					_minPos.y = localPos.y - (thumbBounds.min.y - trackBounds.min.y);
					break;
			}
		}
		
		private void Start ()
		{
			AddListeners();
			scroll.OnScrollEnabledChanged += ScrollOnOnScrollEnabledChanged;
		}
		
		private void OnDestroy()
		{
			RemoveListeners();
		}
		
		// Registro dos eventos
		protected virtual void AddListeners()
		{
			EasyTouch.On_Drag += Dragging;
			EasyTouch.On_TouchStart += ScreenTouched;
		}
		
		// Limpar a referencia dos eventos
		protected virtual void RemoveListeners()
		{
			EasyTouch.On_Drag -= Dragging;
			EasyTouch.On_TouchStart -= ScreenTouched;
		}
		
		protected void ScreenTouched(Gesture source)
		{
			// A touch start is handled as a drag, so a single tap on the track jumps the panel to
			// that point.
			Dragging(source);
		}
		
		/// <summary>
		/// Maps pos to 0..1 between min and max, returning 0 when they coincide. Example: pos 5,
		/// min 0, max 10 gives 0.5. With max below min the direction is inverted: min 10, max 0,
		/// pos 8 gives 0.2.
		/// </summary>
		private float GetRatio(float pos, float max, float min)
		{
			float delta = max - min;
			if (delta == 0) return 0;
			return Mathf.Clamp01((pos - min) / delta);
		}
		
		protected void Dragging(Gesture source)
		{
			if (!scroll.enableScroll) return;
			// Only touches whose picked collider is the track move the panel.
			if (source.pickObject != null && source.pickObject.gameObject.collider == trackArea)
			{
				Vector3 pos = source.GetTouchToWordlPoint(0);
				Bounds bounds = trackArea.bounds;
				bool isHorizontal = orientation == ScrollablePanel.ScrollOrientation.Horizontal;
				// The thumb's half size is inset from each track edge, so the ends of the track's
				// usable length map to ratios 0 and 1. Horizontally the left end gives 0 and the
				// right end 1. Vertically the top gives 0 and the bottom 1.
				scroll.SetPosition(GetRatio(isHorizontal ? pos.x : pos.y, isHorizontal ? bounds.max.x - _thumbHalfSize.x : bounds.min.y + _thumbHalfSize.y, isHorizontal ? bounds.min.x + _thumbHalfSize.x : bounds.max.y - _thumbHalfSize.y));
			}
		}
		
		private void LateUpdate ()
		{
			Vector2 ratio = scroll.GetPositionRatio();
			// Horizontally, ratio 0 puts the thumb at _minPos.x and 1 at _maxPos.x, so min -2, max
			// 6 and ratio 0.25 give 0. Vertically, ratio 0 puts it at the top (_maxPos.y) and 1 at
			// the bottom.
			_position.x = Mathf.Clamp01(ratio.x) * (_maxPos.x - _minPos.x) + _minPos.x;
			_position.y = Mathf.Clamp01(ratio.y) * (_minPos.y - _maxPos.y) + _maxPos.y;
			
			thumb.transform.localPosition = _position;
		}
		
		private void ScrollOnOnScrollEnabledChanged (bool value)
		{
			gameObject.SetActive(value);
		}
	}
}

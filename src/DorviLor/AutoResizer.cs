/*
 * Stretches a tk2d sliced sprite on the chosen axes so it covers the bounds of a reference object
 * plus an offset. Awake measures the sprite's borders once. Start then calls Refresh, which can be
 * called again whenever the reference changes size.
 */
using UnityEngine;

namespace DorviLor
{
	[RequireComponent(typeof(tk2dSlicedSprite))]
	public class AutoResizer : MonoBehaviour 
	{
		public GameObject sizeRefence;
		public bool resizeX, resizeY;
		public Vector2 offset;
		public bool recursive = true;
		public bool ignoreDeactivate = true;
		
		protected tk2dSlicedSprite _sliced;
		private Vector2 _sizeOffset;

		protected virtual void Awake ()
		{
			_sliced = GetComponent<tk2dSlicedSprite>();
			Bounds bounds = _sliced.GetBounds();
			// Each border is multiplied by the bounds size at Awake and summed per axis. The
			// result is added to the reference size and is also the smallest size allowed.
			_sizeOffset = new Vector2(bounds.size.x * _sliced.borderLeft + bounds.size.x * _sliced.borderRight, bounds.size.y * _sliced.borderTop + bounds.size.y * _sliced.borderBottom);
		}
		
		protected virtual void Start ()
		{
			Refresh();
		}
		
		public void Refresh ()
		{
			// Does nothing if Awake has not run yet.
			if (_sliced == null) return;
			
			Bounds bounds = sizeRefence.CalculateBounds(recursive, ignoreDeactivate);
			Vector2 dimension = _sliced.dimensions;
			
			if (resizeX)
			{
				// Example: reference width 10, offset.x 2 and _sizeOffset.x 4 give 16. An offset.x
				// of -20 would give -6, so Max raises it to 4.
				dimension.x = Mathf.Max(bounds.size.x + offset.x + _sizeOffset.x, _sizeOffset.x);
			}
			
			if (resizeY)
			{
				dimension.y = Mathf.Max(bounds.size.y + offset.y + _sizeOffset.y, _sizeOffset.y);
			}
			
			_sliced.dimensions = dimension;
		}
	}
}

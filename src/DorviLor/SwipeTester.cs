/*
 * Detects one swipe per drag along a single axis and reports it through doSwipe, with the gesture
 * and whether the swipe points to the next item. A swipe can start only if, at drag start, the
 * parent MonoBehaviour is active and enabled, this tester is enabled and the ButtonsManager allows
 * events. Once the drag's total distance reaches minSwipeForce times scale, doSwipe fires and
 * checking stops until the next drag start. The owner must call AddListeners and RemoveListeners
 * in pairs.
 */
using UnityEngine;

namespace DorviLor
{
	public class SwipeTester
	{
		private bool _canSwipe;
		private MonoBehaviour _parent;
		private bool _isHorizontal;
		private ButtonsManager _buttonsManager;

		public bool enabled;
		public float minSwipeForce;
		public float scale;
		public System.Action<Gesture, bool> doSwipe;

		public SwipeTester(MonoBehaviour parent, ButtonsManager buttonsManager, bool isHorizontal) : this(parent, buttonsManager, isHorizontal, true)
		{
			
		}

		public SwipeTester (MonoBehaviour parent, ButtonsManager buttonsManager, bool isHorizontal, bool searchScaleInMainCamera)
		{
			enabled = true;
			// scale is read from the main tk2d camera's first resolution override unless
			// searchScaleInMainCamera is false.
			scale = searchScaleInMainCamera ? Camera.main.GetComponent<tk2dCamera>().resolutionOverride[0].scale : 1f;
			_buttonsManager = buttonsManager;
			_parent = parent;
			_isHorizontal = isHorizontal;
		}
		
		public void AddListeners()
		{
			EasyTouch.On_DragStart += OnSwipeStart;
			EasyTouch.On_Drag += OnDraging;
			EasyTouch.On_DragEnd += OnSwipeEnd;
		}

		public void RemoveListeners()
		{
			EasyTouch.On_DragStart -= OnSwipeStart;
			EasyTouch.On_Drag -= OnDraging;
			EasyTouch.On_DragEnd -= OnSwipeEnd;
		}

		private void OnSwipeStart(Gesture gesture)
		{
			_canSwipe = _parent.gameObject.activeInHierarchy && _parent.enabled && enabled && _buttonsManager.canListenEvents;
		}

		private void OnDraging(Gesture gesture)
		{
			if (!_canSwipe) return;
			
			// Distance is measured from where the drag began, not per frame, so a slow drag swipes
			// once its total travel is far enough.
			Vector2 distance = gesture.position - gesture.startPosition;
			float minSwipe = minSwipeForce * scale;
			
			if (_isHorizontal)
			{
				// Next means a negative x distance horizontally or a positive y distance
				// vertically. Example: minSwipeForce 50 and scale 2 need 100, so an x distance of
				// -100 swipes to next.
				TrySwipe(gesture, distance.x, minSwipe, distance.x < 0);
			}
			else
			{
				TrySwipe(gesture, distance.y, minSwipe, distance.y > 0);
			}
		}

		private void TrySwipe(Gesture gesture, float force, float minSwipe, bool swipeToNext)
		{
			if (Mathf.Abs(force) >= minSwipe)
			{
				if (doSwipe != null) doSwipe.Invoke(gesture, swipeToNext);
				_canSwipe = false;
			}
		}

		private void OnSwipeEnd(Gesture gesture)
		{
			_canSwipe = false;
		}
	}
}

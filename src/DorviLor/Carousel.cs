/*
 * Scroll panel whose layer snaps so that one tile at a time sits where the first tile sits, with
 * tiles laid out on a curve. Each tile gets a layer checkpoint. While dragging, the layer is
 * clamped to the checkpoint range; otherwise it is steered toward the nearest checkpoint. Each
 * update also sets every tile's z and scale from its distance to centerReference. GoToTile drives
 * the layer to one checkpoint, with scrolling off until it stops.
 */
using UnityEngine;

namespace DorviLor
{
	public class Carousel : ScrollablePanel
	{
		#region Inspector Variable

		//paperfold
		public float depth = -10;
		public float minScale = 0.5f;
		public float arcRatio = -1;
		public float scaleDistanceLimit = 800;
		
		//tween dragging
		public GameObject centerReference;

		//limit for boundaries
		public float limitOffset;
		//force scroll tiles
		public GameObject[] tiles;

		#endregion

		#region Private Varialbe
		
		//tween dragging
		private Vector2[] _checkpoints;
		/// <summary>
		/// Scales captured in CalculateLimits. UpdateDepth multiplies these rather than the current
		/// scale, so the shrinking never compounds from frame to frame.
		/// </summary>
		private Vector3[] _tilesScales;

		private Vector2 _finalCheckpoint;
		private bool _goingToCheckpoint;
		private BooleanTester _goingTester;

		#endregion

		#region Unity Override Methods
		
		protected override void Start()
		{
			_goingTester = new BooleanTester(false);
			
			base.Start();

			UpdateDepth();
		}
		
		#endregion

		#region CalculateLimits Override Methods
		
		protected override void CalculateLimits(Bounds layerBounds, Bounds colliderBounds)
		{
			_checkpoints = new Vector2[tiles.Length];
			_tilesScales = new Vector3[tiles.Length];
			
			//checkpoints
			Vector3 layerPos = layerToScroll.transform.localPosition;
			Vector3 firstTilePos = tiles[0].transform.localPosition;
			bool isHorizontal = scrollOrientation == ScrollOrientation.Horizontal;
			
			for (int i = 0; i < tiles.Length; i++)
			{
				//tile scale
				_tilesScales[i] = tiles[i].transform.localScale;
				
				// Checkpoint i moves the layer so tile i lands where tile 0 is, on the scroll axis
				// only. With the layer at x 0 and tiles at 0, 200 and 400, the checkpoints are 0,
				// -200 and -400, and the limits run from -400 to 0.
				Vector3 diffRef = tiles[i].transform.localPosition - firstTilePos;

				_checkpoints[i] = new Vector2(
					layerPos.x - (isHorizontal ? diffRef.x : 0),
					layerPos.y - (!isHorizontal ? diffRef.y : 0)
				);

			}
			
			//limits
			firstTilePos = (Vector3)_checkpoints[0];
			Vector3 lastTilePos = (Vector3)_checkpoints[_checkpoints.Length - 1];
			
			// Checkpoints run opposite to the tile layout, so the end checkpoints are compared
			// per axis to find the minimum and maximum.
			_minPos = Vector3.Min(firstTilePos, lastTilePos);
			_maxPos = Vector3.Max(firstTilePos, lastTilePos);

			//zLock
			_minPos.z = layerPos.z;
			_maxPos.z = layerPos.z;
		}
		
		#endregion

		#region TestLimits Override Methods
		
		protected override void TestLimits()
		{
			if (_isDragging)
			{
				CheckDragLimit();
			}
			else
			{
				// When not dragging, the position is fed through CalculateFinalPos toward the
				// closest checkpoint, and momentum is dropped while the position lies outside the
				// checkpoint range.
				LocaleTiles(GetNearCheckpoint());
			}

		}

		private void LocaleTiles(Vector2 limit)
		{
			//force source layer traslation using scrollOrientation & Dragging check
			switch (scrollOrientation)
			{
			case ScrollOrientation.Horizontal:
				if (_position.x < _minPos.x || _position.x > _maxPos.x)
				{
					_movement *= 0;
				}


				_position.x = CalculateFinalPos(_position.x, limit.x);
				break;
			case ScrollOrientation.Vertical:
				if (_position.y < _minPos.y || _position.y > _maxPos.y)
				{
					_movement *= 0;
				}


				_position.y = CalculateFinalPos(_position.y, limit.y);
				break;

			}
		}

		private Vector2 GetNearCheckpoint()
		{
			var near = (Vector2)_position;
			var min = float.MaxValue;
				
			for (int i = 0; i < _checkpoints.Length; i++)
			{
				Vector3 difference = new Vector2(_checkpoints[i].x - _position.x, _checkpoints[i].y - _position.y);
					
				// The strict comparison keeps the earlier checkpoint on ties. With no checkpoints,
				// the current position is returned.
				if (difference.magnitude < min)
				{
					min = difference.magnitude;
					near = _checkpoints[i];
				}
			}
				
			return near;
		}

		#endregion

		#region Drag Callback Methods
		
		private void CheckDragLimit()
		{
			switch (scrollOrientation)
			{
			case ScrollOrientation.Horizontal:
				// A drag may overshoot the end checkpoints by limitOffset before it is pinned
				// there and its momentum stopped.
				_position.x = TrySetDragLimit(_position.x, _minPos.x - limitOffset, _maxPos.x + limitOffset);
				break;

			case ScrollOrientation.Vertical:
				_position.y = TrySetDragLimit(_position.y, _minPos.y - limitOffset, _maxPos.y + limitOffset);
				break;

			}
		}

		private float TrySetDragLimit(float pos, float min, float max)
		{
			if (pos < min || pos > max)
			{
				_movement *= 0;

				return pos < min ? min : max;
			}

			return pos;
		}
		
		#endregion

		#region Updating Override Methods
		
		protected override void Updating()
		{
			base.Updating();
			UpdateDepth();
		}
		
		protected override void UpdateMovement()
		{
			base.UpdateMovement();

			//center locale when not dragging animation
			if (_goingToCheckpoint)
			{
				LocaleTiles(_finalCheckpoint);
				
				//there's animation?
				_goingToCheckpoint = _position != _lastPosition;
			}
			
			_goingTester.updateStates(_goingToCheckpoint);
			// Travel ends once an update leaves the position equal to _lastPosition. The tester
			// then reports the change to false, and the scrolling that GoToTile turned off is
			// restored.
			if(_goingTester.changeToNegative)
			{
				enableScroll = true;
			}
		}
		#endregion
		
		#region Arcsheet Custom Method
		
		private void UpdateDepth()
		{
			Vector2 refP = (Vector2)centerReference.transform.position;

			for (int i = -1; ++i < tiles.Length;)
			{

				Vector3 pos = tiles[i].transform.position;

				// With scaleDistanceLimit 800, arcRatio -1, depth -10 and minScale 0.5, a tile 400
				// away gets t 0.5, then 0.75. That gives a z offset of -7.5 and a scale of
				// max(0.5, 0.5) = 0.5. At distance 0, the offset is -10 and the scale is 1.
				float t = new Vector2(pos.x - refP.x, pos.y - refP.y).magnitude / scaleDistanceLimit;
				t = t * t * arcRatio + 1;

				pos.z = depth * t + tiles[i].transform.parent.transform.localPosition.z;
				tiles[i].transform.position = pos;
				
				float scale = Mathf.Max((t - minScale) / (1 - minScale), minScale);

				tiles[i].transform.localScale = _tilesScales[i] * scale;
			}
		}

		public void GoToTile(int index)
		{
			_finalCheckpoint = _checkpoints[index];
			_isDragging = false;
			_isScrolling = true;
			enableScroll = false;

			_goingToCheckpoint = true;
			_goingTester.updateStates(_goingToCheckpoint);
		}
		
		#endregion

	}
}

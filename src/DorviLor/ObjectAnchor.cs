/*
 * Moves this object's transform onto an edge, corner or center of another object's combined
 * bounds, then adds offset. Refresh runs once at Start, so call it again whenever the anchor
 * object moves or resizes. Only x and y change, and z keeps its value.
 */
using UnityEngine;

namespace DorviLor
{
	public class ObjectAnchor : MonoBehaviour
	{
		public enum Anchor
		{
			Left,
			Right,
			Upper,
			Lower,
			UpperLeft,
			UpperCenter,
			UpperRight,
			MiddleLeft,
			MiddleCenter,
			MiddleRight,
			LowerLeft,
			LowerCenter,
			LowerRight
		}
		
		public GameObject anchorObject;
		public Anchor align;
		public Vector2 offset;
		public bool recursive = true;
		public bool ignoreDeactivate = true;

		void Start()
		{
			Refresh();
		}

		public void Refresh()
		{
			Bounds bounds = ExtensionMethod.CalculateBounds(anchorObject, recursive, ignoreDeactivate);
			
			Vector3 position = this.transform.position;
			
			// The vertical pass ignores Left and Right, so those keep the current y; the
			// horizontal pass below likewise ignores Upper and Lower, so those keep the current x.
			switch (align)
			{
				case Anchor.Upper:
				case Anchor.UpperLeft:
				case Anchor.UpperCenter:
				case Anchor.UpperRight:
					position.y = bounds.max.y;
					break;
					
				case Anchor.MiddleLeft:
				case Anchor.MiddleCenter:
				case Anchor.MiddleRight:
					position.y = bounds.min.y + (bounds.max.y - bounds.min.y) * 0.5f;
					break;
				
				case Anchor.Lower:
				case Anchor.LowerLeft:
				case Anchor.LowerCenter:
				case Anchor.LowerRight:
					position.y = bounds.min.y;					
					break;
			}

			switch (align)
			{
				case Anchor.Left:
				case Anchor.UpperLeft:
				case Anchor.MiddleLeft:
				case Anchor.LowerLeft:
					position.x = bounds.min.x;
					break;
					
				case Anchor.UpperCenter:
				case Anchor.MiddleCenter:
				case Anchor.LowerCenter:
					position.x = bounds.min.x + (bounds.max.x - bounds.min.x) * 0.5f;
					break;
				
				case Anchor.Right:
				case Anchor.UpperRight:
				case Anchor.MiddleRight:
				case Anchor.LowerRight:
					position.x = bounds.max.x;
					break;
			}

			// Offset is added in world units after alignment.
			position.x += offset.x;
			position.y += offset.y;
			
			this.transform.position = position;
		}
	}
}

/*
 * A waypoint on a route; SetEnabled shows exactly one of its sprites. DoEnableAnim passes
 * AlphaFromTo 0 then 1 when enabling, and 1 then 0 otherwise.
 */
using UnityEngine;

public class PathPoint : PathObject
{
		public PathLocation location;
		public PathAlphaObject spriteOn;
		public PathAlphaObject spriteOff;



		public float GetDistance (Vector3 p)
		{
				return Vector3.Distance (transform.position, p);
		}

		public void SetEnabled (bool enabled)
		{
				spriteOn.renderer.enabled = enabled;
				spriteOff.renderer.enabled = !enabled;
		}
		public void DoEnableAnim(bool enabled){

				spriteOn.AlphaFromTo (enabled ? 0 : 1, !enabled ? 0 : 1, 0.5f, null);
		}
}

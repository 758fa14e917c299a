/*
 * Pairs x and y floats: MiddleLeft is (0.5, 0), MiddleCenter is (0, 0), and Custom makes any other
 * pair.
 */
namespace RalvoNo
{
	public class TilePivot 
	{
		public static readonly TilePivot MiddleLeft = new TilePivot(0.5f, 0);
		public static readonly TilePivot MiddleCenter = new TilePivot(0, 0);
		public float x;
		public float y;

		private TilePivot(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public static TilePivot Custom(float _x, float _y)
		{
			return new TilePivot(_x, _y);
		}
	}
}

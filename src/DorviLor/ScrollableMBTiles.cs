using UnityEngine;

namespace DorviLor
{
	/// <summary>
	/// Tile distance comes from the gap between the first two tiles, so at least two tiles must be
	/// assigned.
	/// </summary>
	public abstract class ScrollableMBTiles<Tile, Data> : ScrollableTiles<Tile, Data> where Tile : MonoBehaviour
	{
		protected override Vector2 CalculateTileDistance ()
		{
			Vector3 fpos = tiles[0].transform.position;
			Vector3 lpos = tiles[1].transform.position;
			
			// y is taken as first minus second, so it is positive when later tiles sit below
			// earlier ones.
			return new Vector2 (lpos.x - fpos.x, fpos.y - lpos.y);
		}
		
		protected override void TryFillTile (Tile tile, bool shouldShow, Data data)
		{
			tile.gameObject.SetActive(shouldShow);
			if (shouldShow) FillTile(tile, data);
		}
	}
}

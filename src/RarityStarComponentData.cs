/*
 * Star count, gap between stars and whether the row is centred, read by RarityStarComponent.
 */
using RalvoNo;

public class RarityStarComponentData : AbstractComponentData
{
	public float Separation;
	public int Rarity = 1;
	public bool Centred = true;
}

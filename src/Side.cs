/// <summary>
/// Which side something is on: NOTSET, PLAYER or ENEMY, from zero.
/// </summary>
public enum Side: int
{
	NOTSET,
	PLAYER,
	ENEMY
}

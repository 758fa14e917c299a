/// <summary>
/// Kinds of collectable object: good, bad, moving or charged, from zero.
/// </summary>
public enum CollectableObjectType: int{
	GOOD,
	BAD,
	MOVING,
	CHARGED
}

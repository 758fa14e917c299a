/// <summary>
/// Where an icon sits: right or up, center, or left or down.
/// </summary>
public enum IconPosition{
	RightOrUp,
	Center,
	LeftOrDown
}

/// <summary>
/// Direction in which content is laid out: horizontal or vertical.
/// </summary>
public enum ContentLayout{
	Horizontal,
	Vertical
}

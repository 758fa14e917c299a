/// <summary>
/// Sizing strategies for a group: none, size of greatest, fixed, or size of content.
/// </summary>
public enum GroupSizeStrategy
{
    None,
    SizeOfGreatest,
    FixedSize,
    SizeOfContent
}

/// <summary>
/// Empty class with no members; it carries no data.
/// </summary>
public class MessageCenterData{}

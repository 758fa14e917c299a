/// <summary>
/// Empty state type for the message center popup.
/// </summary>
public class MessageCenterState{}

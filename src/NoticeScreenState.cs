/// <summary>
/// Empty state type for the notice screen.
/// </summary>
public class NoticeScreenState{}

/// <summary>
/// Declares an empty type with no members or behavior of its own.
/// </summary>
public class EventInfoScreen {
}

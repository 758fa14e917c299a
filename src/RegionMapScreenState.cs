/// <summary>
/// Holds the game data the region map was opened with, or null.
/// </summary>
public class RegionMapScreenState
{
    public SinglePlayerGameData battleData;
}

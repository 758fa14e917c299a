/// <summary>
/// Progress state of a wave: not set, current, won, or boss stages.
/// </summary>
public enum WaveProgressState:int
{
	NOTSET,
	CURRENT,
	WON,
	BOSS1,
	BOSS2
}

/// <summary>
/// What a progress bar shows: level, energy, hard or soft cash.
/// </summary>
public enum ProgressBarMode:int
{
	LEVEL,
	ENERGY,
	HARDCASH,
	SOFTCASH
}

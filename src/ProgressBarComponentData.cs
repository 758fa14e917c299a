/*
 * Settings read by ProgressBarComponent; the defaults give a half-filled bar 300 units wide with
 * sample text.
 */
using RalvoNo;

public sealed class ProgressBarComponentData : AbstractComponentData
{
	public ProgressBarMode Mode;
	public float verticalSize = 300;
	public string InBarText = "TEST PLAYER";
	public int totalFillValue = 100;
	public int currentFillValue = 50;
	public string LevelWhenLevelMode = "1";
}

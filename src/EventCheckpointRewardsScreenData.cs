/// <summary>
/// Carries the event that EventCheckpointRewardsScreen reads from its opening parameters.
/// </summary>
public sealed class EventCheckpointRewardsScreenData
{
	public GameEvent GameEvent;
}

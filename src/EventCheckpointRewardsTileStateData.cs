/*
 * Holds one checkpoint tile's data. Update copies all three fields from another instance, so both
 * share the same GameEvent and EventCheckpoint objects.
 */
using UnityEngine;

public class EventCheckpointRewardsTileStateData
{
	public GameEvent GameEvent;
	public EventCheckpoint EventCheckpoint;
	public bool IsCheckpointDone;

	public void Update(EventCheckpointRewardsTileStateData parameters)
	{
		GameEvent = parameters.GameEvent;
		EventCheckpoint = parameters.EventCheckpoint;
		IsCheckpointDone = parameters.IsCheckpointDone;
	}
}

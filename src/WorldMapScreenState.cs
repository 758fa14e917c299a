/*
 * Screen state holding the challenge id stored by OpenChallengeFromPush.
 */
using Bean;

public class WorldMapScreenState {
	#region PUSH
	
	public string challengeFromPushId;
	public MiniChallengeMessage challenge;

	#endregion
}

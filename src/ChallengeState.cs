/// <summary>
/// State of a challenge; MiniChallengeMessage parses it from its name, ignoring case.
/// </summary>
public enum ChallengeState
{
	PENDING,
	WAITING,
	ENDED
}

/// <summary>
/// Phases of a combat sequence, with OFF as the zero value.
/// </summary>
public enum CombatSequenceState
{
	OFF,
	BEGIN_COMBAT_ROUND,
	WAITING_INPUT,
	CHECK_BOTH_HAVE_UNITS,
	OPPONENTS_TURN,
	APPLY_STATUS,
	SHOWING_ATTACK,
	UPDATE_STATUS
}

/*
 * Spreads attacks by remembering every pick and setting that opponent's threat to zero on the next
 * choice. The last target can then be drawn only when it is the sole living opponent.
 */
using UnityEngine;

public class SpreadDamageAI : OpponentAI {
	private CharacterState _lastAttacked;

	public SpreadDamageAI() : this(0) {
	}

	public SpreadDamageAI(int randomSeed) : base(randomSeed) {
	}

	private bool hasLastAttacked { get {
		return _lastAttacked != null && _lastAttacked.isAlive;
	} }

	protected override CharacterState SelectTarget(CharacterState character, BattleState battle) {
		return _lastAttacked = base.SelectTarget(character, battle);
	}

	protected override void SetExtraThreat(ref int threat, CharacterState attacker, CharacterState target) {
		threat = target == _lastAttacked ? 0 : threat;
	}
}

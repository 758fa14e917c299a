/*
 * Keeps attacking one opponent until it dies. The first weighted pick is remembered, and while it
 * lives it gets 200 extra weight in every later random draw.
 */
using UnityEngine;

public class FocusDamageAI : OpponentAI {
	private CharacterState _lastAttacked;

	public FocusDamageAI() : this(0) {
	}

	public FocusDamageAI(int randomSeed) : base(randomSeed) {
	}
	private bool hasLastAttacked { get {
		return _lastAttacked != null && _lastAttacked.isAlive;
	} }

	protected override CharacterState SelectTarget(CharacterState character, BattleState battle) {
		CharacterState target = base.SelectTarget(character, battle);

		// A new target is stored only when none is held or the held one has died.
		if (!hasLastAttacked) {
			_lastAttacked = target;
		}

		return target;
	}

	protected override void SetExtraThreat(ref int threat, CharacterState attacker, CharacterState target) {
		threat = threat + ((hasLastAttacked && target == _lastAttacked) ?  200 : 0);
	}
}

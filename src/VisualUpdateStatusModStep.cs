/*
 * Advances a character's status modifiers and syncs its visuals at once: the special bar, the idle
 * pose according to stun, and the state effects. It uses the effects manager passed in because no
 * World is given. It finishes synchronously, calling onEnded when one is given.
 */
using System;
using UnityEngine;

public class VisualUpdateStatusModStep : VisualStep {
	private StatesVisualEffectsManager _stateFXs;

	public VisualUpdateStatusModStep(BattleState battle, StatesVisualEffectsManager stateFXs, CharacterState character) : base(battle, null, character) {
		_stateFXs = stateFXs;
	}

	public override void Start(Action onEnded) {
		Debug.Log("|||||[" + _character + ": " + CombatSequenceState.UPDATE_STATUS + "]|||||");
		CardCharacterController controller = _character.controller;

		_character.UpdateStatusMod();
		controller.UpdateSpecial(_character);
		controller.DoIdleAction(_character.isStunned);
		controller.RefreshVisualStates(_stateFXs, _character.GetActiveStates(), _character.energyBarFilled);

		if (onEnded != null) {
			onEnded();
		}
	}
}

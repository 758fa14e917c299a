/*
 * Applies a character's status modifiers, shows any change in hit points and a stun effect, and
 * then queues the next step. That next step is the status update if the character is dead or
 * stunned, and its action otherwise.
 */
using System;
using UnityEngine;

public class VisualApplyStatusModStep : VisualStep {
	private VisualStepsFactory _factory;

	public VisualApplyStatusModStep(BattleState battle, World world, CharacterState character, VisualStepsFactory factory) : base(battle, world, character) {
		_factory = factory;
	}

	public override void Start(Action onEnded) {
		Debug.Log("|||||[" + _character + ": " + CombatSequenceState.APPLY_STATUS + "]|||||");
		_character.controller.UpdateHitpoints(_character);
		int hp = _character.hitPoints;

		_character.ApplyStatusMod();

		if (!_character.isAlive || _character.isStunned) {
			_factory.AddUpdateStatusModStep();
		}
		else {
			_factory.AddShowActionStep();
		}

		_character.controller.UpdateSpecial(_character);

		// For example, 120 HP before and 100 after gives -20, which refreshes the bar and shows a
		// particle.
		int hpDif = _character.hitPoints - hp;
		if (hpDif != 0) {
			_character.controller.UpdateHitpoints(_character);
			_world.ShowHPParticle(_character.controller, hpDif, 1f);
		}

		if (_character.isStunned) {
			_world.statesFXManager.CreateStartStateFX(_character.controller, "stun", true);
		}

		// Holds for one second only when there is something to see.
		if (_character.isStunned || hpDif != 0) {
			_world.timersManager.Wait(TimeSpan.FromSeconds(1), onEnded);
		}
		else {
			onEnded();
		}
	}
}

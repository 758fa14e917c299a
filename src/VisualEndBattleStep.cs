/*
 * Adds the visuals for the end of a battle. The winning side celebrates, and a lost battle turns
 * off auto battle. Choosing to resurrect idles the opponents and queues a resurrection step for
 * every user card, closed by an end step, before the base step continues.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class VisualEndBattleStep : EndBattleStep {
	private World _world;

	public VisualEndBattleStep(BattleState battle, CoreStepsFactory factory, World world, Action<Action<bool>> choiceResurrect) : base(battle, factory, choiceResurrect) {
		_world = world;
	}

	public override void Start(Action onEnded) {
		_world.hud.inputManager.ClearAttackTarget();

		// If neither side has anyone alive, no one celebrates.
		if (_battle.HasUserCardsAlive()) {
			if (_world.userCardCanCelebrate) {
				DoAllCelebrate(_battle.userCards);
			}
		}
		else if (_battle.HasOpponentCardsAlive()) {
			DoAllCelebrate(_battle.opponentCards);
			_world.hud.DisableAutoBattle();
		}

		base.Start(onEnded);
	}

	private void DoAllCelebrate(List<CharacterState> characters) {
		foreach (CharacterState cs in characters) {
			if (cs.isAlive) {
				cs.controller.DoCelebrateAction();
			}
		}
	}

	private void DoAllIdle(List<CharacterState> characters) {
		foreach (CharacterState cs in characters) {
			if (cs.isAlive) {
				cs.controller.DoIdleAction(cs.isStunned);
			}
		}
	}

	protected override void ActionSelected(bool resurrect) {
		if (resurrect) {
			DoResurrect();
		}

		// The resurrection steps are queued before the base step handles the choice.
		base.ActionSelected(resurrect);
	}

	private void DoResurrect() {
		DoAllIdle(_battle.opponentCards);

		foreach (CharacterState cs in _battle.userCards) {
			_factory.AddResurrectionStep(cs, _world.timersManager, _world.statesFXManager);
		}

		_factory.AddEndResurrectionStep();
	}
}

/*
 * Turns the player's input into battle choices on top of OpponentAI. The action read from the
 * InputManager replaces DecideAction for the length of one ChoiceAction call. A living target the
 * player picked replaces the weighted pick.
 */
using UnityEngine;

public class UserAI : OpponentAI {
	private InputManager _input;
	private Actions _actionInfo;

	public UserAI(InputManager input) : this(input, 0) { 
	}

	public UserAI(InputManager input, int randomSeed) : base(randomSeed) {
		_input = input;
	}

	public override SelectActionStep.InputInfo ChoiceAction(CharacterState character, BattleState battle) {
		if (!battle.HasOpponentCardsAlive()) {
			return null;
		}

		_actionInfo = _input.GetInputInfo(character);
		SelectActionStep.InputInfo info = base.ChoiceAction(character, battle);
		// The stored action is reset so that no stale input leaks into a later call; an action of
		// None falls back to Attack.
		_actionInfo = Actions.None;

		return info;
	}

	protected override CharacterState SelectTarget(CharacterState character, BattleState battle) {
		if (_input.currentAttackTarget != null && _input.currentAttackTarget.isAlive) {
			return _input.currentAttackTarget;
		}

		return base.SelectTarget(character, battle);
	}

	protected override Actions DecideAction(CharacterState character, BattleState battle) {
		return _actionInfo == Actions.None ? Actions.Attack : _actionInfo;
	}
}

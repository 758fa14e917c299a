/*
 * Drives a character automatically. It fires the special attack whenever the energy bar is full;
 * otherwise it defers to the base decision and targets the living opponent with the fewest hit
 * points.
 */
using IxvoDex.Commons;

public class AutoBattleAI : OpponentAI {
	public AutoBattleAI() {
	}

	protected override CharacterState SelectTarget(CharacterState character, BattleState battle) {
		return battle.GetOpponentsAlive().Min(opponent => opponent.hitPoints);
	}

	protected override Actions DecideAction(CharacterState character, BattleState battle) {
		return character.energyBarFilled ? Actions.SpecialAttack : base.DecideAction(character, battle);
	}
}

/*
 * Picks battle actions at random. ChoiceAction draws an action from a weighted list and, for
 * attacks, picks a random living opponent as the target. StartCollect reports a random score at
 * once. One unseeded System.Random serves every draw.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AIRandom : IDisposable, ICharacterInput {
	private System.Random _random;
	public AIRandom() {
		_random = new System.Random();
	}

	public SelectActionStep.InputInfo ChoiceAction(CharacterState character, BattleState battle) {
		Actions action = GetAction(character);
		return new SelectActionStep.InputInfo(action, GetTarget(action, battle, character));
	}

	public void StartCollect(BattleState battle, CharacterState target, Action ended, Action<int, string> itemPicked, int goodScore) {
		// Next excludes its upper bound, so a goodScore of 10 reports a value from 5 to 10 before
		// ended runs.
		itemPicked(_random.Next(Mathf.RoundToInt(goodScore * 0.5f), goodScore + 1), null);
		ended();
	}

	private CharacterState GetTarget(Actions action, BattleState battle, CharacterState character) {
		return action == Actions.Attack || action == Actions.SpecialAttack ? GetRandomOpponent(battle.GetOpponents(character)) : null;
	}

	private CharacterState GetRandomOpponent(List<CharacterState> opponents) {
		List<CharacterState> opp = new List<CharacterState>();
		foreach (CharacterState c in opponents) {
			if (c.isAlive) {
				opp.Add(c);
			}
		}

		if (opp.Count <= 0) {
			throw new ArgumentException("No queda ningun oponente con vida!");
		}

		return opp[_random.Next(0, opp.Count)];
	}

	/// <summary>
	/// Attack is listed four times, so it outweighs Defence four to one. With a filled energy bar
	/// the odds become 4/6 Attack, 1/6 Defence and 1/6 SpecialAttack.
	/// </summary>
	private Actions GetAction(CharacterState character) {
		List<Actions> actions = new List<Actions>();
		actions.Add(Actions.Attack);
		actions.Add(Actions.Attack);
		actions.Add(Actions.Attack);
		actions.Add(Actions.Attack);
		actions.Add(Actions.Defence);
		if (character.energyBarFilled) {
			actions.Add(Actions.SpecialAttack);
		}

		return actions[_random.Next(0, actions.Count)];
	}

	public void Dispose() {
	}
}

/*
 * Chooses actions for a computer-controlled character and is the base for the other AIs, which
 * override DecideAction, SelectTarget or SetExtraThreat. ChoiceAction asks DecideAction for an
 * action and turns Defence into Attack at full health. For attacks, it scores each living opponent
 * by threat and draws one at random, weighted by that score. Every draw comes from one seeded
 * System.Random shared with the special-attack table, so the same seed and inputs repeat the same
 * choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//aunque sea al azar, al ser un juego en red, no podemos usar el aleatorio de unity
public class OpponentAI : IDisposable, ICharacterInput {
	private System.Random _random;
	private ObjProbability<Actions> _specialActive;

	public OpponentAI() : this(0) { 
	}

	public OpponentAI(int randomSeed) {
		// A seed of zero or less is replaced by the whole seconds since startup; for example, 12.9
		// s gives a seed of 12.
		if (randomSeed <= 0) {
			randomSeed = (int)Time.realtimeSinceStartup;
		}

		_random = new System.Random(randomSeed);
		Debug.Log("oponent seed=" + randomSeed);
		_specialActive = new ObjProbability<Actions>(_random);
		_specialActive.Add(Actions.SpecialAttack, 0.8f);
		_specialActive.Add(Actions.Attack, 0.2f);
	}

	public virtual SelectActionStep.InputInfo ChoiceAction(CharacterState character, BattleState battle) {
		if (!battle.HasEnemiesAlive(character)) {
			return null;
		}

		Actions action = DecideAction(character, battle);

		if (action == Actions.Defence) {
			//si estas en 100% no usas el defender
			if (character.hpRatio >= 1f) {
				action = Actions.Attack;
			}
		}

		CharacterState target = null;
		// SpecialAttack gets a target only when the character's special move asks for one;
		// otherwise the target stays null.
		if ((action == Actions.Attack) || (action == Actions.SpecialAttack && character.ShouldSelectSpecialMoveTarget())) {
			target = SelectTarget(character, battle);
		}

		return new SelectActionStep.InputInfo(action, target);
	}

	protected virtual CharacterState SelectTarget(CharacterState character, BattleState battle) {
		ObjProbability<CharacterState> tPick = new ObjProbability<CharacterState>(_random);
		// mainTarget is the acting character itself, and the scores compare its stats with each
		// opponent's.
		CharacterState mainTarget = character;
		List<CharacterState> opponents = battle.GetOpponents(character);
		foreach (CharacterState cOpponent in opponents) {
			if (!cOpponent.isAlive) {
				continue;
			}

			// Worked example: attack 30 against defense 20 gives 50. Own defense 15 against their
			// attack 25 adds 20, and own damage 40 against their 30 HP adds 50. An HP ratio of 0.3
			// then adds 20, a full bar adds 20, a 0.6 damage share adds 50 and one kill adds 30,
			// for a weight of 240.
			int threat = (character.attack >= cOpponent.defense ? 50 : 20);
			threat += (mainTarget.defense <= cOpponent.attack ? 20 : 10);
			threat += (mainTarget.damage > cOpponent.hitPoints ? 50 : 10); //te mato
			threat += GetHPScore(cOpponent.hpRatio); //te mato
			threat += GetPowerScore(cOpponent); //se viene especial
			threat += GetAbsoluteDamageScore(cOpponent, opponents); //has hecho mas daño al equipo
			threat += cOpponent.stats.totalKills * 30; //estas rematando a los aliados
			SetExtraThreat(ref threat, mainTarget, cOpponent);

			// Weights are relative, so an opponent scoring 240 is twice as likely to be drawn as
			// one scoring 120.
			tPick.Add(cOpponent, threat);
		}


		return tPick.GetResult();
	}

	protected virtual void SetExtraThreat(ref int threat, CharacterState attacker, CharacterState target) {
	}

	private int GetDamageFromScore(CharacterState attacker, CharacterState defender) {
		float damageRatio = (float)attacker.stats.GetDamageFrom(defender) / (float)attacker.stats.totalDamageReceived;
		if (damageRatio > 0.5f) {
			return 50;
		}
		if (damageRatio > 0.25f) {
			return 20;
		}
		if (damageRatio > 0.1f) {
			return 10;
		}

		return 0;
	}

	private int GetAbsoluteDamageScore(CharacterState character, List<CharacterState> allies) {
		float totalDamageDone = 0;
		foreach (CharacterState ally in allies) {
			totalDamageDone += ally.stats.totalDamageDone;
		}

		// This is the opponent's share of its whole team's damage done, dead members included; for
		// example, 60 out of 100 gives 0.6 and scores 50.
		float damageRatio = character.stats.totalDamageDone / totalDamageDone;
		if (damageRatio > 0.5f) {
			return 50;
		}
		if (damageRatio > 0.4f) {
			return 40;
		}
		if (damageRatio > 0.25f) {
			return 20;
		}

		return 0;
	}

	private int GetHPScore(float hpRatio) {
		if (hpRatio > 0.8f) {
			return 10;
		}
		if (hpRatio > 0.5f) {
			return 20;
		}
		if (hpRatio > 0.25f) {
			return 20;
		}

		return 50;
	}

	private int GetPowerScore(CharacterState character) {
		if (character.energyBarFilled) {
			return 20;
		}

		// For example, with max 100, bar 80 and energy 25, the 20 missing is under 25, so the
		// score is 10.
		int missingEnergy = character.maxEnergy - character.energyBar;
		return missingEnergy < character.energy ? 10 : 0; //se esta cargando
	}

	protected virtual Actions DecideAction(CharacterState character, BattleState battle) {
		if (character.energyBarFilled) {
			return _specialActive.GetResult();
		}

		return Actions.Attack;
	}

	private int GetAfterDefenceHP(CharacterState character) {
		return character.hitPoints + Mathf.RoundToInt(character.userCard.HitPoints * 0.1f);
	}

	private int GetAverageDamage(List<CharacterState> characters) {
		float damage = 0;
		foreach (CharacterState c in characters) {
			if (c.isAlive) {
				damage += c.damage;
			}
		}

		return Mathf.RoundToInt(damage / characters.Count);
	}

	private int GetMaxDamage(List<CharacterState> characters) {
		int damage = 0;
		foreach (CharacterState c in characters) {
			if (c.isAlive && c.damage > damage) {
				damage = c.damage;
			}
		}

		return damage;
	}

	public void StartCollect(BattleState battle, CharacterState target, Action ended, Action<int, string> itemPicked, int goodScore) {
		itemPicked(_random.Next(Mathf.RoundToInt(goodScore * 0.5f), goodScore + 1), null);
		ended();
	}

	public void Dispose() {
		_specialActive.Dispose();
	}
}

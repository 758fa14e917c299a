/*
 * Carries out one chosen battle action for a character and records what happened in an
 * ActionResult. The action is a normal attack, a defence, a potion or a special move, and Start
 * runs it synchronously before calling the end callback. An attack works out damage from the
 * critical, element and surge ratios, lowered by the defender's defence, and then starts a
 * SpawnCollectablesStep with the result. A special move walks the card's target list and builds
 * mod data for each target. Each mod goes through ApplyMod, which applies it unless it was
 * resisted and counts damaging hit point mods in the attack statistics.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoActionStep : StepBase
{
	/// <summary>
	/// Target keys in DoSpecialAttack are compared with each special move target after it is
	/// lowercased.
	/// </summary>
	public const string TARGET_ALL_ENEMIES = "all-enemies";
	public const string TARGET_MY_DIRECT_ENEMY = "my-direct-enemy";
	public const string TARGET_MYSELF = "myself";
	public const string TARGET_ALL_ALLIES = "all-allies";
	public const string TARGET_ONE_ENEMY = "one-enemy";

	/// <summary>
	/// Damage multipliers in DoAttack: a critical hit doubles the base attack and a surge
	/// multiplies it by 1.5.
	/// </summary>
	const float CRITICAL_RATIO = 2;
	const float SURGE_RATIO = 1.5f;
	const float SCRATCH_RATIO = 0.25f;

	SelectActionStep.InputInfo _input;
	CharacterState _character;
	Location _location;

	bool isDoingTutorial
	{
		get
		{
            return ModelLocator.instance.tutorialManager.isDoingTutorial;
        }
	}

	public DoActionStep(CharacterState character, BattleState battle, CoreStepsFactory factory, SelectActionStep.InputInfo input, Location location) : base(battle, factory)
	{
		_input = input;
		_character = character;
		_location = location;
	}

	public override void Dispose()
	{
		_input = null;

		base.Dispose();
	}

	public override void Start(System.Action onEnded)
	{
		DoAction ();

        if (onEnded != null)
            onEnded();
    }

	void DoAction()
	{
		ActionResult r;
		DoAction(out r);
	}

	/// <summary>
	/// Only the branch for the chosen action fills its field of result, so the other fields stay
	/// null. Start calls this through the private overload and discards the result.
	/// </summary>
	public void DoAction(out ActionResult result)
	{
		result = new ActionResult();
		if (_character != null)
		{
			result.attacker = _character.ToString();
		}
		switch (_input.action)
		{
		case Actions.Attack:
			// The collectables step receives the attack result only after the damage has been
			// applied to the defender.
			result.attack = DoAttack(_character, _input.target);
            DoCollectablesStep(result);
			break;
		case Actions.Defence:
			// Defence mods are applied before the snapshot is taken, so the snapshot already
			// includes them.
			var mods = ModApplyData.GetDefenceMods(_character);
			ApplyMods(mods);
			result.defence = new DefenceResult (mods, _character.CreateSnapshot ());
			break;
		case Actions.UsePotion:
			// The potion mod is built for the target and the potion is logged as used before
			// ApplyMod runs. ApplyMod does not count potion damage in the statistics.
			result.potion = UsePotion(_input.potion, _input.target);
			ApplyMod(result.potion);
			break;
		case Actions.SpecialAttack:
			DoSpecialAttack(_character, _input.target, result);
			break;
		default:
			break;
		}
	}

    void DoCollectablesStep(ActionResult result)
    {
        SpawnCollectablesStep actionStep = new SpawnCollectablesStep(this._battle, result.attack, _character, this._location);
        // Started with a null callback, so nothing waits for the collectables step to end.
        actionStep.Start(null);
    }

    ModApplyData UsePotion(Potion potion, CharacterState target)
	{
		var values = ModApplyData.From(target, potion, _battle.random);
		_battle.usedPotions.Add(potion);
		return values;
	}

	AttackResult DoAttack(CharacterState attacker, CharacterState defender)
	{
		var randValue = _battle.random.NextDouble() * 100;

        // Critical hits are never rolled during the tutorial. Otherwise the hit is critical when
        // the draw, scaled by 100, is below CriticalAttackChances.
        bool wasCritical = ModelLocator.instance.tutorialManager.isDoingTutorial ? false : randValue < attacker.card.CriticalAttackChances;
		
		float criticalRatio = 1;
		if (wasCritical)
		{
			criticalRatio = CRITICAL_RATIO;
		}
		
		float elementsRatio = attacker.card.GetElementsRelationDamageRation(defender.card);

		bool wasSurge = false;
		float surgeRatio = 1;

		// A surge applies only to attackers on the "user" side whose defender IsSurge reports
		// true, and never during the tutorial.
		if (!isDoingTutorial && attacker.side == "user" && _battle.IsSurge(defender))
		{
			wasSurge = true;
			surgeRatio = SURGE_RATIO;
		}
		
		// Example: attack 100, critical 2, elements 1 and surge 1.5 give a base of 300. With
		// defence 20 the next line removes 20%, leaving 300 - 60 = 240 damage.
		float baseAttack = attacker.attack * criticalRatio * elementsRatio * surgeRatio;
		int defenderMod = Mathf.RoundToInt(baseAttack - (baseAttack * (defender.defense * 0.01f)));
		// The energy value is the defender's energy scaled by defenderMod / hpMax, and it is added
		// to the defender's energy bar below.
		int energy = Mathf.RoundToInt((defenderMod / defender.hpMax) * defender.energy);

		defender.hitPoints -= defenderMod;
		defender.energyBar += energy;
		
		AddToStats(attacker, defender, defenderMod);

		Debug.Log("|||||[baseAttack: card:" + attacker + " do " + defenderMod + " damage to:" + defender + "]|||||");
		// The damage is stored negated as hpMod, so it reads as a loss, and the hit animation flag
		// is always true for a plain attack.
		return new AttackResult(defender.ToString(), true, -defenderMod, energy, elementsRatio, wasCritical, wasSurge, null, defender.CreateSnapshot());
	}
	
	void DoSpecialAttack(CharacterState attacker, CharacterState defender, ActionResult result)
	{
		var allies = _battle.GetAllies(attacker);
		var targetsData = attacker.userCard.TargetDatas;
		var attackResults = new List<AttackResult>();
		// Only opponents that are alive when the special move starts are considered. ccTargets is
		// a shuffled copy of that list, used by one-enemy targets so that each pick lands on a
		// different random opponent.
		var oppenents = new List<CharacterState>();
		foreach (var card in _battle.GetOpponents(attacker)) {
			if (card.isAlive)
				oppenents.Add(card);
		}
		var jewelTargetsCounter = 0;
		var ccTargets = new List<CharacterState>(oppenents);
		if (ccTargets.Count > 1) 
			_battle.ShuffleList(ccTargets);
		// When the move uses the base attack, the ordinary attack runs first and any enemies it
		// killed are removed from the one-enemy pool. The oppenents list keeps them, but its loops
		// skip characters that are not alive.
		if (attacker.card.SpecialMove.UseAttackBase)
		{
			result.attack = DoAttack(attacker, defender);
			ccTargets.RemoveAll(c => !c.isAlive);
		}
		// Entries are handled in list order. Inside the switch, continue moves straight to the
		// next target entry.
		foreach (var target in targetsData) {
			switch (target.target.ToLower()) {
			case TARGET_ALL_ENEMIES:
				foreach (var opCharacter in oppenents)
				{
					if (!opCharacter.isAlive || !PassFilter(opCharacter.userCard, target))
						continue;
					var modData = ModApplyData.From(opCharacter, target, attacker, _battle.random);
					ApplyMod(modData);
					attackResults.Add(new AttackResult(opCharacter.ToString(), true, modData, opCharacter.CreateSnapshot()));
					Debug.Log("|||||[special: card:" + attacker + " mod:" + modData.affectedAttribute + " value:" + modData.affectedValue + " rounds:" + modData.rounds + " to:" + opCharacter + "]|||||");
				}
				break;
			case TARGET_MY_DIRECT_ENEMY:
				if (!defender.isAlive || !PassFilter(defender.userCard, target))
					continue;
				var opModData = ModApplyData.From(defender, target, attacker, _battle.random);
				ApplyMod(opModData);
				attackResults.Add(new AttackResult(defender.ToString(), true, opModData, defender.CreateSnapshot()));
				Debug.Log("|||||[special: card:" + attacker + " mod:" + opModData.affectedAttribute + " value:" + opModData.affectedValue + " rounds:" + opModData.rounds + " to:" + defender + "]|||||");
				break;
			case TARGET_MYSELF:
				var modDataMyself = ModApplyData.From(attacker, target, attacker, _battle.random);
				ApplyMod(modDataMyself);
				attackResults.Add(new AttackResult(attacker.ToString(), false, modDataMyself, attacker.CreateSnapshot()));
				Debug.Log("|||||[special: card:" + attacker + " mod:" + modDataMyself.affectedAttribute + " value:" + modDataMyself.affectedValue + " rounds:" + modDataMyself.rounds + " to:" + attacker + "]|||||");
				break;
			case TARGET_ALL_ALLIES:
				foreach (var aCharacter in allies)
				{
					if (!aCharacter.isAlive || !PassFilter(aCharacter.userCard, target))
						continue;
					var modDataOthers = ModApplyData.From(aCharacter, target, attacker, _battle.random);
					ApplyMod(modDataOthers);
					// The hit animation plays only on allies other than the attacker, and only
					// when the target formula is negative.
					attackResults.Add(new AttackResult(aCharacter.ToString(), aCharacter != attacker && target.formula < 0, modDataOthers, aCharacter.CreateSnapshot()));
					Debug.Log("|||||[special: card:" + attacker + " mod:" + modDataOthers.affectedAttribute + " value:" + modDataOthers.affectedValue + " rounds:" + modDataOthers.rounds + " to:" + aCharacter + "]|||||");
				}
				break;
			case TARGET_ONE_ENEMY:
				// Each one-enemy entry takes the next shuffled opponent, and once the pool is used
				// up the remaining entries are skipped. For example, with two live opponents and
				// three such entries, the third entry does nothing.
				if (jewelTargetsCounter >= ccTargets.Count)
					continue;
				var characterEscpecial = ccTargets[jewelTargetsCounter++];
				var specialOne = ModApplyData.From(characterEscpecial, target, attacker, _battle.random);
				ApplyMod(specialOne);
				attackResults.Add(new AttackResult(characterEscpecial.ToString(), true, specialOne, characterEscpecial.CreateSnapshot()));
				Debug.Log("|||||[special: card:" + attacker + " mod:" + specialOne.affectedAttribute + " value:" + specialOne.affectedValue + " rounds:" + specialOne.rounds + " to:" + characterEscpecial + "]|||||");
				break;
			default:
                Debug.LogError("undefined target " + target.target.ToLower() + " in SpecialMoveTarget ");
				break;
			}
		}
		// Using a special move empties the attacker's energy bar, whatever targets were hit.
		attacker.energyBar = 0;
		
		result.specialMove = attackResults;
	}

	void ApplyMods(List<ModApplyData> list)
	{
		foreach (var item in list) {
			ApplyMod (item);
		}
	}

	void ApplyMod(ModApplyData mod)
	{
		// A resisted mod leaves the character unchanged and is not counted in the statistics.
		if (mod.resisted)
			return;
		
		mod.character.ApplyMod(mod);
		if (_input.action != Actions.UsePotion //don't add to stats if is not potion
			&& mod.affectedAttribute.ToLower() == "hitpoints" //only hp mods count
			&& mod.affectedValue < 0 //only damage affect the stats
			&& mod.character != _character) //self damage is ignored
		{
			AddToStats(_character, mod.character, Mathf.Abs(mod.affectedValue));
		}
	}

	/// <summary>
	/// Records the damage in both characters' stats, and records a kill when the defender is no
	/// longer alive after the hit.
	/// </summary>
	void AddToStats(CharacterState attacker, CharacterState defender, int damage)
	{
		attacker.stats.AttackDone(defender, damage);
		defender.stats.AttackReceived(attacker, damage);

		if (!defender.isAlive)
		{
			attacker.stats.AddKill(defender);
		}
	}

	/// <summary>
	/// A null or empty type filter lets every card through. Otherwise the card's types must contain
	/// the filter.
	/// </summary>
	bool PassFilter(UserCard card, SpecialMoveTarget target)
	{
		return target.typeFilter == null || target.typeFilter == string.Empty || card.Card.Types.Contains(target.typeFilter);
	}
}

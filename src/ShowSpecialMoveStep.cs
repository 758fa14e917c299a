/*
 * Plays a special move as a variant of the regular attack step. It resolves the action and empties
 * the attacker's energy bar. Then, for an enemy attacker, it darkens the screen around the
 * attacker and its targets; for the user side, it shows the special-move intro. Either way it then
 * hands over to the base attack sequence. The darkening fades out when the animation ends, and any
 * status effects the move applies get their start or resisted visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShowSpecialMoveStep : ShowAttackStep {
	public ShowSpecialMoveStep(BattleState battle, World world, SelectActionStep.InputInfo input, CharacterState character, VisualStepsFactory factory, Action<CharacterState> onOpponentHitted, Location location) : base(battle, world, input, character, factory, onOpponentHitted, location) {
	}

	protected override bool shouldHideSpecialMoveAura { get { return true;  } }
	protected override TimeSpan jumpDuration { get { return TimeSpan.FromMilliseconds(_character.card.SpecialMoveAnimationSpeed); } }

	public override void Start(Action onEnded) {
		TryRunAction();
		_character.energyBar = 0;


		// The base attack sequence starts only through this callback: at once for enemies, and
		// after the intro for the user side.
		Action callback = delegate {
			base.Start(onEnded);
		};

		if (_attacker.side.side == Side.ENEMY) {
			_world.darkScreen.CharsAlphaIn(GetDarkScreenCharacters(), 0.5f, 0.6f);
			callback();
		}
		else {
		   _world.ShowSpecialMoveIntro(callback, _character.userCard);
		}
		
	}

	protected override void AnimationEnd() {
		if (_world != null) { //Cuando se acaba el juego se liberan los recursos y aunque no se muestre nada cargara este metodo y no lo hy
			_world.darkScreen.CharsAlphaOut(0.5f);
		}
		base.AnimationEnd();
	}

	/// <summary>
	/// Collects each affected controller once: the targets of every special-move hit, the regular
	/// attack target if there is one, and the attacker.
	/// </summary>
	private List<CardCharacterController> GetDarkScreenCharacters() {
		List<CardCharacterController> ccs = new List<CardCharacterController>();
		CharacterState target;
		foreach (AttackResult damage in _result.specialMove) {
			target = _battle.GetCharacter(damage.target);
			if (!ccs.Contains(target.controller)) {
				ccs.Add(target.controller);
			}
		}
		if (_result.attack != null) {
			target = _battle.GetCharacter(_result.attack.target);
			if (!ccs.Contains(target.controller)) {
				ccs.Add(target.controller);
			}
		}

		if (!ccs.Contains(_attacker)) {
			ccs.Add(_attacker);
		}

		return ccs;
	}

	protected override List<AttackType> GetPreAttackingFXs() {
		List<AttackType> fxs = _character.card.SpecialMove.AttackTypes;
		// Falls back to the card's regular attack types when the special move defines none.
		return fxs == null || fxs.Count <= 0 ? _character.card.AttackTypes : fxs;
	}

	protected override void DoEffects(bool spawnAttack) {
		foreach (AttackAnimInfo attackFX in _attackingFXs[_attacker.currentAttackIndex]) {
			RunEffect(attackFX, spawnAttack);
		}
	}

	protected override void ShowAttacked(CharacterState character, AttackInfo info) {
		base.ShowAttacked(character, info);
		character.controller.RefreshVisualStates(_world.statesFXManager, character.GetActiveStates(), character.energyBarFilled);
	}

	protected override void TrySpawnAttackEffect(AttackAnimInfo target) {
		base.TrySpawnAttackEffect(target);

		// Only the first hit shows the status start or resisted message, so it is not repeated on
		// later hits.
		if (target.state != null && isFirstHit) {
			if (!target.wasResited) {
				_world.statesFXManager.CreateStartStateFX(target.character.controller, target.state.ToLower(), true);
			}
			else {
				ShowResitedState(target.state, target.character.controller);
			}
		}
	}

	public override void Dispose() {
		_result = null;
		base.Dispose();
	}
}

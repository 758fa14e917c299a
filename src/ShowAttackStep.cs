/*
 * Plays an attacker's attack animation and turns the action's result into per-hit visuals. Start
 * registers AttackerTriggers on the bone animation and begins the attack. On the first
 * ACTION_HITTING trigger, TryRunAction resolves the action once through DoActionStep and splits
 * each target's HP and energy change across the number of attack types. Each hit then spawns
 * effects, shows damage numbers and applies that hit's share to the characters, queuing a
 * dead-check through the factory on the first hit. The step ends when the attack animation reports
 * its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShowAttackStep : VisualStep
{
	private const float EFFECTS_INTERVAL = 0.2f;
	
	private Action _onEnded;
	private Location _location;
    protected SelectActionStep.InputInfo _input;
    protected ActionResult _result;
    private List<AttackType> _preAttackingFXs;
    /// <summary>
    /// Holds, for each hit index, the animation entries for the basic attack result and for every
    /// special-move result.
    /// </summary>
    protected List<List<AttackAnimInfo>> _attackingFXs;
    /// <summary>
    /// Holds one dictionary per attack type, indexed like _preAttackingFXs, mapping each
    /// HP-affected character to its share of the change for that hit.
    /// </summary>
    private List<Dictionary<CharacterState, AttackInfo>> _attacked;
    protected CardCharacterController _attacker;
    private VisualStepsFactory _factory;
	private Action<CharacterState> _onOpponentHitted;

    public ShowAttackStep(BattleState battle, World world, SelectActionStep.InputInfo input, CharacterState character, VisualStepsFactory factory, Action<CharacterState> onOpponentHitted, Location location)
    : base(battle, world, character)
    {
        this._input = input;
        this._attacker = this._character.controller;
        this._factory = factory;
        this._onOpponentHitted = onOpponentHitted;
        this._preAttackingFXs = this.GetPreAttackingFXs();
		this._location = location;
    }

    /// <summary>
    /// Subclasses can override this. By default the special aura is removed only for attackers that
    /// can jump.
    /// </summary>
    protected virtual bool shouldHideSpecialMoveAura
    {
        get
        {
            return this._attacker.canJump;
        }
    }

    protected virtual TimeSpan jumpDuration
    {
        get
        {
            return this._attacker.jumpDuration;
        }
    }

    /// <summary>
    /// The attacker's current attack index counts hits within the animation, and index 0 marks the
    /// first hit.
    /// </summary>
    protected bool isFirstHit
    {
        get
        {
            return this._attacker.currentAttackIndex == 0;
        }
    }

    public override void Start(Action onEnded)
    {
        Debug.Log ("|||||[" + _character.ToString() + ": " + CombatSequenceState.SHOWING_ATTACK + "]|||||");

        this._onEnded = onEnded;

		_attacker.selectionDisplayer.Hide();

        // Registered before the animation starts so that triggers fired during it reach
        // AttackerTriggers; Dispose unregisters it.
        this._attacker.boneAnim.RegisterUserTriggerDelegate(this.AttackerTriggers);
        this.PlayAttackAnim(this.AnimationEnd);

		if (this.shouldHideSpecialMoveAura)
		{
            this._world.statesFXManager.StopState(this._attacker, "special");
		}
    }

	/// <summary>
	/// Passes this step's character as the attacker, so CheckDeadsStep can hold back the death
	/// while that attacker is still reported as attacking.
	/// </summary>
	private void AddCheckDead(CharacterState character)
	{
		this._factory.AddCheckDeadsStep(character, this._character);
	}
	
    protected virtual void AnimationEnd()
    {
        if (this._onEnded != null)
        {
			this._onEnded();
        }
    }

    private void PlayAttackAnim(Action onEnded)
    {
        this.PlayAttackAnim(this._preAttackingFXs, onEnded);
    }

    protected void PlayAttackAnim(List<AttackType> attack, Action onEnded)
    {
        this._attacker.DoAttackAction(attack, onEnded, this._input.target, this.jumpDuration);
    }

	/// <summary>
	/// By default there is one hit per attack type on the attacker's card. This is called from the
	/// constructor, before _location is assigned.
	/// </summary>
	protected virtual List<AttackType> GetPreAttackingFXs()
	{
		return _character.card.AttackTypes;
	}

    public override void Dispose()
    {
        this._attacker.boneAnim.UnregisterUserTriggerDelegate(this.AttackerTriggers);

        if (this._attacked != null)
        {
            this._attacked.Clear();
            this._attacked = null;
        }

        this._onEnded = null;

		base.Dispose();
    }

    protected void AttackerTriggers(SmoothMoves.UserTriggerEvent e)
    {
        // Tags are upper-cased and trimmed, so " action_hitting" matches too. Any other tag is
        // ignored.
        switch (e.tag.ToUpper().Trim())
        {
            case "ACTION_HITTING":
                this.TryRunAction();
                this.DoEffects(true);
                this.ShowAttackedAnims();
                if (this._onOpponentHitted != null)
                {
					// Only a plain Attack passes its target; a special attack reports null. The
					// callback is cleared afterwards, so it fires once per step even when several
					// hits trigger.
					this._onOpponentHitted(_input.action == Actions.Attack ? _battle.GetCharacter(this._result.attack.target) : null);
                    this._onOpponentHitted = null;
                }
                break;
            case "EFFECT_HITTING":
                this.DoEffects(false);
                break;
        }
    }

	protected void TryRunAction()
	{
        // This guard makes the action resolve only once, on the first ACTION_HITTING; later hits
        // reuse _result.
        if (this._result != null) { return; }

        DoActionStep action = new DoActionStep(this._character, this._battle, null, this._input, _location);
        action.DoAction(out this._result);

        this.InitAttackingAnimInfo();
	}

    private void InitAttackingAnimInfo()
    {
        this._attackingFXs = new List<List<AttackAnimInfo>>();
        this._attacked = new List<Dictionary<CharacterState, AttackInfo>>();

        // Every hit index receives the same results; only the damage share differs by index.
        for (int i = 0; i < this._preAttackingFXs.Count; i++)
        {
            this._attacked.Add(new Dictionary<CharacterState, AttackInfo>());
            List<AttackAnimInfo> anims = new List<AttackAnimInfo>();
            this._attackingFXs.Add(anims);
            if (this._result.attack != null)
            {
                anims.Add(this.CreateAnimInfo(this._result.attack, i));
            }

            for (int j = 0; j < (this._result.specialMove != null ? this._result.specialMove.Count : 0); j++)
            {
                anims.Add(this.CreateAnimInfo(this._result.specialMove[j], i));
            }
        }

        // Sets each damaged character back to the controller's lastHP and lastEnergy, so the
        // shares that ShowAttackedAnims adds per hit start from those values. Every slice has the
        // same keys, so slice 0 covers them all.
        foreach (KeyValuePair<CharacterState, AttackInfo> keyValue in this._attacked[0])
        {
			CharacterState character = keyValue.Key;
            character.hitPoints = character.controller.lastHP;
            character.energyBar = character.controller.lastEnergy;
        }
    }

    private AttackAnimInfo CreateAnimInfo(AttackResult result, int index)
    {
        CharacterState character = this._battle.GetCharacter(result.target);
        this.TryFillAttackInfo(character, result, index);
        return new AttackAnimInfo(character, result, this._preAttackingFXs[index]);
    }

    private void TryFillAttackInfo(CharacterState character, AttackResult result, int index)
    {
        // A result that does not change HP adds no entry, so it gives no damage number or
        // dead-check through this path.
        if (!result.isHPMod)
        {
            return;
        }

        AttackInfo info;
        // Several results on one target in the same hit, such as a basic attack plus special
        // moves, merge into one entry. The last result's attackRatio is the one kept.
        if (!this._attacked[index].TryGetValue(character, out info))
        {
            info = new AttackInfo();
            this._attacked[index][character] = info;
        }
        
        info.hpMod += this.GetModValue(result.hpMod, index);
        info.energyMod += this.GetModValue(result.energyMod, index);
		info.attackRatio = result.attackRatio;
    }

    /// <summary>
    /// Integer split with the remainder added to the last hit, so the shares sum to the total. For
    /// example, -10 over 3 hits gives -3, -3 and -4, because C# division and remainder truncate
    /// toward zero; 10 gives 3, 3 and 4.
    /// </summary>
    private int GetModValue(int totalMod, int index)
    {
        int value = totalMod / this._preAttackingFXs.Count;
        if (index == this._preAttackingFXs.Count - 1)
        {
            value += totalMod % this._preAttackingFXs.Count;
        }

        return value;
    }

    protected virtual void DoEffects(bool spawnAttack)
    {
        if (spawnAttack)
        {
            // Depends on TryRunAction having built _attackingFXs already; AttackerTriggers calls
            // it just before this.
            foreach (AttackAnimInfo anim in this._attackingFXs[this._attacker.currentAttackIndex])
            {
                this.TrySpawnAttackEffect(anim);
            }
        }
        else
        {
            // On EFFECT_HITTING, spawns the current attack type's effect on the input's target
            // without using the result.
            this._world.effectManager.SpawnAttacking(this._input.target.controller, this._character, this._preAttackingFXs[this._attacker.currentAttackIndex]);
        }
    }

    private void ShowAttackedAnims()
    {
        // Applies this hit's share to each state, then redraws that character's bars.
        foreach (KeyValuePair<CharacterState, AttackInfo> keyValue in this._attacked[this._attacker.currentAttackIndex])
        {
			CharacterState character = keyValue.Key;
            this.ShowAttacked(character, keyValue.Value);
            character.hitPoints += keyValue.Value.hpMod;
            character.energyBar += keyValue.Value.energyMod;

            if (this.isFirstHit)
            {
                this.AddCheckDead(character);
            }

            character.controller.UpdateHitpoints(character);
            character.controller.UpdateSpecial(character);
        }

        // Cleared so that a repeated trigger on the same index does not apply the share twice.
        this._attacked[this._attacker.currentAttackIndex].Clear();
    }

    protected virtual void ShowAttacked(CharacterState character, AttackInfo info)
    {
		this._world.ShowHPParticle(character.controller, info.hpMod, info.attackRatio);
    }

    /// <summary>
    /// A per-animation version of DoEffects. Its non-spawn branch aims at the anim's character
    /// instead of the input target.
    /// </summary>
    protected void RunEffect(AttackAnimInfo anim, bool spawnAttack)
    {
        if (spawnAttack)
        {
            this.TrySpawnAttackEffect(anim);
        }
        else
        {
            this._world.effectManager.SpawnAttacking(anim.character.controller, this._character, this._preAttackingFXs[this._attacker.currentAttackIndex]);
        }
    }

    protected virtual void TrySpawnAttackEffect(AttackAnimInfo anim)
    {
        CharacterState character = anim.character;
        CardCharacterController controller = character.controller;

        // A "Special" target type shakes the camera, and a critical hit below shakes it again.
        if (anim.type.Target == "Special")
        {
            this._world.cameraShaker.StartShake();
        }

        // The surge message shows only on the first hit, and it is read before TryResetSurge runs
        // for the target.
        if (this.isFirstHit && anim.wasSurge)
        {
            ShowMessage(MonoSingleton<GlobalPrefabRegistry>.Instance.SurgeMessage, controller);
        }

        this._battle.TryResetSurge(character);

        // The hit reaction, the critical message and the return to idle (stunned or not) happen
        // only when the result asks for a hit animation. The attack effect below spawns either
        // way.
        if (anim.playHitAnim)
        {
            controller.DoAttackedAction();

            if (anim.wasCritical)
            {
                ShowMessage(MonoSingleton<GlobalPrefabRegistry>.Instance.GetCriticalMessage(anim.attackRatio), controller);
                this._world.cameraShaker.StartShake();
            }

            controller.DoIdleAction(character.isStunned);
        }
        
        this._world.effectManager.SpawnAttack(character.controller, this._character, anim.type);
    }

    /// <summary>
    /// A read-only view of one AttackResult on one target, together with the attack type of its hit
    /// index.
    /// </summary>
    protected class AttackAnimInfo
    {
        private AttackResult _result;
        public CharacterState character;
		public AttackType type;

        public AttackAnimInfo(CharacterState character, AttackResult result, AttackType type)
        {
            this._result = result;
            this.type = type;
            this.character = character;
        }

        public bool playHitAnim
        {
            get { return this._result.playHitAnim; }
        }

        public bool wasCritical
        {
            get { return this._result.wasCritical; }
        }

        public bool wasSurge
        {
            get { return this._result.wasSurge; }
        }

        public bool wasResited
        {
            get { return this._result.wasResited; }
        }

        public string state
        {
            get { return this._result.state; }
        }

        public float attackRatio
        {
            get { return this._result.attackRatio; }
        }
    }

    /// <summary>
    /// The accumulated share for one character on one hit. attackRatio stays 1 until a result
    /// overwrites it.
    /// </summary>
    protected class AttackInfo
    {
        public int hpMod;
        public int energyMod;
		public float attackRatio = 1;
    }
}

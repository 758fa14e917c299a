/*
 * Data types that describe the outcome of one battle action. ActionResult holds whichever attack,
 * defence, potion or special move results applied. AttackResult records the hit point and energy
 * change for one target, along with flags and a snapshot of the target taken after the change.
 */
using System.Collections.Generic;

public class ActionResult
{
	public string attacker;
	public AttackResult attack;
	public DefenceResult defence;
	public List<AttackResult> specialMove;
	public ModApplyData potion;
}

public class DefenceResult 
{
	public CharacterStateSnapshot snapshot;
	public List<ModApplyData> mods;

	public DefenceResult(List<ModApplyData> mods, CharacterStateSnapshot snapshot)
	{
		this.mods = mods;
		this.snapshot = snapshot;
	}
}

public class AttackResult
{
	const float JEWELS_CRITICAL_RATIO = 1.1f;
	const float JEWELS_SCRATCH_RATIO = 0.33333333f;
	public string target;
	public bool playHitAnim;
	public readonly bool isSpecialMove;
	public readonly bool isHPMod;
	public readonly bool wasResited;
	public string state;
	public int hpMod;
	public int energyMod;
	public float attackRatio;
	public bool wasCritical;
	public bool wasSurge;
	public float jewelsModRatio;
	public CharacterStateSnapshot targetSnapshot;

	/// <summary>
	/// Built from a special move mod. hpMod is the mod's value only for hit point mods, energy is
	/// zero, and the special-move, HP and resisted flags overwrite the defaults set by the main
	/// constructor.
	/// </summary>
	public AttackResult(string character, bool playHitAnim, ModApplyData mod, CharacterStateSnapshot targetSnapshot) : this(character, playHitAnim, GetModApplyDataHPValue(mod), 0, mod.hpAttackRatio, false, false, mod.state, targetSnapshot)
	{
		isSpecialMove = true;
		isHPMod = mod.isHPMod;
		wasResited = mod.resisted;
	}

	static int GetModApplyDataHPValue(ModApplyData mod)
	{
		return mod.isHPMod ? mod.affectedValue : 0;
	}

	public AttackResult(string character, bool playHitAnim, int hpMod, int energyMod, float attackRatio, bool wasCritical, bool wasSurge, string state, CharacterStateSnapshot targetSnapshot)
	{
		this.target = character;
		this.playHitAnim = playHitAnim;
		this.hpMod = hpMod;
		this.isHPMod = true;
		this.energyMod = energyMod;
		this.attackRatio = attackRatio;
		this.wasCritical = wasCritical;
		this.wasSurge = wasSurge;
		this.state = state;
		this.targetSnapshot = targetSnapshot;
		// Critical hits raise the jewels ratio to 1.1, and every other hit keeps 1.
		jewelsModRatio = wasCritical ? JEWELS_CRITICAL_RATIO : 1;

		isSpecialMove = false;
		wasResited = false;
	}

	public override string ToString ()
	{
		return "[AttackResult: target=" + target + " hpMod=" + hpMod + "]";
	}
}

/*
 * Tracks one card's battle state: current hit points clamped to the card's maximum, an energy bar
 * capped at 100, a stun counter, and seven lists of stat modifiers layered over the card's base
 * values. ModApplyData factories turn a potion, a special move or the defend action into a mod
 * request. ApplyMod applies a request at once when its rounds are zero, and otherwise stores it as
 * a StatModData in the matching list. Each round ApplyStatusMod adds the summed hp mods to hit
 * points, and UpdateStatusMod ages every stored mod and the stun counter. Reset rebuilds the state
 * from the card's remaining HP; Clone, CreateSnapshot and Fill copy state with fresh StatModData
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using StatModDataList = System.Collections.Generic.List<StatModData>;
public class CharacterState : IDisposable, ISelectableItem
{
	/// <summary>
	/// Attribute keys are compared against lowercased input in ApplyModNow, ApplyModPersistent and
	/// GetAttributeValue, so they must stay lowercase to match at all.
	/// </summary>
	public const string ATT_ATTACK = "attack";
	public const string ATT_DEFENSE = "defense";
	public const string ATT_DAMAGE = "damage";
	public const string ATT_SPEED = "speed";
	public const string ATT_POWER = "power";
    public const string ATT_ENERGY = "energy";
    public const string ATT_HP = "hitpoints";
	public const string ATT_POISON = "poison";
	public const string ATT_EFFECTS = "effects";
	public const string ATT_NEGATIVE_EFFECTS = "negative-effects";
	public const string ATT_GOOD_EFFECTS = "good-effects";
    public const string ATT_POWERBAR = "powerbar";

	//minimun value for the energyBar to be full
	private const int MINIMUN_BAR = 100;
	private const int BAR_BASE_INC = 5;

	/// <summary>
	/// Supplies the base stats, the maximum HP and the remaining HP that Reset starts from; the
	/// stat getters below add mod totals on top of it.
	/// </summary>
	public readonly UserCard userCard;
	//state modification caused by battle/gameplay
	public readonly StatModDataList hpMods = new StatModDataList();
	/// <summary>
	/// Each list holds StatModData entries whose mod values are summed by GetMod into the matching
	/// stat.
	/// </summary>
	public readonly StatModDataList attackMods = new StatModDataList();
	public readonly StatModDataList defenseMods = new StatModDataList();
	public readonly StatModDataList damageMods = new StatModDataList();
	public readonly StatModDataList speedMods = new StatModDataList();
	public readonly StatModDataList powerMods = new StatModDataList();
    public readonly StatModDataList energyMods = new StatModDataList();
	/// <summary>
	/// Set by a persistent "round" mod, cleared by Reset, "effects" and "negative-effects", and
	/// lowered by UpdateStatusMod only while the character is alive.
	/// </summary>
	private int _stunnedRounds; //remaining rounds the character is stunned.

	/// <summary>
	/// Set only by the LocationEnemy constructor and by Clone; it stays null for characters built
	/// straight from a UserCard.
	/// </summary>
	public LocationEnemy locationEnemy;
	public readonly string side;
    public readonly int posIndex;
    protected int _hitPoints;
    /// <summary>
    /// Kept in 0..maxEnergy by the energyBar setter; Clone and Fill write this field directly and
    /// skip that clamp.
    /// </summary>
    private int _energyBar;
	public int lastEnergyScore;

    private ICharacterInput _input;
	private CharacterBattleStats _stats;

    public CardCharacterController controller;
	//hp not including hp mods
	private int _startingHP;
    /// <summary>
    /// Chains to the card constructor with the enemy's card first and stores the enemy afterwards.
    /// </summary>
    public CharacterState(LocationEnemy locationEnemy, ICharacterInput input, string side, int posIndex) : this(locationEnemy.EnemyCard, input, side, posIndex)
    {
        this.locationEnemy = locationEnemy;
    }
    /// <summary>
    /// Hit points are not set here, so _hitPoints stays 0, isAlive is false and isStunned is false
    /// until Reset is called.
    /// </summary>
    public CharacterState(
        UserCard card, ICharacterInput input, string side, int posIndex
    )
    {
        this.userCard = card;
        this._input = input;
        this.side = side;
        this.posIndex = posIndex;
        _stats = new CharacterBattleStats();
    }
    public Card card { get { return userCard.Card; } }
    public int attack
    {
        // Adds the summed mods and floors at zero: base attack 10 with mods -4 and -8 gives -2,
        // returned as 0.
        get { return Mathf.Max(0, userCard.Attack + GetMod(attackMods)); }
    }
	public int damage
	{
		get { return Mathf.Max(0, userCard.Damage + GetMod(damageMods)); }
	}
	public int defense
	{
		get { return Mathf.Max(0, userCard.Defense + GetMod(defenseMods)); }
	}
    public int energy
    {
        get { return Mathf.Max(0, userCard.Energy + GetMod(energyMods)); }
    }
    public int power
    {
        get { return Mathf.Max(0, userCard.Power + GetMod(powerMods)); }
    }
	public int hpMax
    {
		// The maximum comes only from the card; hpMods never raise it and only change current HP
		// through ApplyStatusMod.
		get { return userCard.HitPoints; }
	}
	public int hitPoints
    {
		get { return _hitPoints; }
        set
        {
			// Clamps to 0..hpMax, so excess healing is lost: with hpMax 100 and 95 HP, adding 10
			// stores 100.
			value = value < 0 ? 0 : value;
            value = value > hpMax ? hpMax : value;
            _hitPoints = value;
        }
	}
    public float hpRatio
    {
        // Both sides are cast to float so 30 of 120 gives 0.25 rather than integer 0.
        get { return (float)hitPoints / (float)hpMax; }
    }
	public int energyBar
	{
		get
		{
			return _energyBar;
		}
		set
		{
            // The ceiling is always MINIMUN_BAR, so 130 is stored as 100 and -5 as 0.
            int max = maxEnergy;
			_energyBar = value < 0 ? 0 : value > max ? max : value;
		}
	}
    //hard coded to 100% percent
	public int maxEnergy
	{
		get { return MINIMUN_BAR; }
	}
	public bool energyBarFilled
	{
		// Uses >= so the bar counts as full at exactly 100.
		get { return energyBar >= maxEnergy; }
	}
    public bool isAlive
    {
		get { return hitPoints > 0; }
	}
	public BoxCollider boxCollider
	{
		// Reads through controller, which must be assigned first and is null again after Dispose.
		get { return controller.boxCollider; }
	}
	public bool isStunned
	{
		get
		{
			// A dead character is never reported as stunned, even with rounds left on the counter.
			return isAlive && _stunnedRounds > 0;
		}
	}
    public bool canBeAttacked
    {
        get { return isAlive; }
    }
	public ICharacterInput input
	{
		get { return _input; }
	}
	public CharacterBattleStats stats
	{
		get { return _stats; }
	}
	public int HitPointsDamage
	{
        // HP lost since the last Reset: starting at 80 and now at 50 gives 30; healing above the
        // starting value makes it negative.
        get { return _startingHP - hitPoints; }
	}
	/**
	 * Main API using this enhace character battle behaviour.
	 */
    public void SetInput(ICharacterInput input)
	{
        this._input = input;
    }

	public void Reset(){
		// The parameterless form leaves the energy bar empty.
		Reset(false);
	}

	public void Reset(bool putEnergyBarAtMax)
    {
        damageMods.Clear();
        defenseMods.Clear();
        speedMods.Clear();
        attackMods.Clear();
		powerMods.Clear();
		energyMods.Clear();
		hpMods.Clear();
		_stunnedRounds = 0;
        // Goes through the clamping setter, and _startingHP is taken after the clamp so
        // HitPointsDamage starts at 0.
        hitPoints = userCard.RemainingHP;
		_startingHP = hitPoints;

		if (putEnergyBarAtMax)
        {
        	energyBar = maxEnergy;
		}else{
			energyBar = 0;
		}
		lastEnergyScore = 0;
	}
	//gets the status mod of the StatMod list.
	private int GetMod(StatModDataList modsList)
    {
        // Sums every entry regardless of source or remaining rounds; an empty list gives 0.
        int total = 0;
        int i = -1;
        while(++i < modsList.Count)
        {
            total += modsList[i].mod;
        }
        return total;
    }

    /**
     * General API of mod management.
     */
	public void ApplyMod(ModApplyData mad)
    {
        // Zero rounds means an instant effect with nothing stored; any other count is stored, and
        // a negative one never reaches zero in AdvanceRoundOnStatMods, so it never expires.
        if (mad.rounds == 0)
        {
            ApplyModNow(CreateStatModData(mad), mad.affectedAttribute);
        }
        else
        {
            ApplyModPersistent(mad);
        }
	}

	//applies a mod that affects immediatly
	private void ApplyModNow(StatModData mod, string attribute)
    {
        // Instant attributes are cures, cleanses and direct HP or energy-bar changes; the mod
        // value is used only by the hitpoints and powerbar cases.
        switch(attribute.ToLower())
        {
            //negative effects
			case ATT_POISON:
				// Poison is stored as negative hp mods, so this cure drops only those and keeps
				// positive hp mods.
				ClearNegative(hpMods);
				break;
			// Drops every mod of either sign from all seven lists and ends any stun.
			case ATT_EFFECTS:
				hpMods.Clear();
                attackMods.Clear();
                powerMods.Clear();
                defenseMods.Clear();
				damageMods.Clear();
                speedMods.Clear();
				energyMods.Clear();
				_stunnedRounds = 0;
				break;
			case ATT_HP:
				// Instant heal or damage through the clamping setter; 0 HP makes isAlive false.
				hitPoints += mod.mod;
				break;
			case ATT_NEGATIVE_EFFECTS:
				ClearNegative(hpMods);
				ClearNegative(attackMods);
				ClearNegative(powerMods);
				ClearNegative(defenseMods);
				ClearNegative(damageMods);
				ClearNegative(speedMods);
				ClearNegative(energyMods);
                _stunnedRounds = 0;
				break;

			//positive effects
			case ATT_GOOD_EFFECTS:
				ClearPositive(hpMods);
                ClearPositive(attackMods);
                ClearPositive(powerMods);
                ClearPositive(defenseMods);
                ClearPositive(damageMods);
                ClearPositive(speedMods);
				ClearPositive(energyMods);
				break;
			case ATT_POWERBAR:
				// Goes through the energyBar setter, so the bar stays within 0..100.
				energyBar += mod.mod;
				break;
            default:
                // An unknown attribute only logs; the state is left unchanged.
                Debug.LogError("undefined attribute "+attribute.ToLower()+" in StatModData applying mod now");
                break;
        }
	}

	public bool HasNegativeMods()
	{
		// Reads _stunnedRounds directly rather than isStunned, so a dead character with stun
		// rounds left still counts.
		return HasNegativeMod(hpMods)
		|| HasNegativeMod(attackMods)
            || HasNegativeMod(powerMods)
            || HasNegativeMod(defenseMods)
		|| HasNegativeMod(damageMods)
		|| HasNegativeMod(speedMods)
		|| HasNegativeMod(energyMods)
		|| _stunnedRounds > 0;
	}

	private bool HasNegativeMod(StatModDataList list)
	{
		foreach (var item in list)
		{
			if (item.mod < 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Walks from the end so RemoveAt does not shift entries that are not yet visited; entries with
	/// mod 0 survive both this and ClearPositive.
	/// </summary>
	protected void ClearNegative(StatModDataList list)
    { 
		int i = list.Count;
        while(--i >= 0)
        {
			if (list[i].mod < 0)
            {
				list.RemoveAt(i);
			}
		}
    }

	protected void ClearPositive(StatModDataList list)
	{
		int i = list.Count;
		while (--i >= 0)
		{
			if (list[i].mod > 0)
			{
				list.RemoveAt(i);
			}
		}
	}

    private void ApplyModPersistent(ModApplyData mad)
    {
        // Only stored mods reach here, so mad.rounds is non-zero; the key is lowercased like in
        // ApplyModNow.
        switch(mad.affectedAttribute.ToLower())
        {
            case ATT_HP:
                // HP mods pass isOneSlot false, so a potion hp mod and a special-move hp mod can
                // sit in the list together.
                AddModTo(mad, hpMods, false);
                break;
            case ATT_DAMAGE:
				AddModTo(mad, damageMods);
				break;
			case ATT_ATTACK:
				AddModTo(mad, attackMods);
				break;
            case ATT_POWER:
                AddModTo(mad, powerMods);
                break;
			case "round":
				// A "round" mod is a stun: its rounds set the length and its affectedValue is
				// ignored; 3 rounds left and a new stun of 2 stays at 3.
				_stunnedRounds = Mathf.Max(mad.rounds, _stunnedRounds);
				break;
			case ATT_DEFENSE:
				AddModTo(mad, defenseMods);
				break;
			case ATT_SPEED:
				AddModTo(mad, speedMods);
				break;
            case ATT_ENERGY:
                AddModTo(mad, energyMods);
                break;
            default:
                Debug.LogError("undefined affectedAttribute "+mad.affectedAttribute.ToLower()+" in ModApplyData from "+mad.type+" applying mod persistent");
                break;
        }
    }

	private void AddModTo(ModApplyData mad, StatModDataList statModDatas)
	{
		AddModTo(mad, statModDatas, true);
	}

	/// <summary>
	/// Each list keeps at most one NONE entry; in a one-slot list a potion or special move also
	/// removes any earlier potion and special-move entries. Example: defense holding NONE +5 and
	/// potion +3, then special move +4, ends as NONE +5 and special +4.
	/// </summary>
	private void AddModTo(ModApplyData mad, StatModDataList statModDatas, bool isOneSlot)
	{
        if (mad.type == ModApplyDataFrom.NONE)
        {
			ClearType(statModDatas, ModApplyDataFrom.NONE);
        }
        else if(isOneSlot)
		{
			ClearType(statModDatas, ModApplyDataFrom.POTION);
			ClearType(statModDatas, ModApplyDataFrom.SPECIAL_MOVE);
        }else{
			ClearType(statModDatas, mad.type);
        }
        statModDatas.Add(CreateStatModData(mad));
	}

	private StatModData CreateStatModData(ModApplyData mad)
	{
		// Copies value, rounds, source and state label; nothing else from the request is kept.
		return new StatModData
        {
            mod = mad.affectedValue,
            remainingRounds = mad.rounds,
            type = mad.type,
            state = mad.state
        };
    }

	private void ClearType(StatModDataList list, ModApplyDataFrom type)
    {
		for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].type == type)
            {
                list.RemoveAt(i);
            }
        }
    }

	/**
	 * Global mod API: affects and advances mods on every character in the battle behaviour.
	 */
	public void ApplyStatusMod()
    {
        // Adds the net hp mod once per call: mods -5 and +2 on 40 HP leave 37, clamped like any
        // other HP change.
        hitPoints += GetMod(hpMods);
    }
    public void UpdateStatusMod()
    {
        // Ages every list first and the stun counter last; a dead character's counter is not
        // lowered.
        AdvanceRoundOnStatMods(hpMods);
        AdvanceRoundOnStatMods(attackMods);
        AdvanceRoundOnStatMods(powerMods);
        AdvanceRoundOnStatMods(defenseMods);
        AdvanceRoundOnStatMods(damageMods);
        AdvanceRoundOnStatMods(speedMods);
        AdvanceRoundOnStatMods(energyMods);
		if (isStunned)
		{
			_stunnedRounds--;
		}
    }

    /// <summary>
    /// Labels come only from non-NONE mods, so the defend armor entry never appears; "stun" is
    /// added last while isStunned holds.
    /// </summary>
    public List<string> GetActiveStates()
    {
        List<string> list = new List<string>();
        FillActiveStates(hpMods, list);
        FillActiveStates(attackMods, list);
        FillActiveStates(powerMods, list);
        FillActiveStates(defenseMods, list);
        FillActiveStates(damageMods, list);
        FillActiveStates(speedMods, list);
        FillActiveStates(energyMods, list);
		if (isStunned)
		{
            list.Add("stun");
		}
        return list;
    }

    private void FillActiveStates(StatModDataList mods, List<string> list)
    {
        foreach(var mod in mods)
        {
            // Skips NONE entries, null labels and labels already listed, so two mods sharing a
            // label show once.
            if(mod.type != ModApplyDataFrom.NONE && mod.state != null && !list.Contains(mod.state))
            {
                list.Add(mod.state);
            }
        }
    }

	/**
	 * Advances on the given StatMod list.
	 * @param statmods The statmods in a StatModDataList format.
	 */
	private void AdvanceRoundOnStatMods(StatModDataList statmods)
    {
		// A mod stored with 2 rounds has 1 after the first call and is removed on the second; one
		// stored with 1 is removed on the first call.
		int i = 0;
		//since can be modified we need to substract from n to 0, where n is the count.
		for (i = statmods.Count - 1; i >= 0; i--)
		{
			StatModData msd = statmods[i];
			//decrement round counter.
			msd.remainingRounds--;
			//handle the round counter.
			if (msd.remainingRounds == 0)
			{
				statmods.Remove(msd);
			}
		};
	}

    /**
     * Inner logic specification and API.
     */

    //check if target of specialmove is requiered or not
    public bool ShouldSelectSpecialMoveTarget()
    {
        // Any target entry of "my-direct-enemy" needs a pick; otherwise the special move's
        // UseAttackBase flag decides.
        List<SpecialMoveTarget> datas = userCard.TargetDatas;
        foreach (SpecialMoveTarget targetData in datas)
        {
            if (targetData.target == "my-direct-enemy")
            {
                return true;
            }
        }
        return card.SpecialMove.UseAttackBase;
    }

    public void Show()
	{
    }
    public override string ToString()
	{
        // For side "A" at position 2 this gives "[A pos:2]".
        return "["+side+" pos:"+posIndex+"]";
    }

	public CharacterState Clone()
	{
        // Shares userCard, input, stats and controller with the source; all mod lists get
        // copied entries.
        CharacterState other = new CharacterState(this.userCard, this.input, this.side, this.posIndex);
        other.locationEnemy = this.locationEnemy;

        // hpMods entries go in through CloneModList, so each state holds its own StatModData
        // objects.
        other.hpMods.AddRange(CloneModList(this.hpMods));
        other.attackMods.AddRange(CloneModList(this.attackMods));
        other.defenseMods.AddRange(CloneModList(this.defenseMods));
        other.damageMods.AddRange(CloneModList(this.damageMods));
        other.speedMods.AddRange(CloneModList(this.speedMods));
		other.powerMods.AddRange(CloneModList(this.powerMods));
		other.energyMods.AddRange(CloneModList(this.energyMods));

		// The fields are written directly, so the HP and energy clamps are not rerun on the copy.
		other._stunnedRounds = this._stunnedRounds;
        other._hitPoints = this._hitPoints;
        other._energyBar = this._energyBar;
		other.lastEnergyScore = this.lastEnergyScore;

        // The stats object is the same instance, so calling Dispose on either state disposes it
        // for both.
        other._stats = this._stats;
        other.controller = this.controller;

        return other;
    }

    private List<StatModData> CloneModList(List<StatModData> list){
        var l = new List<StatModData>();
        foreach(var item in list){
            l.Add(item.Clone());
        }
        return l;
    }

	//The snapshot holds ONLY the modifiable properties. So it should be the same, but the programmer played safe.
    public void Fill(CharacterStateSnapshot snapshot)
    {
        // Values go straight into the fields, bypassing the setters' clamps.
        this._hitPoints = snapshot.hitPoints;
        this._energyBar = snapshot.energyBar;
        this.lastEnergyScore = snapshot.lastEnergyScore;
		attackMods.Clear();
        // Copies the snapshot's list entries, so later ageing does not change the snapshot
        // and it can be filled from again.
        attackMods.AddRange(CloneModList(snapshot.attackMods));
		defenseMods.Clear();
        defenseMods.AddRange(CloneModList(snapshot.defenseMods));
		damageMods.Clear();
        damageMods.AddRange(CloneModList(snapshot.damageMods));
		speedMods.Clear();
        speedMods.AddRange(CloneModList(snapshot.speedMods));
		powerMods.Clear();
        powerMods.AddRange(CloneModList(snapshot.powerMods));
		energyMods.Clear();
		energyMods.AddRange(CloneModList(snapshot.energyMods));
        this._stunnedRounds = snapshot.stunnedRounds;
    }

	public CharacterStateSnapshot CreateSnapshot()
	{
        // Each list is copied entry by entry, so later ageing or clearing on this state leaves the
        // snapshot unchanged.
        CharacterStateSnapshot snapshot = new CharacterStateSnapshot()
        {
            hitPoints = this._hitPoints,
            energyBar = this._energyBar,
            lastEnergyScore = this.lastEnergyScore,

            attackMods = CloneModList(attackMods),
            defenseMods = CloneModList(defenseMods),
            damageMods = CloneModList(damageMods),
            speedMods = CloneModList(speedMods),
			powerMods = CloneModList(powerMods),
            energyMods = CloneModList(energyMods),
			stunnedRounds = _stunnedRounds,
        };
        return snapshot;
	}


    public void Dispose()
    {
        // The null check makes a second Dispose call do nothing; boxCollider throws once
        // controller is null.
        if(_stats != null)
        {
            _stats.Dispose(); //try to clean memory
            _stats = null;
        }
        controller = null;
    }
}
/// <summary>
/// Plain data holder written by CreateSnapshot and read back by Fill.
/// </summary>
public class CharacterStateSnapshot
{
	public int hitPoints;
    public int energyBar;
	public int lastEnergyScore;
	public StatModDataList hpMods;
	public StatModDataList attackMods;
	public StatModDataList defenseMods;
	public StatModDataList damageMods;
	public StatModDataList speedMods;
	public StatModDataList powerMods;
	public StatModDataList energyMods;
	public int stunnedRounds;
}

/// <summary>
/// One requested change to a character; ApplyMod reads only rounds, affectedAttribute,
/// affectedValue, type and state, and does not look at resisted, so a caller that wants resistance
/// to block the mod has to check it first.
/// </summary>
public class ModApplyData
{

    public ModApplyDataFrom type;
    /// <summary> Gets the character from the target is an instance of it</summary>
    public CharacterState character;
    public string state;
    /// <summary> Gets the rounds to advance the mod</summary>
    public int rounds;
    public int affectedValue;
    public string affectedAttribute;
    public bool resisted;
    public float hpAttackRatio;
    public SpecialMoveTarget specialMove;
    public Potion potion;

	public ModApplyData() { }

    public bool isHPMod
    {
        // Case-insensitive match against the hitpoints key; a null attribute throws here.
        get { return affectedAttribute.ToLower() == CharacterState.ATT_HP; }
    }
    /// <summary>
    /// The defend action: an instant heal of 10% of the card's base HP and an armor bonus of 50% of
    /// base defense for 2 rounds. With HP 120 and defense 14, that is heal 12 and armor 7; the
    /// armor survives one UpdateStatusMod. Both are NONE-type, so the new armor replaces any
    /// earlier one.
    /// </summary>
    public static List<ModApplyData> GetDefenceMods(CharacterState character)
    {
        ModApplyData heal = new ModApplyData();
		heal.character = character;
		heal.rounds = 0;
		heal.type = ModApplyDataFrom.NONE;
        heal.specialMove = null;

        heal.state = "heal";
        heal.affectedAttribute = CharacterState.ATT_HP;
		heal.affectedValue = GetProportionalAttribute(character, CharacterState.ATT_HP, 10, true);

        ModApplyData defenseMod = new ModApplyData();
		defenseMod.character = character;
		defenseMod.rounds = 2;
		defenseMod.type = ModApplyDataFrom.NONE;
        defenseMod.specialMove = null;

        defenseMod.state = "armor";
        defenseMod.affectedAttribute = CharacterState.ATT_DEFENSE;
		defenseMod.affectedValue = GetProportionalAttribute(character, CharacterState.ATT_DEFENSE, 50, true);

        return new List<ModApplyData> { defenseMod, heal };
    }
    public static ModApplyData From(CharacterState character, Potion potion, System.Random random)
    {
        ModApplyData data = new ModApplyData();

        data.character = character;
        // The potion's duration decides between an instant and a stored effect, since ApplyMod
        // treats zero rounds as instant.
        data.rounds = potion.DurationInRounds;
        data.type = ModApplyDataFrom.POTION;
        data.specialMove = null;

        data.state = potion.State;
        data.potion = potion;
        data.affectedAttribute = potion.AffectedAttribute;
        data.resisted = TryResist(character, data.state, random);
        // The potion value is a percentage of the base attribute: 20 on base attack 45 gives 9.
        // With strict false, instant keys such as poison give 0 without logging.
        data.affectedValue = GetProportionalAttribute(character,
                                                      potion.AffectedAttribute,
                                                            potion.AffectedValue, false);
        return data;
    }
    public static ModApplyData From(CharacterState character, SpecialMoveTarget target,
									CharacterState invoker, System.Random random)
    {
        ModApplyData data = new ModApplyData();

        data.character = character;
        data.type = ModApplyDataFrom.SPECIAL_MOVE;
        // Self-targeted moves get one extra round; see GetRounds.
        data.rounds = GetRounds(character, invoker, target);
        data.specialMove = target;

		data.state = target.state;
		data.affectedAttribute = target.affectedTarget;
        data.resisted = TryResist(character, data.state, random);

        // The percentage is taken of the attribute named by targetAttributeMultiplier, which can
        // differ from the affected one; otherwise formula is used as a flat amount.
        if (target.isPercentage) {
            data.affectedValue = GetProportionalAttribute(character, target.targetAttributeMultiplier, target.formula, true);
        } else {
            data.affectedValue = target.formula;
		}

        if(data.isHPMod)
        {
            // Only damage is scaled by the elemental relation of the invoker's card to the
            // target's: -20 with ratio 1.5 becomes -30. Healing keeps ratio 1.
            if(data.affectedValue < 0)
            {
                data.hpAttackRatio = invoker.card.GetElementsRelationDamageRation(character.card);
				data.affectedValue = Mathf.RoundToInt(data.affectedValue * data.hpAttackRatio);
            }
            else
            {
                data.hpAttackRatio = 1f;
            }
        }

		return data;
    }

    static bool TryResist(CharacterState target, string state, System.Random random)
    {
        if (state != null)
        {
            state = state.ToLower();
            foreach(var resist in target.card.Resistence)
            {
                if(resist.Key.ToLower() == state)
                {
                    // A resistance of 1 or more always resists; below that it is a chance, so 0.25
                    // resists when NextDouble falls under 0.25. The first key that matches
                    // case-insensitively decides, and a null state is never resisted.
                    return (resist.Value >= 1f || random.NextDouble()  < resist.Value);
                }
            }
        }
        return false;
    }

    static int GetRounds(CharacterState target, CharacterState invoker, SpecialMoveTarget special)
    {
        // Si el ataque es sobre el propio personaje, nos asseguramos que el mod
        // dura un turno menos porque el mismo for se va a ejecutar antes
        if (special.durationInRounds > 0 && target == invoker)
        {
            // A 2-round move on the invoker itself is stored with 3; on another character it stays
            // at 2.
            return special.durationInRounds + 1;
        }
        return special.durationInRounds;
    }


    private static int GetAttributeValue(CharacterState c, string attribute, bool strict)
    {
        // In strict mode a null attribute throws; this is how a percentage special move with no
        // multiplier attribute is rejected.
        if (attribute == null && strict)
        {
            throw new ArgumentException("No se setteo un targetAttributeMultiplier para un specialMove!");
        }

		var ub = c.userCard;

        // Returns the card's base values, so current mods never affect proportional amounts.
        switch (attribute.ToLower())
        {
            //return rounded values
            case CharacterState.ATT_ATTACK:
                return ub.Attack;
            case CharacterState.ATT_DEFENSE:
                return ub.Defense;
            case CharacterState.ATT_DAMAGE:
                return ub.Damage;
            case CharacterState.ATT_POWER:
                return ub.Power;
            case CharacterState.ATT_ENERGY:
                return ub.Energy;
            case CharacterState.ATT_HP:
                return ub.HitPoints;
        }

		// An unknown attribute gives 0 and is logged only in strict mode.
		if (strict)
		{
			Debug.LogError("Attribute " + attribute.ToLower() + " not implemented");
		}

		return 0;
    }
    private static int GetProportionalAttribute(CharacterState character, string attributeName, int percentage, bool strict)
    {
        float attributeValue = GetAttributeValue(character, attributeName, strict);
        // The whole-number percentage becomes a fraction, and the product is rounded: 10% of 125
        // HP is 12.5, which Mathf.RoundToInt turns into 12.
        float attributeMultiplier = percentage / 100.0f;

        return Mathf.RoundToInt(attributeValue * attributeMultiplier);
    }
}
/// <summary>
/// One stored modifier; it defaults to source NONE with an empty label, and Clone copies all four
/// fields into a new object.
/// </summary>
public class StatModData
{
    /// <summary>
    /// Lowered by AdvanceRoundOnStatMods; the entry is removed only when this reaches exactly 0.
    /// </summary>
    public int remainingRounds;
    public int mod;
    public ModApplyDataFrom type = ModApplyDataFrom.NONE;
    public string state = string.Empty;
    public StatModData(){}
    public StatModData Clone()
    {
        return new StatModData()
        {
            remainingRounds = this.remainingRounds,
            mod = this.mod,
            state = this.state,
			type = this.type
        };
    }
}

/*
 * Accumulates one character's battle record: total damage done and received, per-character damage
 * in each direction, and the distinct characters it killed. Callers record events through
 * AttackDone, AttackReceived and AddKill, read totals and per-attacker shares, and reset with
 * Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterBattleStats : IDisposable
{
    private int _totalDamageReceived = 0;
    private int _totalDamageDone = 0;
    /// <summary>
    /// Keyed by the other character, with one running sum per character.
    /// </summary>
    private Dictionary<CharacterState, int> _damageReceived = new Dictionary<CharacterState, int>();
    private Dictionary<CharacterState, int> _damageDone = new Dictionary<CharacterState, int>();
    private List<CharacterState> _kills = new List<CharacterState>();

    public int totalDamageReceived { get { return _totalDamageReceived; } }
    public int totalDamageDone { get { return _totalDamageDone; } }
    public int totalKills { get { return _kills.Count; } }

    public void AttackDone(CharacterState attacked, int damage)
    {
        _totalDamageDone += damage;
        // The first hit on a target sets its entry; later hits add to it.
        if (! _damageDone.ContainsKey(attacked))
        {
            _damageDone[attacked] = damage;
        }
        else
        {
            _damageDone[attacked] += damage;
        }
    }

    public void AttackReceived(CharacterState attacker, int damage)
    {
        _totalDamageReceived += damage;
        if (!_damageReceived.ContainsKey(attacker) )
        {
            _damageReceived[attacker] = damage;
        }
        else
        {
            _damageReceived[attacker] += damage;
        }
    }

    public void AddKill(CharacterState character)
    {
        // A character counts once however often it is reported, so totalKills counts distinct
        // victims.
        if(!_kills.Contains(character)) _kills.Add(character);
    }

    public int GetDamageFrom(CharacterState attacker)
    {
        int damage = 0;
        // TryGetValue leaves damage at 0 when this attacker never hit.
        _damageReceived.TryGetValue(attacker, out damage);
        return damage;
    }

    public float GetDamageRatioFrom(CharacterState attacker)
    {
        // Share of all damage received that came from this attacker: 30 of 120 gives 0.25.
        return (float)GetDamageFrom(attacker) / (float)_totalDamageReceived;
    }

    /// <summary>
    /// Resets the record while keeping the collections for reuse.
    /// </summary>
    public void Clear()
    {
        _totalDamageDone = 0;
        _totalDamageReceived = 0;
        _kills.Clear();
        _damageReceived.Clear();
        _damageDone.Clear();
    }

    public void Dispose()
    {
        if (_kills != null) _kills.Clear();
        if (_damageReceived != null) _damageReceived.Clear();
        if (_damageDone != null) _damageDone.Clear();
        // Unlike Clear, this drops the collections themselves, so only Clear leaves the object
        // usable.
        _kills = null;
        _damageReceived = null;
        _damageDone = null;
    }
}

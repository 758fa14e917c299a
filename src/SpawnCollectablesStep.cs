/*
 * Runs the collectables phase after an attack. The character's input collects from the attack
 * target; each picked item adds its value to a power score, and each non-null id is added to a
 * list. When collection ends, the total becomes the character's lastEnergyScore. The energy passed
 * in is the character's own energy, except in the "tut0" tutorial location.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnCollectablesStep : StepBase
{
    private CharacterState _character;
    
    private AttackResult _attack;
    
    private Action _onEnded;
    
    private int _powerScore;
    
    private List<string> _collected;

    private Location _location;

    public SpawnCollectablesStep(BattleState battle, AttackResult attack, CharacterState character, Location location)
        : base(battle, null)
    {
        _attack = attack;
        _character = character;
        _collected = new List<string>();
        _location = location;
    }

    public override void Start(Action onEnded)
    {
        int endingPower = _character.energy;

        _onEnded = onEnded;

        // Reset so that a restarted step counts from zero.
        _powerScore = 0;

        if (ModelLocator.instance.tutorialManager.isDoingTutorial && _location.Id == "tut0")
        {
            // Wave 0 passes 0. Wave 1 at roundIndex 0 passes twice maxEnergy for the "user" side
            // and 0 otherwise; for example, maxEnergy 50 gives 100. Any other case keeps the real
            // energy.
            switch (_battle.waveIndex)
            {
                case 0:
                    endingPower = 0;
                    break;
                case 1:
                    if (_battle.roundIndex == 0)
                    {
                        endingPower = _character.maxEnergy * (_character.side == "user" ? 2 : 0);
                    }
                    break;
            }
        }
        _character.input.StartCollect(_battle, _battle.GetCharacter(_attack.target), this.CollectEnded, this.ItemPicked, endingPower);
    }

    private void ItemPicked(int value, string id)
    {
        _powerScore += value;
        if (id != null) 
        {
            _collected.Add(id);
        }
    }

    private void CollectEnded()
    {
        _character.lastEnergyScore = _powerScore;
        if (_onEnded != null)
        {
            this._onEnded();
        }
    }

    public override void Dispose()
    {
        _onEnded = null;
        base.Dispose();
    }
}

/*
 * Runs the opponents' turn. Each living opponent gets a random roll, opponents are ordered from
 * highest roll to lowest, and GameplayManager is told how many will act. PrepareActions then takes
 * opponents from the front of that order, asks each one's input for an action and passes it to
 * ShowAttack, with a delay that grows by 0.25 s per opponent. A special attack by an unstunned
 * opponent halts the loop, and PrepareActions itself is handed to ShowAttack as the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameplayOpponentInputStep : StepBase
{
    static readonly TimeSpan TURNS_DELAY = TimeSpan.FromSeconds(.25d);
    class Info
    {
        public int roll;
        public CharacterState character;

        public Info(CharacterState character, int roll)
        {
            this.character = character;
            this.roll = roll;
        }
    }
    
    private GameplayManager _gameplay;
    private List<CharacterState> _attackOrder;

    public GameplayOpponentInputStep(GameplayManager gameplay) : base(gameplay.battle, null)
    {
        this._gameplay = gameplay;
    }

    public override void Start(Action onEnded)
    {
        Debug.Log("|||||[" + CombatSequenceState.OPPONENTS_TURN + "]|||||");
        List<CharacterState> userCards = _battle.opponentCards;
        List<Info> rolls = new List<Info>();
        foreach (CharacterState character in userCards)
        {
            if (character.isAlive)
            {
                // DoRoll(100) asks the random source for a value between the bounds 70 and 101.
                rolls.Add(new Info(character, DoRoll(100)));
            }
        }

        // Exchange sort into descending roll order. For example, rolls of 80, 95 and 72 become 95,
        // 80, 72.
        for (int i = 0; i < rolls.Count; i++)
        {
            for (int j = i + 1; j < rolls.Count; j++)
            {
                if (rolls[j].roll > rolls[i].roll)
                {
                    Info aux = rolls[i];
                    rolls[i] = rolls[j];
                    rolls[j] = aux;
                }
            }
        }

        _attackOrder = new List<CharacterState>();
        foreach (Info info in rolls)
        {
            _attackOrder.Add(info.character);
        }
        
        // The round starts with the full count before PrepareActions begins draining _attackOrder.
        _gameplay.StartOpponentRound(_attackOrder.Count, onEnded);
        PrepareActions();
    }

    private void PrepareActions()
    {
        // The delay resets to 0.25 s on every call, so after a halt the next opponent starts again
        // from the base delay.
        TimeSpan delay = TURNS_DELAY;
        while (_attackOrder.Count > 0)
        {
            CharacterState character = _attackOrder[0];
            _attackOrder.RemoveAt(0);
            SelectActionStep.InputInfo input = character.input.ChoiceAction(character, _gameplay.battle);
            _gameplay.ShowAttack(character, input, PrepareActions, delay);

            // Returning here leaves later opponents in _attackOrder. A null input or a stunned
            // attacker keeps the loop going. Without a halt the delays run 0.25 s, 0.5 s, 0.75 s,
            // and so on.
            if (input != null
                && input.action == Actions.SpecialAttack
                && !character.isStunned)
            {
                return;
            }
            delay += TURNS_DELAY;
        }
    }
}

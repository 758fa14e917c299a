/*
 * Starts the user's input round, sized to the number of living user cards, and finishes when
 * GameplayManager calls OnTurnsCompleted.
 */
using System;
using UnityEngine;

public class GameplayUserInputStep : GameplayStep
{
    private Action _onEnded;

    public GameplayUserInputStep(GameplayManager gameplay) : base(gameplay)
    {}

    public override void Start(Action onEnded)
    {
        Debug.Log("|||||[" + CombatSequenceState.WAITING_INPUT + "]|||||");

        // Stored first because the round reaches it only through OnTurnsCompleted.
        _onEnded = onEnded;

        int count = 0;
        foreach (CharacterState character in _gameplay.battle.userCards)
        {
            if (character.isAlive)
            {
                count++;
            }
        }

        _gameplay.StartUserInputRound(count, OnTurnsCompleted);
    }

    private void OnTurnsCompleted()
    {
        _onEnded();
    }
}

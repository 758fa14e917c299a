/*
 * Shows a defence action. It copies the snapshot into the character, hides the selection display,
 * redraws HP, shows the heal amount as an HP particle and starts the defence state effect, then
 * ends after one second.
 */
using System;
using UnityEngine;

public class ShowDefenceStep : VisualStep
{
    private ModApplyData _heal;
    private ModApplyData _defence;
    private CharacterStateSnapshot _snapshot;

    public ShowDefenceStep(BattleState battle, World world, DefenceResult defence, CharacterState character)
        : base(battle, world, character)
    {
        // Expects at least two mods: index 0 is used as the defence and index 1 as the heal.
        this._defence = defence.mods[0];
        this._heal = defence.mods[1];
        this._snapshot = defence.snapshot;
    }

	public override void Start(Action onEnded)
    {
        this._character.Fill(this._snapshot);
        CardCharacterController controller = this._character.controller;
        controller.selectionDisplayer.Hide();
		controller.UpdateHitpoints(this._character);
        this._world.ShowHPParticle(controller, this._heal.affectedValue, 1);
        this._world.statesFXManager.CreateStartStateFX(controller, this._defence.state, false);
        this._world.timersManager.Wait(System.TimeSpan.FromSeconds(1.0), onEnded);
    }
}

/*
 * Shows a potion's result on its target. A resisted potion shows its state through
 * ShowResitedState; otherwise the bars, a state effect and the visual states are refreshed. The
 * step waits 0.2 s after a resist and 2.5 s otherwise before ending, and with a null onEnded it
 * schedules nothing.
 */
using System;
using Commons;
using UnityEngine;

public class ShowPotionStep : VisualStep
{
    private ModApplyData _potion;

    public ShowPotionStep(BattleState battle, World world, ModApplyData potion) : base(battle, world, null)
    {
        this._potion = potion;
    }

    public override void Start(Action onEnded)
    {
        if (this._potion.resisted)
        {
            this.ShowResitedState(this._potion.state, this._potion.character.controller);
        }
        else
        {
            this.ShowPotionEffect();
        }

        if (onEnded != null)
        {
            this._world.timersManager.Wait(TimeSpan.FromSeconds(this._potion.resisted ? 0.2d : 2.5), onEnded);
        }
    }

    private void ShowPotionEffect()
    {
        CardCharacterController controller = this._potion.character.controller;
        controller.UpdateHitpoints(this._potion.character);
        controller.UpdateSpecial(this._potion.character);
        // Potions lasting more than zero rounds start a persistent state effect; zero or fewer
        // rounds give a one-shot effect.
        if (this._potion.rounds > 0)
        {
            this._world.statesFXManager.CreateStartStateFX(controller, this._potion.state, true);
        }
        else
        {
            this._world.statesFXManager.CreateStateOneShot(controller, this._potion.state, false);
        }

        controller.DoIdleAction(this._potion.character.isStunned);
        controller.RefreshVisualStates(this._world.statesFXManager, this._potion.character.GetActiveStates(), this._potion.character.energyBarFilled);
    }
}

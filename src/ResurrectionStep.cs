/*
 * Brings a character back on screen. It plays the controller's resurrection, redraws the hit point
 * and special bars and the visual state effects from the current state, then fires a one-shot
 * "resurrection" effect. The step ends only after a 200 ms wait through TimersManager.
 */
using System;
using Commons;
using UnityEngine;

public class ResurrectionStep : IDisposable, IStep
{
	private StatesVisualEffectsManager _statesFXManager;
    private CharacterState _character;
	private TimersManager _timersManager;

    public ResurrectionStep(CharacterState character, StatesVisualEffectsManager statesFXManager, TimersManager timersManager)
    {
        this._character = character;
        this._statesFXManager = statesFXManager;
        this._timersManager = timersManager;
    }

    public void Start(Action onEnded)
	{
        Debug.Log("RESURRECTING: "+_character.ToString());

		CardCharacterController controller = _character.controller;
		// The bars and states are redrawn after Resurrection, so they show the values the state
		// holds at this point.
		controller.Resurrection();

        controller.UpdateHitpoints(_character);
        controller.UpdateSpecial(_character);
        controller.RefreshVisualStates(_statesFXManager, _character.GetActiveStates(), _character.energyBarFilled);

        _statesFXManager.CreateStateOneShot(controller, "resurrection", false);

        _timersManager.Wait(TimeSpan.FromMilliseconds(200d), onEnded);
	}

    public void Dispose()
    {
    	_statesFXManager = null;
        _timersManager = null;
        _character = null;
    }
}

/*
 * Tears down one character: it resets the state, redraws the visual states from that reset state,
 * then disposes the controller and the state before ending.
 */
using System;
using UnityEngine;

public class DestroyCharacterStep : IDisposable, IStep
{
    private StatesVisualEffectsManager _stateFXs;
    private CharacterState _character;

    public DestroyCharacterStep(CharacterState character, StatesVisualEffectsManager stateFXs)
	{
        this._character = character;
        this._stateFXs = stateFXs;
	}

    public void Start(Action onEnded)
    {
        _character.Reset();
        // Must run before the controller is disposed, because it works through that controller.
        _character.controller.RefreshVisualStates(_stateFXs, _character.GetActiveStates(), _character.energyBarFilled);
        _character.controller.Dispose();
        _character.Dispose();
        onEnded();
    }

    public void Dispose()
    {
    	_character = null;
    }
}

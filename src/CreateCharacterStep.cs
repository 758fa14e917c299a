/*
 * Creates one character on a side at a position index when the step starts, passing the card,
 * state, timers, shadow layer and a death type. Enemies take the location's battle-end type;
 * player characters, and enemies with no location, get an ordinary death.
 */
using System;
using Commons;
using UnityEngine;

public class CreateCharacterStep : IDisposable, IStep
{
    private SideData _side;
    private UserCard _card;
    private CharacterState _state;
    private int _posIndex;
    private TimersManager _timersManager;
    private Location _location;
    GameObject _shadowLayer;

    public CreateCharacterStep(SideData side, UserCard card, int posIndex, CharacterState state, TimersManager timersManager, Location location, GameObject shadowLayer)
	{
        this._side = side;
        this._card = card;
        this._state = state;
        this._posIndex = posIndex;
        this._timersManager = timersManager;
        this._location = location;
        this._shadowLayer = shadowLayer;

        if (state == null)
        {
            return;
        }
	}

    public void Start(Action onEnded)
    {
        _side.CreateCharacter(_card, _posIndex, _state, _timersManager, GetDeathType(), _shadowLayer);
        onEnded();
    }

    /// <summary>
    /// For example, an enemy in a location whose BattleEnd is STUN gets STUN, while a PLAYER-side
    /// character gets DEATH whatever the location says.
    /// </summary>
    private BattleEndType GetDeathType()
    {
        if (_side.side == Side.ENEMY && _location != null) { return _location.BattleEnd; }
        return BattleEndType.DEATH;
    }

    public void Dispose()
    {
        _side = null;
        _card = null;
        _state = null;
        _timersManager = null;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * A CharacterTurn is a worker in a battle, it runs visual steps and actions on a character.
 * 
 * The process is:
 * 1) start and construction of the character information
 * 2) start and creation of the sequencer and visuals
 * 3) end of the sequencer, so the turn has ended.
 */
public class CharacterTurn : IDisposable
{
    //Sequencer responsible to manage a generic container of IStep
    private StepSequencer _sequencer;
    //the current character responsible of this turn
    private CharacterState _character;
    //external logic manager
    private GameplayManager _gameplay;
    private BattleState _battle;
    private Commons.TimersManager _timersManager;//common manager
    private World _world;
    private SinglePlayerGameData singlePlayerGameData;
    private Location _location;
    //The action to select step and the data from this step
    private SelectActionStep.InputInfo _input;
    //self dispose for memory management
    private System.Action<CharacterTurn> _clearReference;
    //a counter of start, once all notified the turn starts.
    public int startCounter;
    //evets
    public readonly List<System.Action> onEnded = new List<System.Action>();
    public System.Action onCharacterHitted;
    //internal flags
    private bool _characterHitted;
    //other
    public TimeSpan startDelay = TimeSpan.Zero;
    /// <summary>
    /// Turns released when this fighter's hit lands, so dependent turns start mid animation, not
    /// after it.
    /// </summary>
    public readonly List<CharacterTurn> attackDependent = new List<CharacterTurn>();

    public CharacterTurn(CharacterState character, SelectActionStep.InputInfo input,
                         GameplayManager gameplay, BattleState battle,
                         Commons.TimersManager timersManager, World world, SinglePlayerGameData _singlePlayerGameData, Location location,
                         System.Action<CharacterTurn> clearReference)
    {
        this._character = character;
        this._input = input;
        this._battle = battle;
        this._gameplay = gameplay;
        this._timersManager = timersManager;
        this._world = world;
        this.singlePlayerGameData = _singlePlayerGameData;
        this._location = location;
        this._clearReference = clearReference;
    }

    /**
     * Gets the current character for this round.
     * @returns character Character in this turn, since they change each other.
     */
    public CharacterState character { get { return _character; } }
    public bool isAttack
    {
        get { return _input != null && _input.action == Actions.Attack; }
    }
    public bool isSpecialMove
    {
        get { return _input != null && _input.action == Actions.SpecialAttack; }
    }
    public bool characterHitted
    {
        get { return _characterHitted; }
    }
    public bool IsAttackingTo(CharacterState character)
    {
        // True only until the hit lands, so a fighter is no longer counted as being attacked after
        // impact.
        return isAttack && _input.target == character && !characterHitted;
    }
    public void Start()
    {
        if (--startCounter > 0)
        {
            return;
        }
        //wait until delay is resolved
        if (startDelay > TimeSpan.Zero)
        {
            _timersManager.Wait(startDelay, StartSequence);
        }else
        {
            StartSequence();
        }
    }

    private void StartSequence()
    {
        ModelLocator.instance.tutorialManager.ListenEvent("startCharacterAttack");
        // The sequencer calls TurnEnded when its last step finishes; the 100 ms span is passed as
        // a timing setting.
        _sequencer = new StepSequencer(TurnEnded, true, _timersManager, TimeSpan.FromMilliseconds(100f));
        VisualStepsFactory visuals = new VisualStepsFactory(_battle, _sequencer, _gameplay, _world, singlePlayerGameData, _location,
                             _character, _input, TryStartAttackDependent);
        visuals.StartTurn();
    }

    /**
     * Called when the Sequencer has ended.
     */
    private void TurnEnded()
    {
        ModelLocator.instance.tutorialManager.ListenEvent("endCharacterAttack");
        if (_clearReference != null)
        {
            // Released from the owner before the onEnded callbacks run, so they can start new
            // turns without finding this one still registered.
            _clearReference(this);
        }
        foreach(var action in onEnded)
        {
            if(action != null)
            {
                action();
            }
        }
    }

    private void TryStartAttackDependent()
    {
        foreach(var attackTurn in attackDependent)
        {
            attackTurn.Start();
        }
        // Flag set after dependent turns have started, so IsAttackingTo stays true while they
        // begin.
        _characterHitted = true;
        if(onCharacterHitted != null)
        {
            onCharacterHitted();
        }
    }

    /**
     * Make a memory clearance.
     */
    public void Dispose()
    {
        if(_sequencer != null)
        {
            _sequencer.Dispose();
            _sequencer = null;
        }
        if (onEnded != null)
        {
            onEnded.Clear();
        }
        if(attackDependent != null)
        {
            attackDependent.Clear();
        }
        _character = null;
        _battle = null;
        _timersManager = null;
        _world = null;
        _location = null;
    }
}

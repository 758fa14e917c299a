/*
 * Builds the visual step sequence for one character's turn with one chosen input. StartTurn queues
 * a status-mod step and a death check for that character, then starts the sequencer.
 * AddShowActionStep later adds the attack or special-move presentation followed by a status
 * update. Show steps receive this factory so they can queue death checks, and they get
 * OpponentHitted as their hit callback. OpponentHitted may spawn collectables and then forwards to
 * the optional onOpponentHitted given at construction.
 */
using System;
using Commons;
using UnityEngine;

public class VisualStepsFactory : IDisposable
{
	private World _world;
    private BattleState _battle;
	private SinglePlayerGameData singlePlayerGameData;
	private StepSequencer _sequencer;
	private Location _location;
	private GameplayManager _gameplay;
	private CharacterState _character;
    private SelectActionStep.InputInfo _inputInfo;
    private Action _onOpponentHitted;
    
    public VisualStepsFactory(BattleState battle, StepSequencer sequencer, GameplayManager gameplay, World world, SinglePlayerGameData _singlePlayerGameData, Location location, CharacterState character, SelectActionStep.InputInfo input, Action onOpponentHitted)
    {
    	this._world = world;
        this._sequencer = sequencer;
        this._battle = battle;
        this._location = location;
        this._character = character;
        this._inputInfo = input;
        this._gameplay = gameplay;
        this.singlePlayerGameData = _singlePlayerGameData;
        this._onOpponentHitted = onOpponentHitted;
    }

    public void Dispose()
    {
        _world = null;
        _sequencer = null;
        _battle = null;
        _location = null;
        _character = null;
        _inputInfo = null;
    }

    public void StartTurn()
    {
        AddApplyStatusModStep();
        _sequencer.Star();
    }

    private void AddApplyStatusModStep()
    {
        _sequencer.AddStep(new VisualApplyStatusModStep(_battle, _world, _character, this));
        // The death check comes right after the status-mod step and is passed no attacker.
        AddCheckDeadsStep(_character, null);
    }

    public void AddShowActionStep()
    {
        // A null input skips the show step but still queues the status update.
        if (_inputInfo != null)
        {
            SelectShowActionSteps();
        }
        
        AddUpdateStatusStep();
    }

	private void SelectShowActionSteps()
	{
		switch (_inputInfo.action) {
			case Actions.Attack: AddShowAttackStep();			break;
            case Actions.SpecialAttack: AddShowSpecialMoveStep(); break;
            // Any action other than Attack or SpecialAttack throws NotImplementedException, so no
            // status update is queued for it.
            default: throw new NotImplementedException("La accion \"" + _inputInfo.action + "\" no esta implementada!");
		}
	}

    private void AddShowAttackStep()
    {
        _sequencer.AddStep(new ShowAttackStep(_battle, _world, _inputInfo, _character, this, this.OpponentHitted, _location));
    }

    private void AddShowSpecialMoveStep()
    {
        _sequencer.AddStep(new ShowSpecialMoveStep(_battle, _world, _inputInfo, _character, this, this.OpponentHitted, _location));
    }

    private void OpponentHitted(CharacterState simpleAttackTarget)
    {
        // Collectables spawn only for the "user" side on a plain attack, placed at the target and
        // carrying the attacker's current energy.
        if (_character.side == "user" && simpleAttackTarget != null)
        {
            _world.collectables.Spawn(character: _character
                , target: simpleAttackTarget.controller
                , energy: _character.energy);
        }

        TryCallOnOpponentHittedCallback();
    }

    private void AddUpdateStatusStep()
    {
        _sequencer.AddStep(new VisualUpdateStatusModStep(_battle, _world.statesFXManager, _character));
    }

    /// <summary>
    /// Unlike AddShowActionStep, this also fires the external callback right away.
    /// </summary>
    public void AddUpdateStatusModStep()
    {
        AddUpdateStatusStep();
        TryCallOnOpponentHittedCallback();
    }

    /// <summary>
    /// Public so that show steps can queue a check for each damaged character, with the acting
    /// character as the attacker.
    /// </summary>
    public void AddCheckDeadsStep(CharacterState character, CharacterState attacker)
    {
        _sequencer.AddStep(new CheckDeadsStep(_battle, _world, _location, singlePlayerGameData, character, attacker, _gameplay));
    }

    private void TryCallOnOpponentHittedCallback()
    {
        if (_onOpponentHitted != null)
        {
            _onOpponentHitted();
        }
    }
}

/*
 * Runs the rounds of one battle. Start builds the step sequencer and step factory, queues the
 * start-round step and starts the sequencer. Each side's round stores a turn count and a
 * completion callback. Every attack becomes a CharacterTurn held in _turnsRunning until its end
 * callback, ClearTurnEnded, removes it and decrements the count. When the count reaches zero,
 * EndRound locks the inputs and fires the stored callback. Dispose tears down the turns, the
 * sequencer and the collectables hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;

public class GameplayManager : IDisposable
{
	private TimersManager _timersManager;
	private SinglePlayerGameData _singlePlayerGameData;
	/// <summary>
	/// Turns started and not yet ended. IsAnyoneAttacking, HasOpponentAttackingMe and the
	/// special-move dependency check all read it.
	/// </summary>
	private readonly List<CharacterTurn> _turnsRunning = new List<CharacterTurn>();
	private Action<Action<bool>> _choiceResurrect;
	private Location _location;
	private World _world;
	private StepSequencer _sequencerRound;
	private CoreStepsFactory _gameplayFactory;
	private BattleState _battle;

	/// <summary>
	/// Turns still expected in the current side's round. It is decremented once per ended turn.
	/// </summary>
	private int _turnToRun;
	/// <summary>
	/// Makes EndRemainingUserCardTurns run at most once for the life of this manager.
	/// </summary>
	private bool _isEndingGame;
	private Action _onSideTurnsEnded;

	private int _currentWaveId;

	public GameplayManager(BattleState battle, World world, SinglePlayerGameData _singlePlayerGameData, TimersManager timersManager, Action<Action<bool>> choiceResurrect, Location location)
	{
		this._battle = battle;
		this._choiceResurrect = choiceResurrect;;
		this._timersManager = timersManager;
		this._location = location;
		this._world = world;
		this._singlePlayerGameData = _singlePlayerGameData;

		// Refreshes a character's special and state effects when it picks up its last collectable.
		// Dispose clears this hook.
		_world.collectables.onCharacterLastCollectablePicked = RefreshCharacterVisualStates;
   	}

	#region Properties

	public World world { get { return _world; } }
	public BattleState battle { get { return _battle; } }
	public bool IsAnyoneAttacking { get { return _turnsRunning.Count > 0; } }

	public int CurrentWaveId
	{
		get { return _currentWaveId; }
		set { _currentWaveId = value; }
	}

	#endregion

	#region Life Cycle

	private void RefreshCharacterVisualStates(CharacterState character)
	{
		character.controller.UpdateSpecial( character );
		character.controller.RefreshVisualStates(world.statesFXManager, character.GetActiveStates(), character.energyBarFilled);
	}

	#endregion

	public void Start()
	{
		_sequencerRound = new StepSequencer(null, true, _timersManager, TimeSpan.FromMilliseconds(20));
		_gameplayFactory = new CoreStepsFactory(_battle, _sequencerRound, _choiceResurrect, _location, this, _singlePlayerGameData, _world);
		_world.hud.updateUsedPotions = UpdateUsedPotions;
		_world.hud.SetGameplay(this);
		_gameplayFactory.AddStartRoundStep();
        _sequencerRound.Star();
	}

    /// <summary>
    /// Fills the HUD's list in place, replacing whatever it held with the battle's used potions.
    /// </summary>
    private void UpdateUsedPotions(List<Potion> list)
    {
        list.Clear();
        list.AddRange(_battle.usedPotions);
    }

	/// <summary>
	/// A heal on a full-HP target or a cleanse on a target without negative mods returns false and
	/// uses nothing. Any other potion applies at once, locks the HUD until the potion display calls
	/// EnabledHUD, and is reported.
	/// </summary>
	public bool UsePotion(SelectActionStep.InputInfo input)
	{
		switch(input.potion.State)
		{
			case "heal":
				if (input.target.hpRatio >= 1f) return false;
				break;
			case "divinecleansing":
				if (!input.target.HasNegativeMods()) return false;
				break;	
		}
		
		ActionResult actionResult;
		DoActionStep _doActionStep = new DoActionStep(null, _battle, null, input, _location);
		_doActionStep.DoAction(out actionResult);
		
		_world.hud.locked = true;
		var showPotionStep = new ShowPotionStep(_battle, _world, actionResult.potion);
		showPotionStep.Start( EnabledHUD );

		// The reported battle id is one-based: CurrentWaveId 0 reports battle 1.
		int battleId = CurrentWaveId+1;
		Reporting.UsePotions( actionResult.potion.potion.Id,_location,battleId);
		return true;
	}

	public void StartUserInputRound(int turnsToRun, Action onEnded)
	{
		_turnToRun = turnsToRun;

		_world.btnCharactersInfo.Button.locked = false;
		_world.hud.SetInventoryEnabled(true);
		_onSideTurnsEnded = onEnded;
		_world.hud.locked = false;
		_world.hud.StartRound();

		// With no turns to run, the round ends immediately so onEnded still fires.
		if (_turnToRun <= 0)
			EndRound();
	}

	public void StartOpponentRound(int opponentTurns, Action onEnded)
	{
		_onSideTurnsEnded = onEnded;
		_turnToRun = opponentTurns;
	}

	public void ShowUserAttack(CharacterState character, SelectActionStep.InputInfo input)
	{
		ShowUserAttack(character, input, true);
	}

	private void ShowUserAttack(CharacterState character, SelectActionStep.InputInfo input, bool playSound)
	{
		if (playSound)
			ModelLocator.instance.audioManager.Play(_world.selectUnitFx);
		ShowAttack(character, input, EnabledHUD, TimeSpan.Zero);
	}
	

	public void ShowAttack(CharacterState character, SelectActionStep.InputInfo input, Action onSpecialMoveHitted, TimeSpan delay)
	{
		_world.btnCharactersInfo.Button.locked = true;
		_world.hud.SetInventoryEnabled(false);

		CharacterTurn _turn = new CharacterTurn(character, input, this, _battle, _timersManager, _world, _singlePlayerGameData, _location, ClearTurnEnded );
		_turn.startDelay = delay;
		_turn.startCounter = 0;

		// A special move by a non-stunned character must wait for every running attack that has
		// not hit yet. Each such turn lists it in attackDependent, and startCounter counts them.
		// For example, two unhit attacks give startCounter 2 and the turn is not started here.
		if (_turn.isSpecialMove && !character.isStunned)
		{
			_world.hud.locked = true;
			_turn.onCharacterHitted = onSpecialMoveHitted;

			//solve dependencies
			for(int i = 0; i < _turnsRunning.Count; i++)
			{
				CharacterTurn runningTurn = _turnsRunning[i];
				if (runningTurn.isAttack && !runningTurn.characterHitted)
				{
					runningTurn.attackDependent.Add(_turn);
					_turn.startCounter++;
				}
			}
		}
		
		// Only turns with no dependencies start now. Deferred turns drop their start delay.
		if (_turn.startCounter <= 0)
			_turn.Start();
		else _turn.startDelay = TimeSpan.Zero;
		
		_turnsRunning.Add(_turn);
	}

	/// <summary>
	/// When a user turn ends, the boss bar refreshes. If no opponent cards are alive, the remaining
	/// user cards attack on their own. Visual states refresh once nothing is running.
	/// </summary>
	private void ClearTurnEnded(CharacterTurn turn)
	{
		_turnsRunning.Remove(turn);
		
		if (turn.character.side == "user")
		{
			_world.RefreshBossBarEvent();

			if (!_battle.HasOpponentCardsAlive())
				EndRemainingUserCardTurns();

			if (_turnsRunning.Count <= 0)
			{
				RefeshVisualStatesToAllCharacters();
			}
		}

		
		// Every ended turn counts, including those launched by EndRemainingUserCardTurns. With
		// _turnToRun 3, the third ended turn calls EndRound. Before that, the info button and
		// inventory reopen whenever no turn is running.
		if (--_turnToRun <= 0)
		{
			EndRound();
		}
		else if (_turnsRunning.Count <= 0)
		{
			_world.btnCharactersInfo.Button.locked = false;
			_world.hud.SetInventoryEnabled(true);	
		}
	}

	private void RefeshVisualStatesToAllCharacters ()
	{
		List<CharacterState> allCharacters =  _battle.GetAllAliveCharacters();
		for (int i = 0; i < allCharacters.Count; i++)
		{
			CharacterState character = allCharacters[i];
			RefreshCharacterVisualStates(character);
		}
	}

	private void EnabledHUD()
	{
		_world.hud.locked = false;
	}
	
	public bool HasOpponentAttackingMe(CharacterState target, CharacterState attacker)
	{
		foreach(CharacterTurn turn in _turnsRunning)
			if (turn.character != attacker && turn.IsAttackingTo(target))
				return true;
		
		return false;
	}

	/// <summary>
	/// Launches a silent attack with null input for every character the HUD still reports as
	/// remaining. The HUD stays locked throughout.
	/// </summary>
	public void EndRemainingUserCardTurns()
	{
		if (_isEndingGame) return;
		_isEndingGame = true;
		_world.hud.locked = true;
		
		var remainingCards = _world.hud.GetRemainingCharacters();
		
		foreach(var character in remainingCards)
			ShowUserAttack(character, null, false);
	}

	/// <summary>
	/// Needs a round started first, so that _onSideTurnsEnded has been set before it is invoked.
	/// </summary>
	private void EndRound()
	{
		_world.btnCharactersInfo.Button.locked = true;
		_world.hud.SetInventoryEnabled(false);

		_world.hud.EndRound();
		_world.hud.locked = true;

		_onSideTurnsEnded();
	}

	

	/// <summary>
	/// Disposes each running turn, then drops every reference, so the manager cannot be started
	/// again.
	/// </summary>
	public void Dispose()
	{
		if (_turnsRunning != null)
		{
			foreach (var turn in _turnsRunning)
			{
				turn.Dispose();
			}
			_turnsRunning.Clear();
		}
		if (_sequencerRound != null) 
		{
			_sequencerRound.Dispose();
			_sequencerRound = null;
		}
		if (_world != null)
		{
			_world.collectables.onCharacterLastCollectablePicked = null;
			_world = null;
		}
		_onSideTurnsEnded = null;
		_battle = null;
		_choiceResurrect = null;
		_location = null;
	}
}

/*
 * Queues the core battle-flow steps onto a shared StepSequencer, one step for each Add call, in
 * the order the calls are made. Some steps receive this factory so they can queue further steps
 * themselves, as StartRoundStep does with the end-of-battle check. The battle, location, gameplay
 * manager and world are kept for the factory's lifetime and handed to each step as it is created.
 */
using Commons;
using System;
using UnityEngine;

public class CoreStepsFactory : IDisposable
{
    protected BattleState _battle;
    protected StepSequencer _sequencer;
    /// <summary>
    /// Passed unchanged to VisualEndBattleStep; the inner Action&lt;bool&gt; is the callback that
    /// receives the answer.
    /// </summary>
    protected Action<Action<bool>> _choiceResurrect;
    protected Location _location;
    protected GameplayManager _gameplay;
    protected SinglePlayerGameData singlePlayerGameData;
    protected World _world;

	public CoreStepsFactory(BattleState battle, StepSequencer sequencer, Action<Action<bool>> choiceResurrect, Location location, GameplayManager gameplay, SinglePlayerGameData _singlePlayerGameData, World world)
	{
		this._battle = battle;
		this._sequencer = sequencer;
        this._choiceResurrect = choiceResurrect;
        this._location = location;
        this._gameplay = gameplay;
        this.singlePlayerGameData = _singlePlayerGameData;
        this._world = world;
    }

    /// <summary>
    /// Releases only the battle and the sequencer. Any Add call after this throws
    /// NullReferenceException at _sequencer.AddStep.
    /// </summary>
    public virtual void Dispose()
    {
        _battle = null;
        _sequencer = null;
    }

    public virtual void AddStartRoundStep()
    {
        _sequencer.AddStep(new StartRoundStep(_battle, this, _world.ingame));
    }

    public void AddCheckEndBattleStep(CheckEndBattleStep.PrevStep prevStep)
    {
        _sequencer.AddStep(new CheckEndBattleStep(_battle, this, prevStep));
    }

    public void AddGameplayUserInputStep()
    {
        _sequencer.AddStep(new GameplayUserInputStep(_gameplay));
    }

    public void AddGameplayOpponentInputStep()
    {
        _sequencer.AddStep(new GameplayOpponentInputStep(_gameplay));
    }

    public virtual void AddApplyCollectablesStep()
    {
        _sequencer.AddStep(new ApplyAllCollectablesStep(_battle, this, _world));
    }

	public virtual void AddEndBattleStep()
	{
        _sequencer.AddStep(new VisualEndBattleStep(_battle, this, _world, _choiceResurrect));
	}

    public void AddResurrectionStep(CharacterState character, TimersManager timersManager, StatesVisualEffectsManager stateFXManager)
    {
        // The arguments are passed in the ResurrectionStep constructor's order: character, then
        // effects manager, then timers manager.
        _sequencer.AddStep(new ResurrectionStep(character, stateFXManager, timersManager));
    }

    public void AddEndResurrectionStep()
    {
        _sequencer.AddStep(new EndResurrectionStep(_world));
    }
}

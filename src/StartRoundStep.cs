/*
 * Begins a combat round: it increments the battle's round index, queues an end-of-battle check
 * marked as following the round start, then ends.
 */
using System;

public class StartRoundStep : StepBase
{
    private IngameSession _inGameSession;

    public StartRoundStep(BattleState battle, CoreStepsFactory factory, IngameSession inGameSession) : base(battle, factory)
    {
        _inGameSession = inGameSession;
	}
	
	public override void Start(Action onEnded)
	{
        UnityEngine.Debug.Log("|||||[" + CombatSequenceState.BEGIN_COMBAT_ROUND + "]|||||");

		_battle.roundIndex++;

        _factory.AddCheckEndBattleStep(CheckEndBattleStep.PrevStep.StartRound);
		
		onEnded();
	}
}

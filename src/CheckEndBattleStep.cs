/*
 * Decides which steps the factory queues next in a battle round. If either side has no live cards,
 * it queues the collectables step and the end of battle. Otherwise it follows the recorded
 * previous step: user input, then opponent input, then collectables and a new round, with a fresh
 * check queued after each input step.
 */
using System;
using UnityEngine;

public class CheckEndBattleStep : StepBase
{
	public enum PrevStep
	{
		StartRound,
		UserTurns,
		OpponentTurns
	}
	
	PrevStep _prevStep;
	
	public CheckEndBattleStep(BattleState battle, CoreStepsFactory factory, PrevStep prevStep) : base(battle, factory)
	{
		_prevStep = prevStep;
	}
	
	public override void Start (Action onEnded)
	{
        Debug.Log("|||||[" + CombatSequenceState.CHECK_BOTH_HAVE_UNITS + "]|||||");
		if (!_battle.HasUserCardsAlive() || !_battle.HasOpponentCardsAlive())
		{
			//End battle
			foreach (var opponentCard in _battle.opponentCards) 
			{
				// When the battle ends, each opponent's last energy score is reset to zero before
				// the collectables step is queued.
				opponentCard.lastEnergyScore = 0;
			}
			_factory.AddApplyCollectablesStep();
			_factory.AddEndBattleStep();
		}
		else
		{	
			switch (_prevStep) 
			{
			case PrevStep.StartRound:
				_factory.AddGameplayUserInputStep();
				_factory.AddCheckEndBattleStep(PrevStep.UserTurns);
				break;
			case PrevStep.UserTurns:
				_factory.AddGameplayOpponentInputStep();
				_factory.AddCheckEndBattleStep(PrevStep.OpponentTurns);
				break;
			case PrevStep.OpponentTurns:
                _factory.AddApplyCollectablesStep();
				_factory.AddStartRoundStep();
				break;
			default:
				break;
			}
		}

		onEnded();
	}
}

/*
 * Ends a battle, first asking the resurrect choice callback when one is given. A yes answer resets
 * every user card and queues a new round before the stored end callback runs. Without a callback,
 * the battle ends with no resurrection.
 */
using System;

public class EndBattleStep : StepBase
{
	Action _onEnded;

	Action<Action<bool>> _choiceResurrect;

	public EndBattleStep(BattleState battle, CoreStepsFactory factory, Action<Action<bool>> choiceResurrect) : base(battle, factory)
	{
		_choiceResurrect = choiceResurrect;
	}
	
	public override void Start (Action onEnded)
	{
		_onEnded = onEnded;
		if (_choiceResurrect != null)
			_choiceResurrect(ActionSelected);
		else
			ActionSelected(false);
	}
	
	protected virtual void ActionSelected(bool resurrect)
	{
		if (resurrect)
		{
			foreach (var card in _battle.userCards)
			{
				card.Reset(true);
			}
			
			_factory.AddStartRoundStep();
		}
		
		_onEnded ();
	}

	public override void Dispose()
	{
		_choiceResurrect = null;
		_onEnded = null;

		base.Dispose ();
	}
}

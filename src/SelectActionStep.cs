/*
 * Defines the data for a chosen action. Start logs and stores onEnded without calling it; only
 * ActionSelected invokes it, so the step stays open until that runs.
 */
using System;

public class SelectActionStep : StepBase
{
	private Action _onEnded;

	/// <summary>
	/// One chosen action: its kind, its target and an optional potion. The two-argument constructor
	/// leaves the potion null.
	/// </summary>
	public class InputInfo
	{
		public Actions action;
		public CharacterState target;
		public Potion potion;

		public InputInfo(Actions action, CharacterState target)
			: this(action, target, null)
		{}
		
		public InputInfo(Actions action, CharacterState target, Potion potion)
		{
			this.action = action;
			this.target = target;
			this.potion = potion;
		}
	}
	
	public SelectActionStep(BattleState battle, CoreStepsFactory factory) : base(battle, factory)
	{}
	
	public override void Dispose()
	{
		_onEnded = null;

		base.Dispose();
	}

	public override void Start(Action onEnded)
	{
		UnityEngine.Debug.Log ("|||||[" + CombatSequenceState.WAITING_INPUT + "]|||||");

		_onEnded = onEnded;
	}

	private void ActionSelected(InputInfo info)
	{
		_onEnded();
	}
}

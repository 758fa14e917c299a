/*
 * Waits for the world to collect all collectables, then refreshes each opponent card and calls the
 * stored end callback, so the step ends only after collection has reported back.
 */
using System;

public class ApplyAllCollectablesStep : StepBase
{
	World _world;
	Action _onEnded;

	public ApplyAllCollectablesStep(BattleState battle, CoreStepsFactory factory, World world) : base(battle, factory)
	{
		_world = world;
	}
	
	public override void Start (Action onEnded)
	{
		_onEnded = onEnded;
		_world.collectables.CollectAll(EndRound);
	}
	
	void EndRound()
	{
		foreach (var character in _battle.opponentCards) {
			RefreshCharacterVisualStates (character);
		}

		_onEnded();
	}

	//update the animations and states to match the character current info
	void RefreshCharacterVisualStates(CharacterState character)
	{
		// lastEnergyScore is added before the controller updates, so the special and the
		// filled-bar state both read the new total.
		character.energyBar += character.lastEnergyScore;
		character.controller.UpdateSpecial(character);
		character.controller.RefreshVisualStates(_world.statesFXManager, character.GetActiveStates(), character.energyBarFilled);
	}
}

/*
 * Supplies a character's battle action choice and runs item collection, reporting picks and
 * completion through callbacks.
 */
using System;

public interface ICharacterInput : IDisposable
{
	SelectActionStep.InputInfo ChoiceAction(CharacterState character, BattleState battle);
	void StartCollect(BattleState battle, CharacterState target, Action ended, Action<int,string> itemPicked, int goodScore);
}

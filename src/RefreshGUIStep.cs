/*
 * Shows the selection display again for a player-side character and leaves enemy characters
 * unchanged. The step always ends synchronously.
 */
using System;
using UnityEngine;

public class RefreshGUIStep : VisualStep
{
    public RefreshGUIStep(BattleState battle, World world, CharacterState character) : base(battle, world, character)
    {}
    
    public override void Start(Action onEnded)
    {
        CardCharacterController controller = _character.controller;

        if (controller.side.side == Side.PLAYER) 
        { 
            controller.selectionDisplayer.Show(true); 
        }

        onEnded();
	}
}

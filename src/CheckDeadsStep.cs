/*
 * Plays a death animation for one character once its state says it is dead, choosing the animation
 * from the location's battle-end type for enemies outside game events. The animation is skipped
 * when the death is already showing or when GameplayManager reports an opponent still attacking
 * this character. In every case onEnded is called synchronously.
 */
using System;
using UnityEngine;

public class CheckDeadsStep : VisualStep
{
	private Location _location;
	private SinglePlayerGameData singlePlayerGameData;
	private GameplayManager _gameplay;
	private CharacterState _attacker;
    
    public CheckDeadsStep(BattleState battle, World world, Location data, SinglePlayerGameData _singlePlayerGameData, CharacterState character, CharacterState attacker, GameplayManager gameplay) : base(battle, world, character)
	{
        this._location = data;
        this.singlePlayerGameData = _singlePlayerGameData;
        this._gameplay = gameplay;
        this._attacker = attacker;
	}

	public override void Start(Action onEnded)
    {
        CardCharacterController controller = _character.controller;

        // There are three guards: the state is dead, the controller is not already showing a
        // death, and the given attacker is not reported as still attacking.
        if (!_character.isAlive && !controller.showingDeath && !_gameplay.HasOpponentAttackingMe(_character, _attacker))
        {
			if (singlePlayerGameData.IsGameEvent == false && controller.side.side == Side.ENEMY)
			{
					 // A BattleEnd value other than these three plays no animation in this branch.
					 if (_location.BattleEnd == BattleEndType.DEATH)
						{ controller.Die(); }
					else if (_location.BattleEnd == BattleEndType.STUN)
						{ controller.DieStunned(); }
					else if (_location.BattleEnd == BattleEndType.ESCAPE)
						{ controller.DieEscaping(); }
			}
			else
			{
				controller.Die();
			}

            // Runs only after a death animation was chosen: it clears the HUD attack target and
            // stops every state effect on the dead character.
            _world.hud.inputManager.TryClearAttackTarget();
            _world.statesFXManager.StopAllStates(controller);
        }

        onEnded();
    }    
}

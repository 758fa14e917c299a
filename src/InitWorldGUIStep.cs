/*
 * Initialises the HUD with the battle's user cards and ends at once. Dispose drops only the world
 * reference.
 */
using System;

public class InitWorldGUIStep : IDisposable, IStep
{
    private World _world;
    private BattleState _battle;

    public InitWorldGUIStep(BattleState battle, World world)
    {
        this._battle = battle;
        this._world = world;
    }

    public void Start(Action onEnded)
    {
        _world.hud.InitHud(_battle.userCards);
        onEnded();
    }

    public void Dispose()
    {
        _world = null;
    }
}

/*
 * Base for steps driven by a GameplayManager. Subclasses implement Start, and Dispose drops the
 * manager.
 */
using System;

public abstract class GameplayStep : IDisposable, IStep
{
    protected GameplayManager _gameplay;
    public abstract void Start(Action onEnded);

    public GameplayStep(GameplayManager gameplay)
	{
        _gameplay = gameplay;
	}

    public virtual void Dispose()
    {
        _gameplay = null;
    }
}

/*
 * Turns world interactivity back on after a resurrection sequence, then ends at once.
 */
using System;

public class EndResurrectionStep : IDisposable, IStep
{
    private World _world;

    public EndResurrectionStep(World world)
	{
        _world = world;
    }

	public void Start(Action onEnded)
	{
		_world.SetInteractivity(true);
		onEnded();
	}

	public void Dispose()
	{
		_world = null;
	}
}

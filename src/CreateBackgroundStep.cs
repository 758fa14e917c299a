/*
 * Instantiates the named location background from ModelLocator, places it at the origin of the
 * world's background container, stores it as the world background and ends at once.
 */
using System;
using UnityEngine;

public sealed class CreateBackgroundStep : IDisposable, IStep
{
	private string _backgroundName;
    private World _world;

    public CreateBackgroundStep(World world, string backgroundName)
    {
        _world = world;
        _backgroundName = backgroundName;
    }

	public void Start(Action onEnded)
	{
        GameObject background = UnityEngine.Object.Instantiate(ModelLocator.instance.GetLocationBackground(_backgroundName)) as GameObject;
        // Assigning parent keeps the object's world position, so the local position is reset next
        // to put it at the container's origin.
        background.transform.parent = _world.backgroundContainer;
        background.transform.localPosition = Vector3.zero;
        _world.background = background;            
		onEnded();
	}

    public void Dispose()
    {
        _world = null;
    }
}

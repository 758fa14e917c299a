using System;
using UnityEngine;

/// <summary>
/// Calls back after a delay, on a TimersManager of its own; the callback is skipped when its owner
/// has been destroyed meanwhile.
/// </summary>
public class Waiter : MonoSingleton<Waiter>
{
    private Commons.TimersManager _timers;

    public void Wait(float seconds, GameObject owner, Action onEnded)
    {
        Wait(TimeSpan.FromSeconds(seconds), owner, onEnded);
    }

    public void Wait(TimeSpan duration, GameObject owner, Action onEnded)
    {
        if (_timers == null)
        {
            _timers = gameObject.AddComponent<Commons.TimersManager>();
        }

        _timers.Wait(duration, () =>
        {
            // Unity's null check is true for a destroyed owner.
            if (owner != null)
            {
                onEnded();
            }
        });
    }
}

using System;
using UnityEngine;

/// <summary>
/// A message shown over a battle character, such as a resisted state; it destroys itself after
/// time seconds of the given timers, so it stops while the battle is paused.
/// </summary>
public class ScreenMessage : MonoBehaviour
{
    public float time = 1.5f;

    public void Init(Commons.TimersManager timersManager)
    {
        timersManager.Wait(TimeSpan.FromSeconds(time), () =>
        {
            // Unity's null check catches a message already destroyed with its character.
            if (this != null)
            {
                Destroy(gameObject);
            }
        });
    }
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines and delayed actions for code that is not a MonoBehaviour. They run on one host
/// object kept across scene loads; a new host is made when the old one has been destroyed.
/// </summary>
public static class MonoBehaviourUtils
{
    private sealed class Host : MonoBehaviour
    {
    }

    private static Host _host;

    private static Host GetHost()
    {
        // Unity's null check also catches a host that has been destroyed.
        if (_host == null)
        {
            var go = new GameObject("MonoBehaviourUtils");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _host = go.AddComponent<Host>();
        }
        return _host;
    }

    public static Coroutine ExecuteCoroutine(IEnumerator routine)
    {
        return GetHost().StartCoroutine(routine);
    }

    /// <summary>
    /// Runs the action on the next frame.
    /// </summary>
    public static void ExecuteDelayedAction(Action action)
    {
        ExecuteCoroutine(DelayedAction(action, null));
    }

    public static void ExecuteDelayedAction(Action action, float seconds)
    {
        ExecuteCoroutine(DelayedAction(action, new WaitForSeconds(seconds)));
    }

    /// <summary>
    /// The condition is checked at once and then every pollSeconds; the action runs the first
    /// time it holds.
    /// </summary>
    public static void WaitForCondition(Func<bool> condition, Action then, float pollSeconds)
    {
        ExecuteCoroutine(WaitThen(condition, then, pollSeconds));
    }

    public static IEnumerator WaitForCondition(Func<bool> condition, float pollSeconds)
    {
        while (!condition())
        {
            yield return new WaitForSeconds(pollSeconds);
        }
    }

    private static IEnumerator DelayedAction(Action action, YieldInstruction wait)
    {
        yield return wait;
        action();
    }

    private static IEnumerator WaitThen(Func<bool> condition, Action then, float pollSeconds)
    {
        IEnumerator wait = WaitForCondition(condition, pollSeconds);
        while (wait.MoveNext())
        {
            yield return wait.Current;
        }
        then();
    }
}

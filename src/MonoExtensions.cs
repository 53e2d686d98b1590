using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// this.Invoke(delay, action): runs the action after delay seconds as a coroutine of the
/// behaviour, so it stops if the behaviour's object is deactivated or destroyed first.
/// </summary>
public static class MonoExtensions
{
    public static void Invoke(this MonoBehaviour behaviour, float delay, Action action)
    {
        behaviour.StartCoroutine(DelayRun(delay, action));
    }

    private static IEnumerator DelayRun(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}

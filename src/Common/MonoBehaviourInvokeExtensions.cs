// Runs an action on a MonoBehaviour after a delay in game time, like MonoBehaviour.Invoke with a
// method name.
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourInvokeExtensions
{
    public static Coroutine Invoke(this MonoBehaviour behaviour, Action action, float time)
    {
        return behaviour.StartCoroutine(InvokeAfter(action, time));
    }

    private static IEnumerator InvokeAfter(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}

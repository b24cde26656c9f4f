/*
 * Runs an action one frame later by starting a coroutine on the given behaviour that yields once
 * and then invokes the action.
 */
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static void InvokeNextFrame(this MonoBehaviour obj, System.Action action)
    {
        obj.StartCoroutine(_InvokeNextFrame(obj,action));
    }
    public static IEnumerator _InvokeNextFrame(this MonoBehaviour obj, System.Action action)
    {
        yield return null;
        action.Invoke();
    }
}

using System;
using System.Collections;
using UnityEngine;

public static class UnityExtensions
{
    /// <summary>
    /// Runs the action after delay seconds of scaled time, as a coroutine of the behaviour (so it is
    /// dropped when the behaviour's object goes away).
    /// </summary>
    public static void InvokeDelayed(this MonoBehaviour behaviour, float delay, Action action)
    {
        behaviour.StartCoroutine(InvokeDelayedRoutine(delay, action));
    }

    private static IEnumerator InvokeDelayedRoutine(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    public static RectTransform GetRectTransform(this Component component)
    {
        return component.transform as RectTransform ?? component.GetComponent<RectTransform>();
    }

    public static bool TryGetComponentInChildren<T>(this Component component, out T result)
    {
        result = component.GetComponentInChildren<T>(true);
        return result != null && !(result is UnityEngine.Object o && o == null);
    }
}

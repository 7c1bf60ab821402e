using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine handle that replaces its previous run: StartNew stops the coroutine held in the
/// reference before starting the new routine, so one field never runs two routines at once.
/// </summary>
public class EasyCoroutine
{
    private static Runner runner;

    private bool stopped;

    public static EasyCoroutine StartNew(ref EasyCoroutine coroutine, IEnumerator routine)
    {
        coroutine?.Stop();
        coroutine = new EasyCoroutine();
        GetRunner().StartCoroutine(coroutine.Run(routine));
        return coroutine;
    }

    private void Stop()
    {
        stopped = true;
    }

    private IEnumerator Run(IEnumerator routine)
    {
        while (!stopped && routine.MoveNext())
            yield return routine.Current;
    }

    private static Runner GetRunner()
    {
        if (runner == null)
        {
            var go = new GameObject("EasyCoroutine");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        return runner;
    }

    private class Runner : MonoBehaviour
    {
    }
}

/*
 * Runs coroutines on one lazily created host GameObject and counts, for each string key, how many
 * coroutines started through StartCoroutineInParallel are still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject mInstance;

    public static CoroutineObject GetInstance()
    {
        if (mInstance == null)
        {
            GameObject lGo = new GameObject("CoroutineObject");
            mInstance = lGo.AddComponent<CoroutineObject>();
        }

        return mInstance;
    }


    private static Dictionary<string, int> countByKey = new Dictionary<string, int>();

    public static void StartCoroutineInParallel(string key, IEnumerator coroutine)
    {
        if (!countByKey.ContainsKey(key))
        {
            // Keys are never removed, so a key whose coroutines have finished reports 0.
            countByKey.Add(key, 0);
        }
        
        GetInstance().StartCoroutine(StartParallel_Coroutine(key, coroutine));
    }

    /// <summary>
    /// The count goes up when the wrapper starts and goes down only after the wrapped coroutine
    /// finishes, because the wrapper yields on it.
    /// </summary>
    private static IEnumerator StartParallel_Coroutine(string key, IEnumerator coroutine)
    {
        countByKey[key]++;
        yield return mInstance.StartCoroutine(coroutine);
        countByKey[key]--;
    }

    public static int GetParallelCoroutine(string key)
    {
        if (!countByKey.ContainsKey(key))
        {
            return 0;
        }

        return countByKey[key];
    }
}

using System.Collections;
using UnityEngine;

/// <summary>Runs coroutines for code that is not a behaviour itself.</summary>
public class CoroutineManager : SingletonAutoMono<CoroutineManager>
{
    public static Coroutine DoCoroutine(IEnumerator routine)
    {
        return getInstance().StartCoroutine(routine);
    }

    public static void StopCoroutine(Coroutine routine)
    {
        if (routine != null)
        {
            ((MonoBehaviour)getInstance()).StopCoroutine(routine);
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>A one-shot effect (a level-up burst): Play shows it for a while, Stop hides it.</summary>
public class AnimationPlay : MonoBehaviour
{
    Coroutine playing;

    /// <summary>Shows the effect from the start and hides it after duration seconds.</summary>
    public void Play(float duration)
    {
        Stop();
        gameObject.SetActive(true);
        playing = CoroutineManager.DoCoroutine(HideAfter(duration));
    }

    public void Stop()
    {
        if (playing != null)
        {
            CoroutineManager.StopCoroutine(playing);
            playing = null;
        }
        gameObject.SetActive(false);
    }

    IEnumerator HideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        playing = null;
        if (this != null)
        {
            gameObject.SetActive(false);
        }
    }
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Brings the asset bundles up to date before the game starts, with its progress. There is no
/// update server here: every bundle counts as current once checked.
/// </summary>
public class DownloadMgr : SingletonAutoMono<DownloadMgr>
{
    float progress;

    public float getDownProgress()
    {
        return progress;
    }

    /// <summary>Checks each bundle in turn, then calls onDone.</summary>
    public void StartDownload(string[] bundles, Action onDone)
    {
        progress = 0;
        StartCoroutine(Download(bundles, onDone));
    }

    IEnumerator Download(string[] bundles, Action onDone)
    {
        for (int i = 0; i < bundles.Length; i++)
        {
            yield return new WaitForSeconds(0.2f);
            progress = (i + 1) / (float)bundles.Length;
        }
        onDone();
    }
}

using UnityEngine;

/// <summary>Resources loaded once at start: the gray material that marks a busy button.</summary>
public class LoadPreloadRes : SingletonAutoMono<LoadPreloadRes>
{
    public Material Gray;

    /// <summary>Makes the material once, then runs onReady.</summary>
    public void InitGrayMaterial(System.Action onReady = null)
    {
        if (Gray == null)
        {
            Gray = new Material(Shader.Find("UI/Gray")) { name = "Gray" };
        }
        onReady?.Invoke();
    }
}

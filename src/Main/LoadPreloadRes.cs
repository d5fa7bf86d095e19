using UnityEngine;

/// <summary>Resources loaded once at start: the gray material that marks a busy button.</summary>
public class LoadPreloadRes : SingletonAutoMono<LoadPreloadRes>
{
    public Material Gray;

    public void InitGrayMaterial()
    {
        if (Gray == null)
        {
            Gray = new Material(Shader.Find("UI/Gray")) { name = "Gray" };
        }
    }
}

using UnityEngine.UI;

/// <summary>Text measuring for layouts.</summary>
public static class StringUtils
{
    /// <summary>The width the label's text takes, in canvas units.</summary>
    public static int getTotalLength(Text label)
    {
        return UnityEngine.Mathf.CeilToInt(label.preferredWidth);
    }
}

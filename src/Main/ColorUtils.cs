using UnityEngine;

/// <summary>Colours the screens share.</summary>
public static class ColorUtils
{
    /// <summary>The glow behind a card's picture, by card type from unit (0) to hero (3).</summary>
    public static readonly Color[] GlowList =
    {
        new Color32(90, 200, 255, 255),
        new Color32(120, 255, 120, 255),
        new Color32(200, 120, 255, 255),
        new Color32(255, 200, 60, 255)
    };

    /// <summary>An adventure's type label: simple (0) and difficult (1).</summary>
    public static readonly Color32[] AdventureTypeList =
    {
        new Color32(120, 255, 120, 255),
        new Color32(255, 90, 90, 255)
    };

    /// <summary>A tutorial guide's shadow: the guide drawn faint.</summary>
    public static readonly Color transparentColor = new Color(1f, 1f, 1f, 0.4f);
}

using UnityEngine;

/// <summary>The display quality the player picks in the settings: levels 0 to 2, saved as KeyQuality.</summary>
public static class DisplayQualitySetting
{
    public const string KeyQuality = "DisplayQuality";

    public static void ChangeDisplayQuality(int level)
    {
        XMLManage.Instance.Change(KeyQuality, level);
        QualitySettings.SetQualityLevel(level);
    }
}

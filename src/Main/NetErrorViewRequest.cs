using UnityEngine.SceneManagement;

/// <summary>
/// The battle link's error window ("BattleNetworkErrorScene"): open while the link is down; the
/// window closes itself once bIsOn is false again.
/// </summary>
public static class NetErrorViewRequest
{
    public static bool bIsOn;

    public static void Show()
    {
        if (bIsOn) return;
        bIsOn = true;
        SimpleLoader.LoadSceneAsync("BattleNetworkErrorScene", null, LoadSceneMode.Additive, false);
    }

    public static void Close()
    {
        bIsOn = false;
    }
}

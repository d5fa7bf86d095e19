using HotFix_Common;
using Packet;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's panel on a battle loading screen: name ("lblName"), portrait, and loading
/// progress in percent ("Scrollbar" with its "lblVal").
/// </summary>
public class LoadingProgressView
{
    readonly GameObject panel;

    public LoadingProgressView(GameObject panel)
    {
        this.panel = panel;
    }

    public void Show(PlayerInfo info)
    {
        GameUtility.GetChildComponent<Text>(panel, "lblName").text = info.NickName;
        PlayerHeadUtils.Set(panel, info.Avatar, info.Frame.ToString(), 0);
        Update(0);
    }

    /// <summary>progress is the player's loading in percent, 0 to 100.</summary>
    public void Update(float progress)
    {
        float f = Mathf.Clamp01(progress / 100f);
        GameUtility.GetChildComponent<Scrollbar>(panel, "Scrollbar").size = f;
        GameUtility.GetChildComponent<Text>(panel, "Scrollbar/lblVal").text = Mathf.CeilToInt(f * 100) + "%";
    }
}

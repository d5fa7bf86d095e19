using HotFix_Common;
using Packet;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's panel on a replay's result screen: name ("lblName"), portrait, and whether the
/// player won ("imgWin") or lost ("imgLose"); neither shows when nobody won.
/// </summary>
public class LogResultView
{
    readonly GameObject panel;

    public LogResultView(GameObject panel)
    {
        this.panel = panel;
    }

    /// <summary>Shows info, one of result's players.</summary>
    public void Show(PlayerInfo info, GameResult result)
    {
        GameUtility.GetChildComponent<Text>(panel, "lblName").text = info.NickName;
        PlayerHeadUtils.Set(panel, info.Avatar, info.Frame.ToString(), 0);
        bool decided = false;
        foreach (PlayerInfo player in result.Scores)
        {
            decided |= player.Win == 1;
        }
        bool win = info.Win == 1;
        panel.transform.Find("imgWin").gameObject.SetActive(win);
        panel.transform.Find("imgLose").gameObject.SetActive(decided && !win);
    }
}

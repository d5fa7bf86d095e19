using System;
using HotFix_Common;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's arena ladder (its name from the locale table and its stars) in a panel,
/// and keeps the ladder and stars shown last, so a change can be told.
/// </summary>
public class LadderShowUtils
{
    static readonly LadderShowUtils instance = new LadderShowUtils();

    public static LadderShowUtils Instance()
    {
        return instance;
    }

    public int old_arena_ladder;
    public int old_arena_stars;

    /// <summary>The stars a ladder has room for in the panel.</summary>
    const int MaxStars = 5;

    /// <summary>Fills the panel's "lblName" and "stars/star1".."stars/star5" with the current season's ladder, then runs onShown.</summary>
    public void ShowLadderPnl(GameObject pnl, Action onShown = null)
    {
        ArenaProxy arena = Facade.Instance.RetrieveProxy("ArenaProxy") as ArenaProxy;
        if (arena != null && arena.Data != null)
        {
            int ladder = arena.Data.NowSeason.ArenaLadder;
            int stars = arena.Data.NowSeason.ArenaStars;
            GameUtility.GetChildComponent<Text>(pnl, "lblName").text = LocaleManager.GetStringById(LocaleManager.ARENA_LADDER, null, ladder.ToString());
            Transform starsPnl = pnl.transform.Find("stars");
            for (int i = 0; i < MaxStars; i++)
            {
                starsPnl.Find("star" + (i + 1)).gameObject.SetActive(i < stars);
            }
        }
        onShown?.Invoke();
    }
}

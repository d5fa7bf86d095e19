using System.Linq;
using HotFix_Common;
using HotFix_View;
using Packet;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A STAND-IN of the battle scene's code ("BattleScene"): the battle and its simulation are not in
/// these files and are not rebuilt. It plays nothing; it does what the battle does around the
/// screens: fills the open load screen's progress and closes it, shows btnWin and btnLose, and a
/// click ends the battle with that outcome: with a battle server the server sends GAME_RESULT for
/// it, else the result is built from the init packet's players. It records the outcome with
/// BattleResultUpload.Save and opens the result screen the game calls for. An adventure map's
/// battle first opens the map's troop selection and card help over it. A debug battle (the debug
/// launcher's try-out) records nothing and goes back to the debug launcher.
/// </summary>
public class BattleSceneStandIn
{
    static readonly string[] LoadScreens = { "BattleLoadMediator", "Battle1V1LoadMediator", "Battle2V2LoadMediator", "Battle3V3LoadMediator" };

    readonly GameObject canvas;
    int progress;
    int win = -1;
    bool held;
    MapSelectTroopFacade selectTroop;

    public BattleSceneStandIn(GameObject canvas)
    {
        this.canvas = canvas;
        GameData.g_bBattleEnd = false;
        GameData.g_bBattleExit = false;
        GameUtility.GetChildComponent<Button>(canvas, "btnWin").onClick.AddListener(() => End(1));
        GameUtility.GetChildComponent<Button>(canvas, "btnLose").onClick.AddListener(() => End(0));
    }

    /// <summary>Each frame: the load screen's progress, then the result once the battle server has sent it.</summary>
    public void OnUpdate()
    {
        GameInitPacket game = UDPManager.Instance.gameInitPacket;
        if (progress <= 100 && game != null)
        {
            var packet = new PlayerInitProgressPacket();
            foreach (PlayerPacket player in game.Players)
            {
                packet.Players.Add(new PlayerInitPacket { PlayerId = player.PlayerId, Progress = progress });
            }
            foreach (string screen in LoadScreens)
            {
                Facade.Instance.SendNotification(screen + ".GAME_INIT_PROGRESS", packet);
                if (progress == 100)
                {
                    Facade.Instance.SendNotification(screen + ".GAME_INIT_SUCCESSED");
                    Facade.Instance.SendNotification(screen + ".CLOSE");
                }
            }
            if (progress == 100)
            {
                Adventure();
            }
            progress += 2;
        }
        if (win >= 0 && UDPManager.Instance.GameResult != null)
        {
            ShowResult();
        }
        selectTroop?.OnUpdate();
    }

    public void OnRemove()
    {
        GameData.g_bBattleEnd = true;
    }

    void End(int outcome)
    {
        if (win >= 0 || progress <= 100 || held)
        {
            return;
        }
        win = outcome;
        if (UDPManager.Instance.MapInfo.Catalog == MapCatalog.Debug)
        {
            SimpleLoader.LoadScene("DebugScene");
            return;
        }
        GameInitPacket game = UDPManager.Instance.gameInitPacket;
        if (UDPManager.Instance.Linked)
        {
            var mine = new GameResultPacket();
            mine.Scores.Add(new GameResultPacket.Types.PlayerScorePacket { PlayerId = UDPManager.Instance.PlayerId, Win = win });
            UDPManager.Instance.SendData(mine, OpCode.GameResult);
            return;
        }
        PlayerPacket me = Me(game);
        var result = new GameResultPacket();
        foreach (PlayerPacket player in game.Players)
        {
            result.Scores.Add(new GameResultPacket.Types.PlayerScorePacket
            {
                PlayerId = player.PlayerId, NickName = player.NickName, Avatar = player.Avatar, Frame = player.Frame,
                Win = (player.Team == me.Team) == (win == 1) ? 1 : 0,
                Ladder = player.ArenaLadder, Star = player.ArenaStars, NewLadder = player.ArenaLadder, NewStar = player.ArenaStars,
            });
        }
        UDPManager.Instance.GameResult = result;
    }

    /// <summary>
    /// Once loaded, an adventure map's troop selection while its select_cards rounds remain, then
    /// its card help where basic_adventure_card_help.json has entries for it, each over the battle,
    /// which goes on when it is closed.
    /// </summary>
    void Adventure()
    {
        MapInfo map = UDPManager.Instance.MapInfo;
        if (map.IsAdventure && MapSelectCardsUtils.Instance.MapId == map.MapId && MapSelectCardsUtils.Instance.List.Count > 0)
        {
            Over("MapSelectTroop", view => selectTroop = new MapSelectTroopFacade(view, null, _ => { selectTroop = null; CardHelp(); }));
            return;
        }
        CardHelp();
    }

    void CardHelp()
    {
        MapInfo map = UDPManager.Instance.MapInfo;
        if (map.IsAdventure && map.MapId <= ((AdventureMapProxy)Facade.Instance.RetrieveProxy("AdventureMapProxy")).basicCardHelp.Count)
        {
            Over("AdventureCardHelp", view =>
            {
                // The prefab's scroll view holds its pages' content.
                GameUtility.GetChildComponent<ScrollRect>(view, "frmWindow/itemList").content = (RectTransform)view.transform.Find("frmWindow/itemList/Viewport/Content");
                new AdventureCardHelpFacade(view, null, _ => held = false);
            });
            return;
        }
        held = false;
    }

    /// <summary>The prefab over the battle, its facade made on it; the battle waits until it closes.</summary>
    void Over(string prefab, System.Action<GameObject> open)
    {
        held = true;
        SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabBattle, prefab, view =>
        {
            view.transform.SetParent(canvas.transform, false);
            open(view);
        });
    }

    /// <summary>The local player of the game, or its first player when only watching.</summary>
    static PlayerPacket Me(GameInitPacket game)
    {
        foreach (PlayerPacket player in game.Players)
        {
            if (player.PlayerId == UDPManager.Instance.PlayerId) return player;
        }
        return game.Players[0];
    }

    void ShowResult()
    {
        GameInitPacket game = UDPManager.Instance.gameInitPacket;
        int outcome = win;
        win = -1;
        progress = 101;
        UDPManager.Instance.CloseUdpConnection();
        GameData.g_bBattleEnd = true;
        canvas.transform.Find("btnWin").gameObject.SetActive(false);
        canvas.transform.Find("btnLose").gameObject.SetActive(false);
        string scene;
        if (GameData.g_bReplayMode)
        {
            scene = "BattleLogResultScene";
        }
        else
        {
            PlayerPacket me = Me(game);
            PlayerPacket other = game.Players.Count > 1 ? game.Players.FirstOrDefault(p => p.Team != me.Team, game.Players[game.Players.Count - 1]) : null;
            BattleResultUpload.Save(other?.PlayerId ?? 0, outcome, me.Race, other?.Race ?? 0, GameData.g_GameType);
            switch (GameData.g_GameType)
            {
                case RoomType.RoomType_3:
                    scene = "BattleTdResultScene";
                    break;
                case RoomType.RoomType_3V3:
                case RoomType.RoomType_1V1:
                    scene = "Battle3V3ResultScene";
                    break;
                default:
                    scene = outcome == 1 ? "BattleWinScene" : "BattleLoseScene";
                    break;
            }
        }
        SimpleLoader.LoadSceneAsync(scene, null, LoadSceneMode.Additive, false);
    }
}

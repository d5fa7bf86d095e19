/*
 * Drives the arena screens end to end through the Game harness and the test server. ToArena
 * reaches the main screen, opens the arena and clicks through any help overlay. Most tests change
 * one canned answer before they start: game.Read gives the default body and Replace edits one
 * field. Several steps depend on shared process state: the lobby address environment variable,
 * MainMediator's query, UDPManager's link and Player.Run drags. Each wait passes game.Show() so a
 * failed wait prints what was on screen.
 */
using Xunit;

namespace HotFix.Tests
{
    public class ArenaTests
    {
        static void ToArena(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            // The first race item's selection mark shows the arena list has been drawn.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/itemList/arena_item_1/imgSelect")), game.Show());
            // The help overlay can take several clicks; it is clicked only while its top panel is
            // marked clickable, and the loop ends once the help scene unloads.
            Assert.True(game.RunUntil(() =>
            {
                if (game.Show().Contains("NavHelpScene/Canvas/pnlTop [click]")) game.Click("NavHelpScene/Canvas/pnlTop");
                return !game.Loaded("NavHelpScene");
            }), game.Show());
        }

        [Fact]
        public void AMatchWaitsThenHandsOverToTheBattleWhoseServerResultShowsTheWin()
        {
            using var game = new Game();
            ToArena(game);
            game.Click("ArenaScene/Canvas/btnGo");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWaitScene/Canvas/frmWindow/lblTimeS")), game.Show());
            // The load screen follows the waiting window's countdown, so this wait gets a larger
            // limit of 20.
            Assert.True(game.RunUntil(() => game.Show().Contains("Battle1V1LoadScene/Canvas/bluePanel/lblName \"Hero\""), 20), game.Show());
            // The load scene has to unload before the battle's win button is clicked.
            Assert.True(game.RunUntil(() => !game.Loaded("Battle1V1LoadScene") && game.Show().Contains("BattleScene/Canvas/btnWin [click]")), game.Show());
            game.Click("BattleScene/Canvas/btnWin");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWinScene/Canvas/frmWin/btnClose [click]")), game.Show());
            // The ladder's stars with the win's star added.
            Assert.True(game.RunUntil(() => game.Show().Split('\n').Contains("BattleWinScene/Canvas/frmWin/ShowLadderPnl/Ladder/ladderPnl/stars/star3")), game.Show());
            // With star3 present and star4 absent, exactly three stars show.
            Assert.DoesNotContain("BattleWinScene/Canvas/frmWin/ShowLadderPnl/Ladder/ladderPnl/stars/star4", game.Show().Split('\n'));
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWinScene/Canvas/frmWin/ShowLadderPnl/Ladder/ladderPnl/lblName \"Gold\"")), game.Show());
            // A won arena match advances the daily quests 1, 5 and 6; the test player's novice quests are over.
            Assert.True(game.RunUntil(() => game.Sent("quest.update_daily").Count == 1), game.Show());
            // The quest ids go out as one comma-joined string.
            Assert.Equal("1,5,6", (string)game.Sent("quest.update_daily")[0]["id"]);
        }

        [Fact]
        public void WithTheLobbyUnreachableTheArenaButtonShowsTheLinkErrorInsteadOfEntering()
        {
            using var game = new Game();
            // Nothing listens at this address, and a new run has asked the lobby nothing yet.
            Environment.SetEnvironmentVariable("GAME_LOBBY_ADDRESS", "127.0.0.1:" + GameServer.Server.FreePort());
            // MainMediator keeps its query result across tests in the same process; without this
            // reset an earlier run's result would be used.
            HotFix_View.MainMediator.ResetQuery();
            game.ToMain();
            // The failed TCP link shows up only in the log, so the joined log is the failure
            // message.
            Assert.True(game.RunUntil(() => game.Log.Contains("OnTCPClientInited: False")), string.Join("\n", game.Log));
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Could not reach the server. Please check your network.\"")), game.Show());
            // The alert replaces the scene change, so the arena never loads.
            Assert.False(game.Loaded("ArenaScene"));
        }

        [Fact]
        public void AMatchCanBeCancelledInTheWaitWindow()
        {
            using var game = new Game();
            ToArena(game);
            game.Click("ArenaScene/Canvas/btnGo");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWaitScene/Canvas/frmWindow/btnClose [click]")), game.Show());
            game.Click("BattleWaitScene/Canvas/frmWindow/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("BattleWaitScene")), game.Show());
            // A condition that is never true just runs frames for 3, leaving time for a late
            // battle to appear.
            game.RunUntil(() => false, 3);
            Assert.False(game.Loaded("BattleScene"));
        }

        [Fact]
        public void GoPressedBeforeTheTroopsAreInDoesNothingAndStartsAMatchOnceTheyAre()
        {
            using var game = new Game();
            using var troops = new ManualResetEventSlim();
            // The troop list answers late, as a slow server would.
            game.Server.OnRequest = (command, request) =>
            {
                if (command == "troop.getList") troops.Wait(10000);
            };
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            // This click lands while the troop list is still pending, and it must start nothing.
            game.Click("ArenaScene/Canvas/btnGo");
            // Releasing the event lets the troop list answer go out.
            troops.Set();
            // The locked race's lock shows only once the troops are in, so Go is safe to press
            // now.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/itemList/arena_item_3/imgLock")), game.Show());
            game.Click("ArenaScene/Canvas/btnGo");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWaitScene/Canvas/frmWindow/lblTimeS")), game.Show());
        }

        [Fact]
        public void TheLadderPagesAndTheSeasonRecordOfAPlayer()
        {
            using var game = new Game();
            ToArena(game);
            game.Click("ArenaScene/Canvas/btnLadder");
            Assert.True(game.RunUntil(() => game.Show().Contains("lblName \"Mira\"")), game.Show());
            // The first ladder request asks for page 1.
            Assert.Equal(1, (int)game.Sent("ladder.getArenaLadder")[0]["page"]);
            // Dragged past its end once its page is drawn, the list asks for the next page.
            game.RunUntil(() => false, 0.2f);
            // Player.Run drags the list by 0, 150, past its end, and its text output is thrown
            // away.
            Player.Run("drag LadderScene/Canvas/ladderItemList 0 150", TextWriter.Null);
            // Index 1 is the second ladder request, made by the drag.
            Assert.Equal(2, (int)game.Sent("ladder.getArenaLadder")[1]["page"]);
            // The last row, Mira's, opens her season record.
            game.Click("LadderScene/Canvas/ladderItemList/Viewport/Content/ladder_item(Clone)");
            Assert.True(game.RunUntil(() => game.Show().Contains("PlayerArenaRecordView(Clone)/dataPnl/lblName \"Mira\"")), game.Show());
            // The record request carries the clicked row's guid.
            Assert.Equal(5003, (int)Assert.Single(game.Sent("arena.getSeasonRecordByGuid"))["d_guid"]);
            game.Click("LadderScene/Canvas/btnTypePnl/btnPage2");
            // The second tab asks for a different ladder, the adventure one.
            Assert.True(game.RunUntil(() => game.Sent("ladder.getAdventureLadder").Count == 1), game.Show());
            game.Click("LadderScene/Canvas/topPlane/btnClose");
            game.Click("ArenaScene/Canvas/btnRecord");
            Assert.True(game.RunUntil(() => game.Loaded("ArenaRecordScene")), game.Show());
        }

        [Fact]
        public void TheLadderDraggedWhileItsFirstPageIsDrawnDrawsThatPageWholeBeforeTheNext()
        {
            using var game = new Game();
            // A first page of forty rows, drawn one a frame.
            var rows = Enumerable.Range(1, 40).Select(i => "{\"guid\":" + (6000 + i) + ",\"char_name\":\"P" + i + "\",\"level\":3,\"arena_stars\":1,\"arena_ladder\":2,\"frame\":1,\"head\":1,\"ranking\":" + i + ",\"idx\":0,\"bVip\":0}");
            game.Answer("ladder.getArenaLadder", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"list\":[" + string.Join(",", rows) + "]}}");
            ToArena(game);
            const string names = "LadderScene/Canvas/ladderItemList/Viewport/Content/ladder_item(Clone)/ActionPnl/lblName ";
            game.Click("ArenaScene/Canvas/btnLadder");
            Assert.True(game.RunUntil(() => game.Show().Contains(names + "\"P1\"")), game.Show());
            // This drag comes while the first page is still being drawn, so it must not ask for
            // page 2.
            Player.Run("drag LadderScene/Canvas/ladderItemList 0 150", TextWriter.Null);
            Assert.True(game.RunUntil(() => game.Show().Contains(names + "\"P40\"")), game.Show());
            game.RunUntil(() => false, 0.5f);
            // Even after half a unit of extra frames, only the first request has gone out.
            Assert.Single(game.Sent("ladder.getArenaLadder"));
            // Counting lines by their prefix counts the drawn rows: all 40, none cut short.
            Assert.Equal(40, game.Show().Split('\n').Count(l => l.StartsWith(names)));
            // Once it is drawn, the next page follows it, ranked on from 41.
            Player.Run("drag LadderScene/Canvas/ladderItemList 0 150", TextWriter.Null);
            // The same 40 rows come back and are ranked on, so the last one shows 80.
            Assert.True(game.RunUntil(() => game.Show().Contains("ladder_item(Clone)/ActionPnl/lblLadder \"80\"")), game.Show());
            // 40 rows from each page give 80.
            Assert.Equal(80, game.Show().Split('\n').Count(l => l.StartsWith(names)));
        }

        [Fact]
        public void TheVipRewardIsClaimedWithAMonthlyCard()
        {
            using var game = new Game();
            // Filling sum_vip_reward in the arena answer is what makes reward1 show 50.
            game.Answer("arena.info", game.Read("arena.info").Replace("\"sum_vip_reward\":\"\"", "\"sum_vip_reward\":\"3 1 50\""));
            // month_end is set three days past now (3 × 86400 seconds), so the monthly card counts
            // as active.
            game.Answer("charge.getList", game.Read("charge.getList").Replace("\"month_end\":0", "\"month_end\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3 * 86400)));
            ToArena(game);
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/leftBg/rewardPnl/reward1/lblAmount \"50\"")), game.Show());
            game.Click("ArenaScene/Canvas/leftBg/btnAddUpVip");
            // After claiming, the reward amount drops to 0.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/leftBg/rewardPnl/reward1/lblAmount \"0\"")), game.Show());
            // One click sends exactly one claim.
            Assert.Single(game.Sent("arena.getSumVipReward"));
        }

        [Fact]
        public void WithoutAMonthlyCardTheVipRewardOffersTheShop()
        {
            using var game = new Game();
            // charge.getList is left alone, so month_end stays 0 and there is no card.
            game.Answer("arena.info", game.Read("arena.info").Replace("\"sum_vip_reward\":\"\"", "\"sum_vip_reward\":\"3 1 50\""));
            ToArena(game);
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/leftBg/rewardPnl/reward1/lblAmount \"50\"")), game.Show());
            game.Click("ArenaScene/Canvas/leftBg/btnAddUpVip");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/btnOk/Text (TMP) \"Buy\"")), game.Show());
            // The close button keeps its own label; the sprite name is the OK button's icon.
            Assert.DoesNotContain("common_btn_purple", game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => game.Loaded("ShopScene")), game.Show());
            // Going to the shop claims nothing.
            Assert.Empty(game.Sent("arena.getSumVipReward"));
        }

        [Fact]
        public void TheArenaShowsTheLadderStarsAndALockedRaceAlertsOncePerClick()
        {
            using var game = new Game();
            ToArena(game);
            const string stars = "ArenaScene/Canvas/LadderBg/ArenaLadderPnl/stars/";
            // The race list and the ladder come from two answers.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/itemList/arena_item_3/imgLock") && game.Show().Contains(stars + "star2")), game.Show());
            var shown = game.Show().Split('\n');
            Assert.Contains(stars + "star2", shown);
            // star2 present and star3 absent means two stars.
            Assert.DoesNotContain(stars + "star3", shown);
            game.Click("ArenaScene/Canvas/itemList/arena_item_3");
            Assert.True(game.RunUntil(() => game.Loaded("AlertScene")), game.Show());
            // Extra frames give any second alert time to appear.
            game.RunUntil(() => false, 0.3f);
            // Exactly one alert text line means the one click raised one alert.
            Assert.Single(game.Show().Split('\n'), l => l.StartsWith("AlertScene/Canvas/window/lblText "));
        }

        [Fact]
        public void ClosingTheBattleHelpSavesItsStepUnloadsItAndGoesOnWithTheArenasHelp()
        {
            using var game = new Game();
            // Changing the login's nav value makes the battle help show as unseen.
            game.Answer("role.login", game.Read("role.login").Replace("\"nav\":31", "\"nav\":15"));
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            Assert.True(game.RunUntil(() =>
            {
                // The arena's help is clicked through until the battle help's close button is
                // ready.
                if (game.Show().Contains("NavHelpScene/Canvas/pnlTop [click]")) game.Click("NavHelpScene/Canvas/pnlTop");
                return game.Show().Contains("BattleHelpScene/Canvas/pnlBattleHelp/btnClose [click]");
            }), game.Show());
            game.Click("BattleHelpScene/Canvas/pnlBattleHelp/btnClose");
            // The arena's help text appearing shows the help went on after the battle help
            // unloaded.
            Assert.True(game.RunUntil(() => !game.Loaded("BattleHelpScene") && game.Show().Contains("\"Battle won! Collect your rewards.\"")), game.Show());
            // The saved step is idx 5 with skip set.
            Assert.True(game.RunUntil(() => game.Sent("role.updateNav").Any(n => (int)n["idx"] == 5 && (bool)n["skip"])), game.Show());
            // Closing the help does not start a battle.
            Assert.False(game.Loaded("BattleScene"));
        }

        [Fact]
        public void TheErrorWindowShowsWhileTheBattleServerIsGoneAndLeadsToTheMainScreen()
        {
            using var game = new Game();
            ToArena(game);
            // The troops are in once the locked race shows its lock.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/itemList/arena_item_3/imgLock")), game.Show());
            game.Click("ArenaScene/Canvas/btnGo");
            // Go must reach a running battle with its load screen gone; matching and loading get
            // the larger limit of 20.
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleScene/Canvas/btnWin [click]") && !game.Loaded("Battle1V1LoadScene"), 20), game.Show());
            // The battle server stops before the win click, so the result cannot arrive.
            game.Server.StopBattle();
            game.Click("BattleScene/Canvas/btnWin");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleNetworkErrorScene/Canvas/frmWindow/btnClose [click]")), game.Show());
            // The error window replaces the win screen.
            Assert.False(game.Loaded("BattleWinScene"));
            game.Click("BattleNetworkErrorScene/Canvas/frmWindow/btnClose");
            // The link is dropped at once; the main screen's room query may find the game still
            // running and link to it again later.
            Assert.False(UDPManager.Instance.Linked);
            // The error and battle scenes both unload, and the main screen loads.
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("BattleScene") && !game.Loaded("BattleNetworkErrorScene")), game.Show());
        }
    }
}

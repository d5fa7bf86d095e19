/*
 * Drives the game from the multiplayer page into team battles and checks the result screens and
 * the requests they send. Match builds the shared path: it patches the login reply, shortens the
 * lobby's match delay, picks either the quick match or a room, and then waits in order for the
 * load screen's player row, its progress and the battle's win button. Each test then clicks win or
 * lose on the returned game and disposes it through using. The last test does not use Match. It
 * holds the player in the wait screen and matches a second lobby client over a raw socket, so that
 * a teammate is listed first.
 */
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Packet;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The battle's load screens and team results reached through rooms, and the battle link's error window.</summary>
    public class BattleScreenTests
    {
        const string Room = "RoomScene/Canvas/";

        /// <summary>
        /// At level 9, matched from the multiplayer page (its room alone, or the first page's quick
        /// match; the lobby fills the empty seats with AI), to the battle stand-in's buttons past
        /// the load screen, seen with its players and progress.
        /// </summary>
        static Game Match(int page, string loadScreen, string player, string progress)
        {
            var game = new Game();
            // Rewrites the recorded login reply so the role logs in at level 9 instead of 3.
            // Replace changes nothing if the fixture text differs, so the fixture must hold
            // exactly "level":3.
            game.Answer("role.login", game.Read("role.login").Replace("\"level\":3", "\"level\":9"));
            // 200 ms keeps matching quick enough for the waits that follow.
            game.Server.MatchDelay = TimeSpan.FromMilliseconds(200);
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene")), game.Show());
            game.Click("MultiplayerScene/Canvas/btnPage" + page);
            // Page 1 is the quick match, which needs a troop chosen and confirmed. Any other page
            // goes through a room, whose start button is clicked only once the player's own row
            // has been built.
            if (page == 1)
            {
                game.Click("MultiplayerScene/Canvas/btnFast");
                game.Click("MultiplayerScene/Canvas/SelectTroop/group/Toggle1");
                game.Click("MultiplayerScene/Canvas/SelectTroop/btn_ok");
            }
            else
            {
                game.Click("MultiplayerScene/Canvas/btnFriend");
                // Every wait passes game.Show() as the assert message, so a wait that times out
                // prints the whole screen dump.
                Assert.True(game.RunUntil(() => game.Show().Contains(Room + "pnlPlayers/pnlPlayer(Clone)/txtName \"Hero\"")), game.Show());
                game.Click(Room + "friendPnl/btnGo");
            }
            // These three waits run in order: a player row, then a progress value, then the load
            // screen gone with the battle's win button in its "[click]" form.
            Assert.True(game.RunUntil(() => game.Show().Contains(loadScreen + "/Canvas/" + player)), game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains(loadScreen + "/Canvas/" + progress)), game.Show());
            Assert.True(game.RunUntil(() => !game.Loaded(loadScreen) && game.Show().Contains("BattleScene/Canvas/btnWin [click]")), game.Show());
            return game;
        }

        [Fact]
        public void AThreePlayerRoomsWonGameShowsBothTeamsOnTheThreeVersusThreeResultAndItsQuestProgress()
        {
            // The red panel's third item being filled shows three seats a side. The same count is
            // checked on the result screen below.
            using var game = Match(2, "Battle3V3LoadScene", "redPnl/item3/lblName \"AI 6\"", "bulePnl/item1/Scrollbar/lblVal \"50%\"");
            game.Click("BattleScene/Canvas/btnWin");
            Assert.True(game.RunUntil(() => game.Show().Contains("Battle3V3ResultScene/Canvas/btnClose [click]")), game.Show());
            var shown = game.Show();
            Assert.Contains("Battle3V3ResultScene/Canvas/my_team/3v3_result_my_item3", shown);
            Assert.Contains("Battle3V3ResultScene/Canvas/d_team/3v3_result_d_item3", shown);
            // Three rows per team, so a fourth row would mean a team was padded wrongly.
            Assert.DoesNotContain("3v3_result_my_item4", shown);
            // Waits until each request has been sent exactly once, so a repeated send also fails
            // the test.
            Assert.True(game.RunUntil(() => game.Sent("arena.get3v3WinReward").Count == 1 && game.Sent("quest.update_daily").Count == 1), game.Show());
            // The win flag is read as a string, so "1" here and "0" for a loss are compared as
            // text.
            Assert.Equal("1", (string)game.Sent("arena.get3v3WinReward")[0]["win"]);
            // A 3v3 game advances the daily quest 2; the test player's novice quests are over.
            Assert.Equal("2", (string)game.Sent("quest.update_daily")[0]["id"]);
            game.Click("Battle3V3ResultScene/Canvas/btnClose");
            // Closing the result must both bring back the multiplayer page and unload the battle
            // scene.
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene") && !game.Loaded("BattleScene")), game.Show());
        }

        [Fact]
        public void AQuickMatchOfFoursLostGameShowsItsTeamOnTheTeamResult()
        {
            using var game = Match(1, "BattleLoadScene", "playerPanel/lblName \"Hero\"", "playerPanel/Scrollbar/lblVal \"50%\"");
            game.Click("BattleScene/Canvas/btnLose");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleTdResultScene/Canvas/btnClose [click]")), game.Show());
            var shown = game.Show();
            Assert.Contains("BattleTdResultScene/Canvas/Panel/losePanel", shown);
            // A quick match is played by teams of four, so the team panel reaches item4.
            Assert.Contains("BattleTdResultScene/Canvas/Panel/teamPnl/item4", shown);
            // The reward request is sent even on a loss. A lost game does not move the daily quest
            // (next line).
            Assert.True(game.RunUntil(() => game.Sent("arena.get3v3WinReward").Count > 0), game.Show());
            Assert.Empty(game.Sent("quest.update_daily"));
            game.Click("BattleTdResultScene/Canvas/btnClose");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene") && !game.Loaded("BattleScene")), game.Show());
        }

        [Fact]
        public void ATeamResultAsksOnceForThePlayersOwnRewardWhenATeammateIsListedFirst()
        {
            using var game = new Game();
            game.Answer("role.login", game.Read("role.login").Replace("\"level\":3", "\"level\":9"));
            // A 30 s delay keeps the player's own match request pending while the second client
            // joins.
            game.Server.MatchDelay = TimeSpan.FromSeconds(30);
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene")), game.Show());
            game.Click("MultiplayerScene/Canvas/btnPage1");
            game.Click("MultiplayerScene/Canvas/btnFast");
            game.Click("MultiplayerScene/Canvas/SelectTroop/group/Toggle1");
            game.Click("MultiplayerScene/Canvas/SelectTroop/btn_ok");
            // The player now waits in BattleWaitScene, and the short delay set below applies to
            // the next match.
            Assert.True(game.RunUntil(() => game.Loaded("BattleWaitScene")), game.Show());
            // Mira's room of four asks to match while the player waits, and is matched first: she
            // comes first in the player's team.
            game.Server.MatchDelay = TimeSpan.FromMilliseconds(200);
            // The second client speaks the lobby protocol directly: length-delimited NetPacket
            // frames on the lobby port.
            using var mira = new TcpClient();
            mira.Connect(IPAddress.Loopback, game.Server.LobbyPort);
            var room = new RoomPacket { Command = RoomCommand.Create, RoomType = RoomType.RoomType_3, AppVersion = 100 };
            room.Players.Add(new PlayerPacket { PlayerId = 5003, NickName = ByteString.CopyFromUtf8("Mira"), Avatar = ByteString.CopyFromUtf8("2"), Frame = 1 });
            // The room must be created before the match request, because the hall's Match command
            // follows the room that is already open on this connection.
            new NetPacket { OpCode = OpCode.Room, OpData = room.ToByteString() }.WriteDelimitedTo(mira.GetStream());
            new NetPacket { OpCode = OpCode.Hall, OpData = new HallPacket { Command = HallCommand.Match }.ToByteString() }.WriteDelimitedTo(mira.GetStream());
            // Waits for the load screen to close and the battle's lose button to become clickable.
            Assert.True(game.RunUntil(() => !game.Loaded("BattleLoadScene") && game.Show().Contains("BattleScene/Canvas/btnLose [click]")), game.Show());
            game.Click("BattleScene/Canvas/btnLose");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleTdResultScene/Canvas/btnClose [click]")), game.Show());
            // The teammate's name in item1 confirms the team was listed with the player not first.
            Assert.Contains("BattleTdResultScene/Canvas/Panel/teamPnl/item1/txtName \"Mira\"", game.Show());
            // Assert.Single shows the result asks once, for the player's own reward, even though
            // another player heads the team.
            Assert.Equal("0", (string)Assert.Single(game.Sent("arena.get3v3WinReward"))["win"]);
        }
    }
}

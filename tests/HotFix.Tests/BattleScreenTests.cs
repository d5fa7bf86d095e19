using Xunit;

namespace HotFix.Tests
{
    /// <summary>The battle's load screens and team results reached through rooms, and the battle link's error window.</summary>
    public class BattleScreenTests
    {
        const string Room = "RoomScene/Canvas/";

        /// <summary>
        /// At level 9, the multiplayer page's room alone, matched (the lobby fills the empty seats
        /// with AI), to the battle stand-in's buttons past the load screen, seen with its players and progress.
        /// </summary>
        static Game MatchFromRoom(int page, string loadScreen, string player, string progress)
        {
            var game = new Game();
            game.Answer("role.login", game.Read("role.login").Replace("\"level\":3", "\"level\":9"));
            game.Server.MatchDelay = TimeSpan.FromMilliseconds(200);
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene")), game.Show());
            game.Click("MultiplayerScene/Canvas/btnPage" + page);
            game.Click("MultiplayerScene/Canvas/btnFriend");
            Assert.True(game.RunUntil(() => game.Show().Contains(Room + "pnlPlayers/pnlPlayer(Clone)/txtName \"Hero\"")), game.Show());
            game.Click(Room + "friendPnl/btnGo");
            Assert.True(game.RunUntil(() => game.Show().Contains(loadScreen + "/Canvas/" + player)), game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains(loadScreen + "/Canvas/" + progress)), game.Show());
            Assert.True(game.RunUntil(() => !game.Loaded(loadScreen) && game.Show().Contains("BattleScene/Canvas/btnWin [click]")), game.Show());
            return game;
        }

        [Fact]
        public void TheTwoPlayerRoomsGameLoadsOnTheTwoVersusTwoScreen()
        {
            using var game = MatchFromRoom(3, "Battle2V2LoadScene", "redPnl/redPnl2/lblName \"AI 4\"", "bulePnl/bluePnl1/Scrollbar/lblVal \"50%\"");
        }
    }
}

/*
 * Checks the battle log from the main screen's classic button through a record's detail, its
 * replay and the replay's result screen. Each step waits on shown scene lines and checks the
 * requests sent. Row is the path shared by every log row's action panel.
 */
using Xunit;

namespace HotFix.Tests
{
    public class BattleLogTests
    {
        const string Row = "BattleLogScene/Canvas/itemList/Viewport/Content/battlelog_item(Clone)/ActionPnl/";

        [Fact]
        public void ARecordShowsItsDetailAndItsReplayEndsOnTheReplayResult()
        {
            using var game = new Game();
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/ClassicBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains(Row + "detail/lblTime \"1:10\"")), game.Show());
            // Opening the log fetches it once.
            Assert.Single(game.Sent("arena.fightLogShow"));
            game.Click("BattleLogScene/Canvas/btnTypePnl/btnPage1");
            // The second tab's rows differ from the first tab's, so its date line shows the tab's
            // list was loaded.
            Assert.True(game.RunUntil(() => game.Show().Contains(Row + "detail/lblDate \"2025-10-09 10:00\"")), game.Show());
            Assert.Contains(Row + "detail/lblTime \"2:05\"", game.Show());
            game.Click(Row + "btnDetail");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLogDetailCanvas") && game.Show().Contains("lblName \"Mira\"")), game.Show());
            game.Click(Row + "btnLook");
            Assert.True(game.RunUntil(() => game.Show().Contains("Battle1V1LoadScene/Canvas/redPanel/lblName \"Mira\"")), game.Show());
            // The replay asks for the result of the chosen record by its id, sent as a string.
            Assert.Equal("7001", (string)Assert.Single(game.Sent("arena.fightLogResult"))["id"]);
            Assert.True(game.RunUntil(() => !game.Loaded("Battle1V1LoadScene") && game.Show().Contains("BattleScene/Canvas/btnLose [click]")), game.Show());
            // Even though lose is clicked, the result screen shows the recorded outcome: blue wins
            // and red loses.
            game.Click("BattleScene/Canvas/btnLose");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLogResultScene/Canvas/bluePanel/lblName \"Hero\"")), game.Show());
            var shown = game.Show();
            Assert.Contains("BattleLogResultScene/Canvas/bluePanel/imgWin", shown);
            Assert.Contains("BattleLogResultScene/Canvas/redPanel/imgLose", shown);
            // A replay does not advance the daily quests.
            Assert.Empty(game.Sent("quest.update_daily"));
            game.Click("BattleLogResultScene/Canvas/btnClose");
            // Closing the result goes back to the main screen with the battle log still loaded.
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && game.Loaded("BattleLogScene") && !game.Loaded("BattleScene")), game.Show());
        }
    }
}

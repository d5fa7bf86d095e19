/*
 * Takes a login whose nav value is patched from the main screen into the arena's battle help and
 * its fixed battle, then checks the win and lose screens and the way back to the arena.
 * ToHelpBattle clicks through any help pages until the help scene loads, starts the battle and
 * waits for the load screen to finish. The tests count reward requests before clicking win or
 * lose, so that requests sent earlier do not count.
 */
using Xunit;

namespace HotFix.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// To the arena's battle help (a player who has not seen it yet), and into its fixed battle
        /// up to the battle stand-in's buttons, past the load screen with the player and progress.
        /// </summary>
        static void ToHelpBattle(Game game)
        {
            // Swaps the login's "nav":31 for "nav":15; the help screens below appear only with the
            // patched value.
            game.Answer("role.login", game.Read("role.login").Replace("\"nav\":31", "\"nav\":15"));
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            // The condition clicks the help page's top panel on every poll while it is clickable,
            // so any number of help pages are passed before BattleHelpScene loads.
            Assert.True(game.RunUntil(() =>
            {
                if (game.Show().Contains("NavHelpScene/Canvas/pnlTop [click]")) game.Click("NavHelpScene/Canvas/pnlTop");
                return game.Loaded("BattleHelpScene");
            }), game.Show());
            game.Click("BattleHelpScene/Canvas/pnlBattleHelp/btnStart");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoadScene/Canvas/playerPanel/lblName \"Hero\"")), game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoadScene/Canvas/playerPanel/Scrollbar/lblVal \"50%\"")), game.Show());
            Assert.True(game.RunUntil(() => !game.Loaded("BattleLoadScene") && game.Show().Contains("BattleScene/Canvas/btnWin [click]")), game.Show());
        }

        [Fact]
        public void AWonBattleShowsTheWinScreenItsRewardsAndGoesBackToTheArena()
        {
            using var game = new Game();
            // The canned reward answer has to be registered before the battle starts, because the
            // win screen asks for it as soon as it opens.
            game.Answer("arena.getWinReward", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"up_ladder_reward\":\"3 1 50\"}}");
            ToHelpBattle(game);
            // The help screen, gone with the battle's start, took its own mediator with it.
            Assert.False(game.Loaded("BattleHelpScene"));
            // A mediator still registered under that name after its scene closed would make this
            // lookup non-null.
            Assert.Null(PureMVC.Patterns.Facade.Instance.RetrieveMediator("BattleHelpMediator"));
            // The count taken before the click makes the check below ask for exactly one more
            // request, whatever was sent earlier.
            int asked = game.Sent("arena.getWinReward").Count;
            game.Click("BattleScene/Canvas/btnWin");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWinScene/Canvas/frmWin/btnClose [click]")), game.Show());
            Assert.Equal(asked + 1, game.Sent("arena.getWinReward").Count);
            Assert.DoesNotContain("BattleScene/Canvas/btnWin", game.Show());
            game.Click("BattleWinScene/Canvas/frmWin/btnClose");
            // Closing the win window starts the chest drop. The first background click opens it to
            // its card, and the second leaves for the arena.
            Assert.True(game.RunUntil(() => game.Show().Contains("ChestDropAndOpen(Clone)")), game.Show());
            game.Click("BattleWinScene/Canvas/pnlBG");
            Assert.True(game.RunUntil(() => game.Show().Contains("ChestDropAndOpen(Clone)/card")), game.Show());
            game.Click("BattleWinScene/Canvas/pnlBG");
            Assert.True(game.RunUntil(() => game.Loaded("ArenaScene") && !game.Loaded("BattleScene")), game.Show());
            // The arena's gold label is waited for, since it can update after the scene has
            // loaded.
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/InfoPlane/TopRightPanel/GoldPlane/lblVal \"550\"")), game.Show());
        }

        [Fact]
        public void ALostBattleShowsTheLoseScreenAndGoesBackToTheArena()
        {
            using var game = new Game();
            ToHelpBattle(game);
            int asked = game.Sent("arena.getWinReward").Count;
            game.Click("BattleScene/Canvas/btnLose");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoseScene/Canvas/btnClose [click]")), game.Show());
            Assert.False(game.Loaded("BattleWinScene"));
            // A loss sends no reward request, so the count stays where it was.
            Assert.Equal(asked, game.Sent("arena.getWinReward").Count);
            game.Click("BattleLoseScene/Canvas/btnClose");
            Assert.True(game.RunUntil(() => game.Loaded("ArenaScene") && !game.Loaded("BattleScene")), game.Show());
        }
    }
}

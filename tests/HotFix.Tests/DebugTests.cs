/*
 * Starts the game in its debug launcher and checks that malformed battle JSON is logged without
 * leaving the launcher, then that a valid packet plays a battle which ends back at the launcher.
 * The start scene is taken from the GAME_START_SCENE environment variable when the game is
 * created, so it is set first and cleared in finally for the tests that follow.
 */
using Xunit;

namespace HotFix.Tests
{
    public class DebugTests
    {
        [Fact]
        public void TheDebugLauncherStaysOpenOnMalformedJsonAndItsBattleEndsBackAtTheLauncher()
        {
            System.Environment.SetEnvironmentVariable("GAME_START_SCENE", "DebugScene");
            try
            {
                using var game = new Game();
                Assert.True(game.RunUntil(() => game.Show().Contains("DebugScene/Canvas/btnOk [click]")), game.Show());
                // The input is cut off after the opening bracket of the players array.
                game.Type("DebugScene/Canvas/InputText", "{\"gameType\": 2, \"players\": [");
                // ParseJson throws, which stops the handler before any scene loads; the game goes on.
                Player.Run("click DebugScene/Canvas/btnOk", TextWriter.Null);
                // Exactly one exception line is logged, and it names InvalidJsonException.
                Assert.Contains("InvalidJsonException", Assert.Single(game.Log, l => l.StartsWith("Exception:")));
                game.RunUntil(() => false, 0.3f);
                Assert.True(game.Loaded("DebugScene"));
                Assert.False(game.Loaded("BattleScene"));
                // A complete packet: game type 2 and one player on team 1.
                game.Type("DebugScene/Canvas/InputText", "{\"gameType\": 2, \"players\": [{\"playerId\": 100001, \"nickName\": \"SGVybw==\", \"team\": 1}]}");
                game.Click("DebugScene/Canvas/btnOk");
                Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoadScene/Canvas/playerPanel/lblName \"Hero\"")), game.Show());
                Assert.True(game.RunUntil(() => game.Show().Contains("BattleScene/Canvas/btnWin [click]") && !game.Loaded("DebugScene") && !game.Loaded("BattleLoadScene")), game.Show());
                // The closed load screen's progress reaches none of its objects again.
                game.RunUntil(() => false, 0.3f);
                // BattleScene must hold no Scrollbar after the load screen's progress keeps
                // running.
                Assert.DoesNotContain("BattleScene/Scrollbar", game.Show());
                // A try-out: nothing is recorded, and another packet can be pasted.
                game.Click("BattleScene/Canvas/btnWin");
                Assert.True(game.RunUntil(() => game.Show().Contains("DebugScene/Canvas/btnOk [click]") && !game.Loaded("BattleScene")), game.Show());
                // The count is still one, so the battle's end logged no exception of its own.
                Assert.Single(game.Log, l => l.StartsWith("Exception:"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("GAME_START_SCENE", null);
            }
        }
    }
}

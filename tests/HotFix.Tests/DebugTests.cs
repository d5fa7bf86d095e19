using Xunit;

namespace HotFix.Tests
{
    public class DebugTests
    {
        [Fact]
        public void TheDebugLauncherStartsABattleFromPastedJsonAndRefusesMalformedJson()
        {
            System.Environment.SetEnvironmentVariable("GAME_START_SCENE", "DebugScene");
            try
            {
                using var game = new Game();
                Assert.True(game.RunUntil(() => game.Show().Contains("DebugScene/Canvas/btnOk [click]")), game.Show());
                game.Type("DebugScene/Canvas/InputText", "{\"gameType\": 2, \"players\": [");
                // ParseJson throws, which stops the handler before any scene loads.
                Assert.Throws<Google.Protobuf.InvalidJsonException>(() => game.Click("DebugScene/Canvas/btnOk"));
                game.RunUntil(() => false, 0.3f);
                Assert.True(game.Loaded("DebugScene"));
                Assert.False(game.Loaded("BattleScene"));
                game.Type("DebugScene/Canvas/InputText", "{\"gameType\": 2, \"players\": [{\"playerId\": 100001, \"nickName\": \"SGVybw==\", \"team\": 1}]}");
                game.Click("DebugScene/Canvas/btnOk");
                Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoadScene/Canvas/playerPanel/lblName \"Hero\"")), game.Show());
                Assert.True(game.RunUntil(() => game.Show().Contains("BattleScene/Canvas/btnWin [click]") && !game.Loaded("DebugScene")), game.Show());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("GAME_START_SCENE", null);
            }
        }
    }
}

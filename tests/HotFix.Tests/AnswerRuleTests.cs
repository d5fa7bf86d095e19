/*
 * Runs the client against a local test server and checks how it handles each answer to one
 * request, role.updateHead. Role logs in, takes the RoleProxy from the facade, and sets up the
 * realm's service on the server's port. Once the service is ready it logs in as role 1001, then
 * runs frames until the role data is in. Each test must register its answer with game.Answer
 * before changeHead sends the request. It then checks the role's state, the shown scene lines and
 * the sent requests.
 */
using HotFix_Common;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>How ServiceRequest reads an answer: error codes, errorno, and the player changes a retval carries.</summary>
    public class AnswerRuleTests
    {
        /// <summary>Logs in and loads the role, with the realm's service set up as the loading screen does.</summary>
        static RoleProxy Role(Game game)
        {
            game.LogIn();
            var role = (RoleProxy)Facade.Instance.RetrieveProxy(RoleProxy.NAME);
            // The login call sits in the callback, so it is sent only after initLocalService has
            // finished.
            RemoteClient.Instance.initLocalService("127.0.0.1:" + game.Server.Port, "project" + VersionConfig.app_version, () => role.login(1001));
            // Data stays null until the login answer is applied, hence the null-conditional;
            // RunUntil returns false when it runs out of time, so the test fails rather than
            // hangs.
            Assert.True(game.RunUntil(() => role.Data?.info != null));
            return role;
        }

        [Fact]
        public void ChangesInTheRetvalApplyInOrderAndTheGainsShow()
        {
            using var game = new Game();
            var role = Role(game);
            // Trace of the expected gold: whatever the start, dec_gold takes 30, then role_gold
            // sets 80, then inc_gold adds 5, giving 85; inc_stone is 0, so stone keeps its login
            // value of 120.
            game.Answer("role.updateHead", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"errorno\":0,\"head\":2,\"dec_gold\":30,\"role_gold\":80,\"inc_gold\":5,\"inc_stone\":0}}");
            role.changeHead(2);
            Assert.True(game.RunUntil(() => role.Data.info.Head == 2));
            Assert.Equal(85, role.Data.Gold);
            Assert.Equal(120, role.Data.Stone);
            // Passing game.Show() as the message prints the whole scene dump when the wait fails.
            Assert.True(game.RunUntil(() => game.Show().Contains("GetItemScene/Canvas/frmWindow/itemList/Viewport/Content/show_get_item(Clone)/lblName \"Gold\"")), game.Show());
            Assert.Contains("show_get_item(Clone)/lblAmount \"x 5\"", game.Show());
            // Assert.Single also fails if the request went out twice; the guid and auth key must
            // be the session's values from the login.
            var sent = Assert.Single(game.Sent("role.updateHead"));
            Assert.Equal(5001, (int)sent["guid"]);
            Assert.Equal("k-1001", (string)sent["auth_key"]);
        }

        [Fact]
        public void AnErrornoShowsItsTextAndSkipsTheCallback()
        {
            using var game = new Game();
            var role = Role(game);
            // The error code is 0 here, so only the non-zero errorno inside retval makes this a
            // failure.
            game.Answer("role.updateHead", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"errorno\":93,\"head\":2}}");
            role.changeHead(2);
            Assert.True(game.RunUntil(() => game.Show().Contains("lblText \"This version is out of date. Please update the game.\"")), game.Show());
            // Head keeps its login value of 1 because the success callback never ran.
            Assert.Equal(1, role.Data.info.Head);
        }

        [Fact]
        public void CodeThreeForgetsTheTokenAndOkGoesBackToLogin()
        {
            using var game = new Game();
            var role = Role(game);
            game.Answer("role.updateHead", "{\"error\":{\"code\":3,\"msg\":\"Signed in elsewhere\"},\"retval\":null}");
            role.changeHead(2);
            Assert.True(game.RunUntil(() => game.Show().Contains("lblText \"Signed in elsewhere\"")), game.Show());
            // After error code 3 the stored token is the empty string.
            Assert.Equal("", XMLManage.Instance.getVal("token"));
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => game.Loaded("LoginScene") && !game.Loaded("RealmScene")), game.Show());
        }
    }
}

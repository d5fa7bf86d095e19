/*
 * Covers the profile screen reached through the settings. It checks the account fields and arena
 * record, buying and using an avatar, owning and using frames, renaming, logging out and deleting
 * the account. Answers are set on the harness before OpenProfile, or before the click whose
 * request needs them. Each test then waits for both the recorded request and the change on screen.
 * Expiry times are worked out from the server_time in the config.get answer, which the tests treat
 * as the clock the client judges by.
 */
using HotFix_Common;
using Xunit;

namespace HotFix.Tests
{
    public class PlayerInfoTests
    {
        const string Screen = "PlayerInfoScene/Canvas/";
        const string Rename = "PlayerInfoScene/Canvas/ChangeNameView(Clone)/frmWindow/";

        /// <summary>
        /// Matches the path's own line, either bare or followed by a space and its text, so a child
        /// path or a longer name does not count.
        /// </summary>
        static bool Shows(Game game, string path) => game.Show().Split('\n').Any(l => l == path || l.StartsWith(path + " "));

        /// <summary>Logs in (unless the game is at the main screen already), then through the settings to the profile.</summary>
        internal static void OpenProfile(Game game, bool logIn = true)
        {
            // Passing logIn as false lets a caller that is already on the main screen reuse the
            // route.
            if (logIn)
            {
                game.ToMain();
            }
            game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnSetup");
            Assert.True(game.RunUntil(() => Shows(game, "SetupScene/Canvas/frmWindow/group/playerInfo/btnPlayerInfo")), game.Show());
            game.Click("SetupScene/Canvas/frmWindow/group/playerInfo/btnPlayerInfo");
            // The profile's name label appearing is the sign that the screen is built.
            Assert.True(game.RunUntil(() => Shows(game, Screen + "infoPnl/lblName")), game.Show());
        }

        /// <summary>
        /// Wraps a retval in the success envelope with error code 0, as the harness answers.
        /// </summary>
        static string Answer(string retval) => "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":" + retval + "}";

        /// <summary>
        /// Looked up each time, so it reads the proxy registered by the current game.
        /// </summary>
        static RoleProxy Role => (RoleProxy)PureMVC.Patterns.Facade.Instance.RetrieveProxy("RoleProxy");

        [Fact]
        public void TheProfileShowsTheAccountAndTheArenaRecord()
        {
            using var game = new Game();
            OpenProfile(game);
            var shown = game.Show();
            Assert.Contains(Screen + "infoPnl/lblName \"Hero\"", shown);
            Assert.Contains(Screen + "infoPnl/lblGuid \"5001\"", shown);
            Assert.Contains(Screen + "infoPnl/lblLevel \"3\"", shown);
            Assert.Contains(Screen + "infoPnl/lblExp \"40\"", shown);
            Assert.Contains(Screen + "infoPnl/lblMonth \"No monthly card\"", shown);
            // The profile replaces both the main screen and the settings rather than opening over
            // them.
            Assert.False(game.Loaded("mainScene"));
            Assert.False(game.Loaded("SetupScene"));

            game.Click(Screen + "infoPnl/btnLast");
            Assert.True(game.RunUntil(() => game.Loaded("ArenaRecordScene")), game.Show());
            shown = game.Show();
            // Six wins in ten battles show as 60%.
            Assert.Contains("ArenaRecordScene/Canvas/list/imgWinOdds/Text \"60%\"", shown);
            Assert.Contains("ArenaRecordScene/Canvas/list/imgTimes/Text \"10\"", shown);
            Assert.Contains("ArenaRecordScene/Canvas/list/imgWinTimes/Text \"6\"", shown);
        }

        [Fact]
        public void AnAvatarIsBoughtThenUsed()
        {
            using var game = new Game();
            // The player had this avatar for a time that is over by the server's clock.
            var now = (long)Newtonsoft.Json.Linq.JObject.Parse(game.Read("config.get"))["retval"]["server_time"];
            // The list is inserted right after head so that it sits inside the role's login
            // answer.
            game.Answer("role.login", game.Read("role.login").Replace("\"head\":1,", "\"head\":1,\"head_list\":[{\"head_id\":3,\"catalog\":4,\"overdue_stamp\":" + (now - 60) + "}],"));
            OpenProfile(game);
            game.Click(Screen + "typePnl/btnType2");
            const string grid = Screen + "headPnl/itemList/Viewport/Content/New Game Object/";
            // The wait passes once three clickable heads are in the grid.
            Assert.True(game.RunUntil(() => game.Show().Split('\n').Count(l => l.StartsWith(grid) && l.EndsWith("[click]")) == 3), game.Show());
            // Owned heads come first: the last one is the one for sale (50 stone).
            var item = game.Show().Split('\n').Last(l => l.StartsWith(grid) && l.EndsWith("[click]")).Replace(" [click]", "");
            Assert.True(Shows(game, item + "/imgLock"));
            game.Click(item);
            Assert.True(game.RunUntil(() => game.Show().Contains(Screen + "showPnl/btnBuy/lblVal \"50\"")), game.Show());
            Assert.Contains(Screen + "showPnl/lblDesc \"The rogue, bought with stone.\"", game.Show());
            // A head that is not owned shows its price and no use button.
            Assert.False(Shows(game, Screen + "showPnl/btnUse"));

            // A purchase the server answers without the avatar leaves it for sale.
            game.Answer("role.buyHead", Answer("{}"));
            game.Click(Screen + "showPnl/btnBuy");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Buy this avatar?\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            // The test waits for the request and for the alert to close, then gives half a second
            // for any error from the empty answer to be logged.
            Assert.True(game.RunUntil(() => game.Sent("role.buyHead").Count == 1 && !game.Loaded("AlertScene")), game.Show());
            game.RunUntil(() => false, 0.5f);
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));
            // With no id in the answer, the head keeps its lock and stays for sale.
            Assert.True(Shows(game, item + "/imgLock") && Shows(game, Screen + "showPnl/btnBuy"));

            // With id 3 the purchase is taken: the lock goes and the use button appears.
            game.Answer("role.buyHead", Answer("{\"id\":3}"));
            game.Click(Screen + "showPnl/btnBuy");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Buy this avatar?\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => Shows(game, Screen + "showPnl/btnUse") && !Shows(game, item + "/imgLock")), game.Show());
            // Index 1 is the second buyHead request, the first being the one answered without an
            // id.
            Assert.Equal(3, (int)game.Sent("role.buyHead")[1]["id"]);
            Assert.NotNull(Role.Data.GetHeadById(3));

            game.Click(Screen + "showPnl/btnUse");
            // Using the avatar sets the role's Head to 3 and hides the panel's use button, while
            // the grid item gains a btnUse child.
            Assert.True(game.RunUntil(() => Role.Data.info.Head == 3 && !Shows(game, Screen + "showPnl/btnUse")), game.Show());
            Assert.Equal(3, (int)Assert.Single(game.Sent("role.updateHead"))["id"]);
            Assert.True(Shows(game, item + "/btnUse"));
        }

        [Fact]
        public void TheMonthlyCardsFrameIsOwnedAndUsed()
        {
            using var game = new Game();
            // Three days left by the server's clock, which config.get sets.
            var end = (long)Newtonsoft.Json.Linq.JObject.Parse(game.Read("config.get"))["retval"]["server_time"] + 86400 * 3 - 60;
            game.Answer("charge.getList", game.Read("charge.getList").Replace("\"month_end\":0", "\"month_end\":" + end));
            OpenProfile(game);
            Assert.Contains(Screen + "infoPnl/lblMonth \"3d\"", game.Show());
            game.Click(Screen + "typePnl/btnType3");
            const string grid = Screen + "framePnl/itemList/Viewport/Content/";
            Assert.True(game.RunUntil(() => game.Show().Split('\n').Count(l => l.StartsWith(grid) && l.EndsWith("[click]")) == 3), game.Show());
            // By catalog: the bronze frame (in use), the level 10 one (locked), the monthly card's.
            var items = game.Show().Split('\n').Where(l => l.StartsWith(grid) && l.EndsWith("[click]")).Select(l => l.Replace(" [click]", "")).ToList();
            // Before any click the panel describes the bronze frame, the one in use.
            Assert.Contains(Screen + "showPnl/lblDesc \"Bronze frame.\"", game.Show());
            // items[2], the third by catalog, is the monthly card's frame, which can be used while
            // the card lasts.
            game.Click(items[2]);
            Assert.True(game.RunUntil(() => game.Show().Contains(Screen + "showPnl/lblDesc \"Gold frame of the monthly card.\"") && Shows(game, Screen + "showPnl/btnUse")), game.Show());
            game.Click(Screen + "showPnl/btnUse");
            // Frame 3 becomes the role's frame, and the use button hides.
            Assert.True(game.RunUntil(() => Role.Data.info.Frame == 3 && !Shows(game, Screen + "showPnl/btnUse")), game.Show());
            Assert.Equal(3, (int)Assert.Single(game.Sent("role.updateFrame"))["id"]);
        }

        [Fact]
        public void ALockedFrameCannotBeUsed()
        {
            using var game = new Game();
            OpenProfile(game);
            game.Click(Screen + "typePnl/btnType3");
            const string grid = Screen + "framePnl/itemList/Viewport/Content/";
            Assert.True(game.RunUntil(() => game.Show().Split('\n').Count(l => l.StartsWith(grid) && l.EndsWith("[click]")) == 3), game.Show());
            var last = game.Show().Split('\n').Last(l => l.StartsWith(grid) && l.EndsWith("[click]")).Replace(" [click]", "");
            // month_end keeps its default here, so the monthly card's frame, the last one, shows a
            // lock.
            Assert.True(Shows(game, last + "/imgLock"));
            game.Click(last);
            Assert.True(game.RunUntil(() => game.Show().Contains(Screen + "showPnl/lblDesc \"Gold frame of the monthly card.\"")), game.Show());
            // A locked frame shows its description but no use button.
            Assert.False(Shows(game, Screen + "showPnl/btnUse"));
        }

        [Fact]
        public void TheRoleIsRenamedWithARandomOrATypedName()
        {
            using var game = new Game();
            OpenProfile(game);
            game.Click(Screen + "infoPnl/btnChange");
            // The rename window is a clone inside the profile canvas, so its paths start from
            // Rename.
            Assert.True(game.RunUntil(() => Shows(game, Rename + "btnRandom")), game.Show());
            game.Click(Rename + "btnRandom");
            var random = Player.Find(Rename + "RoleName").GetComponent<UnityEngine.UI.InputField>().text;
            Assert.Matches("^(Stone|Vale|Wren|Frost)(Ash|Briar|Cole|Dara)$", random);
            // The answer carries the generated name as char_name, which is what the client takes
            // as the new name.
            game.Answer("role.changeName", Answer("{\"char_name\":\"" + random + "\"}"));
            game.Click(Rename + "btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains(Screen + "infoPnl/lblName \"" + random + "\"") && !Shows(game, Screen + "ChangeNameView(Clone)")), game.Show());
            // The request sends the name under str.
            Assert.Equal(random, (string)Assert.Single(game.Sent("role.changeName"))["str"]);

            game.Click(Screen + "infoPnl/btnChange");
            Assert.True(game.RunUntil(() => Shows(game, Rename + "btnOk")), game.Show());
            // Typing the current name still sends a request, and the answer sets the name back.
            game.Type(Rename + "RoleName", "Hero");
            game.Answer("role.changeName", Answer("{\"char_name\":\"Hero\"}"));
            game.Click(Rename + "btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains(Screen + "infoPnl/lblName \"Hero\"") && !Shows(game, Screen + "ChangeNameView(Clone)")), game.Show());
            Assert.Equal("Hero", (string)game.Sent("role.changeName")[1]["str"]);
            // The screen's top bar label follows the new name as well.
            Assert.Contains(Screen + "InfoPlane/TopLetfPanel/lblName \"Hero\"", game.Show());
        }

        [Fact]
        public void AnEmptyNameIsRefusedAndAnAnswerWithoutANameChangesNothing()
        {
            using var game = new Game();
            // Every changeName answer in this test lacks char_name.
            game.Answer("role.changeName", Answer("{}"));
            OpenProfile(game);
            game.Click(Screen + "infoPnl/btnChange");
            Assert.True(game.RunUntil(() => Shows(game, Rename + "btnOk")), game.Show());
            // With the field empty, the client stops the click and an alert asks for a name.
            game.Click(Rename + "btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Please enter a name.\"")), game.Show());
            Assert.Empty(game.Sent("role.changeName"));
            game.Click("AlertScene/Canvas/window/btnOk");

            game.Type(Rename + "RoleName", "Taken");
            game.Click(Rename + "btnOk");
            Assert.True(game.RunUntil(() => game.Sent("role.changeName").Count == 1));
            // After the request is recorded, a short wait shows that the window stays open and the
            // role keeps its name.
            game.RunUntil(() => false, 0.3f);
            Assert.True(Shows(game, Rename + "btnOk"));
            Assert.Equal("Hero", Role.Data.info.Name);
        }

        [Fact]
        public void LoggingOutGoesBackToTheLoginForm()
        {
            using var game = new Game();
            OpenProfile(game);
            // btnType4 logs out after a confirmation.
            game.Click(Screen + "typePnl/btnType4");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Log out and return to the login screen?\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => Shows(game, "LoginScene/Canvas/frmLogin/loginBtn")), game.Show());
            Assert.False(game.Loaded("PlayerInfoScene"));
            // Logging out clears the saved token, username and deletetoken.
            Assert.Equal("", XMLManage.Instance.getVal("token"));
            Assert.Equal("", XMLManage.Instance.getVal("username"));
            Assert.Equal("", XMLManage.Instance.getVal("deletetoken"));
        }

        [Fact]
        public void DeletingTheAccountLogsOutAndTheLoginScreenSendsTheDeletionOnce()
        {
            using var game = new Game();
            OpenProfile(game);
            // btnType5 deletes the account after a confirmation. The log line records the SDK call
            // with the account and role names.
            game.Click(Screen + "typePnl/btnType5");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Delete this account? It cannot be undone.\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => Shows(game, "LoginScene/Canvas/frmLogin/loginBtn")), game.Show());
            Assert.Contains("SDKDeleteAccount alice Hero", game.Log);
            // deleteaccount is cleared along with the token, so the login screen has no deletion
            // left to send again.
            Assert.Equal("", XMLManage.Instance.getVal("deleteaccount"));
            Assert.Equal("", XMLManage.Instance.getVal("deletetoken"));
            Assert.Equal("", XMLManage.Instance.getVal("token"));
        }
    }
}

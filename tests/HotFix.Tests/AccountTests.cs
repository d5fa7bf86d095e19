/*
 * Drives the account flows end to end through the Game harness: the login form, signing in with a
 * saved token, sign-in on a platform chosen by environment variables, refused answers,
 * registration with its identity check and a later deletion, the age-tips panel, and undoing a
 * pending deletion. Each test builds a Game (disposed at the end of its `using` scope) and may
 * replace a server answer with Answer before the request that uses it goes out. It then drives
 * screens by node path with Click and Type and waits with RunUntil on a condition over the Show()
 * dump or the loaded scenes. Finally it checks the requests captured by Sent and the values
 * XMLManage keeps. Passing game.Show() as the assertion message puts the screen dump into any
 * failure.
 */
using Xunit;

namespace HotFix.Tests
{
    public class AccountTests
    {
        [Fact]
        public void LoggingInSendsTheFormAndEntersTheRealmWithItsNotice()
        {
            using var game = new Game();
            game.LogIn();
            var login = Assert.Single(game.Sent("account.login"));
            Assert.Equal("alice", (string)login["username"]);
            Assert.Equal("secret", (string)login["password"]);
            Assert.Equal("local", (string)login["platform"]);
            var realm = Assert.Single(game.Sent("account.loginToRealm"));
            Assert.Equal(1001, (int)realm["sig_uid"]);
            Assert.Equal("k-1001", (string)realm["auth_key"]);
            // The realm screen counts as entered only once the notice text is on screen, so the
            // wait is on that label rather than on a scene.
            Assert.True(game.RunUntil(() => game.Show().Contains("NoticeScene/Canvas/imgBg/sv/Viewport/lblText \"Welcome to the test realm.\"")), game.Show());
            Assert.False(game.Loaded("LoginScene"));
            // Token and name are stored through XMLManage after a successful login, and that is
            // where the saved-token tests put their values before booting.
            Assert.Equal("t-1001", XMLManage.Instance.getVal("token"));
            Assert.Equal("alice", XMLManage.Instance.getVal("username"));
        }

        [Fact]
        public void ASavedTokenLogsInByItselfWithTheSavedName()
        {
            // boot: false holds back the start so the token and name below can be stored first;
            // Player.Boot then starts with them already in place.
            using var game = new Game(boot: false);
            XMLManage.Instance.Change("token", "t-old");
            XMLManage.Instance.Change("username", "bob");
            Player.Boot();
            Assert.True(game.RunUntil(() => game.Loaded("RealmScene")), game.Show());
            var login = Assert.Single(game.Sent("account.login"));
            Assert.Equal("bob", (string)login["username"]);
            // The saved token is sent in place of a password, together with the saved name.
            Assert.Equal("t-old", (string)login["token"]);
        }

        [Fact]
        public void ARefusedSavedTokenBringsUpTheFormWithTheSavedNameToSignInAgain()
        {
            using var game = new Game(boot: false);
            XMLManage.Instance.Change("token", "t-old");
            XMLManage.Instance.Change("username", "bob");
            // Keeps the harness's accepted login answer so it can be put back after the refused
            // attempt.
            string accepted = game.Read("account.login");
            game.Answer("account.login", "{\"error\":{\"code\":7,\"msg\":\"Token expired\"},\"retval\":null}");
            Player.Boot();
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Token expired\"")), game.Show());
            // Moves to the login form while the alert is still up; the name field is already
            // filled with the saved name, so the user only types a password.
            game.ToLogin();
            Assert.Contains("LoginScene/Canvas/frmLogin/UserName \"bob\" [input]", game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            // Only the second attempt gets the accepted answer; the first one used the error
            // answer set before boot.
            game.Answer("account.login", accepted);
            game.Type("LoginScene/Canvas/frmLogin/Password", "secret");
            game.Click("LoginScene/Canvas/frmLogin/loginBtn");
            Assert.True(game.RunUntil(() => game.Loaded("RealmScene")), game.Show());
            // Index 1 is the retry from the form; index 0 is the refused token login.
            Assert.Equal("secret", (string)game.Sent("account.login")[1]["password"]);
        }

        [Fact]
        public void OnAnSdkPlatformTheSdksAccountSignsInAndTheSettingsOfferTheLanguage()
        {
            // Both variables are set before the Game is built so its start-up already sees them;
            // the finally block clears them so later tests run without a platform.
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "Local");
            Environment.SetEnvironmentVariable("GAME_SDK_ACCOUNT", "sdk-7");
            try
            {
                using var game = new Game();
                Assert.True(game.RunUntil(() => game.Loaded("RealmScene")), game.Show());
                var login = Assert.Single(game.Sent("account.login"));
                Assert.Equal("sdk-7", (string)login["username"]);
                Assert.Equal("Local", (string)login["platform"]);
                game.Click("RealmScene/Canvas/btnGo");
                // The second argument gives RunUntil a larger limit, because getting from the
                // realm through the loading scene into the main screen takes longer.
                Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("LoadingGame1Scene"), 20), game.Show());
                game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnSetup");
                Assert.True(game.RunUntil(() => game.Show().Contains("SetupScene/Canvas/frmWindow/group/locale/lblLocale/Text \"English\"")), game.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
                Environment.SetEnvironmentVariable("GAME_SDK_ACCOUNT", null);
            }
        }

        [Fact]
        public void WithoutAnSdkAccountTheTaptapPanelShowsAndItsButtonSignsInAgain()
        {
            // Only the platform is set and no SDK account, so no login can go out until the
            // panel's button is pressed.
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "Taptap");
            try
            {
                using var game = new Game();
                Assert.True(game.RunUntil(() => game.Show().Contains("LoginScene/Canvas/pnlTaptap/btnTaptap [click]")), game.Show());
                Assert.DoesNotContain("LoginScene/Canvas/frmLogin", game.Show());
                Assert.Empty(game.Sent("account.login"));
                // The account appears only after the panel is showing, so the button press is what
                // picks it up and signs in.
                Environment.SetEnvironmentVariable("GAME_SDK_ACCOUNT", "tap-1");
                game.Click("LoginScene/Canvas/pnlTaptap/btnTaptap");
                Assert.True(game.RunUntil(() => game.Loaded("RealmScene")), game.Show());
                var login = Assert.Single(game.Sent("account.login"));
                Assert.Equal("tap-1", (string)login["username"]);
                // The login's data field is itself a JSON string, so it is parsed to read the
                // platform inside it.
                Assert.Equal("Taptap", (string)Newtonsoft.Json.Linq.JObject.Parse((string)login["data"])["Platform"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
                Environment.SetEnvironmentVariable("GAME_SDK_ACCOUNT", null);
            }
        }

        [Fact]
        public void AnErrorAnswerShowsItsMessageAndStaysOnTheForm()
        {
            using var game = new Game();
            // Set before the form is submitted, so that single login gets the error answer.
            game.Answer("account.login", "{\"error\":{\"code\":2,\"msg\":\"Wrong password\"},\"retval\":null}");
            game.ToLogin();
            game.Click("LoginScene/Canvas/frmLogin/loginBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Wrong password\"")), game.Show());
            Assert.True(game.Loaded("LoginScene"));
            Assert.False(game.Loaded("RealmScene"));
            game.Click("AlertScene/Canvas/window/btnOk");
            // Pressing OK only removes the alert; the form stays loaded underneath it.
            Assert.True(game.RunUntil(() => !game.Loaded("AlertScene")));
        }

        [Fact]
        public void RegisteringChecksTheFormThenSendsItAsksForTheIdentityCheckAndADeletionNamesTheNewAccount()
        {
            // Walks through registration in three stages. An empty form and mismatched passwords
            // are rejected on the screen without sending anything. A matching form sends
            // account.register and stores the new token. The identity check then leads into the
            // realm. Deleting the account from the profile afterwards ends at the login form.
            using var game = new Game();
            game.ToLogin();
            game.Click("LoginScene/Canvas/frmLogin/registerBtn");
            Assert.True(game.RunUntil(() => game.Loaded("registerGameScene")));
            game.Click("registerGameScene/Canvas/btnRegisterOK");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Please enter a user name.\"")), game.Show());
            game.Type("registerGameScene/Canvas/UserName", "newplayer");
            game.Type("registerGameScene/Canvas/Password", "pw1");
            game.Type("registerGameScene/Canvas/Password1", "pw2");
            game.Click("registerGameScene/Canvas/btnRegisterOK");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"The two passwords differ.\"")), game.Show());
            // Neither rejected attempt reached the server.
            Assert.Empty(game.Sent("account.register"));

            game.Type("registerGameScene/Canvas/Password1", "pw1");
            game.Click("registerGameScene/Canvas/btnRegisterOK");
            Assert.True(game.RunUntil(() => game.Loaded("CertificationScene")), game.Show());
            var sent = Assert.Single(game.Sent("account.register"));
            Assert.Equal("newplayer", (string)sent["username"]);
            Assert.Equal("pw1", (string)sent["password"]);
            // Registration stores its own token, so the identity check and the realm run under the
            // new account.
            Assert.Equal("t-1002", XMLManage.Instance.getVal("token"));

            game.Type("CertificationScene/Canvas/frmWindow/InputCradId", "110101199001011234");
            game.Type("CertificationScene/Canvas/frmWindow/InputName", "Player");
            game.Click("CertificationScene/Canvas/frmWindow/btnOk");
            Assert.True(game.RunUntil(() => game.Loaded("RealmScene") && !game.Loaded("CertificationScene")), game.Show());
            var check = Assert.Single(game.Sent("account.certification"));
            Assert.Equal("110101199001011234", (string)check["idcard"]);

            // Deleting the new account from its profile names it to the SDK.
            game.Click("RealmScene/Canvas/btnGo");
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("LoadingGame1Scene"), 20), game.Show());
            // logIn: false because registration has already signed in.
            PlayerInfoTests.OpenProfile(game, logIn: false);
            game.Click("PlayerInfoScene/Canvas/typePnl/btnType5");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/btnOk [click]")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains("LoginScene/Canvas/frmLogin/loginBtn [click]")), game.Show());
            Assert.Contains("SDKDeleteAccount newplayer Hero", game.Log);
        }

        [Fact]
        public void TwoQuickTapsOnTheAgeTipsOpenOnePanelThatItsCloseButtonCloses()
        {
            // Clicks the age tips twice back to back; only one panel instance, the single
            // "(Clone)" path, may appear, and its close button removes it.
            using var game = new Game();
            game.LogIn();
            // Waits for the notice's close button first, so the realm screen is fully up before
            // the age tips are tapped.
            Assert.True(game.RunUntil(() => game.Show().Contains("NoticeScene/Canvas/imgBg/btnClose")), game.Show());
            const string panel = "RealmScene/Canvas/ageTipsPnl(Clone)";
            game.Click("RealmScene/Canvas/imgAgeTips");
            game.Click("RealmScene/Canvas/imgAgeTips");
            Assert.True(game.RunUntil(() => game.Show().Contains(panel + "/window/sv/Viewport/lblText \"Suitable for players aged 12 and over.\"")), game.Show());
            game.Click(panel + "/window/btnClose");
            Assert.True(game.RunUntil(() => !game.Show().Contains(panel)), game.Show());
        }

        [Fact]
        public void APendingDeletionAsksFirstAndStartingUndoesIt()
        {
            using var game = new Game();
            // A deletion stamp one day (86400 seconds) in the past.
            var stamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
            // Swaps the stamp into the harness's own login answer in place of its zero "deleted"
            // value, leaving the rest of that answer unchanged.
            game.Answer("account.login", game.Read("account.login").Replace("\"deleted\":0", "\"deleted\":" + stamp));
            game.LogIn();
            game.Click("RealmScene/Canvas/btnGo");
            // With a pending deletion, Go raises a confirmation instead of starting to load the
            // game.
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"This account is set to be deleted in 13d 23h")), game.Show());
            Assert.False(game.Loaded("LoadingGame1Scene"));
            game.Click("AlertScene/Canvas/window/btnOk");
            // Confirming sends exactly one undeleteAccount request.
            Assert.True(game.RunUntil(() => game.Sent("account.undeleteAccount").Count == 1));
        }
    }
}

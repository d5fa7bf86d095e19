/*
 * Follows the game from the realm screen, through the loading screen, to the main screen. It
 * checks that the init requests go out in a fixed order, that progress is reported, that a new
 * account names its role first, and that the heartbeat runs on the main screen. Start is the
 * shared entry: it logs in, presses the realm screen's start and waits for the loading scene.
 */
using Xunit;

namespace HotFix.Tests
{
    public class LoadingTests
    {
        /// <summary>From the realm screen's start button to the loading screen.</summary>
        static void Start(Game game)
        {
            // Logging in must come first, since the realm screen follows the login.
            game.LogIn();
            game.Click("RealmScene/Canvas/btnGo");
            Assert.True(game.RunUntil(() => game.Loaded("LoadingGame1Scene")), game.Show());
        }

        [Fact]
        public void LoadingRegistersTheListedProxiesInOrderAndOpensTheMainScreen()
        {
            using var game = new Game();
            Start(game);
            var progress = new HashSet<string>();
            Assert.True(game.RunUntil(() =>
            {
                // Every distinct progress line is gathered on each poll, because the label changes
                // between polls and only its last text would be left at the end.
                foreach (var line in game.Show().Split('\n').Where(l => l.StartsWith("LoadingGame1Scene/Canvas/Scrollbar/lblVal"))) progress.Add(line);
                return game.Loaded("mainScene") && !game.Loaded("LoadingGame1Scene");
            }, 20), game.Show());
            // At least three different progress texts show that the label moved during loading
            // instead of jumping straight to the end.
            Assert.True(progress.Count >= 3, string.Join(", ", progress));
            var commands = game.Server.Requests.Select(r => r.Value<string>("command")).ToList();
            var inits = new[] { "role.login", "config.get", "charge.getList", "arena.info", "card.getList", "items.getList", "quest.getInfo", "race.getInfo", "friend.getList", "mail.Init", "guild.init", "activityReward.getRewardActivity", "adventure_map.getInfo" };
            // Only the listed commands are kept, in the order first sent with repeats removed.
            // Other requests in between do not matter, but any reordering fails.
            Assert.Equal(inits, commands.Where(inits.Contains).Distinct().ToArray());
            // config.get carries the GUID of the role that logged in: 5001 here, and 5002 for the
            // newly created role in the next test.
            Assert.Equal(5001, (int)game.Sent("config.get")[0]["guid"]);
            var main = game.Show();
            Assert.Contains("mainScene/Canvas/InfoPlane/TopLetfPanel/lblName \"Hero\"", main);
            Assert.Contains("mainScene/Canvas/InfoPlane/TopRightPanel/GoldPlane/lblVal \"500\"", main);
            Assert.False(game.Loaded("RealmScene"));
        }

        [Fact]
        public void ANewAccountNamesItsRoleFirst()
        {
            using var game = new Game();
            // An empty retval for role.login gives an account without a role, so loading opens
            // role creation instead of the main screen.
            game.Answer("role.login", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{}}");
            Start(game);
            Assert.True(game.RunUntil(() => game.Show().Contains("CreateRoleScene/Canvas/frmWindow/lblTitle \"Name your hero\"")), game.Show());
            game.Click("CreateRoleScene/Canvas/frmWindow/loginBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Please enter a name.\"")), game.Show());
            // The empty name is stopped in the client, so no createRole request goes out.
            Assert.Empty(game.Sent("role.createRole"));
            game.Click("AlertScene/Canvas/window/btnOk");
            game.Click("CreateRoleScene/Canvas/frmWindow/btnRandom");
            var named = Player.Find("CreateRoleScene/Canvas/frmWindow/RoleName").GetComponent<UnityEngine.UI.InputField>().text;
            // A random name joins one of four first parts with one of four second parts.
            Assert.Matches("^(Stone|Vale|Wren|Frost)(Ash|Briar|Cole|Dara)$", named);
            game.Type("CreateRoleScene/Canvas/frmWindow/RoleName", "Newcomer");
            game.Click("CreateRoleScene/Canvas/frmWindow/loginBtn");
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("CreateRoleScene"), 20), game.Show());
            Assert.Equal("Newcomer", (string)Assert.Single(game.Sent("role.createRole"))["name"]);
            Assert.Equal(5002, (int)game.Sent("config.get")[0]["guid"]);
        }

        [Fact]
        public void TheHeartbeatGoesEveryFiveSecondsOnTheMainScreen()
        {
            using var game = new Game();
            Start(game);
            Assert.True(game.RunUntil(() => game.Loaded("mainScene"), 20));
            var beats = new List<DateTime>();
            // The hook is set only after the main screen loads, so only the beats from there on
            // are timed. The list is locked because the hook may run off the test thread.
            game.Server.OnRequest = (command, request) =>
            {
                if (command == "heartbeat.read") lock (beats) beats.Add(DateTime.UtcNow);
            };
            Assert.True(game.RunUntil(() => beats.Count >= 3, 25), beats.Count + " beats");
            // Averaged over two gaps, as a request's trip may take a moment longer one time.
            var gap = (beats[2] - beats[0]).TotalSeconds / 2;
            Assert.InRange(gap, 4.5, 5.6);
            // The first beat asks from marquee index 1.
            Assert.Equal(1, (int)game.Sent("heartbeat.read")[0]["marqueeIdx"]);
        }
    }
}

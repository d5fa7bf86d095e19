/*
 * Exercises the main screen. It covers the bottom tabs and the tab saved in PlayerPrefs, the
 * challenge buttons and the scenes they open, the locks set by level and by config, the top bar's
 * currency labels, the tip icons, and the step-by-step guide. Role and config answers are changed
 * before ToMain because loading reads both. Role edits fields of the harness's role.login answer,
 * and Shows looks for a path's own line in the dump.
 */
using HotFix_Common;
using UnityEngine;
using Xunit;

namespace HotFix.Tests
{
    public class MainScreenTests
    {
        const string Tabs = "mainScene/Canvas/bottomPlane/btnPanel/";
        const string Views = "mainScene/Canvas/tempPnl/";
        const string Challenge = "mainScene/Canvas/tempPnl/MainChallengeView/";

        /// <summary>Whether the object at the path is shown.</summary>
        static bool Shows(Game game, string path) => game.Show().Split('\n').Any(l => l == path || l.StartsWith(path + " "));

        /// <summary>The role's login answer with some fields set otherwise.</summary>
        static void Role(Game game, params (string field, string value)[] fields)
        {
            // Parses the current canned answer and sets each field under retval to the parsed
            // value, so 5 stays a number and a quoted value stays a string.
            var role = Newtonsoft.Json.Linq.JObject.Parse(game.Read("role.login"));
            foreach (var (field, value) in fields) role["retval"][field] = Newtonsoft.Json.Linq.JToken.Parse(value);
            game.Answer("role.login", role.ToString());
        }

        [Fact]
        public void EachBottomTabShowsItsViewAndTheMainScreenReopensOnTheSavedTab()
        {
            using var game = new Game();
            game.ToMain();
            Assert.True(game.RunUntil(() => Shows(game, Challenge + "btnPnl/imgArenaBtn")), game.Show());
            // Each entry is tab, view and saved tab number. btnCardGroup comes last, so 3 is saved
            // when the profile round trip starts.
            var tabs = new[] { ("btnCard", "CardView", "2"), ("btnCardGroup", "CardGroupView", "3"), ("btnQuest", "QuestView", "4"), ("btnMain", "MainChallengeView", "1"), ("btnCardGroup", "CardGroupView", "3") };
            foreach (var (button, view, saved) in tabs)
            {
                game.Click(Tabs + button);
                Assert.True(game.RunUntil(() => Shows(game, Views + view)), game.Show());
                // Lines with three slashes are direct children of tempPnl. Exactly one exists, so
                // a switch replaces the view rather than stacking it.
                Assert.Single(game.Show().Split('\n'), l => l.StartsWith(Views) && l.Count(c => c == '/') == 3);
                // MainTypeScene is the value the main screen reopens on, which is checked below.
                Assert.Equal(saved, PlayerPrefs.GetString("MainTypeScene"));
            }

            // The profile leaves the main screen and its close button loads it again.
            game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnSetup");
            Assert.True(game.RunUntil(() => Shows(game, "SetupScene/Canvas/frmWindow/group/playerInfo/btnPlayerInfo")), game.Show());
            game.Click("SetupScene/Canvas/frmWindow/group/playerInfo/btnPlayerInfo");
            Assert.True(game.RunUntil(() => game.Loaded("PlayerInfoScene") && !game.Loaded("mainScene")), game.Show());
            game.Click("PlayerInfoScene/Canvas/InfoPlane/btnClose");
            // Reloaded from the profile, the main screen opens on the saved troop view, not the
            // challenge view.
            Assert.True(game.RunUntil(() => Shows(game, Views + "CardGroupView")), game.Show());
            Assert.False(Shows(game, Views + "MainChallengeView"));
        }

        [Theory]
        [InlineData("btnPnl/imgArenaBtn", "ArenaScene")]
        [InlineData("btnPnl/imgDLDBtn", "MultiplayerScene")]
        [InlineData("btnPnl/btnAdventure", "AdventureScene")]
        [InlineData("btnPnl/ClassicBtn", "BattleLogScene")]
        [InlineData("leftBtnPnl/InnBtn", "ShopScene")]
        [InlineData("leftBtnPnl/ActivityBtn", "ActivityScene")]
        [InlineData("rightBtnPnl/NoviceBtn", "NoviceQuestScene")]
        [InlineData("rightBtnPnl/ShopBtn", "ShopScene")]
        public void AChallengeButtonOpensItsScreen(string button, string scene)
        {
            using var game = new Game();
            // Level 5 opens every mode; a role registered now still has its novice quests.
            Role(game, ("level", "5"), ("register_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
            game.Answer("activityReward.getPay", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"money\":0,\"money_today\":0}}");
            game.ToMain();
            Assert.True(game.RunUntil(() => Shows(game, Challenge + button)), game.Show());
            // No lock is shown at level 5, so the click opens the scene rather than an alert.
            Assert.False(Shows(game, Challenge + button + "/imgLock"));
            game.Click(Challenge + button);
            Assert.True(game.RunUntil(() => game.Loaded(scene)), game.Show());
        }

        [Fact]
        public void ModesAboveThePlayersLevelShowTheLockAndTheLevelTheyOpenAt()
        {
            using var game = new Game();
            // Raising open_challenge_level from 2 to 4 puts a mode above the role's level. Each
            // locked button's alert names its own level.
            game.Answer("config.get", game.Read("config.get").Replace("\"open_challenge_level\":2", "\"open_challenge_level\":4"));
            game.ToMain();
            Assert.True(game.RunUntil(() => Shows(game, Challenge + "btnPnl/imgDLDBtn/imgLock") && Shows(game, Challenge + "btnPnl/btnAdventure/imgLock")), game.Show());
            game.Click(Challenge + "btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Unlocks at level 5.\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => !game.Loaded("AlertScene")));
            game.Click(Challenge + "btnPnl/btnAdventure");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Unlocks at level 4.\"")), game.Show());
            // The half second gives any scene load started by the clicks time to show before the
            // test checks that none did.
            game.RunUntil(() => false, 0.5f);
            Assert.False(game.Loaded("MultiplayerScene"));
            Assert.False(game.Loaded("AdventureScene"));
        }

        [Fact]
        public void ModesSwitchedOffInTheConfigSayTheyAreClosed()
        {
            using var game = new Game();
            // Setting open_setup from [1,1] to [0,0] closes both modes, and each shows its own
            // closed message instead of its scene.
            game.Answer("config.get", game.Read("config.get").Replace("\"open_setup\":[1,1]", "\"open_setup\":[0,0]"));
            game.ToMain();
            game.Click(Challenge + "btnPnl/imgArenaBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"The arena is under maintenance. Please try again later.\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => !game.Loaded("AlertScene")));
            game.Click(Challenge + "btnPnl/btnAdventure");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"The adventure is being updated. Please try again later.\"")), game.Show());
            Assert.False(game.Loaded("ArenaScene"));
            Assert.False(game.Loaded("AdventureScene"));
        }

        [Fact]
        public void TheTopBarFollowsGoldStoneAndMoney()
        {
            using var game = new Game();
            game.ToMain();
            var role = (RoleProxy)PureMVC.Patterns.Facade.Instance.RetrieveProxy("RoleProxy");
            // Starting from 500 gold, 120 stone and 20 money, adding 25, -20 and 5 gives 525, 100
            // and 25.
            role.changeGold(25);
            role.changeStone(-20);
            role.changeMoney(5);
            const string bar = "mainScene/Canvas/InfoPlane/TopRightPanel/";
            Assert.True(game.RunUntil(() => game.Show().Contains(bar + "GoldPlane/lblVal \"525\"") && game.Show().Contains(bar + "StonePlane/lblVal \"100\"") && game.Show().Contains(bar + "MoneyPlane/lblVal \"25\"")), game.Show());
        }

        [Fact]
        public void TipIconsMarkWhatWaitsForThePlayer()
        {
            using var game = new Game();
            // Above level 3 the inn (no draw today) and the battle logs (never seen) get a tip too.
            Role(game, ("level", "4"));
            game.ToMain();
            Assert.True(game.RunUntil(() => Shows(game, Tabs + "btnQuest/img") && Shows(game, Challenge + "leftBtnPnl/InnBtn/img") && Shows(game, Challenge + "btnPnl/ClassicBtn/img")), game.Show());
            // Nothing waits on the card tab, so it gets no tip.
            Assert.False(Shows(game, Tabs + "btnCard/img"));
        }

        [Fact]
        public void AtLevelThreeOrAfterTodaysDrawTheInnHasNoTip()
        {
            using var game = new Game();
            // luck_draw_times records today's draw, so at level 4 only the battle-log tip appears.
            Role(game, ("luck_draw_times", "\"1 0\""), ("level", "4"));
            game.ToMain();
            Assert.True(game.RunUntil(() => Shows(game, Challenge + "btnPnl/ClassicBtn/img")), game.Show());
            Assert.False(Shows(game, Challenge + "leftBtnPnl/InnBtn/img"));
        }

        [Fact]
        public void ANewRoleIsGuidedStepByStepAndTheGuideClosesAfterItsLastStep()
        {
            using var game = new Game();
            // nav 0 means no step is done, so the main screen's welcome step starts.
            Role(game, ("nav", "0"));
            // The server keeps the step the guide saves.
            game.Answer("role.updateNav", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"nav\":2}}");
            game.ToMain();
            const string guide = "NavHelpScene/Canvas/";
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Welcome, commander! Let me show you around.\"")), game.Show());
            game.Click(guide + "pnlTop");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Tap the arena to fight your first battle.\"")), game.Show());

            // The troop tab has a guide of its own, whose last step is saved.
            game.Click(Tabs + "btnCardGroup");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Here you build the troops you take into battle.\"")), game.Show());
            game.Click(guide + "pnlTop");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Each race has its own troop. Fill it with your best cards.\"")), game.Show());
            // The steps in between are not saved. Only the troop guide's last step sends
            // role.updateNav.
            Assert.Empty(game.Sent("role.updateNav"));
            game.Click(guide + "pnlTop");
            Assert.True(game.RunUntil(() => !game.Loaded("NavHelpScene") && game.Sent("role.updateNav").Count == 1), game.Show());
            // The saved step index is 2, and skip is false because the guide was followed to its
            // end.
            Assert.Equal(2, (int)game.Sent("role.updateNav")[0]["idx"]);
            Assert.False((bool)game.Sent("role.updateNav")[0]["skip"]);
        }

        [Fact]
        public void AGuideStepAlreadySavedIsNotShownAgain()
        {
            using var game = new Game();
            // Steps 1 to 4 done (the card, troop and quest guides), step 5 (the main screen's) not.
            Role(game, ("nav", "15"));
            game.ToMain();
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Welcome, commander! Let me show you around.\"")), game.Show());
            game.Click(Tabs + "btnCardGroup");
            Assert.True(game.RunUntil(() => Shows(game, Views + "CardGroupView")), game.Show());
            // A short wait gives the troop guide time to appear if it were going to.
            game.RunUntil(() => false, 0.3f);
            Assert.Contains("\"Welcome, commander! Let me show you around.\"", game.Show());
            Assert.DoesNotContain("\"Here you build the troops you take into battle.\"", game.Show());
        }
    }
}

/*
 * Drives the quest screens through the running game: the daily quest tab opened from the main
 * screen, a claim and the gold it pays, box claims and progress updates that rebuild the list, and
 * the novice quest window with its Go button. Each screen test builds a Game, opens a list, then
 * polls the shown hierarchy with RunUntil and checks what was sent to the server with Sent. Rows
 * are reached by child index because every cloned row has the same name. The last test calls the
 * QuestInfo model directly and checks how it reads the server's digit strings.
 */
using HotFix_Common;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace HotFix.Tests
{
    public class QuestTests
    {
        /// <summary>
        /// Path prefixes of the daily and novice lists' Content objects; a row's child path
        /// appended to one gives the lines matched in game.Show().
        /// </summary>
        const string Daily = "mainScene/Canvas/tempPnl/QuestView/itemList/Viewport/Content";
        const string Novice = "NoviceQuestScene/Canvas/window/itemList/Viewport/Content";

        /// <summary>The button of a list's row, the rows sharing one name.</summary>
        static GameObject RowButton(string list, int row, string button) => Player.Get(list).transform.GetChild(row).Find("ActionPnl/" + button).gameObject;

        /// <summary>
        /// Waits for the inn quest's name so that a test starts with the daily list already built
        /// and not an empty Content.
        /// </summary>
        static void OpenQuestTab(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnQuest");
            Assert.True(game.RunUntil(() => game.Show().Contains(Daily + "/quest_item(Clone)/ActionPnl/lblName \"Draw once at the inn\"")), game.Show());
        }

        [Fact]
        public void TheQuestTabListsTodaysQuestsAndAClaimMarksItsRowDone()
        {
            using var game = new Game();
            OpenQuestTab(game);
            var shown = game.Show();
            Assert.Contains(Daily + "/quest_item(Clone)/ActionPnl/lblName \"Win 3 arena battles\"", shown);
            Assert.Contains(Daily + "/quest_item(Clone)/ActionPnl/Scrollbar/lblVal \"1/3\"", shown);
            Assert.Contains(Daily + "/quest_item(Clone)/ActionPnl/pnlReward/quest_reward_item(Clone)/lblAmount \"50\"", shown);
            // Quest 2 asks for level 5; Hero is level 3.
            Assert.DoesNotContain("Play a multiplayer battle", shown);
            // The path reaches whichever claim button is first; the checks below expect that row
            // to be quest 3 and the shown gold to become 550.
            game.Click(Daily + "/quest_item(Clone)/ActionPnl/btnGet");
            Assert.True(game.RunUntil(() => game.Show().Contains(Daily + "/quest_item(Clone)/ActionPnl/imgGet")), game.Show());
            Assert.Equal(3, (int)Assert.Single(game.Sent("quest.complete_daily"))["id"]);
            // No claim button is left anywhere after the claim, so that row was the only claimable
            // one.
            Assert.DoesNotContain("ActionPnl/btnGet", game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains("GoldPlane/lblVal \"550\"")), game.Show());
        }

        [Fact]
        public void ABoxClaimAndAnUpdateRebuildTheRows()
        {
            using var game = new Game();
            OpenQuestTab(game);
            var quest = (QuestProxy)Facade.Instance.RetrieveProxy(QuestProxy.NAME);
            // Keeps the first row; a Unity object destroyed by the rebuild compares equal to null,
            // which is how the wait below knows the rows were recreated rather than edited.
            var first = Player.Get(Daily).transform.GetChild(0).gameObject;
            quest.boxGet(1);
            Assert.True(game.RunUntil(() => first == null && Player.Get(Daily).transform.childCount == 2), game.Show());
            // Claiming box 1 sets the first of the six digits.
            Assert.Equal("100000", quest.info.Daily_box);
            Assert.Equal(1, (int)Assert.Single(game.Sent("quest.boxGet"))["id"]);
            first = Player.Get(Daily).transform.GetChild(0).gameObject;
            quest.updateDaily("3", 1);
            Assert.True(game.RunUntil(() => first == null && Player.Get(Daily).transform.childCount == 2), game.Show());
            var sent = Assert.Single(game.Sent("quest.update_daily"));
            Assert.Equal("3", (string)sent["id"]);
            Assert.Equal(1, (int)sent["amount"]);
        }

        [Fact]
        public void TheNoviceScreenClaimsAStepAndAGoButtonOpensItsWindow()
        {
            using var game = new Game();
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/rightBtnPnl/NoviceBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains(Novice + "/novice_quest_item(Clone)/ActionPnl/lblName \"Play 3 adventure battles\"")), game.Show());
            // Hero registered a day before the server's clock: six days of the week are left.
            Assert.Matches("NoviceQuestScene/Canvas/window/lblTime \"Ends in (6d 0h|5d 23h)\"", game.Show());
            // Claimable steps come first.
            ExecuteEvents.Click(RowButton(Novice, 0, "btnGet"));
            Assert.True(game.RunUntil(() => Player.Get(Novice).transform.childCount == 2 && RowButton(Novice, 1, "imgGet").activeSelf), game.Show());
            Assert.Equal(1, (int)Assert.Single(game.Sent("quest.complete_novice"))["id"]);
            Assert.Equal("0/3", RowButton(Novice, 0, "Scrollbar/lblVal").GetComponent<UnityEngine.UI.Text>().text);
            ExecuteEvents.Click(RowButton(Novice, 0, "btnGo"));
            Assert.True(game.RunUntil(() => game.Loaded("AdventureScene") && !game.Loaded("NoviceQuestScene")), game.Show());
        }

        [Fact]
        public void AClaimSetsTheQuestsStateFromTheAnswersDigits()
        {
            var info = new QuestInfo
            {
                List = new List<QuestDetail> { new QuestDetail { Id = 1 }, new QuestDetail { Id = 3 } },
                List_Novice = new List<NoviceQuestDetail> { new NoviceQuestDetail { Id = 1, Require = 1, Number = 1 }, new NoviceQuestDetail { Id = 2, Require = 3 } },
                Daily_box = "000000",
            };
            // The assertions expect the digit at position Id−1: with "001" quest 1 reads index 0
            // ('0') and quest 3 reads index 2 ('1').
            info.updateComplete("001");
            Assert.Equal(0, info.GetQuestDetailById(1).Complete);
            Assert.Equal(1, info.GetQuestDetailById(3).Complete);
            // The first space-separated value becomes quest 1's progress.
            info.updateDaily("2 0 5");
            Assert.Equal(2, info.GetQuestDetailById(1).Number);
            // Box 2 sets the second digit, so "000000" becomes "010000".
            info.updateDailyBox(2);
            Assert.Equal("010000", info.Daily_box);
            Assert.Equal(1, info.GetShowNoviceQuest().Id);
            // Step 1 is flagged claimed, so step 2 becomes the shown step and the list's Sort
            // values become 2 and 1.
            info.updateNoviceComplete("10");
            Assert.Equal(2, info.GetShowNoviceQuest().Id);
            Assert.Equal(new[] { 2, 1 }, info.GetNoviceList().Select(q => q.Sort).ToArray());
            info.updateNoviceComplete("11");
            // With both steps claimed there is no step left to show.
            Assert.Null(info.GetShowNoviceQuest());
        }
    }
}

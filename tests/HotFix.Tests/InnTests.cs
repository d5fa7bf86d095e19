/*
 * Opens the inn's lottery view from the main screen. It checks a draw with the spinning halo and a
 * draw with the animation skipped, then the paid refresh of the slots, and how a slot reads its
 * server object. Results are read from the harness's dump, where each line is a path followed by
 * its label text in quotes.
 */
using HotFix_Common;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    public class InnTests
    {
        /// <summary>
        /// The lottery view is a clone inside the shop scene's list, so every path here starts from
        /// it.
        /// </summary>
        const string Inn = "ShopScene/Canvas/shopItemList/Content/tempPnl/LootRewardView(Clone)";

        static void Open(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/InnBtn");
            // A slot label appearing shows that the inn.getLotteryInfo answer has been applied.
            // The dump is passed as the failure message.
            Assert.True(game.RunUntil(() => game.Show().Contains(Inn + "/itemListPnl/item6/lblName \"Diamonds\"")), game.Show());
            Assert.Single(game.Sent("inn.getLotteryInfo"));
        }

        [Fact]
        public void ADrawStopsTheHaloOnTheDrawnSlotAndThenShowsTheReward()
        {
            using var game = new Game();
            Open(game);
            var shown = game.Show();
            Assert.Contains(Inn + "/itemListPnl/item4/lblAmount \"300\"", shown);
            Assert.Contains(Inn + "/btnPnl/btnBuy5/lblStone \"140\"", shown);
            // The paid single-draw button is not shown before the free draw. The trailing space
            // limits the match to the button's own line and leaves out its children.
            Assert.DoesNotContain(Inn + "/btnPnl/btnBuy1 ", shown);
            // The time of the click lets the test measure how long the reward took to appear.
            var clicked = DateTime.UtcNow;
            game.Click(Inn + "/btnPnl/btnBuyFree");
            // The limit of 15 leaves room for the spin before the reward popup shows.
            Assert.True(game.RunUntil(() => game.Show().Contains("GetItemScene/Canvas/frmWindow/itemList/Viewport/Content/show_get_item(Clone)/lblAmount \"x 100\""), 15), game.Show());
            // The halo spins for about two seconds before it stops on the drawn slot.
            Assert.True((DateTime.UtcNow - clicked).TotalSeconds > 1.5);
            Assert.Equal(1, (int)Assert.Single(game.Sent("inn.lottery"))["times"]);
            shown = game.Show();
            Assert.Contains(Inn + "/showPnl/itemPnl(Clone)", shown);
            // After the draw the single-draw button shows 9 left, and gold goes from 500 to 600
            // with the 100 reward.
            Assert.Contains(Inn + "/btnPnl/btnBuy1/lblTips \"Left today: 9\"", shown);
            Assert.Contains("GoldPlane/lblVal \"600\"", shown);
            // The draw counts for the daily and novice inn quests.
            Assert.Equal("3", (string)Assert.Single(game.Sent("quest.update_daily"))["id"]);
            Assert.Equal("4", (string)Assert.Single(game.Sent("quest.update_novice"))["id"]);
        }

        [Fact]
        public void WithTheAnimationSkippedTheRewardShowsAtOnceAndARefreshRedrawsTheSlots()
        {
            using var game = new Game();
            Open(game);
            // The toggle saves INN_ANIMATION as 1. With that set, the draw below shows the reward
            // without the halo moving.
            game.Click(Inn + "/Toggle");
            Assert.Equal("1", XMLManage.Instance.getVal("INN_ANIMATION"));
            game.Click(Inn + "/btnPnl/btnBuyFree");
            Assert.True(game.RunUntil(() => game.Show().Contains("show_get_item(Clone)/lblAmount \"x 100\"") && game.Show().Contains(Inn + "/showPnl/itemPnl(Clone)")), game.Show());
            // No spin: the halo never moved.
            Assert.Equal(UnityEngine.Vector3.zero, Player.Get(Inn + "/imgHalo").transform.position);
            // Refresh asks for confirmation first. Only the alert's OK sends inn.refresh_lottery;
            // the answer redraws item1 and brings stones down to 100.
            game.Click(Inn + "/btnRefresh");
            Assert.True(game.RunUntil(() => game.Show().Contains("\"Refresh the inn's rewards for 20 stones?\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains(Inn + "/itemListPnl/item1/lblAmount \"200\"")), game.Show());
            Assert.Single(game.Sent("inn.refresh_lottery"));
            Assert.True(game.RunUntil(() => game.Show().Contains("StonePlane/lblVal \"100\"")), game.Show());
        }

        [Fact]
        public void ASlotShowsTheThirdNumberOfItsLootsAndItsBoxAndTagName()
        {
            // The two-argument constructor keeps 4 as Tag, and GetName reads the gold icon as
            // Gold. An object with only icon_type makes the one-argument constructor throw.
            var slot = new LotteryDetail(4, new AMF.AMFObject { ["icon_type"] = 3, ["icon"] = "Icon_Gold", ["loots"] = "3 1 300", ["frame"] = "2", ["box"] = 1 });
            Assert.Equal(4, slot.Tag);
            Assert.Equal("300", slot.Loots.Split(' ')[2]);
            Assert.Equal("Gold", slot.GetName());
            Assert.Throws<NullReferenceException>(() => new LotteryDetail(new AMF.AMFObject { ["icon_type"] = 3 }));
        }
    }
}

/*
 * Drives the shop, its item window and the inn's loot views through the Game harness. Server
 * replies are replaced with Answer before the screen that needs them acts. Results are read from
 * the Show dump and from the requests recorded by Sent. Prices, limits left and the top bar's gold
 * and stones are traced through buys, a refused buy, a daily top-up reward and a month card.
 */
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The shop (ShopScene from the challenge tab's shop and inn buttons), its item window and the loot views.</summary>
    public class ShopTests
    {
        const string Shop = "ShopScene/Canvas/shopItemList/Content/";
        const string GoldPack = Shop + "hotPnl/itemList/Content/item_1";
        const string Top = "ShopScene/Canvas/InfoPlane/TopRightPanel/";
        const string Reward = Shop + "rechargePnl/rewardPnl/";

        /// <summary>
        /// Wraps a retval in a reply envelope whose error code is 0, as every answer in these tests
        /// uses.
        /// </summary>
        static string Ok(string retval) => "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":" + retval + "}";

        /// <summary>From the main screen's shop button to the goods listed.</summary>
        static void OpenShop(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/rightBtnPnl/ShopBtn");
            // The shop counts as open once the gold pack's name is listed.
            Assert.True(game.RunUntil(() => game.Show().Contains(GoldPack + "/lblName \"Gold pack\"")), game.Show());
        }

        static void OpenGoldPack(Game game)
        {
            game.Click(GoldPack);
            Assert.True(game.RunUntil(() => game.Show().Contains("ShopItemScene/Canvas/window/lblDesc \"1000 gold.\"")), game.Show());
        }

        [Fact]
        public void TheShopListsTheGoodsAndABuyOfTheChosenAmountChangesTheTopBar()
        {
            using var game = new Game();
            // The reply reports 2 bought, 100 stones taken and 2000 gold given; the assertions
            // below trace these numbers onto the screen.
            game.Answer("shop.buy", Ok("{\"errorno\":0,\"catalog\":2,\"tag\":1,\"buy\":2,\"dec_stone\":100,\"inc_gold\":2000}"));
            OpenShop(game);
            var shop = game.Show();
            // Before buying, the gold pack costs 50 and 5 are left.
            Assert.Contains(GoldPack + "/goldPanel/lblVal \"50\"", shop);
            Assert.Contains(GoldPack + "/lblDesc \"5\"", shop);
            Assert.Contains(Shop + "hotPnl/itemList/Content/item_2/lblName \"Stone pack\"", shop);
            Assert.Contains(Shop + "tehuiPnl/xinshouPnl/item1/goldPanel/lblVal \"500\"", shop);
            Assert.Contains(Shop + "hotPnl/lblVip \"No month card\"", shop);
            OpenGoldPack(game);
            // The amount starts at 1 of the 5 left.
            Assert.Contains("ShopItemScene/Canvas/window/buyPnl/Slider/lblVal \"1/5\"", game.Show());
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnInc");
            // Two packs at 50 each: the buy button shows 100.
            Assert.Contains("ShopItemScene/Canvas/window/buyPnl/btnBuy/lblVal \"100\"", game.Show());
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnBuy");
            // Gold rises by the reply's 2000 to 2500, and the item window closes.
            Assert.True(game.RunUntil(() => game.Show().Contains(Top + "GoldPlane/lblVal \"2500\"") && !game.Loaded("ShopItemScene")), game.Show());
            var sent = Assert.Single(game.Sent("shop.buy"));
            // The request carries the catalog, tag and chosen amount, not the reply's buy count.
            Assert.Equal(new[] { 2, 1, 2 }, new[] { (int)sent["catalog"], (int)sent["tag"], (int)sent["amount"] });
            // Stones fall by the reply's 100, from 120 to 20.
            Assert.True(game.RunUntil(() => game.Show().Contains(Top + "StonePlane/lblVal \"20\"")), game.Show());
            // The limit left drops by the two bought, from 5 to 3.
            Assert.Contains(GoldPack + "/lblDesc \"3\"", game.Show());
            // What was bought shows in the reward view.
            Assert.True(game.RunUntil(() => game.Show().Contains("GetItemScene/Canvas/frmWindow/itemList/Viewport/Content/show_get_item(Clone)/lblAmount \"x 2000\"")), game.Show());
        }

        [Fact]
        public void TheInnButtonOpensTheLootRewardViewAndItsOddsAndTheShopOpenAndClose()
        {
            using var game = new Game();
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/InnBtn");
            // The inn opens the loot view inside the shop scene's temporary panel rather than as
            // its own scene.
            const string loot = Shop + "tempPnl/LootRewardView(Clone)/";
            Assert.True(game.RunUntil(() => game.Show().Contains(loot + "btnPnl/btnBuy5/lblStone \"140\"")), game.Show());
            Assert.Single(game.Sent("inn.getLotteryInfo"));
            game.Click(loot + "pnlPrivacy");
            // The odds window counts as loaded once its close button is clickable.
            Assert.True(game.RunUntil(() => game.Show().Contains("LootRewardOddsScene/Canvas/oddTipsPnl/btnClose [click]")), game.Show());
            game.Click("LootRewardOddsScene/Canvas/oddTipsPnl/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("LootRewardOddsScene")), game.Show());
            Assert.Contains(loot + "pnlPrivacy [click]", game.Show());
            // The shop closes back to the main screen's tab.
            game.Click("ShopScene/Canvas/InfoPlane/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("ShopScene")), game.Show());
            Assert.Contains("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/InnBtn [click]", game.Show());
            // On failure the message lists every scene sent, in order.
            Assert.True(game.RunUntil(() => (string)game.Sent("account.switchScene").Last()["scene"] == "MainChallengeView"), string.Join(",", game.Sent("account.switchScene").Select(s => s["scene"])));
        }

        [Fact]
        public void TheDailyChargeRewardIsClaimedOnceTodaysTopUpReachesItsTier()
        {
            using var game = new Game();
            // Today's top-up of 60 exactly meets the first tier.
            game.Answer("charge.getList", Ok("{\"info\":{\"daily_charge\":60,\"month_get\":\"0\",\"month_end\":0,\"money\":60,\"pay_first\":\"000\"}}"));
            OpenShop(game);
            Assert.Contains(Reward + "Scrollbar/lblVal \"60/60\"", game.Show());
            Assert.Contains(Reward + "lblDesc \"Top up 60: 100 stones\"", game.Show());
            game.Click(Reward + "btnGet");
            // Claimed, the bar moves on to the next tier of 300 while today's 60 stays.
            Assert.True(game.RunUntil(() => game.Show().Contains(Reward + "Scrollbar/lblVal \"60/300\"")), game.Show());
            Assert.Equal(1, (int)Assert.Single(game.Sent("shop.getDailyChargeReward"))["sort"]);
            Assert.Contains(Reward + "lblDesc \"Top up 300: 500 stones\"", game.Show());
            // The claimed 100 stones raise the top bar from 120 to 220.
            Assert.True(game.RunUntil(() => game.Show().Contains(Top + "StonePlane/lblVal \"220\"")), game.Show());
            // The next tier needs 300: the button sends nothing.
            game.Click(Reward + "btnGet");
            // Half a second of running gives a request time to appear, if one were sent.
            game.RunUntil(() => false, 0.5f);
            Assert.Single(game.Sent("shop.getDailyChargeReward"));
        }

        [Fact]
        public void TooLittleToPayIsRefusedWithTheServersTextAndNothingChanges()
        {
            using var game = new Game();
            // The reply carries errorno 12 beside buy and price fields, and none of them may be
            // applied.
            game.Answer("shop.buy", Ok("{\"errorno\":12,\"catalog\":2,\"tag\":1,\"buy\":1,\"dec_stone\":50,\"inc_gold\":1000}"));
            OpenShop(game);
            OpenGoldPack(game);
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnBuy");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Not enough stones.\"")), game.Show());
            Assert.True(game.Loaded("ShopItemScene"));
            // Gold, stones and the limit left keep their starting 500, 120 and 5.
            Assert.Contains(Top + "GoldPlane/lblVal \"500\"", game.Show());
            Assert.Contains(Top + "StonePlane/lblVal \"120\"", game.Show());
            Assert.Contains(GoldPack + "/lblDesc \"5\"", game.Show());
        }

        [Fact]
        public void TheItemWindowSellsWhatIsLeftOfTheLimitAndAtLeastOne()
        {
            using var game = new Game();
            // With this shop info the gold pack shows 2 left.
            game.Answer("shop.getInfo", Ok("{\"list\":[{\"catalog\":1,\"tag\":1,\"box\":1,\"buy\":0},{\"catalog\":2,\"tag\":1,\"box\":2,\"buy\":3}]}"));
            OpenShop(game);
            Assert.Contains(GoldPack + "/lblDesc \"2\"", game.Show());
            OpenGoldPack(game);
            Assert.Contains("ShopItemScene/Canvas/window/buyPnl/Slider/lblVal \"1/2\"", game.Show());
            // At 1, the decrease button keeps the amount at 1.
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnDec");
            Assert.Contains("ShopItemScene/Canvas/window/buyPnl/Slider/lblVal \"1/2\"", game.Show());
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnInc");
            game.Click("ShopItemScene/Canvas/window/buyPnl/btnInc");
            // Two increases from 1 stop at the limit of 2.
            Assert.Contains("ShopItemScene/Canvas/window/buyPnl/Slider/lblVal \"2/2\"", game.Show());
            game.Click("ShopItemScene/Canvas/window/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("ShopItemScene")), game.Show());
            Assert.Empty(game.Sent("shop.buy"));
        }

        [Fact]
        public void AMonthCardBoughtShowsItsDaysLeft()
        {
            using var game = new Game();
            OpenShop(game);
            // Two days and a little are shown as three.
            long end = ConfigDataUtils.Instance().GetNowTime() + 2 * 86400 + 600;
            // The reply is set only after the shop is open, since only the buy needs it.
            game.Answer("shop.buy", Ok("{\"errorno\":0,\"catalog\":1,\"tag\":1,\"buy\":1,\"month_end\":" + end + "}"));
            game.Click(Shop + "hotPnl/btnMonthCard");
            Assert.True(game.RunUntil(() => game.Loaded("ShopItemScene")), game.Show());
            game.Click("ShopItemScene/Canvas/window/btnBuy");
            Assert.True(game.RunUntil(() => game.Show().Contains(Shop + "hotPnl/lblVip \"Month card: 3 days left\"")), game.Show());
            // Only catalog, tag and amount of the sent request are compared, each 1.
            Assert.Equal(new[] { 1, 1, 1 }, Assert.Single(game.Sent("shop.buy")).Properties().Where(p => p.Name is "catalog" or "tag" or "amount").Select(p => (int)p.Value).ToArray());
        }
    }
}

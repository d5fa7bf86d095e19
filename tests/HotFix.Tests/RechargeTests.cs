/*
 * Tests the shop's diamond packs end to end: the order the game asks the server for, the store
 * purchase, and the server check that credits the diamonds and today's top-up. OpenPacks preloads
 * the answers for charge.addOrder and charge.checkOrder before opening the shop, so each test only
 * clicks and then looks at what was sent, what StoreStandIn holds pending and what the shop shows.
 * The Editor platform test sets an environment variable for the process and clears it in finally
 * so it cannot reach later tests.
 */
using UnityEngine.Purchasing;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The shop's top-up packs: an order through the billing, which stays unpaid until the store is paid.</summary>
    public class RechargeTests
    {
        const string Packs = "ShopScene/Canvas/shopItemList/Content/rechargePnl/itemList1/Viewport/Content/shop_r_item(Clone)";
        /// <summary>
        /// Money is the diamond balance and Today the text of the daily top-up bar; both are
        /// matched as shown lines.
        /// </summary>
        const string Money = "ShopScene/Canvas/InfoPlane/TopRightPanel/MoneyPlane/lblVal";
        const string Today = "ShopScene/Canvas/shopItemList/Content/rechargePnl/rewardPnl/Scrollbar/lblVal";

        /// <summary>
        /// Wraps a result in the server's answer envelope with error code 0 and an empty message.
        /// </summary>
        static string Ok(string retval) => "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":" + retval + "}";

        /// <summary>The shop with its packs listed; the last one listed (pack 3, 980 diamonds) is the one a click on the path takes.</summary>
        static void OpenPacks(Game game)
        {
            // The order is a JSON string inside the answer, hence the doubled escaping; its order
            // number 5001-7 and product 3 are what the tests look for later.
            game.Answer("charge.addOrder", Ok("{\"errorno\":0,\"order\":\"{\\\"CpOrderNumber\\\":\\\"5001-7\\\",\\\"ProductId\\\":\\\"3\\\"}\"}"));
            // The check credits 980, which the payment test expects to see as a balance of 1000
            // and a day's top-up of 980.
            game.Answer("charge.checkOrder", Ok("{\"errorno\":0,\"payInfo\":{\"daily_charge\":980,\"money\":980,\"pay_first\":\"001\"},\"order\":{\"completed\":1,\"ballance\":1000,\"orderid\":\"5001-7\",\"platform_order_id\":\"StandIn.1\",\"isReOrder\":0}}"));
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/rightBtnPnl/ShopBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains(Packs + "/lblVal \"980Diamonds\"")), game.Show());
        }

        [Fact]
        public void APackMakesAnOrderThatTheBillingLeavesUnpaid()
        {
            using var game = new Game();
            OpenPacks(game);
            var shop = game.Show();
            Assert.Contains(Packs + "/lblVal \"60Diamonds\"", shop);
            Assert.Contains(Packs + "/lblDesc \"14.99 USD\"", shop);
            Assert.Contains(Packs + "/TitlePnl/lblVal \"980\"", shop);
            game.Click(Packs);
            // Waits for the log line that carries "Code": 1 together with the order number.
            Assert.True(game.RunUntil(() => game.Log.Any(l => l.Contains("\"Code\": 1") && l.Contains("5001-7"))), string.Join("\n", game.Log));
            Assert.Equal(3, (int)Assert.Single(game.Sent("charge.addOrder"))["sku"]);
            Assert.Equal(new[] { "3" }, StoreStandIn.Pending);
            // A condition that never holds just runs the game for half a second, giving a check
            // time to be sent before asserting that none was.
            game.RunUntil(() => false, 0.5f);
            Assert.Empty(game.Sent("charge.checkOrder"));
            Assert.Contains(Money + " \"20\"", game.Show());
            Assert.Contains(Today + " \"0/60\"", game.Show());
        }

        [Fact]
        public void OnlyAPaymentInTheStoreHasTheOrderCheckedAndCredited()
        {
            using var game = new Game();
            OpenPacks(game);
            // Before any purchase has started there is nothing pending to pay, so Pay returns
            // false.
            Assert.False(StoreStandIn.Pay("3"));
            game.Click(Packs);
            Assert.True(game.RunUntil(() => StoreStandIn.Pending.Length == 1), game.Show());
            Assert.True(StoreStandIn.Pay("3"));
            Assert.True(game.RunUntil(() => game.Show().Contains(Money + " \"1000\"")), game.Show());
            var check = Assert.Single(game.Sent("charge.checkOrder"));
            Assert.Equal("5001-7", (string)check["orderId"]);
            Assert.Equal(0, (int)check["isReOrder"]);
            Assert.True(game.RunUntil(() => game.Show().Contains(Today + " \"980/60\"")), game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains("show_get_item(Clone)/lblAmount \"x 980\"")), game.Show());
            // The first-purchase bonus of pack 3 is gone, the others keep theirs.
            Assert.Equal(2, game.Show().Split('\n').Count(l => l.StartsWith(Packs + "/TitlePnl/lblVal")));
            Assert.Empty(StoreStandIn.Pending);
        }

        [Fact]
        public void OnTheEditorPlatformAPackGoesThroughTestChargeWhichCreditsNothing()
        {
            using var game = new Game();
            OpenPacks(game);
            // Set only after OpenPacks, so only the click takes the Editor route.
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "Editor");
            try
            {
                game.Click(Packs);
                Assert.True(game.RunUntil(() => game.Sent("charge.testCharge").Count == 1), game.Show());
                Assert.Equal(3, (int)game.Sent("charge.testCharge")[0]["idx"]);
                Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText")), game.Show());
            }
            finally
            {
                // In finally so that a failed assertion still leaves later tests on the normal
                // platform.
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
            }
            // Checked after the reset: the test charge made no order, left nothing pending and
            // moved neither the balance of 20 nor today's 0/60.
            Assert.Empty(game.Sent("charge.addOrder"));
            Assert.Empty(StoreStandIn.Pending);
            Assert.Contains(Money + " \"20\"", game.Show());
            Assert.Contains(Today + " \"0/60\"", game.Show());
        }
    }
}

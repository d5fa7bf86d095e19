/*
 * Tests the activity screen and ActivityRewardProxy. It covers which activities are listed, the
 * first-charge and daily-login panels, claiming their rewards, a day rollover while the screen is
 * open, the proxy's achievement, exchange and five-star calls, and the rules for the red tips.
 * Open reaches the main screen and opens the activity screen, which sends exactly one getPay
 * request. Some tests reach the proxy through the PureMVC Facade and reflection, and register a
 * Heard mediator that records the notifications it names so their bodies can be inspected.
 */
using System.Reflection;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    public class ActivityTests
    {
        /// <summary>
        /// Path prefixes into the activity screen; each panel is an instantiated prefab, hence
        /// "(Clone)".
        /// </summary>
        const string Scene = "ActivityScene/Canvas";
        const string FirstCharge = Scene + "/tempPnl/activity_first_charge(Clone)/pnlShow";
        const string DailyLogin = Scene + "/tempPnl/activity_daily_login(Clone)/itemList";

        static void Open(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/ActivityBtn");
            // The first-charge button's label appearing is the sign that the screen has built its
            // default panel.
            Assert.True(game.RunUntil(() => game.Show().Contains(FirstCharge + "/btnGet/imgText")), game.Show());
            Assert.Single(game.Sent("activityReward.getPay"));
        }

        [Fact]
        public void TheListShowsTheFirstChargeAndTheDailyLoginClaimsItsDay()
        {
            using var game = new Game();
            Open(game);
            var shown = game.Show();
            // Exactly two activity entries are listed, one line per item in the dump.
            Assert.Equal(2, shown.Split('\n').Count(l => l.EndsWith("/typeList/Viewport/Content/ActivityTypeItem(Clone) [click]")));
            // Only the daily login has something to claim.
            Assert.Single(shown.Split('\n'), l => l.EndsWith("ActivityTypeItem(Clone)/imgTips"));
            // With the harness's default getPay answer the first charge is unpaid, so its button
            // reads "Go", the state the shop test below relies on.
            Assert.Contains(FirstCharge + "/btnGet/imgText \"Go\"", shown);
            Assert.Contains(FirstCharge + "/item2/item/lblAmount \"500\"", shown);
            Assert.Contains(FirstCharge + "/attributes/hpPnl/lblVal \"1200\"", shown);
            Assert.Contains(FirstCharge + "/attributes/atkDistancePnl/lblVal \"Melee\"", shown);
            game.Click(Scene + "/typeList/Viewport/Content/ActivityTypeItem(Clone)");
            // Switching to the daily login marks day 1 as the day to claim.
            Assert.True(game.RunUntil(() => game.Show().Contains(DailyLogin + "/item1/imgSelect")), game.Show());
            Assert.Contains(DailyLogin + "/item3/itemPnl/item1/lblAmount \"1\"", game.Show());
            game.Click(DailyLogin + "/item1");
            Assert.True(game.RunUntil(() => game.Show().Contains(DailyLogin + "/item1/imgOk")), game.Show());
            Assert.Single(game.Sent("activityReward.login_reward"));
            // After the claim, no day is left marked as claimable.
            Assert.DoesNotContain(DailyLogin + "/item1/imgSelect", game.Show());
            Assert.DoesNotContain(DailyLogin + "/item2/imgSelect", game.Show());
            // The claim shows the reward popup and updates the gold shown in the top bar.
            Assert.True(game.RunUntil(() => game.Show().Contains("GetItemScene/Canvas") && game.Show().Contains(Scene + "/InfoPlane/TopRightPanel/GoldPlane/lblVal \"600\"")), game.Show());
        }

        [Fact]
        public void ANewDayWithNoActivityOnShowPassesTheScreenWithoutAFault()
        {
            using var game = new Game();
            // Every activity's show time is over, and the server's clock is 25 seconds before midnight.
            game.Answer("activityReward.getRewardActivity", game.Read("activityReward.getRewardActivity").Replace("2030-01-01", "2025-02-01"));
            var config = Newtonsoft.Json.Linq.JObject.Parse(game.Read("config.get"));
            // The server time given is 25 seconds before a midnight.
            config["retval"]["server_time"] = new DateTimeOffset(new DateTime(2025, 10, 11)).ToUnixTimeSeconds() - 25;
            game.Answer("config.get", config.ToString());
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/ActivityBtn");
            Assert.True(game.RunUntil(() => game.Loaded("ActivityScene")), game.Show());
            // The new day fetches the quests again and tells the screens.
            Assert.True(game.RunUntil(() => game.Sent("quest.getInfo").Count == 2, 40), game.Show());
            // Any exception written to the log during the rollover fails the test.
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void UnpaidTheFirstChargeGoesToTheShopAndPaidItClaims()
        {
            using var game = new Game();
            Open(game);
            game.Click(FirstCharge + "/btnGet");
            Assert.True(game.RunUntil(() => game.Loaded("ShopScene")), game.Show());
            Assert.Empty(game.Sent("activityReward.first_charge_reward"));
            // The activity screen leaves this preference for the shop before opening it.
            Assert.Equal(3, UnityEngine.PlayerPrefs.GetInt("OpenShopSceneType"));
        }

        [Fact]
        public void APaidFirstChargeClaimsItsRewardOnce()
        {
            using var game = new Game();
            // An answer with money paid turns the first charge into its claimable state.
            game.Answer("activityReward.getPay", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"money\":60,\"money_today\":60}}");
            Open(game);
            Assert.True(game.RunUntil(() => game.Show().Contains(FirstCharge + "/btnGet/imgText \"Claim\"")), game.Show());
            game.Click(FirstCharge + "/btnGet");
            Assert.True(game.RunUntil(() => game.Show().Contains(FirstCharge + "/btnGet/imgText \"Claimed\"")), game.Show());
            // The reward is requested once, and the claimed card then exists in CardProxy.
            Assert.Single(game.Sent("activityReward.first_charge_reward"));
            Assert.Contains(FirstCharge + "/item3/imgGet", game.Show());
            var cards = (CardProxy)Facade.Instance.RetrieveProxy(CardProxy.NAME);
            Assert.NotNull(cards.info.GetCardById(605));
        }

        /// <summary>Hears the notifications named.</summary>
        class Heard : Mediator
        {
            readonly string[] names;
            public readonly List<INotification> All = new List<INotification>();

            public Heard(params string[] names) : base("Heard")
            {
                this.names = names;
            }

            /// <summary>
            /// Interest in exactly the names given at construction, so only those notifications
            /// reach HandleNotification.
            /// </summary>
            public override IList<string> ListNotificationInterests() => names;

            /// <summary>
            /// Keeps every notification received, in arrival order, for the test to search.
            /// </summary>
            public override void HandleNotification(INotification notification) => All.Add(notification);
        }

        [Fact]
        public void AchievementExchangeAndFiveStarCallsSendTheirParametersAndPassTheAnswerOn()
        {
            using var game = new Game();
            game.ToMain();
            var proxy = Facade.Instance.RetrieveProxy("ActivityRewardProxy");
            // The proxy is held only through its interface, so its methods are called by name
            // through reflection.
            void Call(string method, params object[] args) => proxy.GetType().GetMethod(method).Invoke(proxy, args);
            var heard = new Heard("ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS", "ACTIVITY_EXCHANGE_SUCCESS", "ACTIVITY_SEND_FIVE_STARS_SUCCESS", "ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS");
            Facade.Instance.RegisterMediator(heard);
            Call("GetAchievementReward", 1);
            Call("ActivityExchange", 1, 1);
            Call("FiveStarsSend");
            Call("FiveStarsGet", 1);
            // Four notifications, one success for each of the four calls.
            Assert.True(game.RunUntil(() => heard.All.Count == 4), game.Show());
            Assert.Equal(1, (int)Assert.Single(game.Sent("activityReward.getAchievementReward"))["idx"]);
            var exchange = Assert.Single(game.Sent("activityReward.activityExchange"));
            Assert.Equal(1, (int)exchange["sort"]);
            Assert.Equal(1, (int)exchange["amount"]);
            Assert.Single(game.Sent("activityReward.sendFiveStars"));
            Assert.Equal(1, (int)Assert.Single(game.Sent("activityReward.getFiveStarsReward"))["sort"]);
            // The success notification carries the server's answer as its body, including the idx
            // that was sent.
            var achievement = (AMF.AMFObject)heard.All.Single(n => n.Name == "ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS").Body;
            Assert.Equal(1, (int)achievement["idx"]);
            Assert.True(game.RunUntil(() => game.Show().Contains("StonePlane/lblVal \"150\"")), game.Show());
        }

        [Fact]
        public void TheListShowsOnlyActivitiesWithinTheirShowTimesAndTheLoginTipWaitsADay()
        {
            using var game = new Game();
            game.ToMain();
            // Tip state is cleared so the checks below start from the proxy's current data alone.
            ActivityTipsUtils.Instance().Clear();
            // Info is read through reflection because the proxy is held only through its
            // interface.
            var info = (ActivityInfo)Facade.Instance.RetrieveProxy("ActivityRewardProxy").GetType().GetProperty("Info").GetValue(Facade.Instance.RetrieveProxy("ActivityRewardProxy"));
            // Only these two activities are within their show times, and in this order.
            Assert.Equal(new[] { "activity_first_charge", "activity_daily_login" }, info.GetActivityShowList().Select(a => a.GetVal("id").ToString()).ToArray());
            Assert.True(ActivityTipsUtils.Instance().Tip_activity_daily_login());
            Assert.False(ActivityTipsUtils.Instance().Tip_activity_first_charge());
            // A daily-login claim stamped now switches that tip off for the day.
            info.UpdateRoleRewardById(2, new RoleRewardDetail { Id = 2, Sort = 1, Stamp = ConfigDataUtils.Instance().GetNowTime(), Data = "", Extra = "" });
            Assert.False(ActivityTipsUtils.Instance().Tip_activity_daily_login());
            // Another claim with a zero stamp still leaves the tip off.
            info.UpdateRoleRewardById(2, new RoleRewardDetail { Id = 2, Sort = 3, Stamp = 0, Data = "", Extra = "" });
            Assert.False(ActivityTipsUtils.Instance().Tip_activity_daily_login());
            // Setting a paid total is enough to switch the first-charge tip on.
            info.Pay_all = 60;
            Assert.True(ActivityTipsUtils.Instance().Tip_activity_first_charge());
        }
    }
}

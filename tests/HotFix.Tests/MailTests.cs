/*
 * Checks the mail screen and the two types it reads. RewardItem parses one space-separated reward
 * entry, and MailDetail fills a locale template from a JSON content string. OpenMail waits until
 * the given number of rows each show an item image, so later clicks find built rows. The claim
 * tests follow a reward from the row's button to the popup, the role's gold and the TIPS_MAIL
 * setting, with answers set on the harness before each click.
 */
using AMF;
using HotFix_Common;
using PureMVC.Patterns;
using UnityEngine.UI;
using Xunit;

namespace HotFix.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Rows are named by mail id under this path, so row 3 below is the mail with id 3, not the
        /// third row.
        /// </summary>
        const string Rows = "MailScene/Canvas/frmWindow/itemList/Viewport/Content/";

        /// <summary>From the main screen's mail button to the list, with every row built.</summary>
        static void OpenMail(Game game, int rows)
        {
            game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnMail");
            // Counts the lines that end in a row's item image, one per mail, so the wait passes
            // only when exactly the expected rows exist.
            Assert.True(game.RunUntil(() => game.Show().Split('\n').Count(l => l.EndsWith("/ActionPnl/itemPnl/imgItem")) == rows), game.Show());
        }

        [Fact]
        public void TheListShowsEachMailAndClaimingPaysWithTheRewardPopup()
        {
            using var game = new Game();
            game.ToMain();
            OpenMail(game, 2);
            var list = game.Show();
            Assert.Contains(Rows + "1/ActionPnl/lblTitle \"Welcome, Hero! Here is some gold to start with.\"", list);
            Assert.Contains(Rows + "2/ActionPnl/lblTitle \"The new arena season has begun.\"", list);
            Assert.Equal("Icon_Gold.png", Player.Find(Rows + "1/ActionPnl/itemPnl/imgItem").GetComponent<Image>().sprite.name);
            // The second mail has no button to claim with.
            Assert.DoesNotContain(Rows + "2/ActionPnl/btnGet", list);

            game.Click(Rows + "1/ActionPnl/btnGet");
            Assert.True(game.RunUntil(() => game.Show().Contains("GetItemScene/Canvas/frmWindow/itemList/Viewport/Content/show_get_item(Clone)/lblAmount \"x 100\"")), game.Show());
            Assert.Equal(1, (int)Assert.Single(game.Sent("mail.getReward"))["id"]);
            // After the claim the row's button is gone, and the role's gold has gone from 500 to
            // 600.
            Assert.Null(Player.Find(Rows + "1/ActionPnl/btnGet"));
            Assert.Equal(600, ((RoleProxy)Facade.Instance.RetrieveProxy(RoleProxy.NAME)).Data.Gold);

            game.Click("GetItemScene/Canvas/frmWindow/btnGet");
            game.Click("MailScene/Canvas/frmWindow/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("MailScene") && !game.Loaded("GetItemScene")));
            Assert.True(game.Loaded("mainScene"));
        }

        [Fact]
        public void ARewardEntryIsTypeIdAndAmount()
        {
            // An entry is type, id and amount. For example, 3 1 200 is role property 1 with amount
            // 200, shown with the gold icon and frame_2.
            var gold = new RewardItem("3 1 200");
            Assert.Equal((RewardType.ROLE_PROPERTY, 1, 200, "Icon_Gold", "frame_2"), (gold.type, gold.id, gold.Amount, gold.icon, gold.frame));
            // Extra spaces are skipped. A card entry uses its id as the icon and gets frame_1.
            var card = new RewardItem(" 1  101 2 ");
            Assert.Equal((RewardType.card, 101, 2, "101", "frame_1"), (card.type, card.id, card.Amount, card.icon, card.frame));
            Assert.Equal("Icon_Money", new RewardItem("4 0 5").icon);
            // Two numbers are not enough, and parsing fails with FormatException.
            Assert.Throws<FormatException>(() => new RewardItem("3 1"));
        }

        [Fact]
        public void ContentFillsItsLocaleTemplateFromFormat()
        {
            // MailDetail is built directly, with no boot and no server.
            using var game = new Game(boot: false, server: false);
            AMFObject Mail(string content) => new AMFObject { { "id", 1 }, { "get", 0 }, { "stamp", "0" }, { "sender", "System" }, { "reward", "" }, { "title", "t" }, { "content", content } };
            // Template id 1 with format Ann fills the greeting. An unknown id gives an empty
            // string, and an empty content gives null.
            Assert.Equal("Welcome, Ann! Here is some gold to start with.", new MailDetail(Mail("{\"id\":\"1\",\"format\":[\"Ann\"]}")).content);
            Assert.Equal("", new MailDetail(Mail("{\"id\":\"99\",\"format\":[\"Ann\"]}")).content);
            Assert.Null(new MailDetail(Mail("")).content);
        }

        [Fact]
        public void TheMailTipClearsOnlyWhenNoRewardIsLeftAndOnlyTheFirstEntrySetsTheIcon()
        {
            using var game = new Game();
            // Mail 1 holds a card and then gold, and mail 3 holds only stones. Only the first
            // entry sets the row icon, so mail 1 shows 101.
            game.Answer("mail.getList", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"list\":[" +
                "{\"id\":1,\"get\":0,\"stamp\":\"0\",\"sender\":\"System\",\"title\":\"a\",\"reward\":\"1 101 2,3 1 100\",\"content\":\"\"}," +
                "{\"id\":3,\"get\":0,\"stamp\":\"0\",\"sender\":\"System\",\"title\":\"b\",\"reward\":\"3 2 10\",\"content\":\"\"}]}}");
            game.ToMain();
            // TIPS_MAIL is set before opening so the test can see when a claim clears it.
            XMLManage.Instance.Change("TIPS_MAIL", "1");
            OpenMail(game, 2);
            Assert.Equal("101.png", Player.Find(Rows + "1/ActionPnl/itemPnl/imgItem").GetComponent<Image>().sprite.name);
            game.Click(Rows + "1/ActionPnl/btnGet");
            Assert.True(game.RunUntil(() => Player.Find(Rows + "1/ActionPnl/btnGet") == null), game.Show());
            // Mail 3 still has a reward, so the tip is kept after the first claim.
            Assert.Equal("1", XMLManage.Instance.getVal("TIPS_MAIL"));
            // This answer names mail 3 and its 10 stones, and after it no reward is left, so the
            // tip clears.
            game.Answer("mail.getReward", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"errorno\":0,\"id\":3,\"inc_stone\":10}}");
            game.Click(Rows + "3/ActionPnl/btnGet");
            Assert.True(game.RunUntil(() => Player.Find(Rows + "3/ActionPnl/btnGet") == null), game.Show());
            Assert.Equal("", XMLManage.Instance.getVal("TIPS_MAIL"));
        }
    }
}

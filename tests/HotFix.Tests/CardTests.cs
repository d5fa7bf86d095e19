/*
 * Tests the card tab's list and filters, a card's detail with its level-up, and the compose and
 * break-down screen, against canned server replies. CardTab can replace the card.getList reply so
 * a test chooses which cards are held and at which level and amount. Open clicks a row and waits
 * for the detail scene. The tests then check the screen dump and the requests sent, and some also
 * read the PureMVC proxies: after a change, the list, the detail and the make screen must all show
 * the new amount. Shows matches whole dump lines where a plain Contains would also match longer
 * lines.
 */
using HotFix_Common;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The card tab, a card's detail (CardInfoScene) and its compose and break-down screen (CardMakeScene).</summary>
    public class CardTests
    {
        /// <summary>
        /// Path prefixes in the screen dump of the list's rows, the detail window and the make
        /// window.
        /// </summary>
        const string List = "mainScene/Canvas/tempPnl/CardView/itemList/Viewport/Content/";
        const string Info = "CardInfoScene/Canvas/frmWindow/";
        const string Make = "CardMakeScene/Canvas/window/";

        /// <summary>To the main screen with the card tab open and its list built.</summary>
        static Game CardTab(string cards = null)
        {
            var game = new Game();
            // Only the retval is given, wrapped in a success envelope whose error code is 0.
            if (cards != null) game.Answer("card.getList", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":" + cards + "}");
            game.ToMain();
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnCard");
            // The wait on card 102's row holds even when the given list leaves 102 out, since a
            // card that is not held is still listed, greyed out.
            Assert.True(game.RunUntil(() => game.Show().Contains(List + "Fireball/card_item(Clone)")), game.Show());
            return game;
        }

        /// <summary>A card's detail, opened from the card tab.</summary>
        static void Open(Game game, string card)
        {
            game.Click(List + card + "/card_item(Clone)");
            Assert.True(game.RunUntil(() => game.Loaded("CardInfoScene")), game.Show());
        }

        /// <summary>
        /// Splits the dump into lines and asks for an exact line, so a line that continues, for
        /// example with " [click]" or a deeper path, does not count.
        /// </summary>
        static bool Shows(Game game, string line) => game.Show().Split('\n').Contains(line);

        [Fact]
        public void TheCardTabListsTheCardsAndItsTabsFilterThem()
        {
            using var game = CardTab();
            // The row label joins the name and the amount held, for example "Footman x4" for four
            // copies.
            Assert.Contains(List + "Footman/card_item(Clone)/card_id_101/lblName \"Footman x4\"", game.Show());
            Assert.Contains(List + "Fireball/card_item(Clone)/card_id_102/lblName \"Fireball x2\"", game.Show());
            // The hero card is held but not a card of the list.
            Assert.DoesNotContain(List + "Templar", game.Show());
            // The energy filter keeps only the matching cards, dropping 101 and keeping 102. The
            // type tab then drops 102 as well.
            game.Click("mainScene/Canvas/tempPnl/CardView/energyPnl/item3");
            Assert.True(game.RunUntil(() => !game.Show().Contains(List + "Footman")), game.Show());
            Assert.Contains(List + "Fireball/card_item(Clone)", game.Show());
            game.Click("mainScene/Canvas/tempPnl/CardView/typePnl/btnType2");
            Assert.True(game.RunUntil(() => !game.Show().Contains(List + "Fireball")), game.Show());
        }

        [Fact]
        public void ACardsDetailShowsItsStatsAndCostAndLevelsUp()
        {
            using var game = CardTab();
            Open(game, "Footman");
            Assert.True(Shows(game, Info + "title/lblName \"Footman\""), game.Show());
            Assert.True(Shows(game, Info + "attributes/hpPnl/lblVal \"300\""));
            Assert.True(Shows(game, Info + "attributes/atkDistancePnl/lblVal \"Melee\""));
            Assert.True(Shows(game, Info + "levels/levelPnl1/lblDesc \"Health +10%.\""));
            Assert.True(Shows(game, Info + "levels/levelPnl2/imgLock"));
            // Level 1 of an energy 2 card: the second cost of the second list.
            Assert.True(Shows(game, Info + "btnLevelUp/lblVal \"20\""));
            game.Click(Info + "btnLevelUp");
            // After one level-up the button shows the next level's cost, 40, and the second level
            // panel changes from a lock to a check.
            Assert.True(game.RunUntil(() => Shows(game, Info + "btnLevelUp/lblVal \"40\"")), game.Show());
            Assert.Equal(101, (int)Assert.Single(game.Sent("card.levelUp"))["id"]);
            Assert.True(Shows(game, Info + "levels/levelPnl2/imgCheck"));
            // The stone count in the top bar is waited for, because it follows the server's
            // answer.
            Assert.True(game.RunUntil(() => Shows(game, "mainScene/Canvas/InfoPlane/TopRightPanel/StonePlane/lblVal \"100\"")), game.Show());
            var cards = (CardProxy)Facade.Instance.RetrieveProxy(CardProxy.NAME);
            // The proxy's own card data must agree with the screen: level 1 becomes 2.
            Assert.Equal(2, cards.info.GetCardById(101).Level);
        }

        [Fact]
        public void ComposeAndBreakDownUpdateTheListAndTheDetail()
        {
            using var game = CardTab();
            Open(game, "Footman");
            game.Click(Info + "btnMake");
            Assert.True(game.RunUntil(() => game.Loaded("CardMakeScene")), game.Show());
            // With card 101 held at amount 4, composing asks for 80 and breaking one down gives
            // 10.
            Assert.True(Shows(game, Make + "pnlHecheng/lblReq \"80\""), game.Show());
            Assert.True(Shows(game, Make + "pnlSell/lblGet \"10\""));
            // The compose effect is loaded on the frames after the screen opens, as a player's pace allows.
            int frames = 0;
            // Counts polls so that at least three frames run before the compose button is clicked.
            game.RunUntil(() => ++frames > 2);
            var role = (RoleProxy)Facade.Instance.RetrieveProxy(RoleProxy.NAME);

            // One compose raises the amount from 4 to 5. The make window, the detail window and
            // the list row must all show "x5".
            game.Click(Make + "btnHecheng");
            Assert.True(game.RunUntil(() => Shows(game, Make + "card_item_1/cardPnl/lblName \"Footman x5\"")), game.Show());
            Assert.True(Shows(game, Info + "card_item/cardPnl/lblName \"Footman x5\""));
            Assert.True(Shows(game, List + "Footman/card_item(Clone)/card_id_101/lblName \"Footman x5\""));
            Assert.True(game.RunUntil(() => game.Show().Contains("show_get_item(Clone)/lblName \"Footman\"")), game.Show());
            // After the break-down below, CardSoul goes from 20 to 30, which is the 10 shown by
            // lblGet.
            Assert.Equal(20, role.Data.CardSoul);

            game.Click(Make + "btnFenjie");
            Assert.True(game.RunUntil(() => Shows(game, Make + "card_item_1/cardPnl/lblName \"Footman x4\"")), game.Show());
            Assert.True(Shows(game, Info + "card_item/cardPnl/lblName \"Footman x4\""));
            Assert.True(Shows(game, List + "Footman/card_item(Clone)/card_id_101/lblName \"Footman x4\""));
            Assert.Equal(30, role.Data.CardSoul);
            // Each button sent exactly one request, naming card 101.
            Assert.Equal(101, (int)Assert.Single(game.Sent("card.compose"))["id"]);
            Assert.Equal(101, (int)Assert.Single(game.Sent("card.fenjie"))["id"]);
        }

        [Fact]
        public void AComposeTheServerRefusesCanBeTriedAgain()
        {
            using var game = CardTab();
            // A reply whose retval holds an errorno is shown as an "Unknown error." alert rather
            // than applied.
            game.Answer("card.compose", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"errorno\":1}}");
            Open(game, "Footman");
            game.Click(Info + "btnMake");
            Assert.True(game.RunUntil(() => game.Loaded("CardMakeScene")), game.Show());
            game.Click(Make + "btnHecheng");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Unknown error.\"")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            // Once the alert is closed, the compose button must send again, so the test waits for
            // a second compose request.
            game.Click(Make + "btnHecheng");
            Assert.True(game.RunUntil(() => game.Sent("card.compose").Count == 2), game.Show());
        }

        [Fact]
        public void ACardAtTheTopLevelIsNotLevelledUpAndAnUnheldOneHasNoButton()
        {
            // Card 101 at level 3: the button shows lblTips instead of a cost.
            using var game = CardTab("[{\"card_id\":101,\"level\":3,\"amount\":4}]");
            Open(game, "Footman");
            Assert.True(Shows(game, Info + "btnLevelUp/lblTips"), game.Show());
            Assert.False(game.Show().Contains(Info + "btnLevelUp/lblVal"));
            game.Click(Info + "btnLevelUp");
            // The condition never holds, so this just runs the game for the half second given,
            // leaving time for a request that must not be sent.
            game.RunUntil(() => false, 0.5f);
            Assert.Empty(game.Sent("card.levelUp"));
            game.Click(Info + "btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("CardInfoScene")));

            // Not held: shown in grey from its table entry, with a level 0 cost and no button.
            Open(game, "Fireball");
            Assert.True(Shows(game, Info + "card_item/cardPnl/lblName \"Fireball\""), game.Show());
            Assert.False(game.Show().Contains(Info + "btnLevelUp"));
        }

        [Fact]
        public void TheLastCopyIsNotBrokenDown()
        {
            // With amount 1 the break-down is refused on the client with a message, and no
            // card.fenjie request is sent.
            using var game = CardTab("[{\"card_id\":101,\"level\":1,\"amount\":1},{\"card_id\":102,\"level\":0,\"amount\":2}]");
            Open(game, "Footman");
            game.Click(Info + "btnMake");
            Assert.True(game.RunUntil(() => game.Loaded("CardMakeScene")), game.Show());
            game.Click(Make + "btnFenjie");
            Assert.True(game.RunUntil(() => game.Show().Contains("lblText \"You need more than one copy of a card to break it down.\"")), game.Show());
            Assert.Empty(game.Sent("card.fenjie"));
        }
    }
}

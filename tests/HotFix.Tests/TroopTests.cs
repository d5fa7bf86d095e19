/*
 * Drives the group tab, a troop's editing screen and the hero class screen through the Game
 * harness. GroupTab and Troop optionally replace the troop and card list replies, then open the
 * screens and wait until they are built. Move stands in for the pointer as a press on one object
 * and a release on another. A release on the same object acts as a tap. Troop card lists are
 * written as "card_id amount" pairs joined by commas, so "101 3,102 1" is three of card 101 and
 * one of 102. Results come from the Show dump, the requests recorded by Sent and TroopProxy.
 */
using HotFix_Common;
using PureMVC.Patterns;
using UnityEngine.EventSystems;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The group tab, a troop's editing screen (TroopScene) and the hero class screen (RaceScene).</summary>
    public class TroopTests
    {
        const string Group = "mainScene/Canvas/tempPnl/CardGroupView/";
        /// <summary>
        /// The card pool to pick from, paged, above the troop's cards in the bottom panel.
        /// </summary>
        const string Edit = "TroopScene/Canvas/editPnl/cardPnl/";
        const string Deck = "TroopScene/Canvas/bottomPlane/Panel/";
        /// <summary>
        /// Label reading "cards in the troop/25".
        /// </summary>
        const string Amount = "TroopScene/Canvas/bottomPlane/Image/lblTroopAmount";
        const string Race = "RaceScene/Canvas/";

        /// <summary>
        /// Wraps a retval in a reply envelope whose error code is 0.
        /// </summary>
        static string Answer(string retval) => "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":" + retval + "}";

        /// <summary>To the main screen with the group tab open, its troops listed.</summary>
        static Game GroupTab(string troopCards = null, string cards = null)
        {
            var game = new Game();
            // The Human troop, id 1 and race 1, gets the given cards; Orc and Undead stay empty.
            if (troopCards != null) game.Answer("troop.getList", Answer("{\"list\":[{\"id\":1,\"race\":1,\"name\":\"Human\",\"cards\":\"" + troopCards + "\"},{\"id\":2,\"race\":2,\"name\":\"Orc\",\"cards\":\"\"},{\"id\":3,\"race\":3,\"name\":\"Undead\",\"cards\":\"\"}]}"));
            if (cards != null) game.Answer("card.getList", Answer(cards));
            game.ToMain();
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnCardGroup");
            // The tab counts as ready once the first troop's hero object has its Spine
            // SkeletonGraphic.
            Assert.True(game.RunUntil(() => Player.Find(Group + "item1/sp_hero") is { } hero && hero.TryGetComponent<Spine.Unity.SkeletonGraphic>(out _)), game.Show());
            return game;
        }

        /// <summary>The Human troop's editing screen, from the group tab.</summary>
        static Game Troop(string troopCards = null, string cards = null)
        {
            var game = GroupTab(troopCards, cards);
            game.Click(Group + "item1");
            // The screen is ready once the amount label has any quoted text.
            Assert.True(game.RunUntil(() => game.Show().Contains(Amount + " \"")), game.Show());
            return game;
        }

        /// <summary>The pointer pressed on one object and let go over another, as the host's press and release do.</summary>
        static void Move(Game game, string from, string to)
        {
            ExecuteEvents.Press(Player.Get(from));
            ExecuteEvents.Release(Player.Get(to));
            // The short run lets the drop take effect before the caller looks.
            game.RunUntil(() => false, 0.1f);
        }

        /// <summary>
        /// Unlike the prefix match in SetupTests, only a whole line matches here.
        /// </summary>
        static bool Shows(Game game, string line) => game.Show().Split('\n').Contains(line);

        [Fact]
        public void TheGroupTabListsTheTroopsAndOpensTheOneChosen()
        {
            using var game = GroupTab();
            // The group tab asks for the troop list exactly once.
            Assert.Single(game.Sent("troop.getList"));
            Assert.True(Shows(game, Group + "item2 [click]"));
            // The third race opens at a higher arena ladder than the player's.
            Assert.True(Shows(game, Group + "item3/imgLock"));
            game.Click(Group + "item1");
            // Three cards with the default troop list: two Footman and one other.
            Assert.True(game.RunUntil(() => Shows(game, Amount + " \"3/25\"")), game.Show());
            Assert.True(Shows(game, Deck + "Footman/card_item(Clone)/cardPnl/lblName \"Footman x2\""));
            Assert.Contains(Edit + "Footman/card_item(Clone)", game.Show());
        }

        [Fact]
        public void ACardPickedIntoTheTroopIsSaved()
        {
            using var game = Troop();
            Move(game, Edit + "Footman/card_item(Clone)", "TroopScene/Canvas/bottomPlane/Panel");
            // Picking one more Footman takes the troop from 3 to 4.
            Assert.True(game.RunUntil(() => Shows(game, Amount + " \"4/25\"")), game.Show());
            Assert.True(Shows(game, Deck + "Footman/card_item(Clone)/cardPnl/lblName \"Footman x3\""));
            game.Click("TroopScene/Canvas/topPlane/btnClose");
            // Too few spare cards to fill the troop: it is saved as it is.
            Assert.True(game.RunUntil(() => game.Loaded("AlertScene")), game.Show());
            game.Click("AlertScene/Canvas/window/btnOk");
            // Confirming the alert saves the troop and closes the screen.
            Assert.True(game.RunUntil(() => !game.Loaded("TroopScene")), game.Show());
            var sent = Assert.Single(game.Sent("troop.save"));
            Assert.Equal(1, (int)sent["id"]);
            // Card 101 is the Footman, now 3; card 102 stays at 1.
            Assert.Equal("101 3,102 1", (string)sent["cards"]);
            var troops = (TroopProxy)Facade.Instance.RetrieveProxy(TroopProxy.NAME);
            // The proxy's in-memory troop also holds the saved amount.
            Assert.Equal(3, troops.getTroopInfoById(1).Troop_list.Find(d => d.Card_id == 101).Amount);
        }

        [Fact]
        public void TheHeroClassScreenShowsTheClassesAndLevelsUp()
        {
            using var game = new Game();
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/HeroBtn");
            // Race 1 levels up for 300 gold and has 900 health.
            Assert.True(game.RunUntil(() => Shows(game, Race + "btnLevelUp/lblGold \"300\"")), game.Show());
            Assert.True(Shows(game, Race + "attPanel/hpPnl/lblVal \"900\""));
            Assert.True(Shows(game, Race + "levelPnl/itemLevelPnl6 \"Holy light heals nearby units.\""));
            game.Click(Race + "btnLevelUp");
            // The next level costs 600, and the request names race 1.
            Assert.True(game.RunUntil(() => Shows(game, Race + "btnLevelUp/lblGold \"600\"")), game.Show());
            Assert.Equal(1, (int)Assert.Single(game.Sent("race.level_up"))["race_id"]);
            // The main screen stays open under the class screen; both top bars follow the gold.
            Assert.True(game.RunUntil(() => Shows(game, "mainScene/Canvas/InfoPlane/TopRightPanel/GoldPlane/lblVal \"200\"")), game.Show());
            Assert.True(Shows(game, Race + "InfoPlane/TopRightPanel/GoldPlane/lblVal \"200\""));
            game.Click(Race + "racePnl/btnRace2");
            // Choosing the second race switches the health and the level texts to its own.
            Assert.True(game.RunUntil(() => Shows(game, Race + "attPanel/hpPnl/lblVal \"700\"")), game.Show());
            Assert.True(Shows(game, Race + "levelPnl/itemLevelPnl6 \"Chain lightning strikes three enemies.\""));

            // Closed, the class screen leaves the main screen's top bar in place: a card's level-up shows in it.
            game.Click(Race + "InfoPlane/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("RaceScene")), game.Show());
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnCard");
            const string footman = "mainScene/Canvas/tempPnl/CardView/itemList/Viewport/Content/Footman/card_item(Clone)";
            Assert.True(game.RunUntil(() => game.Show().Contains(footman)), game.Show());
            game.Click(footman);
            Assert.True(game.RunUntil(() => game.Loaded("CardInfoScene")), game.Show());
            game.Click("CardInfoScene/Canvas/frmWindow/btnLevelUp");
            // The card level-up's stone change appears in the main screen's top bar even though
            // the class screen opened and closed over it.
            Assert.True(game.RunUntil(() => Shows(game, "mainScene/Canvas/InfoPlane/TopRightPanel/StonePlane/lblVal \"100\"")), game.Show());
        }

        [Fact]
        public void ALevelUpPressedRightAfterChoosingClassesGoesToTheLastOneChosen()
        {
            using var game = new Game();
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/HeroBtn");
            Assert.True(game.RunUntil(() => Shows(game, Race + "btnLevelUp/lblGold \"300\"")), game.Show());
            game.Click(Race + "racePnl/btnRace2");
            game.Click(Race + "racePnl/btnRace3");
            game.Click(Race + "btnLevelUp");
            // The request goes out at once with the last race chosen, not one still pending from
            // the earlier clicks.
            Assert.Equal(3, (int)Assert.Single(game.Sent("race.level_up"))["race_id"]);
            Assert.True(game.RunUntil(() => Shows(game, Race + "racePnl/btnRace3/imgSelect")), game.Show());
            game.RunUntil(() => false, 0.3f);
            // After a further 0.3 only the third race carries the selection mark.
            Assert.False(Shows(game, Race + "racePnl/btnRace1/imgSelect"));
            Assert.False(Shows(game, Race + "racePnl/btnRace2/imgSelect"));
        }

        [Fact]
        public void ACardAtItsCapIsNotAddedAndOneDraggedBackLeavesTheTroop()
        {
            using var game = Troop("101 3,102 1");
            // The Footman is already at its cap of three: 3 + 1 = 4.
            Assert.True(Shows(game, Amount + " \"4/25\""), game.Show());
            Move(game, Edit + "Footman/card_item(Clone)", "TroopScene/Canvas/bottomPlane/Panel");
            // A fourth Footman is refused, so the count stays at 4.
            Assert.True(Shows(game, Amount + " \"4/25\""), game.Show());
            Move(game, Deck + "Footman/card_item(Clone)", "TroopScene/Canvas/editPnl/cardPnl");
            // Dragging a troop card back into the pool removes one: 4 - 1 = 3.
            Assert.True(game.RunUntil(() => Shows(game, Amount + " \"3/25\"")), game.Show());
        }

        [Fact]
        public void AFullTroopTakesNoMoreCardsAndIsSavedWithoutAsking()
        {
            // 23 + 2 = 25 fills the troop; the card list gives 30 of card 101 and 10 of card 102.
            using var game = Troop("101 23,102 2", "[{\"card_id\":101,\"level\":1,\"amount\":30},{\"card_id\":102,\"level\":0,\"amount\":10}]");
            Assert.True(Shows(game, Amount + " \"25/25\""), game.Show());
            // The Fireball has spare copies and is under its cap of three; only the troop is full.
            // It follows the Footman, on the next page where a page holds one card.
            game.Click("TroopScene/Canvas/editPnl/arrow_right");
            Assert.True(game.RunUntil(() => game.Show().Contains(Edit + "Fireball/card_item(Clone)")), game.Show());
            Move(game, Edit + "Fireball/card_item(Clone)", "TroopScene/Canvas/bottomPlane/Panel");
            // The drop is refused only because the troop is full.
            Assert.True(Shows(game, Amount + " \"25/25\""), game.Show());
            game.Click("TroopScene/Canvas/topPlane/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("TroopScene")), game.Show());
            // A full troop is saved on close with no alert first, and its cards unchanged.
            Assert.Equal("101 23,102 2", (string)Assert.Single(game.Sent("troop.save"))["cards"]);
        }

        [Fact]
        public void ATapOnACardOpensItsDetail()
        {
            using var game = Troop();
            // Press and release on the same card is a tap rather than a drag.
            Move(game, Edit + "Footman/card_item(Clone)", Edit + "Footman/card_item(Clone)");
            Assert.True(game.RunUntil(() => Shows(game, "CardInfoScene/Canvas/frmWindow/title/lblName \"Footman\"")), game.Show());
            // The tap adds nothing to the troop.
            Assert.True(Shows(game, Amount + " \"3/25\""));
        }

        [Fact]
        public void AnEmptyTroopsCountsShowNoughtAndNoAverage()
        {
            using var game = GroupTab();
            game.Click(Group + "item2");
            // The Orc troop's empty card list shows 0 of 25.
            Assert.True(game.RunUntil(() => Shows(game, Amount + " \"0/25\"")), game.Show());
            game.Click("TroopScene/Canvas/typePnl/btnType2");
            // With no cards the average shows 0.00, and the count slider stays at 0.
            Assert.True(game.RunUntil(() => Shows(game, "TroopScene/Canvas/countPnl/lblVal \"0.00\"")), game.Show());
            Assert.Equal(0, Player.Get("TroopScene/Canvas/countPnl/energyPnl1/TroopCountScrollbar").GetComponent<UnityEngine.UI.Slider>().value);
        }

        [Fact]
        public void AHeroClassAtTheTopLevelIsFull()
        {
            using var game = new Game();
            // Races 1 and 3 are at level 3, race 2 at level 1.
            game.Answer("race.getInfo", Answer("{\"list\":[{\"race_id\":1,\"level\":3},{\"race_id\":2,\"level\":1},{\"race_id\":3,\"level\":3}]}"));
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/HeroBtn");
            Assert.True(game.RunUntil(() => Shows(game, Race + "btnLevelUp/imgFull")), game.Show());
            // At the top level the full mark replaces the gold cost.
            Assert.False(game.Show().Contains(Race + "btnLevelUp/lblGold"));
            game.Click(Race + "btnLevelUp");
            game.RunUntil(() => false, 0.5f);
            // The level-up button sends nothing for a full class.
            Assert.Empty(game.Sent("race.level_up"));
            // A class below the top level shows its cost again.
            game.Click(Race + "racePnl/btnRace2");
            // Race 2, at level 1, shows the same 300 cost as a new class.
            Assert.True(game.RunUntil(() => Shows(game, Race + "btnLevelUp/lblGold \"300\"")), game.Show());
        }
    }
}

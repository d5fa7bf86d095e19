/*
 * Tests the adventure mode. It covers how the map styles its towers, starting a tower's battle,
 * buying stamina and the ranking, the round-by-round troop selection, the paged card help, and
 * saving won and lost battles. It also checks AdventureMapInfo's opening rule and
 * MapSelectCardsUtils's pairing directly. The helpers chain in order: ToMap opens the map, Start
 * picks the level-2 elite tower and the second race, ToBattle waits for the selection panel, and
 * ToFight closes the selection and the help to reach the fight. Info builds a getInfo answer with
 * the given stamina, completed string and maximum level over four towers. In that answer tower 4
 * on level 3 needs tower 2 or 3, and both level-2 towers need tower 1.
 */
using HotFix_Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace HotFix.Tests
{
    public class AdventureTests
    {
        /// <summary>
        /// Paths to the map, its team popup, the battle and the two panels the battle opens over
        /// itself.
        /// </summary>
        const string Map = "AdventureScene/Canvas";
        const string Team = Map + "/troopPnl/popupPnl";
        const string Battle = "BattleScene/Canvas";
        const string Select = Battle + "/MapSelectTroop(Clone)/frmWindow";
        const string Help = Battle + "/AdventureCardHelp(Clone)/frmWindow";

        /// <summary>From the main screen's challenge tab to the adventure map with its towers styled.</summary>
        static void ToMap(Game game)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/btnAdventure");
            // Waiting for level 3 to exist and its tower to have a background sprite ensures the
            // towers have been styled, not just created.
            Assert.True(game.RunUntil(() => game.Loaded("AdventureScene") && Player.Find(Map + "/mapList/Viewport/levelPnl/level3") != null && Background(Tower(3, 0)) != null), game.Show());
        }

        /// <summary>The tower of the level at its place in the level (0 first).</summary>
        static GameObject Tower(int level, int sort) => Player.Get(Map + "/mapList/Viewport/levelPnl/level" + level).transform.GetChild(sort).gameObject;

        /// <summary>
        /// Null when the background has no sprite yet, which ToMap's wait relies on.
        /// </summary>
        static string Background(GameObject tower) => tower.transform.Find("imgBg").GetComponent<Image>().sprite?.name;

        /// <summary>
        /// The active imgSelect marks the tower the player is on.
        /// </summary>
        static bool Current(GameObject tower) => tower.transform.Find("imgSelect").gameObject.activeSelf;

        /// <summary>Picks the level 2 elite tower (map 3), chooses the orc troop and starts.</summary>
        static void Start(Game game)
        {
            // Towers are clicked through ExecuteEvents directly on the GameObject found by Tower.
            ExecuteClick(Tower(2, 1));
            // The popup opens with the first race selected; the wait ensures it is ready before
            // race 2 is picked.
            Assert.True(game.RunUntil(() => Player.Find(Team + "/racePnl/race_1/imgSelect") != null), game.Show());
            game.Click(Team + "/racePnl/race_2");
            Assert.True(game.RunUntil(() => Player.Find(Team + "/racePnl/race_2/imgSelect") != null), game.Show());
            game.Click(Team + "/btn_ok");
        }

        /// <summary>From the main screen into the adventure battle, its troop selection open.</summary>
        static void ToBattle(Game game)
        {
            ToMap(game);
            Start(game);
            Assert.True(game.RunUntil(() => Player.Find(Select + "/selectPnl/card_item1") != null), game.Show());
        }

        /// <summary>Through the troop selection (closed early) and the card help to the battle itself.</summary>
        static void ToFight(Game game)
        {
            ToBattle(game);
            game.Click(Select + "/btnClose");
            Assert.True(game.RunUntil(() => Player.Find(Help + "/btnClose") != null), game.Show());
            game.Click(Help + "/btnClose");
        }

        static void ExecuteClick(GameObject target) => UnityEngine.EventSystems.ExecuteEvents.Click(target);

        /// <summary>
        /// completed_idxs is a string of flags; hp becomes the stamina shown as lblTL, and
        /// max_level the highest level reached.
        /// </summary>
        static string Info(string hp, string completed, int maxLevel) =>
            "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"info\":{\"hp\":" + hp + ",\"completed_idxs\":\"" + completed + "\",\"troop_idx\":1,\"max_level\":" + maxLevel + ",\"win_all\":1,\"type\":1},\"sys_info\":[{\"id\":1,\"level\":1,\"sort\":1,\"map_id\":1,\"line\":\"1,2\",\"condition\":\"0\"},{\"id\":2,\"level\":2,\"sort\":1,\"map_id\":2,\"line\":\"1\",\"condition\":\"1\"},{\"id\":3,\"level\":2,\"sort\":2,\"map_id\":3,\"line\":\"1\",\"condition\":\"1\"},{\"id\":4,\"level\":3,\"sort\":1,\"map_id\":4,\"line\":\"\",\"condition\":\"2,3\"}]}}";

        [Fact]
        public void TheMapStylesTowersByStateAndAPickedTowerStartsItsBattle()
        {
            using var game = new Game();
            ToMap(game);
            // bg_2 marks a passed tower, bg_3 the current one and bg_1 a tower not yet open; the
            // won-battle test shows the current tower moving from (2,1) to (3,0) with these
            // sprites following.
            Assert.Equal("ad_tower_bg_2.png", Background(Tower(1, 0)));
            Assert.False(Current(Tower(1, 0)));
            Assert.Equal("ad_tower_bg_3.png", Background(Tower(2, 1)));
            Assert.True(Current(Tower(2, 1)));
            Assert.Equal("ad_tower_bg_1.png", Background(Tower(3, 0)));
            // Pointer enter and exit over the stamina panel show and hide its tip.
            Player.Run("enter " + Map + "/InfoPlane/TLPnl", TextWriter.Null);
            Assert.Contains(Map + "/HpTips", game.Show());
            Player.Run("exit " + Map + "/InfoPlane/TLPnl", TextWriter.Null);
            Assert.DoesNotContain(Map + "/HpTips", game.Show());
            // Neither a closed tower nor a passed one opens the team popup.
            ExecuteClick(Tower(3, 0));
            ExecuteClick(Tower(1, 0));
            Assert.DoesNotContain(Team, game.Show());
            Start(game);
            Assert.Contains(Team + "/winCondition/sv/Viewport/lblDesc \"Elite battle with high recovery. Your troop: any race.\"", game.Show());
            Assert.True(game.RunUntil(() => game.Loaded("BattleScene")), game.Show());
            // troop_id is the second race picked in Start and id is tower 3, the level-2 elite.
            var sent = Assert.Single(game.Sent("adventure_map.getMapInfo"));
            Assert.Equal(2, (int)sent["troop_id"]);
            Assert.Equal(3, (int)sent["id"]);
            Assert.False(game.Loaded("AdventureScene"));
            Assert.True(game.Loaded("BattleLoadScene"));
            // The game-init packet built for the battle names tower 3's map and is typed as a
            // campaign room.
            var init = UDPManager.Instance.gameInitPacket;
            Assert.Equal(Packet.RoomType.Campaign, init.GameType);
            Assert.Equal(3, init.Map);
            Assert.Equal(new[] { 5001, 1 }, init.Players.Select(p => p.PlayerId));
            Assert.Equal(3, UDPManager.Instance.MapInfo.Ad_id);
        }

        [Fact]
        public void WithoutStaminaTheStartAsksToBuySomeAndTheRankingShowsItsRowsAndCloses()
        {
            using var game = new Game();
            // Zero stamina, only tower 1 flagged and maximum level 1.
            game.Answer("adventure_map.getInfo", Info("0", "1000", 1));
            ToMap(game);
            Assert.True(game.RunUntil(() => game.Show().Contains(Map + "/InfoPlane/TLPnl/lblTL \"0\"")), game.Show());
            game.Click(Map + "/InfoPlane/btnRanking");
            const string Row = Map + "/rankingPnl(Clone)/itemList/Viewport/Content/ranking_item(Clone)/";
            Assert.True(game.RunUntil(() => game.Show().Contains(Row + "lblDesc \"Level 2\"")), game.Show());
            Assert.Contains(Row + "lblRanking \"1\"", game.Show());
            Assert.Contains(Row + "lblName \"Hero\"", game.Show());
            game.Click(Map + "/rankingPnl(Clone)/btnClose");
            Assert.DoesNotContain("rankingPnl", game.Show());
            game.Click(Map + "/InfoPlane/btnRanking");
            Assert.True(game.RunUntil(() => game.Show().Contains(Row + "lblName \"Hero\"")), game.Show());
            // Reopening the ranking asks the server again rather than reusing the first answer.
            Assert.Equal(2, game.Sent("adventure_map.getRanking").Count);

            ExecuteClick(Tower(2, 1));
            Assert.True(game.RunUntil(() => game.Show().Contains(Team + "/btn_ok")), game.Show());
            game.Click(Team + "/btn_ok");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Buy stamina for 20 diamonds?\"")), game.Show());
            // Starting with no stamina asks to buy some and does not request the map.
            Assert.Empty(game.Sent("adventure_map.getMapInfo"));
            game.Click("AlertScene/Canvas/window/btnOk");
            // After the purchase the stamina shown rises, and the same start button now goes
            // through.
            Assert.True(game.RunUntil(() => game.Show().Contains(Map + "/InfoPlane/TLPnl/lblTL \"5\"")), game.Show());
            Assert.Single(game.Sent("adventure_map.buyTL"));
            game.Click(Team + "/btn_ok");
            Assert.True(game.RunUntil(() => game.Sent("adventure_map.getMapInfo").Count == 1), game.Show());
        }

        [Fact]
        public void TheTroopIsPickedRoundByRoundAndClosingFillsTheRest()
        {
            using var game = new Game();
            ToBattle(game);
            // The selection counts rounds; there are two here.
            Assert.Contains(Select + "/selectPnl/lblTips \"1/2\"", game.Show());
            // The win button is pressed while the selection is open; the final check shows it did
            // not end the battle.
            game.Click(Battle + "/btnWin");
            game.Click(Select + "/selectPnl/card_item1");
            Assert.True(game.RunUntil(() => game.Show().Contains(Select + "/selectPnl/lblTips \"2/2\"")), game.Show());
            Assert.Contains(Select + "/troopPnl/card_item(Clone)", game.Show());
            var slider = Player.Get(Select + "/selectPnl/timeSr").GetComponent<Slider>();
            // The round timer slider runs down from full.
            Assert.True(game.RunUntil(() => slider.value < 1), game.Show());
            // Closing early fills the remaining rounds, so the picked list holds the hand pick
            // plus the fills.
            game.Click(Select + "/btnClose");
            var picked = MapSelectCardsUtils.Instance.ListSelectCard.Select(c => c.CardId + "/" + c.Level);
            Assert.Equal(new[] { "101/1", "101/1", "102/2" }, picked);
            Assert.DoesNotContain(Select, game.Show());
            Assert.True(game.RunUntil(() => game.Show().Contains(Help + "/btnClose")), game.Show());
            Assert.False(game.Loaded("BattleWinScene"));
        }

        [Fact]
        public void ACardPickedAndClosedAtOnceIsNotPickedAgainForItsRound()
        {
            using var game = new Game();
            ToBattle(game);
            // Closed before the pick's effect has played: only the round after it is filled.
            game.Click(Select + "/selectPnl/card_item2");
            game.Click(Select + "/btnClose");
            var picked = MapSelectCardsUtils.Instance.ListSelectCard.Select(c => c.CardId + "/" + c.Level);
            Assert.Equal(new[] { "102/1", "102/2" }, picked);
            Assert.True(game.RunUntil(() => game.Show().Contains(Help + "/btnClose")), game.Show());
        }

        [Fact]
        public void TheCardHelpPagesByDragWhileTheGameIsPaused()
        {
            using var game = new Game();
            ToBattle(game);
            game.Click(Select + "/btnClose");
            Assert.True(game.RunUntil(() => game.Show().Contains(Help + "/pagePnl/pageBtn_1")), game.Show());
            // The card help pauses the game while it is open, and closing it resumes play.
            Assert.True(GameData.g_bPause);
            Assert.Contains(Help + "/itemList/Viewport/Content/adventrue_card_help_item(Clone)/lblDesc \"The elite guard recovers fast: strike from afar.\"", game.Show());
            var content = (RectTransform)Player.Get(Help + "/itemList/Viewport/Content").transform;
            // A leftward drag and drop pages forward: the content moves one page width (1660) and
            // the second dot shows the active sprite.
            Player.Run("drag " + Help + "/itemList -60 0", TextWriter.Null);
            Player.Run("drop " + Help + "/itemList", TextWriter.Null);
            Assert.True(game.RunUntil(() => content.anchoredPosition.x == -1660 && Player.Get(Help + "/pagePnl/pageBtn_1").GetComponent<Image>().sprite?.name == "ad_ch_page_2.png"), game.Show());
            // A second leftward drag on the last of two pages stays at -1660, and the first dot
            // keeps the inactive sprite.
            Player.Run("drag " + Help + "/itemList -60 0", TextWriter.Null);
            Player.Run("drop " + Help + "/itemList", TextWriter.Null);
            Assert.True(game.RunUntil(() => content.anchoredPosition.x == -1660 && Player.Get(Help + "/pagePnl/pageBtn_0").GetComponent<Image>().sprite?.name == "ad_ch_page_1.png"), game.Show());
            // A rightward drag returns to the first page at 0.
            Player.Run("drag " + Help + "/itemList 60 0", TextWriter.Null);
            Player.Run("drop " + Help + "/itemList", TextWriter.Null);
            Assert.True(game.RunUntil(() => content.anchoredPosition.x == 0), game.Show());
            game.Click(Help + "/btnClose");
            Assert.False(GameData.g_bPause);
            Assert.DoesNotContain(Help, game.Show());
        }

        [Fact]
        public void APageDotPastTheTenthOpensItsOwnPage()
        {
            using var game = new Game();
            ToMap(game);
            // Map 3's help as a table of twelve pages.
            var pages = (Newtonsoft.Json.Linq.JArray)((AdventureMapProxy)PureMVC.Patterns.Facade.Instance.RetrieveProxy("AdventureMapProxy")).basicCardHelp[2];
            while (pages.Count < 12) pages.Add(pages[0].DeepClone());
            Start(game);
            Assert.True(game.RunUntil(() => Player.Find(Select + "/btnClose") != null), game.Show());
            game.Click(Select + "/btnClose");
            Assert.True(game.RunUntil(() => game.Show().Contains(Help + "/pagePnl/pageBtn_11")), game.Show());
            var content = (RectTransform)Player.Get(Help + "/itemList/Viewport/Content").transform;
            game.Click(Help + "/pagePnl/pageBtn_11");
            // Dot 11 jumps straight to page 11, at -11 × 1660 = -18260, and takes the active
            // sprite.
            Assert.True(game.RunUntil(() => content.anchoredPosition.x == -11 * 1660 && Player.Get(Help + "/pagePnl/pageBtn_11").GetComponent<Image>().sprite?.name == "ad_ch_page_2.png"), game.Show());
        }

        [Fact]
        public void AWonBattleIsSavedOnceAndTheMapShowsTheTowerPassed()
        {
            using var game = new Game();
            ToFight(game);
            game.Click(Battle + "/btnWin");
            // The win screen shows the reward once the result has been saved.
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWinScene/Canvas/frmWin/Rewards/Items/battle_get_item(Clone)/lblAmount \"x 300\"")), game.Show());
            var saved = Assert.Single(game.Sent("adventure_map.battle"));
            // One save for tower 3 with win set to 1.
            Assert.Equal(3, (int)saved["id"]);
            Assert.Equal(1, (int)saved["win"]);
            // The server now holds tower 3 passed.
            game.Answer("adventure_map.getInfo", Info("4", "1010", 2));
            game.Click("BattleWinScene/Canvas/frmWin/btnClose");
            // Back on the map after reloading, tower 3 is now current and the earlier tower shows
            // as passed.
            Assert.True(game.RunUntil(() => game.Loaded("AdventureScene") && Player.Find(Map + "/mapList/Viewport/levelPnl/level3") != null && Background(Tower(3, 0)) == "ad_tower_bg_3.png"), game.Show());
            Assert.Equal("ad_tower_bg_2.png", Background(Tower(2, 1)));
            Assert.False(Current(Tower(2, 1)));
            Assert.True(Current(Tower(3, 0)));
            // Stamina comes from the new answer's hp of 4.
            Assert.Contains(Map + "/InfoPlane/TLPnl/lblTL \"4\"", game.Show());
            // Saving the map's result again, as a second result would, sends nothing more.
            typeof(AdventureMapProxy).Assembly.GetType("HotFix_Common.BattleResultUpload").GetMethod("Save").Invoke(null, new object[] { 1, 1, 1, 2, Packet.RoomType.CAMPAIGN });
            // Runs the engine half a second so any second send would have been captured before the
            // count is checked.
            Engine.RunFor(0.5f);
            Assert.Single(game.Sent("adventure_map.battle"));
        }

        [Fact]
        public void ALostBattleIsSavedAsLostAndLeadsBackToTheMap()
        {
            using var game = new Game();
            ToFight(game);
            game.Click(Battle + "/btnLose");
            Assert.True(game.RunUntil(() => game.Loaded("BattleLoseScene")), game.Show());
            Assert.True(game.RunUntil(() => game.Sent("adventure_map.battle").Count == 1), game.Show());
            // The loss is saved with win set to 0.
            Assert.Equal(0, (int)game.Sent("adventure_map.battle")[0]["win"]);
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleLoseScene/Canvas/btnClose")), game.Show());
            game.Click("BattleLoseScene/Canvas/btnClose");
            Assert.True(game.RunUntil(() => game.Loaded("AdventureScene") && !game.Loaded("BattleScene")), game.Show());
        }

        [Fact]
        public void ATowerOpensWhenAnyOfItsConditionsIsPassed()
        {
            // Three towers with their conditions: tower 1 needs "0", tower 2 needs tower 1, and
            // tower 4 needs tower 2 or 3.
            var sys = new AMF.AMFObject { ["sys_info"] = new object[] { Sys(1, "0"), Sys(2, "1"), Sys(4, "2,3") } };
            var info = new AdventureMapInfo(5, "01", 1, 1, 0, 1, sys);
            // Tower 4 opens because one of its conditions is passed, while tower 2, needing tower
            // 1, stays closed. Tower 9 is unknown and closed, and an index past the end of the
            // completed string reads 0.
            Assert.True(info.GetTowerIsOpen(1));
            Assert.True(info.GetTowerIsOpen(4));
            Assert.False(info.GetTowerIsOpen(2));
            Assert.False(info.GetTowerIsOpen(9));
            Assert.Equal(0, info.GetCompletedByIdx(7));
        }

        /// <summary>
        /// Level and map_id are set equal to the id, each tower first on its level on one line.
        /// </summary>
        static AMF.AMFObject Sys(int id, string condition) =>
            new AMF.AMFObject { ["id"] = id, ["level"] = id, ["sort"] = 1, ["map_id"] = id, ["line"] = "1", ["condition"] = condition };

        [Fact]
        public void SelectCardsComeInPairsAndAnOddOneIsDropped()
        {
            // Five offered cards, ids 101 to 105.
            var offer = Enumerable.Range(1, 5).Select(i => (object)new AMF.AMFObject { ["card_id"] = 100 + i }).ToArray();
            MapSelectCardsUtils.Instance.SetData(3, 3002, offer);
            // Offers are grouped in pairs: (101,102) and (103,104), with 105 dropped. List[1][1]
            // is therefore 104.
            Assert.Equal(2, MapSelectCardsUtils.Instance.List.Count);
            Assert.Equal(104, ((AMF.AMFObject)((List<object>)MapSelectCardsUtils.Instance.List[1])[1])["card_id"]);
            // A null offer leaves the list empty.
            MapSelectCardsUtils.Instance.SetData(4, 3001, null);
            Assert.Empty(MapSelectCardsUtils.Instance.List);
        }

        [Fact]
        public void AMapWithoutRoundsOrHelpGoesStraightToTheBattle()
        {
            using var game = new Game();
            var answer = game.Read("adventure_map.getMapInfo");
            // Points the answer at map 4 and renames its select_cards key, so the map has neither
            // selection rounds nor help.
            game.Answer("adventure_map.getMapInfo", answer.Replace("\"map_id\":3", "\"map_id\":4").Replace("\"select_cards\"", "\"no_cards\""));
            ToMap(game);
            Start(game);
            // The battle scene runs with the load scene gone and no panel in between.
            Assert.True(game.RunUntil(() => game.Loaded("BattleScene") && !game.Loaded("BattleLoadScene")), game.Show());
            game.Click(Battle + "/btnWin");
            Assert.True(game.RunUntil(() => game.Loaded("BattleWinScene")), game.Show());
            Assert.DoesNotContain("MapSelectTroop", game.Show());
            Assert.DoesNotContain("AdventureCardHelp", game.Show());
        }

        [Fact]
        public void TheAutoPickTakesARoundWhenTheTimeRunsOut()
        {
            using var game = new Game();
            ToBattle(game);
            // Without any click the timer's auto pick moves the selection to round 2 within the
            // limit of 8.
            Assert.True(game.RunUntil(() => game.Show().Contains(Select + "/selectPnl/lblTips \"2/2\""), 8), game.Show());
            // Depending on timing, the list holds one or two picks by then.
            Assert.Contains(MapSelectCardsUtils.Instance.ListSelectCard.Count, new[] { 1, 2 });
        }
    }
}

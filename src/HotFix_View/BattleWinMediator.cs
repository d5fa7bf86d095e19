/*
 * Runs the battle victory screen: it plays the win sound, asks ArenaProxy for win rewards, and
 * builds the reward and ladder display when replies arrive. The GET_WIN_REWARDS_SUCCESS reply
 * draws items and stars through ShowRewards, then parses "up_ladder_reward" and applies each entry
 * to the card and role proxies. The hidden btnClose appears only after the ladder display
 * finishes. Clicking it opens the chest view when ladder rewards exist, and otherwise leaves or
 * re-sends LOG_SAVE_SUCCESS. The mediator handles that notification itself by redrawing rewards on
 * Unity's main thread. Close leaves the battle by loading a scene in single mode.
 */
using HotFix_Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine.UI;
using System;
using AMF;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace HotFix_View {
    public class BattleWinMediator : Mediator {
        new public const string NAME = "BattleWinMediator";
        Button btnClose;
        GameObject _root;
        /// <summary>
        /// Set once any item or star entry is instantiated; ActiveShow shows the Rewards panel only
        /// when it is true.
        /// </summary>
        bool m_bShowChangeStar;
        /// <summary>
        /// Stays null until a reward reply carries "up_ladder_reward"; btnClose uses it to choose
        /// between the chest view and leaving.
        /// </summary>
        List<RewardItem> m_getRewards;
        /// <summary>
        /// Filled only when the chest prefab has loaded; until then pnlBG taps do nothing.
        /// </summary>
        CardJumpOut m_cardJumpOut;
        GameObject ladderPnl;
        Image LadderImage;
        GameObject Fx_Spread_Star02;

        public BattleWinMediator(GameObject root) : base(NAME) {
            _root = GameUtility.GetChild(root, "frmWin").gameObject;

            btnClose = GameUtility.GetChildComponent<Button>(_root, "btnClose");
            // Kept hidden until ShowRewards reveals it, at the end of the ladder animation or when
            // no scores are shown.
            btnClose.gameObject.SetActive(false);

            // This second close button sits under imgTipsBg, which ShowRewards turns on only for
            // map 8, and leaves the battle directly.
            _root.transform.Find("imgTipsBg/btnClose").GetComponent<Button>().onClick.AddListener(()=> {
                Close();
            });

            Transform ladderPnlTransform = _root.transform.Find("ShowLadderPnl/Ladder/ladderPnl");
            // The ladder panel may be missing, so it is looked up with a null check; the star
            // effect and ladder image below are not.
            if (ladderPnlTransform != null) {
                ladderPnl = ladderPnlTransform.gameObject;
            }

            Fx_Spread_Star02 = _root.transform.Find("ShowLadderPnl/Ladder/Fx_Spread_Star02").gameObject;
            Fx_Spread_Star02.SetActive(false);

            LadderImage = _root.transform.Find("ShowLadderPnl/Ladder").GetComponent<Image>();
            LadderImage.enabled = false;

            btnClose.onClick.AddListener(delegate {
                // With ladder rewards, the win window is hidden first and the chest view is loaded
                // asynchronously; a failed load (null view) leaves the battle instead of staying
                // stuck.
                if (m_getRewards != null && m_getRewards.Count > 0) {
                    _root.SetActive(false);
                    SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabBattle, "ChestDropAndOpen", (view) => {
                        if (view != null) {
                            m_cardJumpOut = view.GetComponentInChildren<CardJumpOut>();
                            m_cardJumpOut.SetRewardsData(m_getRewards);
                        } else {
                            Close();
                        }
                    });
                    // Taps before the chest view is there do nothing.
                    GameUtility.GetChildComponent<Button>(root, "pnlBG").onClick.AddListener(delegate {
                        if (m_cardJumpOut != null && m_cardJumpOut.ShowNext()) {
                            Close();
                        }
                    });
                }
                else{
                    // GetItemManager.Showlist is null here unless something refilled it after
                    // ShowRewards cleared it; if it was refilled, LOG_SAVE_SUCCESS comes back to
                    // this mediator and the rewards are drawn again.
                    if(GetItemManager.Instance.Showlist == null) {
                        Close();
                    }else{
                        SendNotification(BattleMediator.LOG_SAVE_SUCCESS, null);
                    }
                }
            });

            AudioManager.Am.PlaySound("win.mp3");
            //获取赛季胜利的道具
            ArenaProxy arenaProxy = (ArenaProxy)Facade.RetrieveProxy(ArenaProxy.NAME);
            // The reply arrives as ArenaProxy.GET_WIN_REWARDS_SUCCESS in HandleNotification.
            arenaProxy.GetWinRewards();

        }

        public override IList<string> ListNotificationInterests() {
            var list = new List<string>();
            list.Add(ArenaProxy.GET_WIN_REWARDS_SUCCESS);
            list.Add(BattleMediator.LOG_SAVE_SUCCESS);
            return list;
        }

        public override void HandleNotification(INotification notification) {
            string name = notification.Name;

            switch (name) {
                case ArenaProxy.GET_WIN_REWARDS_SUCCESS: {
                        // Items and stars are drawn before the body is parsed, so the display does
                        // not wait on the ladder reward list.
                        ShowRewards();
                        ActiveShow();
                        AMFObject body = notification.Body as AMFObject;

                        // If the key is absent, m_getRewards stays as it was, null on a first
                        // reply, and btnClose takes the non-chest path.
                        if (body.ContainsKey("up_ladder_reward")) {
                            // The value is split on commas and each piece is parsed by RewardItem,
                            // so "a,b" yields two entries; cards go into CardProxy, and gold,
                            // stone and money adjust RoleProxy.
                            var reward_list = body["up_ladder_reward"].ToString().Split(',');
                            var roleProxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
                            m_getRewards = new List<RewardItem>();
                            for (var i = 0; i < reward_list.Length; i++) {
                                var item = new RewardItem(reward_list[i]);
                                if (item.type == RewardType.card) {
                                    var cardProxy = (CardProxy)Facade.RetrieveProxy(CardProxy.NAME);
                                    var card = new Card(id: item.id, Amount: item.Amount);
                                    cardProxy.info.AddCard(card);
                                } else if (item.type == RewardType.other) {
                                    switch ((RewardOtherType)item.id) {
                                        case RewardOtherType.gold:
                                            roleProxy.changeGold(item.Amount);
                                            break;
                                        case RewardOtherType.stone:
                                            roleProxy.changeStone(item.Amount);
                                            break;
                                        case RewardOtherType.money:
                                            roleProxy.changeMoney(item.Amount);
                                            break;
                                    }
                                }
                                // Each entry is kept for the chest view, whatever its type,
                                // including other types that match no case above.
                                m_getRewards.Add(item);
                            }
                        }
                        break;
                    }
                case BattleMediator.LOG_SAVE_SUCCESS: {
                        // The redraw is queued to Unity's main thread, where UI objects must be
                        // touched.
                        Loom.QueueOnMainThread(() => {
                            ShowRewards();
                            ActiveShow();
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// A MapId above zero means an adventure map battle; every other case returns to the arena. The
    /// screen returned to replaces the battle, as from the lose screen.
        /// </summary>
        void Close() {
            // The Catalog check leads to the same arena scene as the final branch, so any MapId of
            // zero or less loads ArenaScene.
            if (UDPManager.Instance.MapInfo.MapId > 0) {
                SimpleLoader.LoadSceneAsync("AdventureScene", null, LoadSceneMode.Single);
            } else if (UDPManager.Instance.MapInfo.Catalog == MapCatalog.Unknown) {
                SimpleLoader.LoadSceneAsync("ArenaScene", null, LoadSceneMode.Single);
            } else {
                SimpleLoader.LoadSceneAsync("ArenaScene", null, LoadSceneMode.Single);
            }
        }

        /// <summary>
        /// Called at the end of each async load in ShowRewards, so whichever load finishes last
        /// with an entry reveals the panel.
        /// </summary>
        void ActiveShow() {
            if (m_bShowChangeStar) {
                GameUtility.GetChild(_root, "Rewards").gameObject.SetActive(true);
            }
        }

        void ShowRewards() {
            GameUtility.GetChild(_root, "Rewards").gameObject.SetActive(false);
            // The cast gives null when Showlist is not a List<ItemShowDetail>, and then no item
            // rows are built.
            var showlist = GetItemManager.Instance.Showlist as List<ItemShowDetail>;

            GameObject parent = _root.transform.Find("Rewards/Items").gameObject;
            if (showlist != null) {
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "battle_get_item", (item) => {
                    for (var i = 0; i < showlist.Count; i++) {
                        ItemShowDetail s = showlist[i];
                        GameObject _item = UnityEngine.Object.Instantiate(item);
                        _item.GetComponent<BattleGetItemView>().ShowItem(s.Url, s.Amount);
                        _item.transform.SetParent(parent.transform, false);
                        m_bShowChangeStar = true;
                    }
                    ActiveShow();
                });
            }
            // Showlist is cleared right away, before the load callback runs; the callback uses the
            // captured local list.
            GetItemManager.Instance.Showlist = null;

            if (UDPManager.Instance.GameResult != null && UDPManager.Instance.GameResult.Scores.Count > 0) {
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "battle_get_item", (item) => {
                    // True means the generic ending at the bottom: star effect plus btnClose.
                    // Branches that show their own ladder result or tips panel set it false.
                    bool bShowLadder = true;
                    for (int i = 0; i < UDPManager.Instance.GameResult.Scores.Count; ++i) {
                        var score = UDPManager.Instance.GameResult.Scores[i];
                        // Only the local player's score is used; the loop breaks after it.
                        if (score.PlayerId == UDPManager.Instance.PlayerId) {
                            if(UDPManager.Instance.MapInfo != null && UDPManager.Instance.MapInfo.MapId > 0) {
                                ladderPnl.SetActive(false);
                                // Map 8 swaps in LadderNew and the imgTipsBg panel, whose own
                                // button leaves, and skips revealing btnClose.
                                if (UDPManager.Instance.MapInfo.MapId == 8) {
                                    LadderImage.gameObject.SetActive(false);
                                    _root.transform.Find("ShowLadderPnl/LadderNew").gameObject.SetActive(true);
                                    _root.transform.Find("imgTipsBg").gameObject.SetActive(true);
                                    bShowLadder = false;
                                } else {
                                    LadderImage.enabled = true;
                                    Fx_Spread_Star02.SetActive(true);
                                }
                            } else {
                                LadderImage.enabled = false;
                                ladderPnl.SetActive(true);
                                if (ladderPnl != null) {
                                    
                                    bShowLadder = false;
                                    var arenaProxy = (ArenaProxy)Facade.RetrieveProxy(ArenaProxy.NAME);
                                    // Season data holds NewStar and NewLadder while ShowLadderPnl
                                    // animates. Its callback writes Star and Ladder back, records
                                    // them on LadderShowUtils, and only then reveals btnClose.
                                    arenaProxy.Data.NowSeason.ArenaStars = score.NewStar;
                                    arenaProxy.Data.NowSeason.ArenaLadder = score.NewLadder;

                                    LadderShowUtils.Instance().ShowLadderPnl(ladderPnl,delegate {
                                        arenaProxy.Data.NowSeason.ArenaStars = score.Star;
                                        arenaProxy.Data.NowSeason.ArenaLadder = score.Ladder;
                                        LadderShowUtils.Instance().old_arena_ladder = score.Ladder;
                                        LadderShowUtils.Instance().old_arena_stars = score.Star;

                                        // The spread effect plays only when the ladder rose, e.g.
                                        // Ladder 3 to NewLadder 4.
                                        if (score.NewLadder> score.Ladder) {
                                            Fx_Spread_Star02.SetActive(true);
                                        }
                                        btnClose.gameObject.SetActive(true);
                                    });
                                }
                            }
                            // With no star change no star entry is added, but the ladder handling
                            // above has already run.
                            if(score.ChangeStars == 0) {
                                break;
                            }
                            GameObject _item = UnityEngine.Object.Instantiate(item);
                            _item.transform.SetParent(parent.transform, false);
                            // One star icon entry shows ChangeStars as its amount and marks the
                            // panel for display.
                            _item.GetComponent<BattleGetItemView>().ShowItem("Icon_ImageIcon_Star01_l", score.ChangeStars, true, true);
                            m_bShowChangeStar = true;
                            break;
                        }
                    }
                    if (bShowLadder) {
                        Fx_Spread_Star02.SetActive(true);
                        btnClose.gameObject.SetActive(true);
                    }
                    ActiveShow();
                });
            }else{
                // With no scores, the ladder image and btnClose are shown at once.
                LadderImage.enabled = true;
                btnClose.gameObject.SetActive(true);
            }
        }
    }
}

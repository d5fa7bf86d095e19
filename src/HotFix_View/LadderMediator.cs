/*
 * Shows two paged leaderboards behind tab buttons: tab 1 is filled from LadderProxy.getLadder and
 * tab 2 from getAdventure. GetLadder switches tabs by clearing all rows and counters and asking
 * the proxy for page 1, while ScrollCallback asks for the next page when a list is dragged past
 * its bottom. The proxy answers with LADDER_GET_SUCCESS or ADVENTURE_GET_SUCCESS, and
 * HandleNotification loads the row prefab and starts a coroutine that builds one row per frame
 * under the active list. The page counter, the bLoadLadder flag, the running rank counters and
 * ItemViewList are shared by these steps and are reset only on a tab change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using AMF;
using HotFix_Common;


namespace HotFix_View {
    public class LadderMediator : Mediator {
        public new const string NAME = "LadderMediator";

        /// <summary>
        /// Every PlayerDetail received for the current tab, appended per page and replaced by a new
        /// list in GetLadder.
        /// </summary>
        List<PlayerDetail> item_list;

        LadderProxy _proxy;

        GameObject _root;

        /// <summary>
        /// Selected tab, 1 or 2; it starts at 0, so the constructor's GetLadder(1) passes the
        /// change check and runs the full reset.
        /// </summary>
        int select_type_;

        /// <summary>
        /// Button of the selected tab; its TextMeshPro "Image" child is recolored between
        /// SelectedColor and UnSelectedColor on a tab change.
        /// </summary>
        Button select_type_btn_;
        Text LblTips;

        private static Color SelectedColor = Color.white;
        private static Color UnSelectedColor = new Color(0x11 / 255.0f, 223.0f / 255.0f, 253.0f / 255.0f);
        ScrollRect LadderScroll;
        ScrollRect LadderMapScroll;

        /// <summary>
        /// Last page requested for the current tab, counted from 1 and capped by Max_page.
        /// </summary>
        private int page = 1;
        /// <summary>
        /// Defaults to 2 and is replaced by the "ladder_max_page" config value when one exists.
        /// </summary>
        private int Max_page = 2;
        /// <summary>
        /// True from a page request until its rows are drawn, so ScrollCallback sends no second
        /// request meanwhile.
        /// </summary>
        private bool bLoadLadder = false;

        /// <summary>
        /// Every row parented into either list; GetLadder destroys them all on a tab change.
        /// </summary>
        List<GameObject> ItemViewList = new List<GameObject>();

        /// <summary>
        /// Handles kept so StopCoroutine_ can stop a half-drawn page.
        /// </summary>
        Coroutine m_coroutine_ladder;
        Coroutine m_coroutine_ad_map;

        public LadderMediator(GameObject root) : base(NAME) {
            _root = root;
            // Closing unloads the whole LadderScene.
            GameUtility.GetChildComponent<Button>(root, "topPlane/btnClose").onClick.AddListener(() => {
                GameUtility.UnloadScene("LadderScene");
            });

            _proxy = ((LadderProxy)Facade.RetrieveProxy("LadderProxy"));

            LblTips = GameUtility.GetChildComponent<Text>(root, "lblTips");

            if (ConfigDataUtils.Instance().GetVal("ladder_max_page") != null) {
                // int.Parse throws a FormatException when the config value is not an integer.
                Max_page = int.Parse(ConfigDataUtils.Instance().GetVal("ladder_max_page").ToString());
            }
            // Binds btnPage1 and btnPage2; btn is declared inside the loop, so each listener holds
            // its own button.
            for (int i = 1; i < (0x02 + 1); i++) {
                Button btn = GameUtility.GetChildComponent<Button>(root, "btnTypePnl/btnPage" + i);
                btn.onClick.AddListener(() => {
                    // The tab number comes from the last character of the button name, so
                    // "btnPage2" gives 2.
                    int idx = int.Parse(btn.name.Substring(btn.name.Length - 1));
                    GetLadder(idx);
                });
            }

            LadderScroll = GameUtility.GetChildComponent<ScrollRect>(root, "ladderItemList");
            // Both lists report to the same ScrollCallback, which branches on select_type_.
            LadderScroll.onValueChanged.AddListener(
                (Vector2 data) => {
                    ScrollCallback(data);
                }
            );

            LadderMapScroll = GameUtility.GetChildComponent<ScrollRect>(root, "ladderMapItemList");
            LadderMapScroll.onValueChanged.AddListener(
                (Vector2 data) => {
                    ScrollCallback(data);
                }
            );

            GetLadder(1);
        }

        /// <summary>
        /// Returns without effect when type is already selected, so clicking the active tab never
        /// reloads. Otherwise it resets paging, rank counters and the row list, shows the tab's tip
        /// text, scrolls both lists to the top, stops drawing, destroys the old rows, moves the
        /// highlight, shows only the matching list and requests page 1.
        /// </summary>
        void GetLadder(int type) {
            if (select_type_ != type) {
                page = 1;
                // The first page, too, holds the load flag until it has been drawn.
                bLoadLadder = true;
                arena_ladder_idx = 0;
                map_ladder_idx = 0;
                item_list = new List<PlayerDetail>();

                select_type_ = type;

                if (type == 1) LblTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "BattleLadder", "LadderRefreshTips");
                else LblTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "BattleLadder", "LadderReset");

                LadderScroll.verticalNormalizedPosition = 1.0f;
                LadderMapScroll.verticalNormalizedPosition = 1.0f;

                LblTips.gameObject.SetActive(true);

                // Stopping first keeps a running coroutine from attaching more rows once the old
                // ones are gone.
                StopCoroutine_();
                for (int i = 0; i < ItemViewList.Count; i++) {
                    UnityEngine.GameObject.Destroy(ItemViewList[i]);
                }


                // Null only on the first call, when no tab was highlighted yet.
                if(select_type_btn_!=null)
                    GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "btnTypePnl/" + select_type_btn_.name + "/Image").color = UnSelectedColor;
                if (select_type_ > 0) {
                    select_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "btnTypePnl/btnPage" + select_type_);
                    GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "btnTypePnl/" + select_type_btn_.name + "/Image").color = SelectedColor;
                }
                else {
                    select_type_btn_ = null;
                }

                if (select_type_ == 1) {
                    LadderScroll.gameObject.SetActive(true);
                    LadderMapScroll.gameObject.SetActive(false);

                    _proxy.getLadder(page);
                }
                else if (select_type_ == 2) {
                    LadderScroll.gameObject.SetActive(false);
                    LadderMapScroll.gameObject.SetActive(true);
                    _proxy.getAdventure(page);
                }
            }
        }

        /// <summary>
        /// ve2.y is the vertical normalized position, and a value below 0 means the list was
        /// overscrolled past its bottom. With Max_page 2, the first overscroll raises page from 1
        /// to 2 and requests it, and after that page &lt; Max_page fails and no more pages are
        /// requested.
        /// </summary>
        private void ScrollCallback(Vector2 ve2) {
            if (LadderScroll == null || LadderMapScroll == null) return;

            if (ve2.y < 0f && !bLoadLadder && page < Max_page) {
                bLoadLadder = true;
                page++;
                if (select_type_ == 1) {
                    // Pins the list at its bottom edge while the next page is fetched.
                    LadderScroll.verticalNormalizedPosition = 0f;

                    _proxy.getLadder(page);
                }
                else if (select_type_ == 2) {
                    LadderMapScroll.verticalNormalizedPosition = 0f;

                    _proxy.getAdventure(page);
                }
            }
        }

        /// <summary>
        /// Running rank for tab 1, carried across pages so the rows of page 2 continue the
        /// numbering of page 1.
        /// </summary>
        int arena_ladder_idx = 0;
        GameObject ladder_item;
        /// <summary>
        /// Builds one row per PlayerDetail and yields a frame after each row. The rank counter
        /// picks the badge: after two rows have been drawn, the next row becomes rank 3 and gets
        /// the sprite "ladder_icon_3" with its number hidden, while rank 4 and later show the
        /// number as text. A click on the row opens that player's arena record.
        /// </summary>
        IEnumerator ShowLadder(List<PlayerDetail> _list) {
            GameObject parent = _root.transform.Find("ladderItemList/Viewport/Content").gameObject;

            if (select_type_ == 1) {
                for (int i = 0; i < _list.Count; i++) {
                    PlayerDetail p = _list[i];

                    GameObject item = GameObject.Instantiate(ladder_item);
                    GameObject go = item.transform.Find("ActionPnl").gameObject;

                    go.transform.Find("lblName").GetComponent<Text>().text = p.Name;
                    PlayerHeadUtils.Set(go.transform.Find("Character_Bg/Mask").gameObject, p.Head.ToString(), p.Frame.ToString(), 0);
                    go.transform.Find("lblName").GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(p.BVip != 0);

                    arena_ladder_idx++;
                    if (arena_ladder_idx < 4) {
                        go.transform.Find("lblLadder").gameObject.SetActive(false);

                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ladder_icon_" + arena_ladder_idx, go, (Sprite sprite) => {
                            // A destroyed Unity object compares equal to null, so a sprite that
                            // arrives after its row was destroyed is dropped.
                            if (go != null) {
                                Image icon = go.transform.Find("imgIcon").GetComponent<Image>();
                                icon.sprite = sprite;
                                icon.gameObject.SetActive(true);
                                icon.SetNativeSize();
                            }
                        }, ".png");
                    }
                    else {
                        go.transform.Find("lblLadder").GetComponent<TextMeshProUGUI>().text = arena_ladder_idx.ToString();
                        go.transform.Find("imgIcon").gameObject.SetActive(false);
                        go.transform.Find("lblLadder").gameObject.SetActive(true);
                    }

                    // p is declared inside the loop, so each row's listener opens its own player.
                    item.transform.GetComponent<Button>().onClick.AddListener(() => {
                        ArenaRecordUtils.Instance.Show(_root.transform, p.GUID);
                    });

                    go.transform.Find("lblNumber").GetComponent<Text>().text = p.ArenaStars.ToString();

                    LadderAdUtils.Set(go.transform.Find("imgLadder"), p.ArenaLadder, p.Ad_idx, p.Ranking);

                    // A tab switch stops this coroutine, and the row is only attached while tab 1 is
                    // still selected.
                    if (select_type_ == 1) {
                        item.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                        ItemViewList.Add(item);
                    }
                    yield return null;
                }

                // Clearing the flag only after the last row lets ScrollCallback request the next
                // page.
                bLoadLadder = false;
            }
            yield return null;
        }

        /// <summary>
        /// Running rank for tab 2, kept and reset like arena_ladder_idx.
        /// </summary>
        int map_ladder_idx = 0;
        GameObject ladder_item_map;
        /// <summary>
        /// Builds the tab 2 rows the same way as ShowLadder. It also shows a type label where
        /// Ad_Type 2 gets the difficulty text and color entry 1 and any other value gets the simple
        /// text and color entry 0, and it shows Ad_max_level and a localized title sprite named
        /// "t_" plus ArenaLadder.
        /// </summary>
        IEnumerator ShowLadderMap(List<PlayerDetail> _list) {
            GameObject parent = _root.transform.Find("ladderMapItemList/Viewport/Content").gameObject;

            if (select_type_ == 2) {
                for (int i = 0; i < _list.Count; i++) {
                    PlayerDetail p = _list[i];

                    GameObject item = GameObject.Instantiate(ladder_item_map);
                    GameObject go = item.transform.Find("ActionPnl").gameObject;

                    go.transform.Find("lblName").GetComponent<Text>().text = p.Name;
                    PlayerHeadUtils.Set(go.transform.Find("Character_Bg/Mask").gameObject, p.Head.ToString(), p.Frame.ToString(), 0);
                    go.transform.Find("lblName").GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(p.BVip != 0);

                    if (p.Ad_Type == 2) {
                        go.transform.Find("lblType").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "Type_Difficulty");
                        go.transform.Find("lblType").GetComponent<Text>().color = (Color)ColorUtils.AdventureTypeList[1];
                    }
                    else {
                        go.transform.Find("lblType").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "Type_Simple");
                        go.transform.Find("lblType").GetComponent<Text>().color = (Color)ColorUtils.AdventureTypeList[0];
                    }
                    map_ladder_idx++;
                    if (map_ladder_idx < 4) {
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ladder_icon_" + map_ladder_idx, go, (Sprite sprite) => {
                            if (go != null) {
                                Image icon = go.transform.Find("imgIcon").GetComponent<Image>();
                                icon.sprite = sprite;
                                icon.gameObject.SetActive(true);
                                icon.SetNativeSize();
                            }
                        }, ".png");
                        go.transform.Find("lblLadder").gameObject.SetActive(false);
                    }
                    else {
                        go.transform.Find("lblLadder").GetComponent<TextMeshProUGUI>().text = map_ladder_idx.ToString();
                        go.transform.Find("imgIcon").gameObject.SetActive(false);
                        go.transform.Find("lblLadder").gameObject.SetActive(true);
                    }

                    item.transform.GetComponent<Button>().onClick.AddListener(() => {
                        ArenaRecordUtils.Instance.Show(_root.transform, p.GUID);
                    });

                    go.transform.Find("lblAd").GetComponent<Text>().text = p.Ad_max_level.ToString();
                    go.transform.Find("lblNumber").GetComponent<Text>().text = p.ArenaStars.ToString();

                    LadderAdUtils.Set(go.transform.Find("imgLadder"), p.ArenaLadder, p.Ad_idx, p.Ranking);
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "t_" + p.ArenaLadder, go, (Sprite sprite) => {
                        if (go != null) {
                            Image title = go.transform.Find("imgLadder/imgLadderTitle").GetComponent<Image>();
                            title.sprite = sprite;
                            title.SetNativeSize();
                        }
                    }, ".png");

                    if (select_type_ == 2) {
                        item.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                        ItemViewList.Add(item);
                    }
                    yield return null;
                }

                bLoadLadder = false;
            }
            yield return null;
        }

        /// <summary>
        /// Subscribes only to the two page replies from LadderProxy.
        /// </summary>
        public override IList<string> ListNotificationInterests() {
            List<string> list = new List<string>
            {
                "LADDER_GET_SUCCESS",
                "ADVENTURE_GET_SUCCESS",
            };
            return list;
        }
        /// <summary>
        /// The page's players are appended to item_list at once, while their rows are drawn in the
        /// prefab load callback, which may run after this method returns. The callback first stops
        /// any drawing coroutine, so only one page is being drawn at a time.
        /// </summary>
        public override void HandleNotification(INotification notification) {
            switch (notification.Name) {
                case "LADDER_GET_SUCCESS": {
                    List<PlayerDetail> item_list_ladder = notification.Body as List<PlayerDetail>;

                    SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ladder_item", (GameObject item) => {
                        StopCoroutine_();
                        ladder_item = item;
                        m_coroutine_ladder = CoroutineManager.DoCoroutine(ShowLadder(item_list_ladder));
                    });

                    item_list.AddRange(item_list_ladder);
                    break;
                }
                case "ADVENTURE_GET_SUCCESS": {
                    List<PlayerDetail> item_list_adventure = notification.Body as List<PlayerDetail>;

                    SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ladderMap_item", (GameObject item) => {
                        StopCoroutine_();
                        ladder_item_map = item;
                        m_coroutine_ad_map = CoroutineManager.DoCoroutine(ShowLadderMap(item_list_adventure));
                    });

                    item_list.AddRange(item_list_adventure);
                    break;
                }
            }
        }

        /// <summary>
        /// Stops whichever drawing coroutines have been started; the handles are kept afterwards.
        /// </summary>
        void StopCoroutine_() {
            if (m_coroutine_ladder != null)
                CoroutineManager.StopCoroutine(m_coroutine_ladder);
            if (m_coroutine_ad_map != null)
                CoroutineManager.StopCoroutine(m_coroutine_ad_map);
        }
    }
}

/*
 * Runs the adventure map screen: it builds one tower button per map entry, paints each tower by
 * its open and completed state, shows stamina and a countdown to the weekly reset, and opens a
 * troop panel for the chosen tower. The constructor reads config, wires the buttons and loads the
 * tower prefab asynchronously; the prefab callback fills mapList and only then calls
 * proxy.GetInfo. GET_INFO_SUCCESS then sizes the scroll content, calls updateTower and scrolls
 * toward the player's current level. Clicking the next playable tower fills Select_TowerInfo and
 * calls showTroopPnl; the OK button sends proxy.GetMapInfo, and GET_MAP_INFO_SUCCESS moves into
 * the battle scenes. The owner must call update each frame to refresh the labels once a second,
 * until OnRemove clears bUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PureMVC.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using PureMVC.Patterns;
using HotFix_Common;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using TMPro;

namespace HotFix_View
{
    public class AdventureMapMediator : Mediator
    {

        /// <summary>
        /// Hides the base Mediator NAME so that this class registers under its own key, which the
        /// constructor passes to the base constructor.
        /// </summary>
        public new const string NAME = "AdventureMapMediator";
        /// <summary>
        /// Race index of the troop to send into battle. It starts from proxy.Info.Troop_idx,
        /// changes on race clicks or is forced to a boss's race, and is passed to GetMapInfo and
        /// saved to PlayerPrefs before TroopScene loads.
        /// </summary>
        private int select_troop_id = 1;
        private bool bMove = false;
        private GameObject _root;
        private GameObject troopPnl;
        private GameObject racePnl;
        /// <summary>
        /// Transform of the race button that is currently highlighted. While it is null,
        /// UpdateShowSelectTroopId takes the branch that has no previous highlight to restore.
        /// </summary>
        private Transform SelectTroopPnl;
        /// <summary>
        /// Holds the MapId (not the AdSys Id) of the clicked tower; showTroopPnl uses it to look up
        /// the AdventureMapBase.
        /// </summary>
        private int select_tower_id = 0;
        /// <summary>
        /// Source of proxy.Info (stamina, open, completed and max-level state) and target of the
        /// map, info, ranking and stamina-buy requests.
        /// </summary>
        private AdventureMapProxy proxy;
        private GameObject TLPnl;
        private GameObject HpTips;
        private RoleProxy r_proxy;
        private ScrollRect _mapScroll;
        /// <summary>
        /// One TowerInfo per tower instantiated, in level order. The last entry's Level sets the
        /// width of the scroll content in GET_INFO_SUCCESS.
        /// </summary>
        private List<TowerInfo> mapList;
        private List<GameObject> itemList = new List<GameObject>();
        private Button buyTL;
        private Button BtnOk;
        /// <summary>
        /// Catalog of the tower last shown in the troop panel. It decides whether btnChange appears
        /// and which win-condition text is built.
        /// </summary>
        private MapCatalog select_tower_catalog;
        private Button btnChange;
        /// <summary>
        /// Gates the once-per-second Show call in update; OnRemove sets it false so that a removed
        /// mediator stops writing to its labels.
        /// </summary>
        private bool bUpdate = true;
        int reqTL;
        TextMeshProUGUI lblTL;
        Text lblTime;
        int maxTL;
        int stampTL;
        /// <summary>
        /// Number inserted into the buy-stamina alert text through string.Format.
        /// </summary>
        int tlBuy;
        string[] map_bg_list = new string[] { "ad_ditu_1", "ad_ditu_1", "ad_ditu_2_1", "ad_ditu_2", "ad_ditu_3_1", "ad_ditu_3", "ad_ditu_1_1" };
        /// <summary>
        /// Refresh interval in seconds for update.
        /// </summary>
        private const float M_Time = 1f;
        /// <summary>
        /// Accumulates Time.deltaTime between refreshes in update.
        /// </summary>
        private float timmer;
        GameObject timeBg;
        /// <summary>
        /// Tower whose troop panel is open. It is set only by a tower click and is read by the OK
        /// button, UpdateTextMethod and the reward-tip logic.
        /// </summary>
        private TowerInfo Select_TowerInfo;
        /// <summary>
        /// Ranking panel created on the first GET_RANKING_SUCCESS and kept, so later answers do not
        /// create a second panel.
        /// </summary>
        private GameObject rankingView;
        Text lblTimeOver;

        /// <summary>
        /// Blocks repeated GetMapInfo requests from the OK button. Closing the troop panel resets
        /// it.
        /// </summary>
        private bool bClickOk = false;
        /// <summary>
        /// Setup order matters: proxy must be retrieved before proxy.Info is read for the troop
        /// index and mode, and the tower prefab callback needs mapList to exist before it adds
        /// towers.
        /// </summary>
        public AdventureMapMediator(GameObject root) : base(AdventureMapMediator.NAME)
        {
            _root = root;

            //关闭按钮
            GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose").onClick.AddListener(() =>
            {
                // Closing the screen returns to the main scene.
                SimpleLoader.LoadSceneAsync("mainScene");
            });

            // Config values arrive as objects; int.Parse on their text throws if a value is not an
            // integer string.
            reqTL = int.Parse(ConfigDataUtils.Instance().GetVal("tl_req").ToString());
            maxTL = int.Parse(ConfigDataUtils.Instance().GetVal("tl_max").ToString());
            stampTL = int.Parse(ConfigDataUtils.Instance().GetVal("tl_stamp").ToString());

            VictoryManager.Instance.Init();

            troopPnl = _root.transform.Find("troopPnl").gameObject;
            racePnl = troopPnl.transform.Find("popupPnl/racePnl").gameObject;

            TLPnl = (_root.transform.Find("InfoPlane/TLPnl")).gameObject;
            lblTimeOver = GameUtility.GetChildComponent<Text>(_root, "InfoPlane/lblTime");
            // The label's LocaleForText gets its text from UpdateTimeOverMethod instead of a fixed
            // string.
            lblTimeOver.GetComponent<LocaleForText>().getTextMethodDelegate = UpdateTimeOverMethod;
            timeBg = GameUtility.GetChildComponent<Image>(TLPnl, "timeBg").gameObject;
            HpTips = _root.transform.Find("HpTips").gameObject;


            // Both panels start hidden. The troop panel opens on a tower click, and HpTips opens
            // while the pointer is over TLPnl.
            troopPnl.SetActive(false);
            HpTips.SetActive(false);

            tlBuy = int.Parse(ConfigDataUtils.Instance().GetVal("tl_buy").ToString());

            _mapScroll = GameUtility.GetChildComponent<ScrollRect>(root, "mapList");

            // The level label pulls its text from UpdateTextMethod, which reads Select_TowerInfo.
            GameUtility.GetChildComponent<LocaleForText>(troopPnl, "popupPnl/lblNumber").getTextMethodDelegate = UpdateTextMethod;

            proxy = (AdventureMapProxy)Facade.RetrieveProxy("AdventureMapProxy");
            select_troop_id = proxy.Info.Troop_idx;

            mapList = new List<TowerInfo>();

            // Mode 2 gets the second type color and a replacement dim background. Every other mode
            // keeps the first color, the same split that UpdateMapTypeMethod uses for its text.
            if (proxy.Info.ad_type == 2)
            {
                GameUtility.GetChildComponent<Text>(root, "InfoPlane/power+mode/lblType").color = (Color)ColorUtils.AdventureTypeList[1];
                //背景
                Image dim = GameUtility.GetChildComponent<Image>(_root, "dim");
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_bg_1", dim, (Sprite sprite) =>
                {
                    dim.sprite = sprite;
                }, ".png");
            }
            else
            {
                GameUtility.GetChildComponent<Text>(root, "InfoPlane/power+mode/lblType").color = (Color)ColorUtils.AdventureTypeList[0];
            }
            GameUtility.GetChildComponent<LocaleForText>(root, "InfoPlane/power+mode/lblType").getTextMethodDelegate = UpdateMapTypeMethod;
            BtnOk = GameUtility.GetChildComponent<Button>(troopPnl, "popupPnl/btn_ok");
            BtnOk.onClick.AddListener(() =>
            {
                // With at least 1 stamina the map request is sent once and the button is grayed.
                // SERVICE_LINK_ERROR removes the gray material. With 0 stamina the buy prompt
                // appears instead.
                if(proxy.Info.Hp >= 1)
                {
                    if (bClickOk == false)
                    {
                        bClickOk = true;
                        proxy.GetMapInfo(select_troop_id, Select_TowerInfo.AdSys.Id);
                        BtnOk.GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                    }
                }
                else
                {
                    // Same prompt as the stamina add button; confirming calls buyTiLiOk.
                    AlertRequest.Instance.show(AlertRequest.ButtonType.BT_Submit_Cancel, buyTiLiOk, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BuyTiLi"), tlBuy), LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Buy"));
                }
            });
            btnChange = GameUtility.GetChildComponent<Button>(troopPnl, "popupPnl/btnChange");

            lblTL = GameUtility.GetChildComponent<TextMeshProUGUI>(TLPnl, "lblTL");
            lblTime = GameUtility.GetChildComponent<Text>(TLPnl, "timeBg/lblTime");

            btnChange.onClick.AddListener(() =>
            {
                // Saves the current race index to PlayerPrefs before the troop scene replaces this
                // one.
                PlayerPrefs.SetInt("select_troop_id", select_troop_id);
                SimpleLoader.LoadSceneAsync("TroopScene");
            });
            GameUtility.GetChildComponent<Button>(troopPnl, "popupPnl/btnClose").onClick.AddListener(() =>
            {
                // Closing the panel clears bClickOk so that the next tower's OK press can send a
                // request.
                bClickOk = false;
                troopPnl.SetActive(false);
            });

            // Wires race_1 to race_3. The closure reads btn, a fresh local on each pass, and not
            // i, whose shared value would already be 4 when a click happens.
            for (int i = 1; i < 4; i++)
            {
                Button btn = GameUtility.GetChildComponent<Button>(racePnl, "race_" + i);
                btn.onClick.AddListener(() =>
                {
                    // Takes the last character of the button name as the index, so "race_2" gives
                    // 2. This works only for single-digit suffixes.
                    int idx = int.Parse(btn.name.Substring(btn.name.Length - 1));
                    UpdateShowSelectTroopId(idx);
                });
            }
            buyTL = GameUtility.GetChildComponent<Button>(TLPnl, "btnAddTili");
            buyTL.onClick.AddListener(() =>
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.BT_Submit_Cancel, buyTiLiOk, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BuyTiLi"), tlBuy), LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Buy"));
            });
            // The ranking button asks for the ranking; its answer opens the ranking panel.
            GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnRanking").onClick.AddListener(() =>
            {
                proxy.GetRanking();
            });
            r_proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");

            // Reuses an EventTrigger already on TLPnl, or adds one if there is none.
            EventTrigger trigger_zoom;
            if (!TLPnl.GetComponent<EventTrigger>())
                trigger_zoom = TLPnl.gameObject.AddComponent<EventTrigger>();
            else
                trigger_zoom = TLPnl.GetComponent<EventTrigger>();

            // PointerExit hides HpTips and the PointerEnter entry below shows it, so the tips
            // appear only while the pointer is over the stamina panel.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> hideHpTips = new UnityEngine.Events.UnityAction<BaseEventData>((data) =>
            {
                HpTips.SetActive(false);
            });
            entry.callback.AddListener(hideHpTips);
            trigger_zoom.triggers.Add(entry);

            EventTrigger.Entry entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> showHpTips = new UnityEngine.Events.UnityAction<BaseEventData>((data) =>
            {
                HpTips.SetActive(true);
            });
            entry1.callback.AddListener(showHpTips);
            trigger_zoom.triggers.Add(entry1);

            // Vertical offsets for the towers in one level column, indexed by tower count minus
            // one: one tower sits at 0, two at 350 and -350, three at 350, 0 and -350. It covers
            // columns of one to three towers.
            List<List<int>> pos_y = new List<List<int>> {
                new List<int>{0},
                new List<int>{350,-350},
                new List<int>{350,0,-350},
           };

            // Towers are built only after the prefab arrives. GetInfo is sent at the end of the
            // same callback, so GET_INFO_SUCCESS always finds mapList filled.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ad_map_tower", (GameObject item) =>
            {
                // Walks levels 1 to 20 and skips any level whose level panel does not exist under
                // levelPnl.
                for (int i = 1; i <= 20; i++)
                {
                    Transform levelPnl = _root.transform.Find("mapList/Viewport/levelPnl/level" + i);
                    if (levelPnl)
                    {
                        List<AdventureSysDetail> list = proxy.Info.GetSysDetailsByLevel(i);
                        for (int j = 0; j < list.Count; j++)
                        {
                            // For a level with 2 towers, j = 1 picks pos_y[1][1], which places
                            // that tower at y = -350.
                            List<int> poss = pos_y[list.Count - 1];
                            AdventureSysDetail adsys = list[j];
                            GameObject obj = GameObject.Instantiate(item);
                            obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, poss[j]);
                            // With worldPositionStays false, the anchoredPosition set above stays
                            // relative to the new level parent.
                            obj.GetComponent<Transform>().SetParent(levelPnl.GetComponent<Transform>(), false);
                            TowerInfo tower = new TowerInfo(adsys, obj);
                            obj.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                //如果这个地图是开放的，并且没有当前开放，并且没有通关
                                if (proxy.Info.GetTowerIsOpen(adsys.Id) && adsys.Level > proxy.Info.Max_level && proxy.Info.GetCompletedByIdx(adsys.Id - 1) == 0)
                                {
                                    select_tower_id = adsys.MapId;
                                    Select_TowerInfo = tower;
                                    showTroopPnl();
                                }
                            });

                            mapList.Add(tower);
                        }
                    }
                }
                // Asks for map state now that every tower exists; the answer comes back as
                // GET_INFO_SUCCESS.
                proxy.GetInfo();
            });

            showNavHelpAdventureView();
            // Unloads the main scene if it is still loaded alongside this one.
            GameUtility.UnloadSceneByExist("mainScene");
        }

        /// <summary>
        /// Shows a two-step guide while nav step 4 is unchecked. The second builder's SetSave(true,
        /// 4) marks the step as done, and SetNextBuilder chains it after the first.
        /// </summary>
        private void showNavHelpAdventureView()
        {
            // This local RoleProxy hides the AdventureMapProxy field of the same name inside this
            // method.
            RoleProxy proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            //生存和掉落指导
            if (!proxy.checkNav(4))
            {
                NavHelpUtils.NavHelpBuilder builder = new NavHelpUtils.NavHelpBuilder().SetCallback(null).SetSkip(false).SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "AdventureLook1"), NavHelpUtils.NavHelpBuilder.NPCDirection.RightTop).SetTouch(true);
                NavHelpUtils.NavHelpBuilder builder1 = new NavHelpUtils.NavHelpBuilder().SetCallback(null).SetSkip(false).SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "AdventureLook2"), NavHelpUtils.NavHelpBuilder.NPCDirection.RightTop).SetSave(true, 4).SetTouch(true);
                builder.SetNextBuilder(builder1);
                builder.Show();
            }
        }



        //移动结束
        void SrMoveToComplete()
        {

        }

        /// <summary>
        /// Submit callback of the buy-stamina prompt. Success comes back as AD_BUY_TILI_SUCCESS,
        /// which calls Show.
        /// </summary>
        void buyTiLiOk()
        {
            proxy.buyTL();
        }

        /// <summary>
        /// Writes the current stamina and reset countdown. It runs from update once a second, after
        /// a stamina purchase and after GET_INFO_SUCCESS.
        /// </summary>
        void Show()
        {
            //体力
            lblTL.text = proxy.Info.Hp.ToString();

            lblTimeOver.text = UpdateTimeOverMethod();
        }

        void MoveToComplete()
        {
        }
        void MoveToFalseComplete()
        {
            timeBg.SetActive(false);
        }

        /// <summary>
        /// 更新等级
        /// </summary>
        /// <returns></returns>
        private string UpdateTextMethod()
        {
            // Formats the localized level template with the selected tower's Level.
            return string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "Levels"), Select_TowerInfo.AdSys.Level);
        }
        /// <summary>
        /// 刷新剩余时间
        /// </summary>
        /// <returns></returns>
        private string UpdateTimeOverMethod()
        {
            // Finds the next Monday 00:00 in server time. Sunday (0) adds 0 days and any other day
            // adds 7 - day, then one more day is added. Example: Wednesday 10:00 gives 4 + 1 days
            // from Wednesday midnight, which is Monday 00:00, so 4 days 14 hours = 396000 s
            // remain. On Monday the countdown runs to the following Monday.
            DateTime CurrentServerTime = ConfigDataUtils.Instance().GetDateTimeByStamp(ConfigDataUtils.Instance().GetNowTime());
            DateTime date1 = new DateTime(CurrentServerTime.Year, CurrentServerTime.Month, CurrentServerTime.Day);
            int dayOfWeek = (int)CurrentServerTime.DayOfWeek - 0;
            if (dayOfWeek != 0)
                dayOfWeek = 7 - dayOfWeek;
            // The cast applies to TotalMilliseconds, and the division by 1000 is on long values,
            // so fractions of a second are dropped.
            long time = (long)(date1.AddDays(dayOfWeek).AddDays(1) - CurrentServerTime).TotalMilliseconds / 1000;

            // The ar-eg locale puts the duration before the label text; every other locale puts it
            // after.
            if (LocaleManager.GetCurrentLocale() == "ar-eg")
            {
                return DateFormatUtils.ToDayDH(time) + LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "ResetDateTime");
            }
            else
            {
                return LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "ResetDateTime") + DateFormatUtils.ToDayDH(time);
            }
        }
        /// <summary>
        /// 获取地图类型
        /// </summary>
        /// <returns></returns>
        private string UpdateMapTypeMethod()
        {
            // ModeType holds the localized mode names. Mode 2 reads index 1, other modes read
            // index 0, and an empty string is returned if the list is missing or empty.
            var types = LocaleManager.GetStringsById(LocaleManager.SYSTEM, "AdventureMap", "ModeType");
            if (types != null && types.Length > 0)
            {
                if (proxy.Info.ad_type == 2)
                    return types[1];
                else
                    return types[0];
            }
            return "";
        }

        /// <summary>
        /// 显示队伍面板
        /// </summary>
        void showTroopPnl()
        {
            //获取地图信息
            AdventureMapBase map = AdventureMapManager.Instance.GetAdMapBaseByMapId(select_tower_id);
            // If the map config is not found for the selected MapId, nothing is shown and the
            // panel stays closed.
            if (map != null)
            {
                // bRandom decides whether btnChange, which leads to TroopScene, is visible for
                // this tower.
                bool bRandom = false;
                select_tower_catalog = map.Catalog;


                LocaleForText tt = GameUtility.GetChildComponent<LocaleForText>(troopPnl, "popupPnl/lblNumber");

                // Fills the level label right away instead of waiting for its LocaleForText
                // delegate.
                GameUtility.GetChildComponent<TextMeshProUGUI>(troopPnl, "popupPnl/lblNumber").text = UpdateTextMethod();
                troopPnl.SetActive(true);

                int boss_id = map.Boss_id;
                Image troopBtn = GameUtility.GetChildComponent<Image>(troopPnl, "popupPnl/troopBtn");
                // Without a boss the player picks a race in racePnl and the current choice is
                // highlighted again. The change button appears for default, boss, elite and random
                // catalogs.
                if (boss_id == 0)
                {
                    troopBtn.gameObject.SetActive(false);
                    racePnl.SetActive(true);
                    UpdateShowSelectTroopId(select_troop_id);

                    if (select_tower_catalog == default(MapCatalog) || select_tower_catalog == MapCatalog.ADVENTURE_MAP_CATALOG_BOSS || select_tower_catalog == MapCatalog.ADVENTURE_MAP_CATALOG_ELITE || select_tower_catalog == MapCatalog.ADVENTURE_MAP_CATALOG_RANDOM)
                    {
                        bRandom = true;
                    }
                }
                else
                {
                    // A boss map fixes the race to the boss hero card's race and overwrites
                    // select_troop_id, so the OK request uses that race.
                    troopBtn.gameObject.SetActive(true);
                    racePnl.SetActive(false);

                    //精英boss关 才能刷新  
                    if (select_tower_catalog == MapCatalog.ADVENTURE_MAP_CATALOG_ELITE)
                    {
                        bRandom = true;
                    }
                    else if (select_tower_catalog == MapCatalog.ADVENTURE_MAP_CATALOG_RANDOM && proxy.Info.ad_type != 0)//不是普通模式时可刷新
                    {
                        bRandom = true;
                    }
                    //boss_id不为0 取boss_id
                    Card card = new Card(Packet.CardType.CARDHERO, 1, boss_id);
                    select_troop_id = (int)card._base.cardRace;

                    // The race text sprite is requested only after the button sprite has loaded,
                    // inside its callback.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_troop_idx_" + select_troop_id, troopPnl, (Sprite sprite) =>
                    {
                        troopBtn.sprite = sprite;

                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_troop_id + "_select", troopPnl, (Sprite sprite2) =>
                        {
                            troopBtn.transform.Find("imgText").GetComponent<Image>().sprite = sprite2;
                        }, ".png");
                    }, ".png");
                }

                // 展示掉落物品
                var icons = map.Loots.Split(new char[] { ',' });
                // Loots is a comma-separated list and only the first two entries get slots.
                // "a,b,c" fills both slots; "a" fills slot 1 and hides slot 2.
                for (int i = 0; i < 2; i++)
                {
                    GameObject obj = troopPnl.transform.Find("popupPnl/rewards/rewardPnl/imgReward" + (i + 1)).gameObject;
                    if (i < icons.Length)
                    {
                        obj.SetActive(true);
                        var itemInfo = new RewardItem(icons[i]);
                        // Diamond rewards keep the frame sprite already on the slot; every other
                        // type loads its own frame.
                        if (itemInfo.type != RewardType.DIAMOND)
                        {
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, itemInfo.frame, obj, (Sprite sprite) =>
                            {
                                obj.transform.Find("itemPnl/imgFrame").GetComponent<Image>().sprite = sprite;
                            }, ".png");
                        }
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, itemInfo.icon, obj, (Sprite sprite) =>
                        {
                            obj.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                        }, ".png");
                        PromptStyle tipStyle = new PromptStyle(obj, itemInfo.desc, _root, itemInfo.icon);

                        //闯关获取的goods
                        obj.transform.Find("imgRewradTips").GetComponent<Image>().gameObject.SetActive(true);
                        // The reward tip starts visible and is hidden when the tower is not open,
                        // or when it is open but not completed. It stays visible only for an open
                        // tower that is already completed.
                        if (proxy.Info.GetTowerIsOpen(Select_TowerInfo.AdSys.Id))
                        {
                            if (proxy.Info.GetCompletedByIdx(Select_TowerInfo.AdSys.Id - 1) == 0)
                            {
                                obj.transform.Find("imgRewradTips").GetComponent<Image>().gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            obj.transform.Find("imgRewradTips").GetComponent<Image>().gameObject.SetActive(false);
                        }

                        // Shows the reward amount parsed from the loot entry.
                        obj.transform.Find("lblAmount").GetComponent<Text>().text = itemInfo.Amount.ToString();
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }

                //点击类型，显示不同的按钮
                if (bRandom)
                {
                    btnChange.gameObject.SetActive(true);
                }
                else
                {
                    btnChange.gameObject.SetActive(false);
                }
                string str = "";
                //获取地图是单个  还是40关中的一个
                string lev_desc = LocaleManager.GetStringById(LocaleManager.ADVENTURE_DESC, null, map.MapId.ToString());
                // With no localized description for this MapId, the win condition is built from
                // the catalog and race. Otherwise the localized description and title keyed by
                // MapId are shown.
                if (lev_desc == "" || lev_desc == null)
                {
                    troopPnl.transform.Find("popupPnl/winCondition/lblTitle").gameObject.SetActive(false);
                    troopPnl.transform.Find("popupPnl/winCondition/img1").gameObject.SetActive(true);
                    //单个
                    int Recovery = map.Recovery;

                    string race_name = "";
                    // zh-cn wraps the race name in corner brackets; other locales use the bare
                    // name.
                    if (LocaleManager.GetCurrentLocale() == "zh-cn")
                        race_name = "【" + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Random") + "】";
                    else
                        race_name = LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Random");

                    // Index 0 is the random label and 1 to 3 are race names, indexed directly by
                    // the boss card's race value.
                    string[] raceNames = new string[] { LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Random"),
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Race_1"),
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Race_2"),
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Race_3")};
                    if (boss_id > 0)
                    {
                        Card card = new Card(Packet.CardType.CARDHERO, 1, boss_id);

                        if (LocaleManager.GetCurrentLocale() == "zh-cn")
                            race_name = "【" + raceNames[(int)card._base.cardRace] + "】";
                        else
                            race_name = raceNames[(int)card._base.cardRace];
                    }
                    switch (select_tower_catalog)
                    {
                        case MapCatalog.ADVENTURE_MAP_CATALOG_BOSS:
                            str = string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_1"), race_name);
                            break;

                        case MapCatalog.ADVENTURE_MAP_CATALOG_ELITE:
                            // Elite maps without a boss say the troop is optional instead of
                            // naming a race.
                            if (boss_id == 0)
                                race_name = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopOptional");
                            // Recovery above 50 selects TroopType_2_1; a value of exactly 50 falls
                            // to TroopType_2_2.
                            if (Recovery > 50)
                                str = string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_2_1"), race_name);
                            else
                                str = string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_2_2"), race_name);
                            break;

                        case MapCatalog.ADVENTURE_MAP_CATALOG_RANDOM:
                            // Random maps with a boss name the boss race; without one they use a
                            // fixed text.
                            if (boss_id > 0)
                                str = string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_3_1"), race_name);
                            else
                                str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_3_2");
                            break;

                        case MapCatalog.ADVENTURE_MAP_CATALOG_NORMAL:
                            str = string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_4"), race_name);
                            break;
                        case MapCatalog.ADVENTURE_MAP_CATALOG_BONUS:
                            str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_5");
                            break;
                        case MapCatalog.ADVENTURE_MAP_CATALOG_STAMINA:
                            str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_6");
                            break;
                        // Any catalog not listed above, including the default value, gets the
                        // generic text.
                        default:
                            str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "TroopType_other");
                            break;
                    }
                }
                else
                {
                    str = lev_desc;
                    troopPnl.transform.Find("popupPnl/winCondition/img1").gameObject.SetActive(false);
                    troopPnl.transform.Find("popupPnl/winCondition/lblTitle").gameObject.SetActive(true);

                    troopPnl.transform.Find("popupPnl/winCondition/lblTitle").GetComponent<Text>().text = (LocaleManager.GetStringById(LocaleManager.ADVENTURE_TITLE, null, map.MapId.ToString()));
                }
                troopPnl.transform.Find("popupPnl/winCondition/sv/Viewport/lblDesc").GetComponent<Text>().text = str;
                // Plays the dialogue tied to showing the battle condition, if this map defines
                // one.
                AdMapDialogue dialogue = map.GetDialogueByTrigger(AdventureMapDialogueTrigger.ON_SHOW_BATTLE_CONDITION);
                if (dialogue != null)
                {
                    dialogue.Show();
                }

            }

        }
        /// <summary>
        /// 刷新默认选中的职业
        /// </summary>
        void UpdateShowSelectTroopId(int idx)
        {
            // With an earlier highlight, the old button first gets back its normal sprites and its
            // imgSelect is hidden. Only inside the nested callback does select_troop_id become idx
            // and the new button load its selected sprites. Example: switching from 1 to 3
            // restores race_1, then sets the id to 3 and loads race_3_select. Until that callback
            // runs, the old id stays in effect.
            if (SelectTroopPnl != null)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + select_troop_id, SelectTroopPnl, (Sprite sprite) =>
                {
                    SelectTroopPnl.GetComponent<Image>().sprite = sprite;
                    GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id).sprite = sprite;
                    GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id + "/imgSelect").gameObject.SetActive(false);

                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_troop_id, _root, (Sprite sprite1) =>
                    {
                        SelectTroopPnl.Find("imgText").GetComponent<Image>().sprite = sprite1;

                        select_troop_id = idx;
                        SelectTroopPnl = racePnl.transform.Find("race_" + select_troop_id);
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + select_troop_id + "_select", SelectTroopPnl, (Sprite sprite2) =>
                        {

                            SelectTroopPnl.GetComponent<Image>().sprite = sprite2;
                            GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id).sprite = sprite2;
                            GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id + "/imgSelect").gameObject.SetActive(true);
                        }, ".png");
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_troop_id + "_select", _root, (Sprite sprite2) =>
                        {
                            SelectTroopPnl.Find("imgText").GetComponent<Image>().sprite = sprite2;
                        }, ".png");
                    }, ".png");
                }, ".png");
            }
            else
            {
                // First selection: there is no previous button to restore, so the id switches at
                // once and the selected sprites load.
                select_troop_id = idx;
                SelectTroopPnl = racePnl.transform.Find("race_" + select_troop_id);
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + select_troop_id + "_select", SelectTroopPnl, (Sprite sprite) =>
                {
                    SelectTroopPnl.GetComponent<Image>().sprite = sprite;
                    GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id).sprite = sprite;
                    GameUtility.GetChildComponent<Image>(racePnl, "race_" + select_troop_id + "/imgSelect").gameObject.SetActive(true);
                }, ".png");
                SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_troop_id + "_select", _root, (Sprite sprite) =>
                {
                    SelectTroopPnl.Find("imgText").GetComponent<Image>().sprite = sprite;
                }, ".png");
            }
        }

        // 松开
        private void OnMapUp(BaseEventData pointData)
        {
            // Clears bMove when the pointer is released.
            if (bMove)
            {
                bMove = false;
            }
        }

        void ScrollCallback(Vector2 data)
        {

        }
        /// <summary>
        /// The owner has to call this every frame. The timer is reset to 0, not reduced by M_Time,
        /// so time past 1 s is dropped: a 1.2 s frame still gives one refresh.
        /// </summary>
        public void update()
        {
            timmer = timmer + Time.deltaTime;
            if (timmer >= M_Time)
            {
                timmer = 0;
                if (bUpdate)
                    Show();
            }
        }

        /// <summary>
        /// Paints each tower. An open tower gets the open background and selected icon and draws
        /// its lines. An open, uncompleted tower above Max_level gets bg_3 and imgSelect; one at or
        /// below it gets bg_1 and the plain icon. A completed tower lights the line to its furthest
        /// opened neighbour. A closed tower gets bg_1 and the plain icon.
        /// </summary>
        private void updateTower()
        {
            var adSysCount = AdventureMapManager.Instance.list.Count;
            for (int i = 0; i < mapList.Count; i++)
            {
                TowerInfo map = mapList[i];
                int sys_id = map.AdSys.Id;
                int map_id = map.AdSys.MapId;
                GameObject showObj = map.Obj;
                ///判断你首次打开 那么显示情况
                if (sys_id > 0)
                {
                    AdventureMapBase map_base = AdventureMapManager.Instance.GetAdMapBaseByMapId(map_id);
                    //获取类型
                    if (map_base != null)
                    {
                        int groupId = map_base.Group;
                        //头部选中框
                        showObj.transform.Find("imgSelect").gameObject.SetActive(false);
                        var imgBg = showObj.transform.Find("imgBg").GetComponent<Image>();
                        var imgIcon = showObj.transform.Find("imgIcon").GetComponent<Image>();
                        if (proxy.Info.GetTowerIsOpen(sys_id))
                        {
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_bg_2", showObj, (Sprite sprite) =>
                            {
                                imgBg.sprite = sprite;
                                LineShow(map.Obj, map.AdSys);
                            }, ".png");
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_icon_" + groupId + "_select", showObj, (Sprite sprite) =>
                            {
                                imgIcon.sprite = sprite;
                                imgIcon.SetNativeSize();
                            }, ".png");
                            //如果未通过
                            if (proxy.Info.GetCompletedByIdx(sys_id - 1) == 0)
                            {
                                //如果当前id未开放
                                if (map.AdSys.Level > proxy.Info.Max_level)
                                {
                                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_bg_3", showObj, (Sprite sprite) =>
                                    {
                                        imgBg.sprite = sprite;
                                    }, ".png");
                                    showObj.transform.Find("imgSelect").gameObject.SetActive(true);
                                }
                                else
                                {
                                    // 如果当前id已开放
                                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_bg_1", showObj, (Sprite sprite) =>
                                    {
                                        imgBg.sprite = sprite;
                                    }, ".png");
                                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_icon_" + groupId, showObj, (Sprite sprite) =>
                                    {
                                        imgIcon.sprite = sprite;
                                        imgIcon.SetNativeSize();
                                    }, ".png");
                                }
                            }
                            else
                            {
                                //遍历看通了的最后一关  
                                int endLineId = proxy.Info.GetOpenLineSortByID(sys_id, map.AdSys.Level + 1);
                                if (endLineId != 0)
                                {
                                    var lends = map.AdSys.Lien.Split(new char[] { ',' });
                                    if (endLineId <= lends.Length)
                                    {
                                        string lineC = lends[endLineId - 1];

                                        Transform lineTsf = showObj.transform.Find("line" + lineC);
                                        if (lineTsf != null)
                                        {
                                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_line_1", lineTsf, (Sprite sprite) =>
                                            {
                                                lineTsf.GetComponent<Image>().sprite = sprite;
                                            }, ".png");
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_bg_1", showObj, (Sprite sprite) =>
                            {
                                imgBg.sprite = sprite;
                                LineShow(map.Obj, map.AdSys);
                            }, ".png");
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_tower_icon_" + groupId, showObj, (Sprite sprite) =>
                            {
                                imgIcon.sprite = sprite;
                                imgIcon.SetNativeSize();
                            }, ".png");
                            showObj.transform.Find("imgIcon").GetComponent<Image>().SetNativeSize();
                        }
                        //  刷新掉落
                        var icons = map_base.Loots.Split(',');
                        // imgMoney is hidden first, then shown only for the first diamond entry in
                        // Loots; break ignores any later entries.
                        showObj.transform.Find("imgMoney").gameObject.SetActive(false);
                        for (int j = 0; j < icons.Length; j++)
                        {
                            var itemInfo = new RewardItem(icons[j]);
                            if (itemInfo.type == RewardType.DIAMOND)
                            {
                                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, itemInfo.icon, showObj, (Sprite sprite) =>
                                {
                                    showObj.transform.Find("imgMoney").GetComponent<Image>().sprite = sprite;
                                    showObj.transform.Find("imgMoney").GetComponent<Image>().SetNativeSize();
                                }, ".png");
                                showObj.transform.Find("imgMoney").gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates child lineN for each entry in the comma-separated Lien list. Names that match
        /// no child are skipped.
        /// </summary>
        void LineShow(GameObject a, AdventureSysDetail adsys)
        {
            string[] lends = adsys.Lien.Split(',');
            foreach (string content in lends)
            {
                Transform tsf = a.transform.Find("line" + content);
                if (tsf != null)
                    tsf.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// These five names are the only notifications HandleNotification receives.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>();

            list.Add("GET_MAP_INFO_SUCCESS");
            list.Add("SERVICE_LINK_ERROR");
            list.Add("GET_RANKING_SUCCESS");
            list.Add("GET_INFO_SUCCESS");
            list.Add("AD_BUY_TILI_SUCCESS");
            return list;
        }

        public override void HandleNotification(INotification notification)
        {

            switch (notification.Name)
            {
                case "GET_MAP_INFO_SUCCESS":
                    {
                        var info = (MapInfo)notification.Body;
                        Packet.GameInitPacket gameInitPacket = info.gameInitPacket;
                        // A map answer with no init packet is ignored, and the screen stays as it
                        // is.
                        if (gameInitPacket == null)
                            return;
                        RoleProxy proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
                        // The battle connection is set up with the player's GUID and the packet
                        // before either battle scene loads.
                        UDPManager.Instance.Init(proxy.Data.info.GUID, gameInitPacket, info);

                        SimpleLoader.LoadScene("BattleScene", LoadSceneMode.Single);
                        //回包
                        SimpleLoader.LoadSceneAsync("BattleLoadScene");

                        break;
                    }
                case "AD_BUY_TILI_SUCCESS":
                    {
                        Show();
                        break;
                    }
                case "SERVICE_LINK_ERROR":
                    {
                        // Removes the gray material that the OK press set, so the button looks
                        // active again after a link error.
                        BtnOk.GetComponent<Image>().material = null;
                        break;
                    }
                case "GET_RANKING_SUCCESS":
                    {
                        // Only the first answer creates the ranking panel, parented under _root;
                        // later answers leave the existing one in place.
                        if (rankingView == null)
                        {
                            SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabCommon, "rankingPnl", (GameObject view) =>
                            {
                                rankingView = view;
                                rankingView.GetComponent<Transform>().SetParent(_root.GetComponent<Transform>(), false);
                            });
                        }
                        break;
                    }
                case "GET_INFO_SUCCESS":
                    {
                        //刷新容器大小
                        RectTransform rectTransform = _mapScroll.content.transform.GetComponent<RectTransform>();

                        // Each level column is 425 units wide, so content width = last tower's
                        // Level × 425; a last Level of 20 gives 8500.
                        AdventureSysDetail lastAdSys = mapList[mapList.Count - 1].AdSys;
                        _mapScroll.transform.Find("Viewport/levelPnl").GetComponent<RectTransform>().sizeDelta = new Vector2(lastAdSys.Level * 425, _mapScroll.transform.Find("Viewport/levelPnl").GetComponent<RectTransform>().sizeDelta.y);

                        // Forces the layout to rebuild now so the new width applies before towers
                        // are painted and the scroll tween starts.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

                        updateTower();

                        CanvasScaler scaler = _root.transform.GetComponent<CanvasScaler>();

                        // Computes the canvas width in reference units. Above aspect 1.775 the
                        // height is fixed at 1440, so 2400×1080 gives 1440 / 1080 × 2400 = 3200.
                        // Otherwise the width comes out at 2560.
                        float WidthScreen = 0;
                        float ScreenRate = (float)Screen.width / Screen.height;
                        if (ScreenRate > 1.775f)
                        {
                            WidthScreen = 1440f / Screen.height * Screen.width;
                        }
                        else
                        {
                            float ratio = Screen.width / 2560f;
                            WidthScreen = Screen.width / ratio;
                        }

                        // Number of 425-wide columns in half the screen, rounded up: 3200 gives
                        // ceil(3.76) = 4, and 2560 gives ceil(3.01) = 4.
                        int curOffTowerSum = (int)Math.Ceiling((WidthScreen / 2 / 425));

                        // Scrolls only when Max_level lies past that half-screen count. Example:
                        // Max_level 10 with 4 gives 6 × 425 = 2550, capped at the viewport width,
                        // and tweened over 0.7 s.
                        if (proxy.Info.Max_level > curOffTowerSum)
                        {
                            RectTransform tarsform = _mapScroll.content.transform.GetComponent<RectTransform>();

                            float width = (proxy.Info.Max_level - curOffTowerSum) * 425;

                            if (width > _mapScroll.transform.Find("Viewport").GetComponent<RectTransform>().sizeDelta.x)
                            {
                                width = _mapScroll.transform.Find("Viewport").GetComponent<RectTransform>().sizeDelta.x;
                            }
                            DOTween.To(() => tarsform.anchoredPosition, lerpValue => tarsform.anchoredPosition = lerpValue, new Vector2(-width, tarsform.anchoredPosition.y), 0.7f).OnComplete(SrMoveToComplete);
                        }
                        // Fills the stamina and countdown labels at once instead of waiting up to
                        // a second for update.
                        Show();
                        break;
                    }
            }
        }

        /// <summary>
        /// Stops the per-second label refresh; the button listeners stay attached.
        /// </summary>
        public override void OnRemove() {
            base.OnRemove();
            bUpdate = false;
        }
    }
}

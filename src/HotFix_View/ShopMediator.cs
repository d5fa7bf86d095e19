/*
 * Drives the shop screen. The constructor wires the close button, the four tab toggles and the
 * scroll view, reads the starting tab from PlayerPrefs, loads the daily recharge reward table and
 * switches to the shop scene. Panels are built only when the shop info notification arrives:
 * InitListPnl looks them up and Show fills the hot, limited, newcomer and recharge sections, then
 * requests lottery info. Tabs and scroll position stay in step through select_type, which maps to
 * content offsets in sr_point. bRemove is set on removal so asset-load callbacks that arrive later
 * do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;
using HotFix_Common;

namespace HotFix_View
{
	/// <summary>
	/// Mediator registered under NAME. The root GameObject must contain Tab_Focus, Tab_Buttons,
	/// shopItemList and InfoPlane/btnClose, because the constructor looks them up without null
	/// checks.
	/// </summary>
	public class ShopMediator : Mediator
	{
        public new const string NAME = "ShopMediator";

        /// <summary>
        /// The account, shop, role, quest and recharge proxies must already be registered. InnProxy
        /// is created here when missing. No panel content is built until SHOP_GET_INFO_SUCCESS is
        /// handled.
        /// </summary>
        public ShopMediator(GameObject root) : base(NAME)
        {
            _root = root;
            Tab_Focus = _root.transform.Find("Tab_Focus").GetComponent<Image>();
            closeBtn = GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose");
            shopItemList = _root.transform.Find("shopItemList").gameObject;
            Sr = shopItemList.GetComponent<ScrollRect>();
            // Every change to the scroll position runs ScrollCallback, including the tween started
            // by UpdateScrollAnchored, and re-derives the selected tab.
            Sr.onValueChanged.AddListener((data) =>
            {
                ScrollCallback(data);
            });
            a_proxy = (AccountProxy)Facade.RetrieveProxy(AccountProxy.NAME);
            proxy = (ShopProxy)Facade.RetrieveProxy(ShopProxy.NAME);
            role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            quest_proxy = (QuestProxy)Facade.RetrieveProxy(QuestProxy.NAME);
            charge_proxy = (RechargeProxy)Facade.RetrieveProxy(RechargeProxy.NAME);
            
            closeBtn.onClick.AddListener(delegate ()
            {
                // MainTypeScene holds an index into scene_name, where entry 0 is a single-space
                // placeholder, so the meaningful stored values are 1 to 5. The shop scene is
                // unloaded first, then the account proxy switches to the recorded view. int.Parse
                // throws if the stored string is not a number.
                GameUtility.UnloadScene("ShopScene");int type = int.Parse(PlayerPrefs.GetString("MainTypeScene")); string[] scene_name = new string[] {" ","MainChallengeView","CardView","CardGroupView","QuestView","ShopView"};a_proxy.switchScene(scene_name[type]);
            });

            // A stored 0 falls back to the first tab, and so does a missing key, because GetInt
            // returns 0 for it. select_type is 1-based and must stay within 1 to 4, since
            // UpdateScrollAnchored indexes sr_point with select_type - 1.
            select_type = PlayerPrefs.GetInt("OpenShopSceneType");
            if (select_type == 0)
            {
                select_type = 1;
            }
            
            // The lottery section depends on this proxy, so it is registered on demand rather than
            // assumed.
            inn_proxy = (InnProxy)Facade.RetrieveProxy(InnProxy.NAME);
            if (inn_proxy is null)
            {
                Facade.RegisterProxy(new InnProxy());
                inn_proxy = (InnProxy)Facade.RetrieveProxy(InnProxy.NAME);
            }

            Tab_Buttons = GameUtility.GetChild(root, "Tab_Buttons").gameObject;

            btnSelect = GameUtility.GetChildComponent<Toggle>(Tab_Buttons, "btn1");
            // The toggles are named btn1 to btn4. The handler takes the last character of the name
            // as the tab number, so btn3 gives 3. Only a toggle turning on reacts; one turning off
            // when another tab is picked is ignored. Each toggle's image-load callback realigns
            // the focus marker.
            for (int i = 0; i < 4; ++i)
            {
                var select = GameUtility.GetChildComponent<Toggle>(Tab_Buttons, "btn" + (i + 1).ToString());
                select.gameObject.GetComponent<LocaleForImageButton>().onImageLoadSuccessedDelegate = onImageLoadSuccessed;
                select.onValueChanged.AddListener((value) =>
                {
                    int type = int.Parse(select.name.Substring(select.name.Length - 1));
                    if (value)
                    {
                        select_type = type;
                        UpdateScrollAnchored();
                    }
                });
            }

            // Only the first element of the outer array is kept, and that element is parsed again
            // as the array of reward objects with require, sort and catalog fields. InitListPnl,
            // the claim button and updateRecharge index reward_list without a null check, so this
            // load must have finished before they run.
            SimpleLoader.LoadTextAsync("Json/basic_reward.json", (dataJson) =>
            {
                var rList = JArray.Parse(dataJson);
                reward_list = JArray.Parse(rList[0].ToString());
            });

            a_proxy.switchScene("ShopScene");
        }

        #region 变量部分
        private Button closeBtn;

        private ShopProxy proxy;
        private RoleProxy role_proxy;
        private InnProxy inn_proxy;
        private RechargeProxy charge_proxy;
        private QuestProxy quest_proxy;
        private AccountProxy a_proxy;
        private GameObject hotPnl;
        private GameObject tehuiPnl;
        private GameObject rechargePnl;
        private GameObject tempPnl;
        private GameObject temp_lootRewardView;

        /// <summary>
        /// _tehuiList is shared: updateXianGou fills it with catalog 3 and updateXinshou with
        /// catalog 4. Each method overwrites it before reading it.
        /// </summary>
        private List<ShopDetail> _hotList;
        private List<ShopDetail> _tehuiList;

        private GameObject _root = null;
        JArray reward_list;

        private Image Tab_Focus;
        private ScrollRect Sr;
        private Toggle btnSelect;
        /// <summary>
        /// True while a tab tween is running. UpdateTabBtn does nothing while it is set, so the
        /// focus marker moves only after the tween completes.
        /// </summary>
        private bool bMoveShow = false;
        /// <summary>
        /// Set by OnRemove. Every asynchronous load callback checks it before touching views.
        /// </summary>
        private bool bRemove = false;
        /// <summary>
        /// Hold the views made or found on the first build. A non-empty list makes later refreshes
        /// reuse entries by index instead of creating new ones.
        /// </summary>
        List<GameObject> HotItemList = new List<GameObject>();
        List<GameObject> XinshouItemList = new List<GameObject>();
        /// <summary>
        /// Index into reward_list of the first unclaimed daily recharge reward. updateRecharge sets
        /// it and UpdateRechargeMethod reads it.
        /// </summary>
        private int RechargeIdx;
        private List<GameObject> rechargeItemViewList = new List<GameObject>();

        /// <summary>
        /// 1-based tab number shared by tab clicks, scrolling and the focus marker.
        /// </summary>
        private int select_type = 1;
        /// <summary>
        /// Content x offsets for tabs 1 to 4 in order. Tab n scrolls to sr_point[n - 1], so tab 3
        /// scrolls to -4000.
        /// </summary>
        private int[] sr_point = new int[] { 0, -1800, -4000, -5800 };

        private GameObject shopItemList;
        private GameObject Tab_Buttons;
        private Text lblTime;
        /// <summary>
        /// Interval in seconds between countdown label refreshes in update.
        /// </summary>
        const float M_Time = 1.0f;
        private float timmer = 0f;

        List<GameObject> pnl_list = new List<GameObject>();
        #endregion

        #region 界面初始化
        /// <summary>
        /// Runs on each SHOP_GET_INFO_SUCCESS. It recreates the panel, newcomer and recharge view
        /// lists, so the next refresh builds those views fresh. It returns early once the mediator
        /// is removed.
        /// </summary>
        private void InitListPnl()
        {
            if (bRemove) return;
            pnl_list = new List<GameObject>();
            XinshouItemList = new List<GameObject>();
            rechargeItemViewList = new List<GameObject>();
            var row = shopItemList.transform.Find("Content").gameObject;
            hotPnl = row.transform.Find("hotPnl").gameObject;
            tehuiPnl = row.transform.Find("tehuiPnl").gameObject;
            rechargePnl = row.transform.Find("rechargePnl").gameObject;
            tempPnl = row.transform.Find("tempPnl").gameObject;
            lblTime = GameUtility.GetChildComponent<Text>(hotPnl, "lblTime");
            // LocaleForText rebuilds the label through this delegate; the first value is assigned
            // directly here.
            lblTime.GetComponent<LocaleForText>().getTextMethodDelegate = UpdateTimeOverMethod;
            lblTime.text = UpdateTimeOverMethod();
            rechargePnl.transform.Find("rewardPnl/lblDesc").GetComponent<LocaleForText>().getTextMethodDelegate = UpdateRechargeMethod;
            GameUtility.GetChildComponent<LocaleForText>(hotPnl, "lblVip").getTextMethodDelegate = UpdateHotTextMethod;

            var monthCardButton = GameUtility.GetChildComponent<Button>(hotPnl, "btnMonthCard");
            monthCardButton.onClick.AddListener(delegate ()
            {
                // The clicked box id travels through PlayerPrefs to the additively loaded
                // ShopItemScene. The month card button always passes box 1.
                PlayerPrefs.SetInt("click_shop_item_box_id", 1);
                SimpleLoader.LoadSceneAsync("ShopItemScene", null, LoadSceneMode.Additive, false);
            });
            // sell is a space-separated string whose third field is the displayed price.
            // ChangeItemView reads it the same way and uses the second field to pick the currency
            // icon.
            var sell = proxy.info.getShopItemByBox(1).Basic["sell"].Value<string>().Split(' ');
            monthCardButton.transform.Find("lblVal").GetComponent<Text>().text = sell[2];
            pnl_list.Add(hotPnl);
            pnl_list.Add(tehuiPnl);
            pnl_list.Add(rechargePnl);
            pnl_list.Add(tempPnl);

            // Finds the first reward whose flag character in Daily_charge is '0'. If no flag is
            // zero, the loop ends on the last index; flags "110" give index 2. The claim request
            // is sent only when that reward is unclaimed and today's recharge has reached its
            // require value; otherwise the click does nothing. Daily_charge needs at least as many
            // characters as reward_list has entries.
            rechargePnl.transform.Find("rewardPnl/btnGet").GetComponent<Button>().onClick.AddListener(() =>
            {
                char[] drec = quest_proxy.info.Daily_charge.ToCharArray();
                int index = 0;
                for (int i = 0; i < reward_list.Count; ++i)
                {
                    index = i;
                    if (int.Parse(drec[i].ToString()) == 0)
                        break;
                }

                var rpnl = rechargePnl.transform.Find("rewardPnl").gameObject;
                var reward = reward_list[index] as JObject;
                var get = int.Parse(drec[index].ToString());
                var requires = reward.Value<int>("require");
                if (get == 0 && role_proxy.Data.payInfo.Daily_rechager >= requires)
                {
                    proxy.getDailyChargeReward(reward.Value<int>("sort"));
                }
            });

            // Fills every section from the current proxy data.
            Show();
        }

        /// <summary>
        /// 更新Tab选中位置
        /// </summary>
        private void UpdateScrollAnchored()
        {
            // Sr is assigned in the constructor before any tab handler can fire.
            if (Sr == null)
                return;

            // Setting the flag before the tween starts keeps the UpdateTabBtn calls that
            // ScrollCallback makes mid-tween from moving the focus marker.
            bMoveShow = true;
            var rt = Sr.content.transform.GetComponent<RectTransform>();
            // Tweens the content over 0.7 s to the tab's offset; select_type 2 moves it to x =
            // -1800. Completion clears the flag and aligns the marker.
            DOTween.To(() => rt.anchoredPosition, lerpValue => rt.anchoredPosition = lerpValue, new Vector2(sr_point[select_type - 1], 0), 0.7f).OnComplete(
                SrMoveToComplete
            );
        }
        /// <summary>
        /// 更新Tab选中位置
        /// </summary>
        private void SrMoveToComplete()
        {
            // Clears the flag before calling UpdateTabBtn, which otherwise returns without acting.
            bMoveShow = false;
            UpdateTabBtn();
        }
        /// <summary>
        /// 更新Tab选中位置
        /// </summary>
        private void UpdateTabBtn()
        {
            if (!bMoveShow)
            {
                // Looks up the toggle for the current tab by name, btn plus the tab number.
                btnSelect = GameUtility.GetChildComponent<Toggle>(Tab_Buttons, "btn" + select_type.ToString());
                // Slides the focus image along world x to the selected toggle over 0.3 s.
                Tab_Focus.transform.DOMoveX(btnSelect.transform.GetComponent<RectTransform>().position.x, 0.3f).SetEase(Ease.OutQuart);
                // Sets the toggle without notifying, so its onValueChanged handler does not start
                // another scroll tween.
                btnSelect.SetIsOnWithoutNotify(true);
            }
        }

        /// <summary>
        /// Accumulates frame time and refreshes the countdown once a second. timmer is reset to
        /// zero, so any time past the second is dropped.
        /// </summary>
        public void update()
        {
            timmer += Time.deltaTime;
            if (timmer >= M_Time)
            {
                timmer = 0;
                // lblTime exists once the shop info has built the panels.
                if (!bRemove && lblTime != null)
                {
                    lblTime.text = UpdateTimeOverMethod();
                }
            }
        }

        /// <summary>
        /// Picks the last tab whose offset is greater than the current x minus 200, stopping at the
        /// first that is not. For x = -1700 the test value is -1900: 0 and -1800 exceed it and
        /// -4000 does not, so index 1 gives tab 2. select_type follows the scroll even during a
        /// tween, while bMoveShow holds the marker back.
        /// </summary>
        private void ScrollCallback(Vector2 data)
        {
            var surpos = Sr.content.transform.GetComponent<RectTransform>().anchoredPosition.x;
            int index = 0;
            for (int i = 0; i < sr_point.Length; ++i)
            {
                if (!(surpos - 200 < sr_point[i]))
                    break;
                index = i;
            }

            if (index + 1 != select_type)
            {
                select_type = index + 1;

                UpdateTabBtn();
            }
        }
        #endregion

        #region 数据处理部分
        /// <summary>
        /// One notification name is a string literal; the others are proxy constants.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string> {
                ShopProxy.SHOP_GET_INFO_SUCCESS,
                ShopProxy.SHOP_BUY_SUCCESS,

                RechargeProxy.CHARGE_SUCCESS,
                "DAILY_CHARGE_SUCCESS",

                InnProxy.INN_LOTTERY_INFO_SUCCESS,
            };
            return list;
        }


        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                // Shop info is the point where panels are first looked up and filled.
                case ShopProxy.SHOP_GET_INFO_SUCCESS:
                    InitListPnl();
                    break;
                case ShopProxy.SHOP_BUY_SUCCESS:
                    // The body is the catalog number of the bought item. Catalogs 2, 3 and 4
                    // refresh the hot, limited and newcomer sections. The month card case only
                    // rewrites the remaining-days label. Any other value is ignored.
                    var catalog = (int)notification.Body;
                    switch (catalog)
                    {
                        case (int)SHOP_TYPE.MonthCard:
                            GameUtility.GetChildComponent<Text>(hotPnl, "lblVip").text = UpdateHotTextMethod();
                            break;
                        case 2:
                            updateHot();
                            break;
                        case 3:
                            // Passing false avoids adding a second click listener to the reused
                            // limited-offer views.
                            updateXianGou(false);
                            break;
                        case 4:
                            updateXinshou();
                            break;
                    }
                    break;
                // Besides refreshing, this closes the waiting overlay that an Android charge click
                // shows.
                case RechargeProxy.CHARGE_SUCCESS:
                    updateRecharge();
                    LoadingManager.Instance.close(null);
                    break;
                case "DAILY_CHARGE_SUCCESS":
                    updateRecharge();
                    break;
                // The previous lottery view is destroyed before the new one is placed under
                // tempPnl. The content is then tweened again to the current tab's offset.
                case InnProxy.INN_LOTTERY_INFO_SUCCESS:
                    if (temp_lootRewardView != null)
                    {
                        GameObject.Destroy(temp_lootRewardView);
                    }
                    SimpleLoader.InstantiateGameObjectAsync(ABManager.UiMainScenes, "LootRewardView", (view) =>
                    {
                        if (!bRemove)
                        {
                            temp_lootRewardView = view;
                            temp_lootRewardView.GetComponent<Transform>().SetParent(tempPnl.GetComponent<Transform>(), false);
                            UpdateScrollAnchored();
                        }
                    });
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 处理方法
        /// <summary>
        /// 展示
        /// </summary>
        private void Show()
        {
            // The lottery view is added later, when INN_LOTTERY_INFO_SUCCESS arrives after
            // getLotteryInfo.
            updateHot();
            updateXianGou();
            updateXinshou();
            updateRecharge();
            //抽奖札记的数据
            inn_proxy.getLotteryInfo();
        }
        /// <summary>
        /// Treats Month_stamp as seconds left and rounds days up, so 90000 s gives ceil(1.04) = 2
        /// days. Zero or less selects the expired text.
        /// </summary>
        private string UpdateHotTextMethod()
        {
            if (role_proxy.Data.Month_stamp() > 0)
            {
                return String.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Shop", "MonthTimeTips"), Math.Ceiling(role_proxy.Data.Month_stamp() / 86400.0).ToString());
            }
            return LocaleManager.GetStringById(LocaleManager.SYSTEM, "Shop", "MonthTimeEnd");
        }
        /// <summary>
        /// The prefab load serves only as the callback point; the prefab itself is not
        /// instantiated. Hot views are existing children named item_1, item_2 and so on, and an
        /// entry with no matching child is skipped. Later calls reuse HotItemList[i], so the
        /// catalog-2 list must not grow beyond the views found the first time.
        /// </summary>
        private void updateHot()
        {
            _hotList = proxy.info.getListByCatalog(2);

            GameUtility.GetChildComponent<Text>(hotPnl, "lblVip").text = UpdateHotTextMethod();

            bool bUpdate = true;
            if (HotItemList.Count == 0)
                bUpdate = false;

            var parent = hotPnl.transform.Find("itemList/Content").gameObject;
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(
                ABManager.PrefabCommon, "shop_hot_item",
                (item) =>
                {
                    if (bRemove) return;
                    for (int i = 0; i < _hotList.Count; ++i)
                    {
                        var s = _hotList[i];
                        GameObject a;
                        if (bUpdate)
                        {
                            a = HotItemList[i];
                            ChangeItemView(a, s, false);
                        }
                        else
                        {
                            var trans = parent.transform.Find("item_" + (i + 1).ToString());
                            if (trans != null)
                            {
                                a = trans.gameObject;
                                HotItemList.Add(a);
                                ChangeItemView(a, s);
                            }
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Fills the fixed slots xinshouPnl/item1 to item4 with the first four catalog-3 entries.
        /// Slots past the end of the list keep whatever they showed.
        /// </summary>
        private void updateXianGou(bool addBut = true)
        {
            _tehuiList = proxy.info.getListByCatalog(3);

            for (int i = 1; i <= 4; ++i)
            {
                if (_tehuiList.Count >= i)
                {
                    GameObject a = tehuiPnl.transform.Find("xinshouPnl/item" + i.ToString()).gameObject;
                    var s = _tehuiList[i - 1];
                    ChangeItemView(a, s, addBut);
                }
            }
        }
        /// <summary>
        /// On the first call, instantiates one shop_tehui_item per catalog-4 entry under the scroll
        /// content. Later calls restyle the same views by index without adding click listeners.
        /// </summary>
        private void updateXinshou()
        {
            _tehuiList = proxy.info.getListByCatalog(4);

            bool bUpdate = true;
            if (XinshouItemList.Count == 0)
                bUpdate = false;

            var parent = tehuiPnl.transform.Find("itemList/Viewport/Content").gameObject;
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(
                ABManager.PrefabCommon, "shop_tehui_item",
                (item) =>
                {
                    if (bRemove) return;
                    for (int i = 0; i < _tehuiList.Count; ++i)
                    {
                        var s = _tehuiList[i];
                        GameObject a;
                        if (bUpdate)
                        {
                            a = XinshouItemList[i];
                            ChangeItemView(a, s, false);
                        }
                        else
                        {
                            a = GameObject.Instantiate(item);
                            a.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                            XinshouItemList.Add(a);
                            ChangeItemView(a, s);
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Applies one shop entry to a view: icon, name, frame, price, click action and
        /// remaining-purchase text. Each sprite callback checks bRemove before writing.
        /// </summary>
        private void ChangeItemView(GameObject a, ShopDetail s, bool addBut = true)
        {
            var icon_type = s.Basic.Value<int>("icon_type");
            // icon_type 2 loads from the UI image bundle and 1 from the item bundle. Other values
            // leave the icon sprite unchanged.
            if (icon_type == 2)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, s.Basic.Value<string>("icon"), a, delegate (Sprite sprite)
                {
                    if (!bRemove)
                        a.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                }, ".png");
            }
            else if (icon_type == 1)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, s.Basic.Value<string>("icon"), a, delegate (Sprite sprite)
                {
                    if (!bRemove)
                        a.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                }, ".png");
            }

            // For item catalog 1 the name comes from a Card built from the loot's id and amount.
            // Otherwise the entry supplies the name itself.
            if (s.Item_Catalog == 1)
            {
                var item = new RewardItem(s.Loot);
                var card = new Card(0, item.Amount, item.id);
                a.transform.Find("lblName").GetComponent<LocaleForText>().getTextMethodDelegate = card._base.GetName;
            }
            else
            {
                a.transform.Find("lblName").GetComponent<LocaleForText>().getTextMethodDelegate = s.GetName;
            }

            // A positive frame value loads frame_<value> and keeps its native size. Otherwise shop
            // catalog 2 uses frame_1 at the current size. All remaining entries hide both the
            // frame and the background.
            var frame = s.Basic.Value<int>("frame");
            if (frame > 0)
            {
                a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().gameObject.SetActive(true);
                a.transform.Find("itemPnl/bg").GetComponent<Image>().gameObject.SetActive(true);
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_" + frame.ToString(), a, delegate (Sprite sprite)
                {
                    if (!bRemove)
                    {
                        a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().sprite = sprite;
                        a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().SetNativeSize();
                    }
                }, ".png");
            }
            else if (s.Shop_catalog == 2)
            {
                a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().gameObject.SetActive(true);
                a.transform.Find("itemPnl/bg").GetComponent<Image>().gameObject.SetActive(true);
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_1", a, delegate (Sprite sprite)
                {
                    if (!bRemove)
                        a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().sprite = sprite;
                }, ".png");
            }
            else
            {
                a.transform.Find("itemPnl/imgFrame").GetComponent<Image>().gameObject.SetActive(false);
                a.transform.Find("itemPnl/bg").GetComponent<Image>().gameObject.SetActive(false);
            }

            // The second sell field is compared with RewardOtherType values to pick the gold,
            // stone or money icon. The third field is the price text.
            var sell = s.Basic.Value<string>("sell").Split(' ');
            int val = int.Parse(sell[1]);
            string name = "";
            if (val == (int)RewardOtherType.gold)
            {
                name = "Icon_Gold";
            }
            else if (val == (int)RewardOtherType.stone)
            {
                name = "Icon_Stone";
            }
            else if (val == (int)RewardOtherType.money)
            {
                name = "Icon_Money";
            }

            SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, name, a, delegate (Sprite sprite)
            {
                if (!bRemove)
                {
                    a.transform.Find("goldPanel/imgIcon").GetComponent<Image>().sprite = sprite;
                    a.transform.Find("goldPanel/imgIcon").GetComponent<Image>().SetNativeSize();
                }
            }, ".png");

            a.transform.Find("goldPanel").GetComponent<BtnIconTextChange>().updateIconText(sell[2]);

            // Refreshes pass false, because a listener added on every refresh would stack on the
            // same button.
            if (addBut)
            {
                a.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    PlayerPrefs.SetInt("click_shop_item_box_id", s.Box);
                    SimpleLoader.LoadSceneAsync("ShopItemScene", null, UnityEngine.SceneManagement.LoadSceneMode.Additive, false);
                });
            }

            // limit 0 clears the description and hides the tips image. Limits 1 and 2 both show
            // amount minus Buy, so amount 5 with 2 bought shows 3. Other values leave the label as
            // it was.
            var limit = s.Basic.Value<int>("limit");
            if (limit == 0)
            {
                a.transform.Find("lblDesc").GetComponent<Text>().text = "";
                a.transform.Find("imgTips").GetComponent<Image>().gameObject.SetActive(false);
            }
            else if (limit == 1)
            {
                a.transform.Find("lblDesc").GetComponent<Text>().text = (s.Basic.Value<int>("amount") - s.Buy).ToString();
            }
            else if (limit == 2)
            {
                a.transform.Find("lblDesc").GetComponent<Text>().text = (s.Basic.Value<int>("amount") - s.Buy).ToString();
            }
        }

        /// <summary>
        /// Concatenates the localized name and description of the reward at RechargeIdx, looked up
        /// by the reward's catalog and sort values.
        /// </summary>
        private string UpdateRechargeMethod()
        {
            char[] drec = quest_proxy.info.Daily_charge.ToCharArray();
            var reward = reward_list[RechargeIdx] as JObject;
            var catalog = reward.Value<int>("catalog").ToString();
            var sort = reward.Value<int>("sort").ToString();
            return LocaleManager.GetStringById(LocaleManager.REWARD_NAME, catalog, sort) + LocaleManager.GetStringById(LocaleManager.REWARD_DESC, catalog, sort);
        }
        /// <summary>
        /// On the first call, instantiates one view per PayList entry and wires its purchase click.
        /// Later calls reuse rechargeItemViewList by index. Either way, the first-purchase banner
        /// and the label delegates are refreshed, and then the daily reward panel is updated.
        /// </summary>
        private void updateRecharge()
        {
            var parent = rechargePnl.transform.Find("itemList1/Viewport/Content").gameObject;

            bool bUpdate = true;
            if (rechargeItemViewList.Count == 0)
                bUpdate = false;
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(
                ABManager.PrefabCommon, "shop_r_item",
                (item) =>
                {
                    if (bRemove) return;
                    for (int i = 0; i < ConfigDataUtils.Instance().PayList.Length; ++i)
                    {
                        var s = ConfigDataUtils.Instance().PayList[i];
                        GameObject a;
                        if (bUpdate)
                        {
                            a = rechargeItemViewList[i];
                        }
                        else
                        {
                            a = GameObject.Instantiate(item);
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, s.Icon, a, delegate (Sprite sprite)
                            {
                                if (!bRemove)
                                {
                                    a.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
                                    a.transform.Find("imgItem").GetComponent<Image>().SetNativeSize();
                                }
                            }, ".png");

                            // On iOS the labels show the entry's name and raw price. Elsewhere
                            // they show the amount with the money suffix and the price with the
                            // currency suffix.
                            a.transform.Find("lblVal").GetComponent<LocaleForText>().getTextMethodDelegate = delegate () { return SDKManager.Instance.GetPlatformId() != SDKBase.Platform.iOS ? s.Amount + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money") : s.Name; };
                            a.transform.Find("lblDesc").GetComponent<LocaleForText>().getTextMethodDelegate = delegate () { return SDKManager.Instance.GetPlatformId() != SDKBase.Platform.iOS ? s.Price + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Currency") : s.Price; };

                            a.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                            a.GetComponent<Button>().onClick.AddListener(delegate ()
                            {
                                // Editor builds go through testCharge. Android builds show a wait
                                // overlay first, which is closed when CHARGE_SUCCESS is handled.
                                if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Editor)
                                {
                                    charge_proxy.testCharge(int.Parse(s.Id));
                                }
                                else
                                {
                                    if(SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Android)
                                    {
                                        LoadingManager.Instance.show(LocaleManager.GetStringById(LocaleManager.SYSTEM, "ServerLink", "wait"));
                                    }
                                    charge_proxy.Charge(int.Parse(s.Id));
                                }
                            });

                            rechargeItemViewList.Add(a);
                        }
                        var titleImg = a.transform.Find("TitlePnl");
                        // Pay_first_list holds one character per PayList entry. '0' shows the
                        // first-purchase bonus banner with the entry's bonus value.
                        if (role_proxy.Data.payInfo.Pay_first_list[i] == '0')
                        {
                            titleImg.gameObject.SetActive(true);
                            titleImg.GetComponent<BtnIconTextChange>().updateIconRight(s.Bouns);
                        }
                        else
                        {
                            titleImg.gameObject.SetActive(false);
                        }
                        // Reassigned on each refresh so the delegates capture the current entry.
                        a.transform.Find("lblVal").GetComponent<LocaleForText>().getTextMethodDelegate = delegate () { return SDKManager.Instance.GetPlatformId() != SDKBase.Platform.iOS ? s.Amount + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money") : s.Name; };
                        a.transform.Find("lblDesc").GetComponent<LocaleForText>().getTextMethodDelegate = delegate () { return SDKManager.Instance.GetPlatformId() != SDKBase.Platform.iOS ? s.Price + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Currency") : s.Price; };
                    }
                }
            );


            GameObject rewardPnl = rechargePnl.transform.Find("rewardPnl").gameObject;
            char[] drec = quest_proxy.info.Daily_charge.ToCharArray();
            // Same first-unclaimed search as the claim button. The result goes to RechargeIdx for
            // UpdateRechargeMethod.
            int index = 0;
            for (int i = 0; i < reward_list.Count; ++i)
            {
                index = i;
                if (int.Parse(drec[i].ToString()) == 0)
                    break;
            }
            RechargeIdx = index;

            var reward = reward_list[RechargeIdx] as JObject;
            var requires = reward.Value<int>("require");

            rewardPnl.transform.Find("Scrollbar/lblVal").GetComponent<Text>().text = role_proxy.Data.payInfo.Daily_rechager.ToString() + "/" + requires.ToString();
            // Mathf.Lerp clamps the ratio to the 0 to 1 range, so 30 of 60 gives 0.5 and 90 of 60
            // gives 1.
            float amount = (float)role_proxy.Data.payInfo.Daily_rechager / (float)requires;
            rewardPnl.transform.Find("Scrollbar").GetComponent<Scrollbar>().size = Mathf.Lerp(0, 1f, amount);
            rewardPnl.transform.Find("lblDesc").GetComponent<Text>().text = UpdateRechargeMethod();
            // A '1' flag means claimed: the button is hidden and the claimed image is shown.
            // Otherwise the button stays gray until the requirement is met. The graying is only
            // visual; the claim handler checks the requirement again.
            if (int.Parse(drec[index].ToString()) == 1)
            {
                rewardPnl.transform.Find("btnGet").gameObject.SetActive(false);
                rewardPnl.transform.Find("imgGet").gameObject.SetActive(true);
            }
            else
            {
                rewardPnl.transform.Find("btnGet").gameObject.SetActive(true);
                if (role_proxy.Data.payInfo.Daily_rechager >= requires)
                    rewardPnl.transform.Find("btnGet").GetComponent<Image>().material = null;
                else
                    rewardPnl.transform.Find("btnGet").GetComponent<Image>().material = LoadPreloadRes.getInstance().Gray;
                rewardPnl.transform.Find("imgGet").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 倒计时方法
        /// </summary>
        /// <returns></returns>
        private string UpdateTimeOverMethod()
        {
            // Seconds left in the day: the GetNowDay0Stamp value plus 86400, minus the current
            // time. Ten hours after that stamp, 50400 s remain. For the ar-eg locale the time is
            // placed before the label text.
            long time_end = ConfigDataUtils.Instance().GetNowDay0Stamp() + 24 * 3600 - ConfigDataUtils.Instance().GetNowTime();
            return LocaleManager.GetCurrentLocale() == "ar-eg" ? DateFormatUtils.ToDayDH(time_end) + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "DailyRefreshCountdown") :
                LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "DailyRefreshCountdown") + DateFormatUtils.ToDayDH(time_end);
        }
        #endregion
        /// <summary>
        /// Only sets the flag. Listeners, tweens and views are left in place, and pending callbacks
        /// return once they see it.
        /// </summary>
        public override void OnRemove()
        {
            bRemove = true;
        }

        /// <summary>
        /// Runs the realignment in a coroutine so it happens a frame after a tab image loads.
        /// </summary>
        private void onImageLoadSuccessed()
        {
            CoroutineManager.DoCoroutine(LocaleChangeUpdate());
        }

        IEnumerator LocaleChangeUpdate()
        {
            // Waits one frame before UpdateTabBtn reads the toggle's position.
            yield return null;
            UpdateTabBtn();
        }
    }
}

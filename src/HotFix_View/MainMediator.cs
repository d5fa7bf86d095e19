/*
 * Drives the main menu screen as a PureMVC mediator. It wires four bottom tab buttons to views
 * kept under tempPnl, loads any missing views asynchronously, and reopens the tab saved in
 * PlayerPrefs once that tab's view is in. Switching tabs moves a selection marker, records the
 * tab, and posts a window-open notification that comes back to this mediator to start the matching
 * tutorial chain. A static flag makes the first instance send a room query to the battle server
 * over TCP. The reply, or a game-matched packet that starts the UDP path, changes SceneState,
 * which Update polls to show or close the loading overlay and to load the battle scenes.
 */
using HotFix_Common;
using Newtonsoft.Json.Linq;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Google.Protobuf;

namespace HotFix_View
{
    /// <summary>
    /// The constructor does all setup, so the root passed in must already contain tempPnl and
    /// bottomPlane/btnPanel with the four tab buttons, and each button needs an Icon_select child
    /// with an Image.
    /// </summary>
    public class MainMediator : Mediator
    {
        public const string NAME = "MainMediator";

        /// <summary>
        /// Role data, read for the level, the stone count, guide progress and the new-role check.
        /// </summary>
        private RoleProxy proxy;
        /// <summary>
        /// Told the view name of each tab that ShowPnl switches to.
        /// </summary>
        private AccountProxy a_proxy;
        /// <summary>
        /// Quest data, used for the quest tip icon and for the level that quest 2 requires in
        /// UpdateLock.
        /// </summary>
        private QuestProxy q_proxy;
        /// <summary>
        /// Parent of the tab views; views loaded at runtime are attached here hidden.
        /// </summary>
        private GameObject tempPnl;

        /// <summary>
        /// View of the tab now shown; hidden on the next switch and destroyed in OnRemove.
        /// </summary>
        private GameObject showView;

        /// <summary>
        /// Static, so the room query, order check and product query in the constructor run once
        /// across mediator instances, until ResetQuery or a failed connection clears the flag. Any
        /// packet from the battle server also sets it.
        /// </summary>
        private static bool m_bIsQuery = false;

        /// <summary>
        /// Also makes the next PREPARE_ENTER_ARENA notification send a fresh room query with the
        /// loading overlay instead of entering the arena straight away.
        /// </summary>
        public static void ResetQuery()
        {
            m_bIsQuery = false;
        }

        /// <summary>
        /// Indexed by tab number 1 to 5, with slot 0 as a placeholder so the tab number can index
        /// directly. Each entry is both a child name under tempPnl and the asset name loaded when
        /// that child is missing.
        /// </summary>
        private string[] path_list = new string[] { " ", "MainChallengeView", "CardView", "CardGroupView", "QuestView", "ShopView" };
        /// <summary>
        /// Slot tab-1 holds each tab's view. InitPnlList sizes the list and fills the slots as
        /// views arrive; a null slot means that view has not loaded yet.
        /// </summary>
        private List<GameObject> viewList = new List<GameObject>();

        /// <summary>
        /// The body of this notification is a tab number as text; HandleNotification parses it and
        /// switches to that tab.
        /// </summary>
        public const string NOTIFICATION_MAIN_TYPE_CHANGE = "NOTIFICATION_MAIN_TYPE_CHANGE";

        /// <summary>
        /// Tab now shown. It stays 0 until the first ShowPnl, so changePnl never skips the first
        /// switch to any tab.
        /// </summary>
        private int select_idx;
        #region UI Controls

        private GameObject _root;
        /// <summary>
        /// Button whose Icon_select is now visible, kept so ShowPnl can hide that icon on the next
        /// switch.
        /// </summary>
        private GameObject _select_btn;
        private Button btnQuest;
        private Button btnCard;
        /// <summary>
        /// Marker that UpdateSelectBtnBg moves under the selected button.
        /// </summary>
        private GameObject _btnSelectBg;
        /// <summary>
        /// Maps a tab number to its button name under bottomPlane/btnPanel; slot 0 is unused.
        /// </summary>
        private string[] btn_name_list = new string[] { "", "btnMain", "btnCard", "btnCardGroup", "btnQuest" };
        /// <summary>
        /// Latest selection tween coroutine, stopped in OnRemove; each new switch overwrites it.
        /// </summary>
        private Coroutine m_coroutine;
        /// <summary>
        /// Set by OnRemove. InitPnlList, UpdateLock and both tip updates return at once while it is
        /// true.
        /// </summary>
        private bool bRemove = false;
        /// <summary>
        /// True while room queries run quietly, with no loading overlay in Update and no alert when
        /// the connection fails. It is set false when the player asks to enter the arena before any
        /// query has been answered, and it is not set back.
        /// </summary>
        private bool bSlient = true;

        #endregion

        /// <summary>
        /// Order matters here. The proxies are fetched before the guide, lock and tip code that
        /// reads them, and initNavConfig runs before any guide so the click offsets are already
        /// set.
        /// </summary>
        public MainMediator(GameObject root) : base(NAME)
        {
            _root = root;

            this.tempPnl = root.transform.Find("tempPnl").gameObject;
            var panel = root.transform.Find("bottomPlane/btnPanel").gameObject;
            _btnSelectBg = panel.transform.Find("BtnSelect").gameObject;

            #region Button

            // Each tab button hides its selection icon and switches to its own tab number on
            // click; ShowPnl later shows the icon of the selected button.
            Button butMain = GameUtility.GetChildComponent<Button>(panel, "btnMain");
            GameObjectSetActive(butMain.transform.Find("Icon_select").gameObject, false);
            butMain.onClick.AddListener(() =>
            {
                changePnl(1);
            });
            btnCard = GameUtility.GetChildComponent<Button>(panel, "btnCard");
            GameObjectSetActive(btnCard.transform.Find("Icon_select").gameObject, false);
            btnCard.onClick.AddListener(() => {
                changePnl(2);
            });
            Button btnCardGroup = GameUtility.GetChildComponent<Button>(panel, "btnCardGroup");
            GameObjectSetActive(btnCardGroup.transform.Find("Icon_select").gameObject, false);
            btnCardGroup.onClick.AddListener(() => {
                changePnl(3);
            });
            btnQuest = GameUtility.GetChildComponent<Button>(panel, "btnQuest");
            GameObjectSetActive(btnQuest.transform.Find("Icon_select").gameObject, false);
            btnQuest.onClick.AddListener(() => {
                changePnl(4);
            });

            root.AddComponent<CanvasFixedWidth>();

            #endregion

            proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            q_proxy = (QuestProxy)Facade.RetrieveProxy("QuestProxy");
            a_proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");

            initNavConfig();
            showNavHelp1();

            // Only the first instance, or the first one after ResetQuery or a failed connection,
            // queries the battle server, checks orders and queries products.
            if (!m_bIsQuery)
            {
                RoomQuery();
                m_bIsQuery = true;
                SDKManager.Instance.SDKCheckOrderStatus();
                ConfigDataUtils.Instance().QueryProducts();
            }

            // Registers ArenaProxy on first use, so win rewards are requested every time the main
            // screen is built.
            ArenaProxy ap = (ArenaProxy)Facade.RetrieveProxy("ArenaProxy");
            if (ap == null)
            {
                Facade.RegisterProxy(new ArenaProxy());
                ap = (ArenaProxy)Facade.RetrieveProxy("ArenaProxy");
            }
            ap.GetWinRewards();

            // Load New Role Scene
            if (proxy.Data.FlaseName != 0)
            {
                // This overlay stays open until CHANGE_NAME_SUCCESS unloads CreateRoleScene.
                SimpleLoader.LoadSceneAsync("CreateRoleScene", null, LoadSceneMode.Additive);
            }

            // A new InAppPurchasingManager object is created each time the constructor runs.
            GameObject m = new GameObject();
            m.name = "InAppPurchasingManager";
            m.AddComponent<InAppPurchasingManager>();

            // A saved pop-up scene name is opened once, and the key is then cleared so the next
            // visit does not reopen it. PlayerPrefs returns an empty string for a missing key.
            var popWindow = PlayerPrefs.GetString("MainPopWindow");
            if (popWindow != null && popWindow != "")
            {
                SimpleLoader.LoadSceneAsync(popWindow, null, LoadSceneMode.Additive);
                PlayerPrefs.SetString("MainPopWindow", "");
            }

            // Runs before InitPnlList, so it only sees a MainChallengeView that is already present
            // under tempPnl; a view that loads asynchronously later is not locked here.
            UpdateLock();
            SendNotification("MAIN_INIT_COMPLETE");

            // Scenes that may still be open from other screens are unloaded if they are present.
            GameUtility.UnloadSceneByExist("PlayerInfoScene");
            GameUtility.UnloadSceneByExist("AdventureScene");
            GameUtility.UnloadSceneByExist("ArenaScene");

            InitPnlList();
            UpdateQuestIcon();
            UpdateCardTips();
        }

        /// <summary>
        /// Fills viewList with each tab's view, reusing a child of tempPnl when one exists and
        /// loading the view otherwise, then opens the saved tab once. The MainTypeScene key must
        /// hold a tab number from 1 to 5, the same form ShowPnl writes.
        /// </summary>
        private void InitPnlList()
        {
            if (bRemove)
                return;
            // Every load callback captures this flag, so the one switch is made by whichever step
            // first finds the saved tab's slot filled. Example: saved tab 3, with tabs 1 and 2
            // present: the checks in the loop fail, and the switch happens in the callback that
            // fills slot 2, whatever order tabs 3 to 5 finish in.
            bool bChange = false;
            int type = int.Parse(PlayerPrefs.GetString("MainTypeScene"));
            // One slot per tab, filled as each view arrives.
            viewList.AddRange(new GameObject[path_list.Length - 1]);
            for (int i = 1; i < path_list.Length; i++)
            {
                string path = path_list[i];
                // Declared inside the loop so each callback captures its own slot; the for
                // variable i is shared by all iterations and would hold its final value.
                int idx = i - 1;
                Transform target = tempPnl.transform.Find(path);
                if (target == null)
                {
                    // Load UI
                    SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabCommon, path, (GameObject view) =>
                    {
                        // A callback that runs after tempPnl is gone drops the view. A null view
                        // leaves its slot empty, so that tab cannot be opened.
                        if (view != null && tempPnl != null)
                        {
                            view.SetActive(false);
                            view.GetComponent<Transform>().SetParent(tempPnl.GetComponent<Transform>(), false);
                            viewList[idx] = view;
                            // Each view goes to its own tab's slot whatever order the loads finish
                            // in, and ShowPnl takes viewList[tag - 1] as the view for tab tag. The
                            // saved tab is switched to once, when its view is in.
                            if (viewList[type - 1] != null && !bChange)
                            {
                                bChange = true;
                                changePnl(type);
                            }
                        }
                    });
                }
                else
                {
                    // Existing children are hidden as well, so only the selected tab shows after
                    // the switch.
                    viewList[idx] = target.gameObject;
                    target.gameObject.SetActive(false);
                    if (viewList[type - 1] != null && !bChange)
                    {
                        bChange = true;
                        changePnl(type);
                    }
                }
            }
        }

        /// <summary>
        /// Adds locks to two buttons of the tab 1 view when the role level is below the level each
        /// button opens at.
        /// </summary>
        private void UpdateLock()
        {
            if (bRemove)
                return;
            string path = path_list[1];
            Transform target = null;
            if(tempPnl != null)
            {
                target = tempPnl.transform.Find(path);
            }
            if (target != null)
            {
                Button btnDLD = GameUtility.GetChildComponent<Button>(target.gameObject, "btnPnl/imgDLDBtn");
                if (btnDLD)
                {
                    int limitLv = 0;
                    // The first button needs the level of quest 2. Without that quest the limit
                    // stays 0, so the button is not locked at any level of 0 or more.
                    QuestDetail detail = q_proxy.info.GetQuestDetailById(2);
                    if (detail != null)
                    {
                        limitLv = detail.Level;
                    }
                    if (proxy.Data.info.Level < limitLv)
                    {
                        BtnAddLockUtils.AddLock(btnDLD);
                    }
                }

                Button btnAdventure = GameUtility.GetChildComponent<Button>(target.gameObject, "btnPnl/btnAdventure");
                if (btnAdventure)
                {
                    // The config value is parsed from its text form, so open_challenge_level must
                    // print as an integer.
                    int limitLv = int.Parse((ConfigDataUtils.Instance().GetVal("open_challenge_level")).ToString());
                    if (proxy.Data.info.Level < limitLv)
                    {
                        BtnAddLockUtils.AddLock(btnAdventure);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides an icon by setting its Image alpha without changing its active state; the
        /// object must have an Image.
        /// </summary>
        private void GameObjectSetActive(GameObject gameobj, bool b)
        {
            if (b)
            {
                gameobj.GetComponent<Image>().color = new Color(255, 255, 255, 255);
            }
            else
            {
                gameobj.GetComponent<Image>().color = new Color(255, 255, 255, 0);
            }
        }

        /// <summary>
        /// Only from role level 3 up: a tip icon is added while quests remain incomplete and
        /// removed once GetQuestComplete is true. Below that level the icon is left as it is.
        /// </summary>
        private void UpdateQuestIcon()
        {
            if (bRemove)
                return;
            if (proxy.Data.info.Level > 2)
            {
                if (!q_proxy.info.GetQuestComplete())
                {
                    // Checks first, so repeated calls never stack a second TipIcon.
                    if (btnQuest.gameObject.GetComponent<TipIcon>() == null)
                    {
                        btnQuest.gameObject.AddComponent<TipIcon>();
                    }
                }
                else
                {
                    TipIcon comp = btnQuest.gameObject.GetComponent<TipIcon>();
                    if (comp != null)
                    {
                        comp.Delete();
                        GameObject.Destroy(comp);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the card tab tip when CardShowTips is true for at least one card, given the level
        /// requirements and the current stones; otherwise it removes the tip.
        /// </summary>
        private void UpdateCardTips()
        {
            if (bRemove)
                return;
            int coin = proxy.Data.Stone;
            CardProxy cardProxy = (CardProxy)Facade.RetrieveProxy("CardProxy");
            List<Card> card_list = cardProxy.info.Card_list;
            JArray card_level_req_list = cardProxy.info.card_level_req_list;
            bool tip = false;
            for (int i = 0; i < card_list.Count; i++)
            {
                bool bShowTips = card_list[i].CardShowTips(card_level_req_list, coin);
                if (bShowTips)
                {
                    // Stops at the first card that needs a tip. An empty card list leaves tip
                    // false and removes the icon.
                    tip = true;break;
                }
            }

            if (tip)
            {
                if (btnCard.gameObject.GetComponent<TipIcon>() == null)
                {
                    btnCard.gameObject.AddComponent<TipIcon>();
                }
            }
            else
            {
                TipIcon comp = btnCard.gameObject.GetComponent<TipIcon>();
                if (comp != null)
                {
                    comp.Delete();
                    GameObject.Destroy(comp);
                }
            }
        }

        #region Nav Function

        /// <summary>
        /// Computes half the extra canvas space beyond the 1136 by 640 reference, along the axis
        /// the scaler does not match, for guide click positions. Example with width matched on a
        /// 1024 by 768 screen: 1136 / 1024 * 768 = 852, so h = (852 - 640) / 2 = 106. With height
        /// matched on 2436 by 1125: 640 / 1125 * 2436 ≈ 1385.8, so w ≈ 124.9.
        /// </summary>
        private void initNavConfig()
        {
            CanvasScaler canvasScaler = this._root.GetComponent<CanvasScaler>();
            float match_width = 1136.0f;
            float match_height = 640.0f;

            // Any matchWidthOrHeight other than exactly 0 takes the height branch. Only one of h
            // and w is written; the other keeps its earlier value.
            if (canvasScaler.matchWidthOrHeight == 0)
                NavHelpUtils.h = (match_width / Screen.width * Screen.height - match_height) / 2;
            else
                NavHelpUtils.w = (match_height / Screen.height * Screen.width - match_width) / 2;
        }

        /// <summary>
        /// 显示开启指引流程1
        /// </summary>
        private void showNavHelp1()
        {
            // Runs while checkNav(5) is false: an NPC line, then a click step on the arena icon
            // that raises ARENA_OPEN. The builders are linked with SetNextBuilder, and only the
            // first one is shown; this chain has no SetSave step.
            if (!proxy.checkNav(5))
            {

                NavHelpUtils.NavHelpBuilder npc = new NavHelpUtils.NavHelpBuilder();
                npc.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                            LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "NavHelpStart"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetTouch(true);

                NavHelpUtils.NavHelpBuilder clickIcon = new NavHelpUtils.NavHelpBuilder();
                clickIcon.SetClickPosition(new Vector2(-240, -15), 512, 406).
                    SetCallback(null).SetSkip(false).SetClickEvent("ARENA_OPEN").
                    SetSpritePosition(new Vector2(-495, 200)).SetText(LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "ArenaMode"));

                npc.SetNextBuilder(clickIcon);
                npc.Show();
            }
        }

        /// <summary>
        /// 显示卡牌指引1
        /// </summary>
        private void showNavHelpCardView()
        {
            // Four-step card guide: NPC line, catalog click, card detail click, then a closing NPC
            // line whose SetSave marks step 1 so that checkNav(1) skips the guide later. Click
            // positions shift by NavHelpUtils.w and h from initNavConfig.
            if (!proxy.checkNav(1))
            {
                NavHelpUtils.NavHelpBuilder npc = new NavHelpUtils.NavHelpBuilder();
                npc.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "CardViewLook"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetTouch(true);


                NavHelpUtils.NavHelpBuilder clickIcon = new NavHelpUtils.NavHelpBuilder();
                clickIcon.SetCallback(null).SetSkip(false).SetText(LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "CardViewCatalog")).
                    SetClickPosition(new Vector2(-462f - NavHelpUtils.w, 30f), 86, 93).SetSpritePosition(new Vector2(-371f, 151f)).
                    SetTouch(true);
                npc.SetNextBuilder(clickIcon);

                // An even column count moves the target left by 77. Example: 4 columns gives 7 -
                // 77 = -70, while 5 columns, or 0, keeps 7.
                float xPos = 7f;
                if (CardView.CardColAmount > 0 && (CardView.CardColAmount & 1) == 0)
                    xPos -= 77;
                NavHelpUtils.NavHelpBuilder cardDetail = new NavHelpUtils.NavHelpBuilder();
                cardDetail.SetCallback(null).SetSkip(false).SetText(LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "CardViewDetail")).
                    SetClickPosition(new Vector2(xPos, 102 + NavHelpUtils.h), 130, 180).SetSpritePosition(new Vector2(-440f, -109f)).SetClickEvent("MAIN_CardDetailView_OPEN");
                clickIcon.SetNextBuilder(cardDetail);

                NavHelpUtils.NavHelpBuilder talk = new NavHelpUtils.NavHelpBuilder();
                talk.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "CardViewLevelUp"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetSave(true, 1).SetTouch(true);
                cardDetail.SetNextBuilder(talk);

                npc.Show();
            }
        }

        private void showNavHelpTroopView()
        {
            // Two NPC lines; the second one saves step 2.
            if (!proxy.checkNav(2))
            {
                NavHelpUtils.NavHelpBuilder npc = new NavHelpUtils.NavHelpBuilder();
                npc.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "TroopLook1"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetTouch(true);

                NavHelpUtils.NavHelpBuilder npc2 = new NavHelpUtils.NavHelpBuilder();
                npc2.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "TroopLook2"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetSave(true, 2).SetTouch(true);
                npc.SetNextBuilder(npc2);
                npc.Show();
            }
        }

        private void showNavHelpQuestView()
        {
            // Uses the same two texts as the troop guide, but the second line saves step 3.
            if (!proxy.checkNav(3))
            {
                NavHelpUtils.NavHelpBuilder npc = new NavHelpUtils.NavHelpBuilder();
                npc.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "TroopLook1"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetTouch(true);

                NavHelpUtils.NavHelpBuilder npc2 = new NavHelpUtils.NavHelpBuilder();
                npc2.SetCallback(null).SetSkip(false).SetNPC("Arcane", "",
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "TroopLook2"), NavHelpUtils.NavHelpBuilder.NPCDirection.RIGHT).SetSave(true, 3).SetTouch(true);

                npc.SetNextBuilder(npc2);
                npc.Show();
            }
        }

        #endregion

        /// <summary>
        /// Ignores a click on the tab that is already shown.
        /// </summary>
        private void changePnl(int tag)
        {
            if (select_idx != tag)
            {
                ShowPnl(tag);
            }
        }

        /// <summary>
        /// tag must be at least 1, because it indexes viewList at tag - 1.
        /// </summary>
        private void ShowPnl(int tag)
        {
            // A tab whose view is not yet in viewList is ignored. InitPnlList applies the saved
            // tab once its view has arrived.
            if (tag <= viewList.Count && viewList[tag - 1] != null)
            {
                select_idx = tag;
                // Tabs 2 to 4 post a window-open notification that this mediator handles itself,
                // starting that tab's guide if its step is not yet saved.
                switch (select_idx)
                {
                    case 2:
                        Facade.SendNotification("NavHelpMediator.WINDOW_OPEN", "MAIN_MainCardView_OPEN");
                        break;
                    case 3:
                        Facade.SendNotification("NavHelpMediator.WINDOW_OPEN", "MAIN_MainTroopView_OPEN");
                        break;
                    case 4:
                        Facade.SendNotification("NavHelpMediator.WINDOW_OPEN", "MAIN_MainQuestView_OPEN");
                        break;
                }

                // Saved so that the next InitPnlList reopens this tab.
                PlayerPrefs.SetString("MainTypeScene", tag.ToString());
                //clear select
                if (_select_btn != null)
                {
                    GameObjectSetActive(_select_btn.transform.Find("Icon_select").gameObject, false);
                }
                //set select
                string path = "bottomPlane/btnPanel/" + btn_name_list[select_idx];
                _select_btn = _root.transform.Find(path).gameObject;
                GameObjectSetActive(_select_btn.transform.Find("Icon_select").gameObject, true);

                Vector2 vector2 = _btnSelectBg.GetComponent<RectTransform>().anchoredPosition;
                // Each switch starts a new tween coroutine, and only the latest one is kept for
                // OnRemove.
                m_coroutine = CoroutineManager.DoCoroutine(UpdateSelectBtnBg());

                a_proxy.switchScene(path_list[select_idx]);
                // The previous view is hidden before the new one shows; on the first switch
                // showView is null.
                if (showView != null)
                {
                    showView.SetActive(false);
                }
                showView = viewList[tag - 1];
                showView.SetActive(true);
            }
        }

        /// <summary>
        /// Waits one frame, then tweens the marker's world x to the selected button's x over 0.3
        /// seconds with in-out circular easing.
        /// </summary>
        private IEnumerator UpdateSelectBtnBg()
        {
            yield return null;
            _btnSelectBg.transform.DOMoveX(_select_btn.transform.GetComponent<RectTransform>().position.x, 0.3f).SetEase(Ease.InOutCirc);
        }

        #region TCPUtils

        /// <summary>
        /// Battle connection state that Update reads on each call. Idle closes the loading overlay
        /// and Busing shows it, in both cases only when bSlient is false. EnterBattle loads the
        /// battle scenes and moves on to EnterBattleIng, which does nothing.
        /// </summary>
        public enum MainMediatorState
        {
            Idle,
            Busing,
            EnterBattle,
            EnterBattleIng,
        }

        /// <summary>
        /// Created by the first RoomQuery that finds no ready connection; dropped on failure, after
        /// the room query reply, and in OnRemove.
        /// </summary>
        private TCPClientUtils m_tcpClient;
        private MainMediatorState m_state = MainMediatorState.Idle;
        /// <summary>
        /// Set only when the socket reports success; RoomQuery sends its packet only once this is
        /// true.
        /// </summary>
        private bool m_bTCPInited = false;
        /// <summary>
        /// Set by the room query reply; Update then closes the client.
        /// </summary>
        private bool m_bRemoveTcpClient = false;

        /// <summary>
        /// Written by the socket callbacks and HandleNotification, and read by Update.
        /// </summary>
        public MainMediatorState SceneState { get => m_state; set => m_state = value; }

        /// <summary>
        /// Builds the client once and starts the connection. The result goes to OnTCPClientInited
        /// and incoming data to OnTCPClientReceiveData. While the client reports Connecting, this
        /// blocks the calling thread for one second.
        /// </summary>
        private void OpenTCP()
        {
            if (m_tcpClient == null)
            {
                m_tcpClient = new TCPClientUtils();
                m_tcpClient.InitSocket(OnTCPClientInited, OnTCPClientReceiveData);
            }
            if (m_tcpClient.Connecting)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// On success, sends the pending query by calling RoomQuery again, which now passes its
        /// init check.
        /// </summary>
        private void OnTCPClientInited(bool successed)
        {
            UnityTools.Log("OnTCPClientInited: " + successed);
            if (successed)
            {
                m_bTCPInited = true;

                RoomQuery();
            }
            else
            {
                SceneState = MainMediatorState.Idle;
                // Dropping the client lets the next RoomQuery build a fresh one. The query was
                // not answered, so entering the arena queries again.
                m_tcpClient = null;
                m_bIsQuery = false;
                // Silent queries fail without any message. A query the player started shows a
                // link-error alert, queued to run on the main thread.
                if (!bSlient)
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        AlertRequest.Instance.show(AlertRequest.ButtonType.Confirm, null,
                            LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "LinkError"), "", "", true);
                        JsonLocalManage.Instance.Change("Battle Server Link Error", "BattleLinkError", "mainMediator.battle");
                    });
                }
            }
        }

        private void OnTCPClientReceiveData(Stream stream)
        {
            NetPacket netPacket = NetPacket.Parser.ParseFrom(stream);
            UnityTools.Log("OnTCPClientReceiveData: " + netPacket);
            m_bIsQuery = true;
            // GameMatched starts the UDP path. A RoomQuery reply releases the TCP client and tells
            // the arena flow to enter. Other op codes only reset the state.
            if (netPacket.OpCode == OpCode.GameMatched)
                HandlerGameMatched(GameMatchedPacket.Parser.ParseFrom(netPacket.OpData));
            else if (netPacket.OpCode == OpCode.RoomQuery)
            {
                SceneState = MainMediatorState.Idle;
                m_bRemoveTcpClient = true;
                Facade.SendNotification("NavHelpMediator.MainMediator_ENTER_ARENA");
            }
            // Any packet ends the busy state, so the next Update closes the loading overlay when
            // not silent.
            SceneState = MainMediatorState.Idle;
        }

        /// <summary>
        /// Serialises and reparses the packet so UDPManager holds its own parsed object, then
        /// starts UDP with the role GUID. The UDP_INITED case in HandleNotification later calls
        /// EnterGame, which reads that object.
        /// </summary>
        public void HandlerGameMatched(GameMatchedPacket gameMatchedPacket)
        {
            byte[] data = gameMatchedPacket.ToByteArray();
            Stream stream = new MemoryStream(data, 0, data.Length);
            UDPManager.g_gameMatchedPacket = GameMatchedPacket.Parser.ParseFrom(stream);
            UnityTools.Log($"gameMatchedPacket: {gameMatchedPacket}");
            RoleProxy roleProxy = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");
            UDPManager.Instance.Init(roleProxy.Data.info.GUID, null, null);
        }

        /// <summary>
        /// Sets Busing, then does one of two things. Without a connection it opens the socket and
        /// returns, and OnTCPClientInited calls back here. Otherwise it sends a query for room 0
        /// with this role as the only player.
        /// </summary>
        private void RoomQuery()
        {
            SceneState = MainMediatorState.Busing;
            if (!m_bTCPInited)
            {
                UnityTools.Log("RoomQuery: OpenTCP");
                OpenTCP();
                return;
            }
            RoomPacket gameRoomPacket = new RoomPacket
            {
                Command = RoomCommand.Query,
                RoomId = 0
            };
            RoleProxy roleProxy = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = roleProxy.Data.info.GUID;
            gameRoomPacket.Players.Add(playerPacket);

            NetPacket packet = new NetPacket();
            packet.OpCode = OpCode.RoomQuery;
            MemoryStream ms = new MemoryStream();
            gameRoomPacket.WriteTo(ms);
            // Rewinds after writing, because ByteString.FromStream reads from the current
            // position; without the rewind OpData would be empty.
            ms.Seek(0, SeekOrigin.Begin);
            UnityTools.Log("RoomQuery: " + packet);
            packet.OpData = ByteString.FromStream(ms);

            m_tcpClient.SocketSend(packet);
        }

        /// <summary>
        /// HandlerGameMatched must have stored the matched packet first, because the game id comes
        /// from it.
        /// </summary>
        public void EnterGame()
        {
            RoleProxy roleProxy = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");

            GameEnterPacket gameEnterPacket = new GameEnterPacket();
            gameEnterPacket.GameId = UDPManager.g_gameMatchedPacket.GameId;
            gameEnterPacket.PlayerId = roleProxy.Data.info.GUID;

            UDPManager.Instance.SendData(gameEnterPacket, OpCode.GameEnter);
        }

        #endregion

        #region battle

        /// <summary>
        /// sceneLoaded handler that fetches troops, registering TroopProxy first if needed, and
        /// then unsubscribes itself so it runs for one load only.
        /// </summary>
        public void CallBack(Scene scene, LoadSceneMode sceneType)
        {
            TroopProxy troopProxy = (TroopProxy)base.Facade.RetrieveProxy("TroopProxy");
            if (troopProxy == null)
            {
                Facade.RegisterProxy(new TroopProxy());
                troopProxy = (TroopProxy)base.Facade.RetrieveProxy("TroopProxy");
            }
            troopProxy.GetTroop();
            SceneManager.sceneLoaded -= CallBack;
        }

        #endregion

        #region Notification

        /// <summary>
        /// List all notifications this Mediator is interested in.
        /// <P>
        /// Automatically called by framework when the mediator
        /// is registered with the view.</P>
        /// 
        /// <returns>Array the list of Nofitication names</returns>
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            // Each name HandleNotification switches on must appear here, or that notification is
            // never delivered.
            List<string> notification_list = new List<string>();
            notification_list.Add("LevelChange");
            notification_list.Add("UDP_INITED");
            notification_list.Add("UDP_ENTER_GAME");
            notification_list.Add("GET_WIN_REWARDS_SUCCESS");
            notification_list.Add("GET_WIN_REWARDS_SUCCESS");
            notification_list.Add(NOTIFICATION_MAIN_TYPE_CHANGE);
            notification_list.Add("CHANGE_NAME_SUCCESS");
            notification_list.Add("QUEST_COMPLETE_DAILY_SUCCESS");
            notification_list.Add("ZERO_UPDATE_GAME");
            notification_list.Add("CARD_LEVEL_UP_SUCCESS");
            notification_list.Add("TROOP_SAVE_OK");
            notification_list.Add("NavHelpMediator.WINDOW_OPEN");
            notification_list.Add("NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA");

            return notification_list;
        }

        /// <summary>
        /// Handle all notifications this Mediator is interested in.
        /// <P>
        /// Called by the framework when a notification is sent that
        /// this mediator expressed an interest in when registered
        /// (see <code>listNotificationInterests</code>.</P>
        /// 
        /// <param name="note">the <code>INotification</code> to be handled</param>
        /// </summary>
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "LevelChange":

                    break;
                case "UDP_INITED":
                    EnterGame();
                    break;
                case "UDP_ENTER_GAME":
                    // Keeps a later UDP_ENTER_GAME from restarting the scene load once Update has
                    // moved to EnterBattleIng; the load itself happens in Update.
                    if (SceneState != MainMediatorState.EnterBattleIng)
                    {
                        SceneState = MainMediatorState.EnterBattle;
                    }
                    break;
                case "QUEST_COMPLETE_DAILY_SUCCESS":
                    UpdateQuestIcon();
                    break;
                case "ZERO_UPDATE_GAME":
                    UpdateQuestIcon();
                    break;
                case "CARD_LEVEL_UP_SUCCESS":
                    UpdateCardTips();
                    break;
                case "TROOP_SAVE_OK":
                    UpdateCardTips();
                    break;
                case "NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA":

                    // If a query has already been answered, the arena is entered after a short
                    // delay. Otherwise the query is redone with the loading overlay and alerts
                    // enabled, and its reply sends ENTER_ARENA.
                    if (m_bIsQuery)
                        CoroutineManager.DoCoroutine(EnterArena());
                    else
                    {
                        bSlient = false;
                        RoomQuery();
                    }
                    break;
                case NOTIFICATION_MAIN_TYPE_CHANGE:
                    // The body must print as an integer tab number.
                    changePnl(int.Parse(notification.Body.ToString()));
                    break;
                case "CHANGE_NAME_SUCCESS":
                    // Closes the role creation overlay that the constructor loads for a new role.
                    GameUtility.UnloadScene("CreateRoleScene");
                    break;
                case "NavHelpMediator.WINDOW_OPEN":
                    // The body names the tab that ShowPnl opened; any other body is ignored.
                    switch (notification.Body.ToString())
                    {
                        case "MAIN_MainCardView_OPEN":
                            showNavHelpCardView();
                            break;
                        case "MAIN_MainTroopView_OPEN":
                            showNavHelpTroopView();
                            break;
                        case "MAIN_MainQuestView_OPEN":
                            showNavHelpQuestView();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the arena entry notification after a 0.01 second wait, not inside the notification
        /// now being handled.
        /// </summary>
        private IEnumerator EnterArena()
        {
            yield return new WaitForSeconds(0.01f);
            Facade.SendNotification("NavHelpMediator.MainMediator_ENTER_ARENA");
        }

        /// <summary>
        /// A PureMVC Mediator is not a MonoBehaviour, so Unity does not call this; it has to be
        /// polled. This is where state set by callbacks and notifications becomes overlay and scene
        /// changes.
        /// </summary>
        public void Update()
        {
            switch (SceneState)
            {
                case MainMediatorState.Idle:
                    {
                        // Runs on every Idle update while not silent.
                        if (!bSlient)
                            LoadingManager.Instance.close();
                    }
                    break;
                case MainMediatorState.Busing:
                    {
                        if (!bSlient)
                            LoadingManager.Instance.show(LocaleManager.GetStringById(LocaleManager.SYSTEM, "ServerLink", "Tips"));
                    }
                    break;
                case MainMediatorState.EnterBattle:
                    {
                        // The state moves on before loading, so the next Update does not load the
                        // scenes again.
                        SceneState = MainMediatorState.EnterBattleIng;
                        // BattleScene loads in single mode, then a loading scene for the room type
                        // is added on top. Any type other than Type2, Type5 and ArenaGame gets the
                        // 3v3 one.
                        SimpleLoader.LoadScene("BattleScene");

                        if (GameData.g_GameType == RoomType.Type2)
                        {
                            SimpleLoader.LoadSceneAsync("Battle1V1LoadScene", null, LoadSceneMode.Additive);
                        }
                        else if (GameData.g_GameType == RoomType.Type5)
                        {
                            SimpleLoader.LoadSceneAsync("Battle2V2LoadScene", null, LoadSceneMode.Additive);
                        }
                        else if (GameData.g_GameType == RoomType.ArenaGame)
                        {
                            SimpleLoader.LoadSceneAsync("BattleLoadScene", null, LoadSceneMode.Additive);
                        }
                        else
                        {
                            SimpleLoader.LoadSceneAsync("Battle3V3LoadScene", null, LoadSceneMode.Additive);
                        }

                    }
                    break;
                case MainMediatorState.EnterBattleIng:
                    break;
            }

            // While this flag is set, each call starts CloseTCPConnector; the flag is not cleared
            // here.
            if (m_bRemoveTcpClient)
            {
                CoroutineManager.DoCoroutine(CloseTCPConnector());
            }
        }

        /// <summary>
        /// Marks the mediator as removed so the setup and tip methods return early, quits the
        /// socket, destroys the shown view (not the other tab views), and stops the latest tween.
        /// </summary>
        public override void OnRemove()
        {
            bRemove = true;
            if (m_tcpClient != null)
            {
                m_tcpClient.SocketQuit();
                m_tcpClient = null;
            }
            if(showView != null)
            {
                GameObject.Destroy(showView);
            }
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
        }

        /// <summary>
        /// Quits after one frame; the null check covers the case where OnRemove or an earlier run
        /// has already dropped the client.
        /// </summary>
        private IEnumerator CloseTCPConnector()
        {
            yield return null;
            if (m_tcpClient != null)
            {
                m_tcpClient.SocketQuit();
                m_tcpClient = null;
            }
        }
        #endregion
    }
}

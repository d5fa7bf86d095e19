/*
 * Runs the arena lobby screen as a PureMVC mediator and drives matchmaking into a battle. The
 * constructor binds the screen's buttons, requests arena data and sets up the race buttons, which
 * unlock by the player's best ladder. Tapping Go saves the chosen race and calls CreateRoom. On
 * the first call CreateRoom only opens a TCP socket, and the socket's init callback calls it again
 * to send the room request. Server replies arriving over TCP, and UDP notifications, write
 * m_state. The public update() method reads m_state to load the waiting scene, resend the enter
 * request and finally load the battle scene, so those steps happen only while its owner keeps
 * calling update().
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using HotFix_Common;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using UnityEngine.Events;
using Google.Protobuf;
using Packet;
using System.IO;

namespace HotFix_View
{
    public class ArenaMediator : Mediator
    {
        /// <summary>
        /// States of the matchmaking flow: Idle at start and after the server closes the room,
        /// Busing once a create request is sent, Matching after the room opens, Entering after UDP
        /// is ready, EnterBattle after the game accepts the player, and LoadingScene once the
        /// battle scene load has begun.
        /// </summary>
        private enum ArenaMediatorState
        {
            Idle,
            Busing,
            Matching,
            Entering,
            EnterBattle,
            LoadingScene,
        }

        public new const string NAME = "ArenaMediator";
        /// <summary>
        /// ListNotificationInterests and HandleNotification use the literal
        /// "ArenaMediator.MATCH_CANCEL" rather than this constant, so the two must keep the same
        /// value.
        /// </summary>
        public const string MATCH_CANCEL = NAME + ".MATCH_CANCEL";
        Button closeBtn;

        private Button SumVipRewardBtn;
        private Button m_btnGO;

        private List<GameObject> itemList = new List<GameObject>();
        private List<GameObject> SumRewardList = new List<GameObject>();

        public GameObject item_arena;
        private Button selectItem;
        /// <summary>
        /// One-based race number, 1 to 3. It matches the arena_item_N button names and indexes
        /// _troop_list at select_race - 1.
        /// </summary>
        private int select_race = 1;

        TroopInfo m_selectedTroop;
        bool m_matching = false;
        int m_nRoomId;
        /// <summary>
        /// Counts update() calls between EnterGame sends. It starts at 0 so the first Entering tick
        /// sends at once.
        /// </summary>
        int m_nEnteringWaitCount = 0;

        private ArenaMediatorState m_state;
        private TCPClientUtils m_tcpClient;
        /// <summary>
        /// Set only when the socket reports a successful init. While it is false, CreateRoom opens
        /// the socket instead of sending.
        /// </summary>
        private bool m_bTCPInited;

        private ArenaProxy proxy;
        private RoleProxy role_proxy;

        GameObject _root;

        private GameObject imgTips;
        private Text lblTime;

        /// <summary>
        /// Filled from the GET_TROOP_OK notification body. Index i holds the troop for button i +
        /// 1.
        /// </summary>
        List<TroopInfo> _troop_list;

        /// <summary>
        /// Binds children by their paths under root, so renaming objects in the prefab breaks these
        /// lookups. The proxies are fetched before any listener can run. GetArenaInfo asks for
        /// arena data, and its ARENA_INFO_SUCCESS reply fills the ladder panel and the reward
        /// button.
        /// </summary>
        public ArenaMediator(GameObject root) : base(ArenaMediator.NAME)
        {

            _root = root;
            closeBtn = GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose");
            closeBtn.onClick.AddListener(this.OnClickCloseButton);

            proxy = (ArenaProxy)Facade.RetrieveProxy(ArenaProxy.NAME);

            m_btnGO = GameUtility.GetChildComponent<Button>(root, "btnGo");
            m_btnGO.onClick.AddListener(() =>
            {
                // Go does nothing until a troop is selected. It is then disabled so repeated taps
                // cannot send more requests. The saved value is zero-based and UpdateShowRace adds
                // 1 back: Troop_id 3 is stored as "2" and read back as race 3.
                if (m_selectedTroop == null) return;
                m_btnGO.enabled = false;
                XMLManage.Instance.Change("SELECT_RACE_ARENA", (m_selectedTroop.Troop_id - 1).ToString());
                CreateRoom();
            });
            role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);

            SumVipRewardBtn = GameUtility.GetChildComponent<Button>(root, "leftBg/btnAddUpVip");
            // Kept hidden until UpdateSumRewardBtn has chosen its look from the arena data.
            SumVipRewardBtn.gameObject.SetActive(false);
            SumVipRewardBtn.onClick.AddListener(() =>
            {
                // An empty SumVipReward means nothing can be claimed. A positive Month_stamp
                // claims the reward; otherwise an alert offers to open the shop.
                if(proxy.Data.SumVipReward != "")
                {
                    if (role_proxy.Data.Month_stamp() > 0)
                        proxy.GetSumVipReward();
                    else
                    {
                        AlertRequest.Instance.show(AlertRequest.ButtonType.TWO, () =>
                        {// 点击确定回调
                            // The shop type is written to PlayerPrefs before the shop scene load
                            // is started.
                            PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Buy);
                            SimpleLoader.LoadSceneAsync("ShopScene", null, LoadSceneMode.Additive);
                        },
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "MoneyCardBuy"),
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Buy"),
                        "common_btn_purple",
                        true
                        );
                    }
                }
                   
            });

            // btnLadder
            GameUtility.GetChildComponent<Button>(root, "btnLadder").onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("LadderScene", null, LoadSceneMode.Additive);
            });

            // btnRecord
            GameUtility.GetChildComponent<Button>(root, "btnRecord").onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("ArenaRecordScene", null, LoadSceneMode.Additive);
            });

            // UpdatlblTimePosition uses these two to place the season label beside the tips image.
            imgTips = root.transform.Find("LadderBg/imgTips").gameObject;
            lblTime = root.transform.Find("LadderBg/lblTime").GetComponent<Text>();

            string str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Date-YYYYMMDD");
            // The label text comes from UpdateSeasonEnd, and every successful tips image load lays
            // the label out again.
            GameUtility.GetChildComponent<LocaleForText>(root, "LadderBg/lblTime").getTextMethodDelegate = this.UpdateSeasonEnd;
            imgTips.GetComponent<LocaleForStaticImage>().onImageLoadSuccessedDelegate = this.onImageLoadSuccessed;

            proxy.GetArenaInfo();
            _root.AddComponent<CanvasFixedWidth>();
            this.showNavHelp();

            // Called once directly so the layout and race buttons are set up even if no image load
            // event fires.
            this.onImageLoadSuccessed();
        }

        private void onImageLoadSuccessed()
        {
            // Runs LocaleChangeUpdate as a coroutine so the layout work is deferred by a frame.
            CoroutineManager.DoCoroutine(this.LocaleChangeUpdate());
        }

        /// <summary>
        /// Rebuilds the three race buttons from the saved choice and the ladder requirements, and
        /// selects one of them. It reads _troop_list, so the selection lines need GET_TROOP_OK to
        /// have delivered the list. It is called on each locale or image change and on each troop
        /// list reply.
        /// </summary>
        private void UpdateShowRace()
        {
            string val = XMLManage.Instance.getVal("SELECT_RACE_ARENA");
            object[] reqLadders = ConfigDataUtils.Instance().GetVal("race_open_req_arena_ladder") as object[];
            if (reqLadders == null) {
                // Without config data all three requirements are 0, so every race is unlocked.
                reqLadders = new object[] { 0, 0, 0 };
            }
            if (val != "") {
                this.select_race = int.Parse(val) + 1;
                // Example: a saved "1" gives race 2; if that race needs ladder 5 and BestLadder is
                // 3, the selection falls back to race 1.
                if (proxy.Data.BestLadder < int.Parse(reqLadders[this.select_race - 1].ToString())) {
                    this.select_race = 1;
                }
            }
            for (int i = 1; i <= 3; i++) {
                Button btn = _root.transform.Find("itemList/arena_item_" + i).GetComponent<Button>();
                // Listeners are cleared first so repeated calls do not stack duplicate handlers on
                // the same button.
                btn.onClick.RemoveAllListeners();
                int _req_ladder = int.Parse(reqLadders[i - 1].ToString());
                if (proxy.Data.BestLadder >= _req_ladder) {
                    btn.onClick.AddListener(() => {
                        // The button number comes from the last character of its name, so
                        // "arena_item_2" gives 2. This only works for single-digit suffixes.
                        int _btn_idx = int.Parse(btn.name.Substring(btn.name.Length - 1));
                        // Switching from an earlier choice: hide the old highlight and load the
                        // old button's plain text sprite. Only in that sprite's callback do
                        // selectItem, select_race and m_selectedTroop move to the tapped button
                        // and its selected sprite load, so the selection changes only after the
                        // first sprite has loaded.
                        if (this.selectItem != null) {
                            this.selectItem.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(false);

                            SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + this.select_race.ToString(), _root, (sprite) => {
                                this.selectItem.transform.Find("imgText").GetComponent<Image>().sprite = sprite;
                                this.selectItem.transform.Find("imgText").GetComponent<Image>().SetNativeSize();

                                this.selectItem = btn;
                                this.select_race = _btn_idx;
                                this.selectItem.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(true);

                                SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + this.select_race.ToString() + "_select", _root, (sprite2) => {
                                    this.selectItem.transform.Find("imgText").GetComponent<Image>().sprite = sprite2;
                                    this.selectItem.transform.Find("imgText").GetComponent<Image>().SetNativeSize();
                                });
                                this.m_selectedTroop = _troop_list[_btn_idx - 1];
                            });

                        } else {
                            // First tap with nothing selected yet: mark this button and take its
                            // troop at once, and let the selected text sprite arrive later.
                            btn.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(true);
                            this.selectItem = btn;
                            this.m_selectedTroop = _troop_list[_btn_idx - 1];
                            SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + _btn_idx.ToString() + "_select", _root, (sprite2) => {
                                this.selectItem.transform.Find("imgText").GetComponent<Image>().sprite = sprite2;
                                this.selectItem.transform.Find("imgText").GetComponent<Image>().SetNativeSize();
                            });
                        }
                    });

                } else {
                    // Locked race: a lock overlay is added and tapping shows the required ladder
                    // name instead of selecting.
                    BtnAddLockUtils.AddLock(btn);
                    // lock
                    btn.onClick.AddListener(() => {
                        string txt = LocaleManager.GetStringById(LocaleManager.ARENA_LADDER, null, _req_ladder.ToString());
                        AlertRequest.Instance.show(AlertRequest.ButtonType.ONE, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Troop", "Open_Req_Ladder"), txt), "", "", true);
                    });
                }
                    
                // The current race gets the selected sprite and highlight and sets
                // m_selectedTroop; every other button gets its plain text sprite.
                if (i == this.select_race) {
                    this.selectItem = btn;
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + this.select_race.ToString() + "_select", _root, (sprite2) => {
                        this.selectItem.transform.Find("imgText").GetComponent<Image>().sprite = sprite2;
                        this.selectItem.transform.Find("imgText").GetComponent<Image>().SetNativeSize();
                    });
                    m_selectedTroop = _troop_list[select_race - 1];
                    this.selectItem.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(true);

                } else {
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + i.ToString(), btn, (sprite) => {
                        btn.transform.Find("imgText").GetComponent<Image>().sprite = sprite;
                        btn.transform.Find("imgText").GetComponent<Image>().SetNativeSize();
                    });
                }
                    
            }
        }

        /// <summary>
        /// 语言变更
        /// </summary>
        /// <returns></returns>
        private IEnumerator LocaleChangeUpdate()
        {
            // Waits one frame before reading positions and rebuilding the buttons.
            yield return null;
            this.UpdatlblTimePosition();
            this.UpdateShowRace();
        }

        private void UpdatlblTimePosition()
        {
            float x = 0;
            string currLocale = LocaleManager.GetCurrentLocale();
            // Right-to-left layout for "ar-eg": the label is anchored by its right edge 10 units
            // left of the image. Otherwise it is anchored by its left edge 10 units past the
            // image's right edge; an image at x 100, width 40, scale 1 puts the label at 150.
            if (currLocale == "ar-eg")
            {
                this.lblTime.rectTransform.pivot = new Vector2(1, 0.5f);
                this.lblTime.alignment = TextAnchor.MiddleRight;

                x = this.imgTips.GetComponent<RectTransform>().position.x - 10;
            } else
            {
                this.lblTime.rectTransform.pivot = new Vector2(0, 0.5f);
                this.lblTime.alignment = TextAnchor.MiddleLeft;

                x = this.imgTips.GetComponent<RectTransform>().position.x + this.imgTips.GetComponent<RectTransform>().sizeDelta.x * this.imgTips.GetComponent<RectTransform>().localScale.x + 10;
            }
            this.lblTime.GetComponent<RectTransform>().position = new Vector2(x, this.lblTime.GetComponent<RectTransform>().position.y);
        }

        /// <summary>
        /// The season ends at midnight starting day 15 of a month. Before day 15 the end is the 1st
        /// plus 14 days of this month; from day 15 on it is the same day of the next month.
        /// Example: day 20 at 10:00 in a 31-day month gives 25 days 14 hours left, passed to
        /// ToDayDH as seconds.
        /// </summary>
        private string UpdateSeasonEnd()
        {
            DateTime now = ConfigDataUtils.Instance().GetDateTimeByStamp(ConfigDataUtils.Instance().GetNowTime());
            DateTime currDate = now.Date;

            DateTime endTime;
            if (currDate.Day < 15) {
                currDate = new DateTime(now.Year, now.Month, 1);
                endTime = currDate.AddDays(14);
            } else {
                currDate = new DateTime(now.Year, now.Month, 1);
                currDate = currDate.AddMonths(1);
                endTime = currDate.AddDays(14);
            }
            TimeSpan ts = endTime - now;
            //获取秒数
            long seconds = (long)ts.TotalSeconds;

            return DateFormatUtils.ToDayDH(seconds);
        }

        /// <summary>
        /// Shows at most one tutorial guide at a time, in order. If step 5 is not done, a two-page
        /// guide appears whose second page opens BattleHelpScene. Otherwise, if step 6 is not done,
        /// a guide saves step 6 and then points at Go. This runs again when
        /// BattleHelpMediator.CLOSE arrives, so the next step follows the help scene.
        /// </summary>
        private void showNavHelp()
        {
            RoleProxy role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            if (!role_proxy.checkNav(5)) {
                new NavHelpUtils.NavHelpBuilder()
                .SetCallback(null)
                .SetSkip(false)
                .SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "SelectTroopToStart"), NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
                .SetTouch(true)
                .SetNextBuilder(
                    (new NavHelpUtils.NavHelpBuilder())
                        .SetCallback(this.showNavHelp5)
                        .SetSkip(false)
                        .SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "NavHelpEnd"), NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
                        .SetTouch(true)
                ).Show();
                return;
            }

            if (!role_proxy.checkNav(6)) {
                new NavHelpUtils.NavHelpBuilder()
                .SetCallback(this.showNavHelp4)
                .SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "BattleCompleted"), NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
                .SetSave(true, 6)
                .SetTouch(true).Show();
                return;
            }
        }

        private void showNavHelp5()
        {
            SimpleLoader.LoadSceneAsync("BattleHelpScene", null, LoadSceneMode.Additive);
        }

        private void showNavHelp4()
        {
            // The finger is parented under btnGo, placed 30 units above it, and given a 480 by 200
            // frame.
            SimpleLoader.InstantiateGameObjectAsync(ABManager.UiMainScenes, "FingerUI", (go) => {
                var comp1 = go.GetComponent<FingerUIAnimation>();
                comp1.transform.parent = _root.transform.Find("btnGo");
                comp1.transform.localPosition = new Vector3(0, 30, 0);
                comp1.transform.localRotation = Quaternion.Euler(0, 0, 0);
                comp1.transform.localScale = Vector3.one;
                comp1.SetFrameSize(new Vector2(480, 200));
                comp1.SetFrame("nh_frame_2", 1f);
            });
        }

        private void UpdateShow()
        {
            LadderShowUtils.Instance().ShowLadderPnl(_root.transform.Find("LadderBg/ArenaLadderPnl").gameObject, null);
        }

        /// <summary>
        /// With a reward string, each comma-separated entry fills the slot reward1, reward2 and so
        /// on with its icon and amount, and the button is enabled. With none, slots 1 and 2 show 0
        /// and the button is disabled and drawn with the gray material. Both branches then show the
        /// button.
        /// </summary>
        private void UpdateSumRewardBtn()
        {
            GameObject rewardPnl = _root.transform.Find("leftBg/rewardPnl").gameObject;
            if (proxy.Data.SumVipReward != "")
            {
                GameUtility.GetChildComponent<Text>(_root, "lblTips").gameObject.SetActive(false);
                SumVipRewardBtn.enabled = true;
                SumVipRewardBtn.GetComponent<Image>().material = null;
                string[] rewards = proxy.Data.SumVipReward.Split(',');
                for (int i = 0; i< rewards.Length; i++)
                {
                    string reward = rewards[i];
                    // Transform converts to false when Find returns null, so entries with no
                    // matching slot are skipped; three rewards with two slots show only two.
                    if (rewardPnl.transform.Find("reward" + (i+1).ToString()) == false)
                        continue;

                    var transform = rewardPnl.transform.Find("reward" + (i + 1).ToString());

                    RewardItem item = new RewardItem(reward);

                    // A fresh local per loop pass lets each async icon callback write into its own
                    // slot.
                    GameObject gameObject = transform.gameObject;
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, item.icon, gameObject, delegate (Sprite sprite) {
                        Image imgItem = gameObject.transform.Find("imgItem").GetComponent<Image>();
                        imgItem.sprite = sprite;
                        imgItem.SetNativeSize();
                    }, ".png");

                    gameObject.transform.Find("lblAmount").GetComponent<Text>().text = item.Amount.ToString();
                }

                SumVipRewardBtn.gameObject.SetActive(true);

            } else {

                SumVipRewardBtn.enabled = false;
                for (int i = 1;i<=2;i++)
                {

                    var transform = rewardPnl.transform.Find("reward" + i.ToString());
                    if (transform == null)
                        continue;
                    transform.gameObject.transform.Find("lblAmount").GetComponent<Text>().text = "0";

                }

                SumVipRewardBtn.GetComponent<Image>().material = LoadPreloadRes.getInstance().Gray;
                SumVipRewardBtn.gameObject.SetActive(true);
            }
        }

        private void OnClickCloseButton()
        {
            SimpleLoader.LoadSceneAsync("mainScene", null, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Arena data, troop list, reward and tutorial replies, plus the UDP progress that moves
        /// the matchmaking states.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            // 处理单次网络通讯之后UI界面的响应 。
            IList<string> mlist = new List<string>();
            mlist.Add(ArenaProxy.GET_TROOP_OK);
            mlist.Add("ArenaMediator.MATCH_CANCEL");
            mlist.Add("UDP_INITED");
            mlist.Add(UDPManager.UDP_ENTER_GAME);
            mlist.Add(ArenaProxy.ARENA_INFO_SUCCESS);
            mlist.Add("GET_SUM_REWARDS_SUCCESS");
            mlist.Add(BattleHelpMediator.CLOSE);
            return mlist;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case ArenaProxy.GET_TROOP_OK:
                    _troop_list = notification.Body as List<TroopInfo>;
                    this.UpdateShowRace();
                    break;
                case "UDP_INITED":
                    // Once the battle scene is loading, late UDP notifications are ignored so the
                    // state cannot move back.
                    if (m_state == ArenaMediatorState.LoadingScene) return;
                    m_state = ArenaMediatorState.Entering;
                    break;
                case UDPManager.UDP_ENTER_GAME:
                    if (m_state == ArenaMediatorState.LoadingScene) return;
                    m_state = ArenaMediatorState.EnterBattle;
                    break;
                case ArenaProxy.ARENA_INFO_SUCCESS:
                    UpdateShow();
                    UpdateSumRewardBtn();
                    break;
                case "ArenaMediator.MATCH_CANCEL":
                    CancelMatch();
                    break;
                case "GET_SUM_REWARDS_SUCCESS":
                    UpdateSumRewardBtn();
                    break;
                case BattleHelpMediator.CLOSE:
                    this.showNavHelp();
                    break;

            }
        }

        public void RemoveItem(GameObject t)
        {
            UnityEngine.Object.Destroy(t);
        }
        
        /// <summary>
        /// Closes the socket only if OpenTCP ever created one.
        /// </summary>
        public override void OnRemove()
        {
            if(m_tcpClient != null)
            {
                m_tcpClient.SocketQuit();
            }
            
        }

        /// <summary>
        /// Runs one step of the state machine per call and performs each state's side effect.
        /// </summary>
        public void update()
        {
            switch (m_state)
            {
                case ArenaMediatorState.Idle:
                    // 从 战斗匹配 场景返回
                    var waitMediator = Facade.RetrieveMediator(BattleWaitMediator.NAME) as BattleWaitMediator;
                    if (waitMediator != null)
                    {
                        // When back to Idle while a BattleWaitMediator is still registered, the
                        // wait scene is unloaded.
                        GameUtility.UnloadScene("BattleWaitScene");
                    }
                    break;
                case ArenaMediatorState.Busing:
                    // Go stays disabled on every tick while a request is in flight.
                    m_btnGO.enabled = false;
                    break;
                case ArenaMediatorState.Matching:
                    // m_matching makes the wait scene load once per match; it is reset on room
                    // close and on entering battle.
                    if (m_matching == false)
                    {
                        SimpleLoader.LoadSceneAsync("BattleWaitScene", null, LoadSceneMode.Additive);
                        m_matching = true;
                    }
                    break;
                case ArenaMediatorState.Entering:
                    // Resends EnterGame every 30 calls until UDP_ENTER_GAME arrives. From 0 it
                    // sends, sets 30 and drops to 29; thirty more calls bring it back to 0 and
                    // send again.
                    if (m_nEnteringWaitCount <= 0)
                    {
                        EnterGame();
                        m_nEnteringWaitCount = 30;
                    }
                    --m_nEnteringWaitCount;
                    break;
                case ArenaMediatorState.EnterBattle:
                    // The state changes first so this case runs once. The quest flag is saved, the
                    // battle scene replaces all loaded scenes, and the 1v1 loading scene is added
                    // on top.
                    m_state = ArenaMediatorState.LoadingScene;
                    PlayerPrefs.SetInt(PrefsName.QuestUpdate, 1);
                    PlayerPrefs.Save();
                    SimpleLoader.LoadScene("BattleScene", LoadSceneMode.Single);
                    SimpleLoader.LoadSceneAsync("Battle1V1LoadScene", null, LoadSceneMode.Additive);
                    m_matching = false;
                    break;
            }
        }

        #region TCP 连接TCP服务端，发送匹配请求，接收匹配回包
        /// <summary>
        /// Creates a new client and starts its socket; results come back through the two callbacks.
        /// </summary>
        void OpenTCP()
        {
            m_tcpClient = new TCPClientUtils();
            m_tcpClient.InitSocket(OnTCPClientInited, OnTCPClientReceiveData);
        }

        /// <summary>
        /// The result may arrive off the main thread, so Unity work is queued through Loom. On
        /// success CreateRoom runs again and now passes the init check. On failure Go is
        /// re-enabled, an alert is shown and the error is logged.
        /// </summary>
        void OnTCPClientInited(bool successed)
        {
            if (successed)
            {
                m_bTCPInited = true;
                Loom.QueueOnMainThread(() => { CreateRoom(); });
            }
            else
            {
                Loom.QueueOnMainThread(() =>
                {
                    m_btnGO.enabled = true;
                    AlertRequest.Instance.show(AlertRequest.ButtonType.ONE, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "LinkError"), "", "", true);
                    JsonLocalManage.Instance.Change("Battle Server Link Error", "BattleLinkError", PrefsName.MainMediatorBattel);
                });
            }
        }

        /// <summary>
        /// Each packet is a NetPacket envelope whose OpCode selects the parser for OpData. Any
        /// other opcode is dropped.
        /// </summary>
        void OnTCPClientReceiveData(Stream stream)
        {
            NetPacket netPacket = NetPacket.Parser.ParseFrom(stream);
            if (netPacket.OpCode == OpCode.Room)
            {
                HandlerRoomPacket(RoomPacket.Parser.ParseFrom(netPacket.OpData));
            }
            else if (netPacket.OpCode == OpCode.Matched)
            {
                HandlerGameMatched(GameMatchedPacket.Parser.ParseFrom(netPacket.OpData));
            }
        }

        /// <summary>
        /// 发送创建房间请求
        /// </summary>
        void CreateRoom()
        {
            // Order matters: a troop is needed, then the socket, then the Busing guard blocks a
            // second create while one is pending.
            if (m_selectedTroop == null)
            {
                return;
            }
            if (m_bTCPInited == false)
            {
                OpenTCP();
                return;
            }
            if (m_state == ArenaMediatorState.Busing) return;
            m_state = ArenaMediatorState.Busing;
            
            var roomPacket = new RoomPacket();
            roomPacket.Command = RoomCommand.RcCreate;
            roomPacket.RoomId = 0;
            roomPacket.RoomType = RoomType.Arena;

            RoleProxy role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            
            var arenaProxy = (ArenaProxy)Facade.RetrieveProxy(ArenaProxy.NAME);

            PlayerPacket player = new PlayerPacket()
            {
                PlayerId = role_proxy.Data.info.GUID,
                NickName = ByteString.CopyFromUtf8(role_proxy.Data.info.Name),
                Avatar = ByteString.CopyFromUtf8(role_proxy.Data.info.Head.ToString()),
                Frame = role_proxy.Data.info.Frame,
                Race = m_selectedTroop.Troop_id,
                ArenaLadder = arenaProxy.Data.NowSeason.ArenaLadder,
                ArenaStars = arenaProxy.Data.NowSeason.ArenaStars,
                LoseStreak = arenaProxy.Data.LoseStreak
            };
            roomPacket.Players.Add(player);
            // Versions are packed as integers: app "1.25" becomes 125 and res "3.4" becomes 34.
            // Invariant culture makes the dot parse the same on every device locale.
            roomPacket.AppVersion = (int)(float.Parse(VersionConfig.app_version, System.Globalization.CultureInfo.InvariantCulture) * 100);
            roomPacket.ResVersion = (int)(float.Parse(VersionConfig.res_version, System.Globalization.CultureInfo.InvariantCulture) * 10);
            SendData(roomPacket, OpCode.Room);
        }

        public void StartMatch(int roomId)
        {
            HallPacket hallPacket = new HallPacket();
            hallPacket.Command = HallCommand.HcMatchStart;
            hallPacket.RoomId = roomId;
            SendData(hallPacket, OpCode.Hall);
        }

        public void CancelMatch()
        {
            UnityTools.Log("Cancel Match");
            HallPacket hallPacket = new HallPacket();
            hallPacket.Command = HallCommand.HcMatchCancel;
            hallPacket.RoomId = m_nRoomId;
            SendData(hallPacket, OpCode.Hall);
        }

        /// <summary>
        /// Serializes the message into a stream, rewinds it so FromStream reads from the start, and
        /// wraps it with the opcode. It uses m_tcpClient, so OpenTCP must have run first.
        /// </summary>
        public void SendData(IMessage message, OpCode opCode)
        {
            NetPacket netPacket = new NetPacket();
            netPacket.OpCode = opCode;
            MemoryStream ms = new MemoryStream();
            message.WriteTo(ms);
            ms.Seek(0, SeekOrigin.Begin);
            netPacket.OpData = ByteString.FromStream(ms);
            m_tcpClient.SocketSend(netPacket);
        }

        /// <summary>
        /// Replies with RoomId 0 or less are ignored. Create stores the room id that CancelMatch
        /// later uses and starts matching for arena rooms. Open records the wait time and enters
        /// Matching. Closed returns to Idle and re-enables Go on the main thread.
        /// </summary>
        public void HandlerRoomPacket(RoomPacket roomPacket)
        {
            if (roomPacket.RoomId > 0)
            {
                switch (roomPacket.Command)
                {
                    case RoomCommand.RcCreate:
                        m_nRoomId = roomPacket.RoomId;
                        if (roomPacket.RoomType == RoomType.Arena)
                        {
                            StartMatch(roomPacket.RoomId);
                        }

                        break;
                    case RoomCommand.RcOpen:
                        BattleWaitMediator.WaitTime = roomPacket.WaitTime;
                        m_state = ArenaMediatorState.Matching;

                        break;
                    case RoomCommand.RcClosed:
                        m_matching = false;
                        m_state = ArenaMediatorState.Idle;
                        Loom.QueueOnMainThread(() => { m_btnGO.enabled = true; });

                        break;
                }
            }

        }

        public void HandlerGameMatched(GameMatchedPacket gameMatchedPacket)
        {
            // Serializing and parsing again stores a separate copy in
            // UDPManager.g_gameMatchedPacket, which EnterGame reads later.
            byte[] data = gameMatchedPacket.ToByteArray();//注意这个
            Stream ms = new MemoryStream(data, 0, data.Length);

            UDPManager.g_gameMatchedPacket = GameMatchedPacket.Parser.ParseFrom(ms);
            int gameId = gameMatchedPacket.GameId;
            string ip = gameMatchedPacket.Ip;
            int port = gameMatchedPacket.Port;

            RoleProxy role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            // UDP setup starts here; from now on the UDP_INITED and UDP_ENTER_GAME notifications
            // move the state machine.
            UDPManager.Instance.Init(role_proxy.Data.info.GUID,null,null);
        }

        /// <summary>
        /// Reads g_gameMatchedPacket, so HandlerGameMatched must have run first. It is sent over
        /// UDP repeatedly from the Entering state.
        /// </summary>
        public void EnterGame()
        {
            RoleProxy role_proxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            GameEnterPacket gameEnterPacket = new GameEnterPacket()
            {
                GameId = UDPManager.g_gameMatchedPacket.GameId,
                PlayerId = role_proxy.Data.info.GUID
            };
            UDPManager.Instance.SendData(gameEnterPacket, OpCode.Enter);
        }
        #endregion region
    }
}

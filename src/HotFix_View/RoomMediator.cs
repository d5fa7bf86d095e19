/*
 * Drives a multiplayer room screen as a PureMVC mediator. The constructor reads the opening levels
 * from config and uses the static RoomType to pick a seat count. It creates a RoomHelper that
 * reports back through HandlerRoomPacket, loads the seat prefab, and only then asks the helper to
 * create the room. Room packets flow through ShowPlayers, which stores m_roomPacket, fills the
 * PlayerView seats, sets the owner and ready flags, then posts UPDATE_FRIEND so the friend list is
 * fetched again and rebuilt or reconciled in HandleNotification. The update method is called from
 * outside this class; it reacts to the helper's state, redraws seats and buttons, and times the
 * friend-list pull-down. OnRemove sets bRemove flags that the asynchronous sprite and prefab
 * callbacks check before they touch the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PureMVC.Patterns;
using DG.Tweening;
using TMPro;
using Packet;
using System.Linq;
using UnityEngine.EventSystems;
using HotFix_Common;

namespace HotFix_View
{

    //房间界面
    public class RoomMediator : Mediator
    {
        /// <summary>
        /// Passed to the base constructor as this mediator's registered name; the new modifier
        /// hides the inherited Mediator constant.
        /// </summary>
        public new const string NAME = "RoomMediator";
        //刷新好友消息
        public const string UPDATE_FRIEND = "UpdateFriend";
       
        /// <summary>
        /// Static and read in the constructor, so it must hold the wanted room type before a
        /// RoomMediator is built; update and OnInviteButtonClick read it again later.
        /// </summary>
        public static RoomType RoomType;       //竞技场类型

        /// <summary>
        /// Registered with the facade in the constructor and removed in OnRemove; its State drives
        /// the switch in update, and all room requests (create, ready, kick, race change, enter) go
        /// through it.
        /// </summary>
        private HotFix_Common.RoomHelper m_roomHelper = null;
        /// <summary>
        /// Starts true but is overwritten by ShowPlayers on every packet that has players, by
        /// comparing the room's OwnerId with the local role's GUID.
        /// </summary>
        private bool m_bOwner = true;                           //房主流程
        /// <summary>
        /// Copied from the local player's Ready field in ShowPlayers; update uses it to choose
        /// between the Ready and Cancel buttons when not owner.
        /// </summary>
        private bool m_bReady = false;                          //是否准备
        private GameObject _root;
        private List<GameObject> itemList = new List<GameObject>();
        private Button closeBtn;
       // 按钮
        private Button m_btnGO;
        private Button m_btnReady;
        private Button m_btnCancel;
        private GameObject parent;

        /// <summary>
        /// Holds the troop item prefab once GET_TROOP_OK's async load finishes; AddItem
        /// instantiates it, so AddItem only works after that load.
        /// </summary>
        public GameObject item_arena;               //远程加载预设  竞技场
    


        /// <summary>
        /// Kept in step with m_selectedTroop: a troop item's click handler reads this pair to undo
        /// the previous highlight before storing the new one.
        /// </summary>
        private GameObject selectItem = null;                   //选中的竞技场item对象
        private HotFix_Common.TroopInfo m_selectedTroop = null; //选中的竞技场对象

        /// <summary>
        /// Counts update calls between repeated EnterGame requests while the helper stays in the
        /// Entering state.
        /// </summary>
        private int m_nEnteringWaitCount = 0;

        /// <summary>
        /// Friend row objects, each named with its friend's GUID so GetObjectByGuid can find it.
        /// </summary>
        private List<GameObject> FriendList = new List<GameObject>();
        /// <summary>
        /// Copy of the latest friend list reply; UpdateFriend orders rows by its index, and the
        /// next reply is compared against it to find friends to drop.
        /// </summary>
        private List<FriendDetail> f_list = null;
        private ScrollRect FriendScroll;
        private RoomPacket m_roomPacket=null;
        /// <summary>
        /// One view per seat, created in the prefab callback with exactly m_nPlayerAmount entries;
        /// it stays empty until that load finishes.
        /// </summary>
        private List<PlayerView> m_listPlayerView = new List<PlayerView>();
        /// <summary>
        /// Seconds the friend list has been held pulled down past the threshold during the current
        /// drag; reset on BeginDrag and after a refresh.
        /// </summary>
        private float iDrag = 0;
        private bool bStartDrag = false;
        private TextMeshProUGUI lblDragTips;

        private FriendProxy f_proxy;

        GameObject ListBg;

        /// <summary>
        /// Set once in OnRemove; async callbacks test it so that late-arriving sprites or prefabs
        /// do not touch a closed screen.
        /// </summary>
        private bool bRemove = false;
        Image Tab_Focus;

        private Coroutine m_coroutine = null;
        private GameObject friendItem;
        /// <summary>
        /// Friends below this level get the level tip instead of an invite button, and
        /// OnInviteButtonClick refuses to invite them.
        /// </summary>
        int _req_player_level;
        int m_nPlayerAmount = 0;
        public RoomMediator(GameObject root):base(NAME)
        {
            _root = root;

            #region 玩法开启等级

            // The config entry is read as an array whose index 0 serves RoomType_3, index 1 serves
            // 3V3 and index 2 serves 1V1; when it is missing, all three fall back to 0, so every
            // friend meets the level requirement.
            object[] objArr = ConfigDataUtils.Instance().GetVal("multiplayer_open_level") as object[];
            if (objArr == null)
            {
                objArr = new object[] { 0, 0, 0 };
            }

            // Seat counts per type: RoomType_3 gets 4 panels, 3V3 gets 3 and 1V1 gets 2. Any other
            // value logs an error and leaves zero seats, so ShowPlayers finds no view to fill.
            switch (RoomType )
            {
                case RoomType.RoomType_3 :
                    m_nPlayerAmount = 4;
                    _req_player_level = (int)objArr[0];
                    break;
                case RoomType.RoomType_3V3:
                    m_nPlayerAmount = 3;
                    _req_player_level = (int)objArr[1];
                    break;
                case RoomType.RoomType_1V1:
                    m_nPlayerAmount = 2;
                    _req_player_level = (int)objArr[2];
                    break;
                default:
                    UnityTools.LogError("Room Type is Error!");
                    m_nPlayerAmount = 0;
                    _req_player_level = 0;
                    break;
            }
            
            #endregion

            // The helper calls HandlerRoomPacket with each room packet it receives, and
            // registering it with the facade lets it take part in notifications.
            m_roomHelper = new HotFix_Common.RoomHelper(HandlerRoomPacket, RoomType);
            Facade.RegisterMediator(m_roomHelper);
            ListBg = root.transform.Find("listBg").gameObject;
            Tab_Focus = ListBg.transform.Find("Tab_Focus").GetComponent<Image>();
            closeBtn = GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose");
            closeBtn.onClick.AddListener(OnClickCloseButton);
            m_btnGO = GameUtility.GetChildComponent<Button>(root, "friendPnl/btnGo");
            lblDragTips = GameUtility.GetChildComponent<TextMeshProUGUI>(root, "friendPnl/lblDragTips");
            // The GO button asks the helper to start the match; update shows it only to the owner
            // and makes it interactable only when every player is ready.
            m_btnGO.onClick.AddListener(
                delegate ()
                {
                    //准备开始
                    m_roomHelper.StartMatch();
                });
            m_btnReady = GameUtility.GetChildComponent<Button>(root, "friendPnl/btnReady");
            // Hidden at start; update shows Ready or Cancel each call for non-owners, depending on
            // m_bReady.
            m_btnReady.gameObject.SetActive(false);

            m_btnReady.onClick.AddListener(
                delegate ()
                {
                    //开始准备
                    m_roomHelper.Ready();
                });
            m_btnCancel = GameUtility.GetChildComponent<Button>(root, "friendPnl/btnCancel");
            m_btnCancel.gameObject.SetActive(false);
            m_btnCancel.onClick.AddListener(
                delegate ()
                {
                    //取消准备
                    m_roomHelper.ReadyCancel();
                });
            //玩家显示
            Transform pnlPlayers = GameUtility.GetChild(_root, "pnlPlayers");
            // Seats are built only after the prefab loads. CreateRoom is issued inside this
            // callback, so the room request goes out only once there are views for ShowPlayers to
            // fill.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "pnlPlayer", delegate (GameObject playerItem)
            {
                for (var i = 0; i < m_nPlayerAmount; i++)
                {
                    GameObject instanciatedPlayerPanel = UnityEngine.Object.Instantiate(playerItem);
                    PlayerView pv = new PlayerView(instanciatedPlayerPanel);
                    instanciatedPlayerPanel.GetComponent<Transform>().SetParent(pnlPlayers.GetComponent<Transform>(), false); ;
                    pv.OnKickClick += OnBtnKickClick;
                    m_listPlayerView.Add(pv);
                }
                root.AddComponent<CanvasFixedWidth>();
                //创建房间
                m_roomHelper.CreateRoom(RaceType.RaceType_Random);
            });
            // Fetched once and used for list requests; OnInviteButtonClick fetches the proxy again
            // by name when sending an invite.
            f_proxy = Facade.RetrieveProxy("FriendProxy") as FriendProxy;

            FriendScroll = GameUtility.GetChildComponent<ScrollRect>(root, "friendPnl/friendList");
            EventTrigger eventTrigger;
            // Reuses an EventTrigger already on the scroll view instead of adding a second one;
            // the drag entries below are appended to its triggers.
            if (!FriendScroll.GetComponent<EventTrigger>())
            {
                eventTrigger = FriendScroll.gameObject.AddComponent<EventTrigger>();
            }
            else
            {
                eventTrigger = FriendScroll.GetComponent<EventTrigger>();
            }
            // BeginDrag resets the pull timer and EndDrag checks it; update adds elapsed time in
            // between, which together make a pull-to-refresh on the friend list.
            EventTrigger.Entry entryDrag = new EventTrigger.Entry();
            //开始拖拽
            entryDrag.eventID = EventTriggerType.BeginDrag;
            entryDrag.callback = new EventTrigger.TriggerEvent();
            entryDrag.callback.AddListener((eventData) => { OnBeginDrag(eventData as PointerEventData); });
            eventTrigger.triggers.Add(entryDrag);
            EventTrigger.Entry entryDragged = new EventTrigger.Entry();
            //结束拖拽
            entryDragged.eventID = EventTriggerType.EndDrag;
            entryDragged.callback = new EventTrigger.TriggerEvent();
            entryDragged.callback.AddListener((eventData) => { OnEndDrag(eventData as PointerEventData); });
            eventTrigger.triggers.Add(entryDragged);
            // First friend list request; the reply arrives as FRIEND_GET_BY_ROOM_SUCCESS and
            // builds the rows through InitFriendList.
            f_proxy.getListByRoom();
        }
        /// <summary>
        /// Starts a new pull measurement: update only adds time while bStartDrag is true.
        /// </summary>
        void OnBeginDrag(PointerEventData eventData)
        {
            bStartDrag = true;
            iDrag = 0;
        }
        /// <summary>
        /// Refreshes only if update counted at least one second of the content held below the
        /// threshold. The label then shows Tips_3 until the reply starts WaitUpdateTips, which
        /// restores the normal tip 1.5 seconds later.
        /// </summary>
        void OnEndDrag(PointerEventData eventData)
        {
            bStartDrag = false;
            if (iDrag >= 1)
            {
                lblDragTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Tips_1");
                iDrag = 0;
                f_proxy.getListByRoom();
                lblDragTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Tips_3");
            }
        }
        /// <summary>
        /// Leaves the room by loading mainScene as the single scene and then MultiplayerScene
        /// asynchronously; update also calls this when the local player is kicked.
        /// </summary>
        void OnClickCloseButton()
        {
            SimpleLoader.LoadScene("mainScene", LoadSceneMode.Single);
            SimpleLoader.LoadSceneAsync("MultiplayerScene");
        }
        /// <summary>
        /// 剔除玩家
        /// </summary>
        /// <param name="playerId"></param>
        void OnBtnKickClick(int playerId)
        {
            m_roomHelper.Kick(playerId);
        }
        /// <summary>
        /// 监听消息
        /// </summary>
        /// <returns></returns>
        public override IList<string> ListNotificationInterests()
        {
            List<string> notices = new List<string>();
            notices.Add("GET_TROOP_OK");                  //竞技场阵容 获取成功
            notices.Add("FRIEND_GET_BY_ROOM_SUCCESS");    //根据房间好友列表获取
            notices.Add(UPDATE_FRIEND);
            return notices;
        }
        /// <summary>
        /// 处理接收消息
        /// </summary>
        /// <param name="notification"></param>
        public override void HandleNotification(PureMVC.Interfaces.INotification notification)
        {
            switch (notification.Name)
            {
                case "GET_TROOP_OK":
                    // A body that is not a troop list leaves the troop bar untouched.
                    List<HotFix_Common.TroopInfo> troopIdList = notification.Body as List<HotFix_Common.TroopInfo>;
                    if (troopIdList != null)
                    {
                        parent = _root.transform.Find("troopList").gameObject;
                        itemList = new List<GameObject>();
                        SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "3v3_troop_item",delegate(GameObject view)
                        {
                            item_arena = view;
                            // A synthetic Random entry with race 0 is added first and preselected,
                            // with its highlight on, so the first real click has a previous
                            // selection to clear.
                            HotFix_Common.TroopInfo defaultTI = new HotFix_Common.TroopInfo(0, 0, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Random"));
                            GameObject go = AddItem(defaultTI);
                            selectItem = go;
                            m_selectedTroop = defaultTI;
                            go.transform.Find("a_item_bg").GetComponent<Image>().gameObject.SetActive(true);

                            for (int i = 0; i < troopIdList.Count; i++)
                            {
                                AddItem(troopIdList[i]);
                            }
                        });
                    }
                    break;
                // The first reply, when no rows exist, builds the list from scratch. Later replies
                // remove rows whose GUID is gone and let UpdateFriend refresh the others. Example:
                // old GUIDs {5,7,9} and new {7,9,11} give diff {5}, so row 5 is destroyed, rows 7
                // and 9 are refreshed, and 11 is added.
                case "FRIEND_GET_BY_ROOM_SUCCESS":                                //根据房间获取玩家
                    List<FriendDetail> flist = notification.Body as List<FriendDetail>;
                    // Also takes the rebuild path when every row was removed or the earlier list
                    // was empty.
                    if (FriendList.Count == 0)
                    {
                        f_list = new List<FriendDetail>();
                        f_list.AddRange(flist);
                        InitFriendList();
                    }
                    else
                    {
                        List<int> p_flist = GetGuidList(f_list);
                        List<int> o_flist = GetGuidList(flist);
                        List<int> diff = p_flist.Except(o_flist).ToList();
                        foreach (int k in diff)
                        {
                            GameObject f = GetObjectByGuid(k);
                            if (f != null)
                            {
                                FriendList.Remove(f);
                                UnityEngine.GameObject.Destroy(f);
                            }
                        }
                        // Replaced only after the diff, because the diff needs the old list.
                        f_list = new List<FriendDetail>();
                        f_list.AddRange(flist);
                        UpdateFriend();
                    }
                    // Ends any pull in progress so update stops counting, and schedules the tip
                    // reset.
                    bStartDrag = false;
                    m_coroutine = CoroutineManager.DoCoroutine(WaitUpdateTips());
                    break;
                case UPDATE_FRIEND:
                    f_proxy.getListByRoom();
                    break;
            }
        }
        /// <summary>
        /// Collects each friend's player GUID in list order, for the set difference in
        /// HandleNotification.
        /// </summary>
        private List<int> GetGuidList(List<FriendDetail> list)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                FriendDetail f = list[i];
                result.Add(f.player.GUID);
            }
            return result;
        }
        /// <summary>
        /// Waits 1.5 seconds after a friend reply, then puts the plain drag tip back on the label.
        /// </summary>
        IEnumerator WaitUpdateTips()
        {
            yield return new WaitForSeconds(1.5f);
            lblDragTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Tips");
        }
        /// <summary>
        /// 添加一个阵容到背景
        /// </summary>
        /// <param name="t_info">阵容信息</param>
        public GameObject AddItem(HotFix_Common.TroopInfo t_info)
        {
            GameObject go = UnityEngine.Object.Instantiate(item_arena);
            // Sprite names come from the troop's race number, so the Random entry uses the race 0
            // sprites.
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "bt_3v3_troop_" + ((int)t_info.Troop_race), go, delegate (Sprite sprite)
            {
                if (!bRemove)
                {
                    go.transform.Find("image").GetComponent<Image>().sprite = sprite;
                }
            });
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "bt_3v3_troop_select_" + ((int)t_info.Troop_race), go, delegate (Sprite sprite)
            {
                if (!bRemove)
                {
                    go.transform.Find("a_item_bg").GetComponent<Image>().sprite = sprite;
                }
            });
            // Must come after the GET_TROOP_OK handler has found parent (troopList).
            go.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
            itemList.Add(go);
            go.transform.GetComponent<Button>().onClick.AddListener(
                delegate ()
                {
                    if (selectItem != null)
                    {
                        selectItem.transform.Find("a_item_bg").GetComponent<Image>().gameObject.SetActive(false);
                        // The previous race is read before m_selectedTroop is reassigned below;
                        // reading it afterwards would reset the new tab instead of the old one.
                        int race = (int)m_selectedTroop.Troop_race;
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "room_text_race_" + race, ListBg, delegate (Sprite sprite)
                        {
                            if (!bRemove)
                            {
                                ListBg.transform.Find("imgRace" + race).GetComponent<Image>().sprite = sprite;
                            }
                        });
                    }
                    //选中后
                    go.transform.Find("a_item_bg").GetComponent<Image>().gameObject.SetActive(true);
                    //保存选中的Item
                    selectItem = go;
                    //保存选中的对象
                    m_selectedTroop = t_info;
                    // This race number is sent to the server and also picks which imgRace tab gets
                    // the selected sprite.
                    int race_no = (int)m_selectedTroop.Troop_race;
                    //竞技场类型发送给服务器
                    m_roomHelper.ChangeRace(race_no);
                    // The tab is found before the async load, so the callback uses the same
                    // Transform even if the selection changes again in the meantime.
                    Transform img = ListBg.transform.Find("imgRace" + race_no);
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "room_text_race_" + race_no + "_select", ListBg, delegate (Sprite sprite)
                    {
                        if (!bRemove)
                        {
                            img.GetComponent<Image>().sprite = sprite;
                            Tab_Focus.transform.DOLocalMoveX(img.GetComponent<RectTransform>().localPosition.x, 0.3f).SetEase(Ease.OutBounce);
                        }
                    });
                });
            return go;
        }
        /// <summary>
        /// 移除一个阵容
        /// </summary>
        /// <param name="t"></param>
        public void RemoveItem(GameObject t)
        {
            itemList.Remove(t);
            UnityEngine.Object.Destroy(t);
        }
        //场景移除
        public override void OnRemove()
        {
            bRemove = true;
            for(int i = 0; i < m_listPlayerView.Count; i++)
            {
                m_listPlayerView[i].bRemove = true;
            }
            m_roomHelper.Remove();
        }
        /// <summary>
        /// Called from outside this class; does nothing after OnRemove. It reads Time.deltaTime for
        /// the pull timer and counts calls for EnterGame retries.
        /// </summary>
        public void update()
        {
            if (bRemove)
            {
                return;
            }
            switch (m_roomHelper.State)
            {
                // Idle enables the GO button and Busing disables it, while the helper has a
                // request in flight.
                case HotFix_Common.RoomHelper.RoomMediatorState.Idle:
                    m_btnGO.enabled = true;
                    break;
                case HotFix_Common.RoomHelper.RoomMediatorState.Busing:
                    m_btnGO.enabled = false;
                    break;
                // EnterGame goes out on the first call and then every 30 calls while the state
                // stays Entering. Trace: the count is 0, so it sends and sets 30, then decrements
                // to 29; after 29 more calls it reaches 0 and sends again.
                case HotFix_Common.RoomHelper.RoomMediatorState.Entering:
                    //正在开始战斗
                    if (m_nEnteringWaitCount <= 0)
                    {
                        //发送进入战斗的消息
                        m_roomHelper.EnterGame();
                        m_nEnteringWaitCount = 30;
                    }
                    m_nEnteringWaitCount--;
                    break;
                // The state moves to LoadingScene first so the next update does not start the load
                // again.
                case HotFix_Common.RoomHelper.RoomMediatorState.EnterBattle:
                    //进入场景
                    m_roomHelper.State = HotFix_Common.RoomHelper.RoomMediatorState.LoadingScene;
                    SimpleLoader.LoadScene("BattleScene", LoadSceneMode.Single);
                    // A 1V1 room uses Battle2V2LoadScene. Otherwise the choice is made on
                    // GameData.g_GameType, not on RoomType: RoomType_3 uses BattleLoadScene and
                    // everything else uses Battle3V3LoadScene.
                    if (RoomType == RoomType.RoomType_1V1)
                    {
                        SimpleLoader.LoadSceneAsync("Battle2V2LoadScene");
                    }
                    else if (HotFix_Common.GameData.g_GameType == RoomType.RoomType_3)
                    {
                        SimpleLoader.LoadSceneAsync("BattleLoadScene");
                    }
                    else
                    {
                        SimpleLoader.LoadSceneAsync("Battle3V3LoadScene");
                    }
                    break;
                // Being kicked leaves through the same scene change as the close button.
                case HotFix_Common.RoomHelper.RoomMediatorState.Kicked:
                    //被踢了
                    OnClickCloseButton();
                    break;
            }
                

            //玩家列表更新
            for (int i = 0; i < m_listPlayerView.Count; i++)
            {
                PlayerView pv = m_listPlayerView[i];
                pv.BtnRemoveVisible = m_bOwner;
                pv.Update();
            }

            //按钮显示
            if (m_bOwner == false)
            {
                m_btnGO.gameObject.SetActive(false);
                if (m_bReady)
                {
                    m_btnCancel.gameObject.SetActive(true);
                    m_btnReady.gameObject.SetActive(false);
                }
                else
                {
                    m_btnCancel.gameObject.SetActive(false);
                    m_btnReady.gameObject.SetActive(true);
                }
            }
            else
            {
                // Owners see only GO. It is set non-interactable first and then re-enabled by the
                // all-ready check below within the same call.
                m_btnGO.gameObject.SetActive(true);
                m_btnGO.interactable = false;
                m_btnCancel.gameObject.SetActive(false);
                m_btnReady.gameObject.SetActive(false);

                // GO becomes clickable only when no player in the latest packet has Ready == 0,
                // the host included. With no packet yet, or an empty player list, the loop is
                // skipped and GO is enabled.
                bool allReady = true;
                if (m_roomPacket != null && m_roomPacket.Players.Count > 0)
                {
                    for (int i = 0; i < m_roomPacket.Players.Count; i++)
                    {
                        if (m_roomPacket.Players[i].Ready == 0)
                        {
                            allReady = false;
                        }
                    }
                }
                m_btnGO.interactable = allReady;
            }
            // The timer only grows while the content sits more than 50 units below its rest
            // position. Once a full second has been counted, the tip changes to Tips_2, telling
            // the player that releasing will refresh.
            if (bStartDrag)
            {
                if (FriendScroll.content.anchoredPosition.y < -50)
                {
                    iDrag += Time.deltaTime;
                }
                if (iDrag >= 1)
                {
                    lblDragTips.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Tips_2");
                }
            }
        }
        #region 好友相关
        /// <summary>
        /// 初始化好友列表
        /// </summary>
        private void InitFriendList()
        {
            if (f_list == null || bRemove) return;
            for (int i = 0; i < FriendList.Count; i++)
            {
                UnityEngine.Object.Destroy(FriendList[i]);
            }
            FriendList = new List<GameObject>();
            GameObject friend_parent = FriendScroll.transform.Find("Viewport/Content").gameObject;
            // The time is read once before the async load, so every row in this build is judged
            // against the same moment.
            long now_time = ConfigDataUtils.Instance().GetNowTime();
            int OnLine = 0;
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "3v3_friend_item",delegate(GameObject item)
            {
                // Cached for AddFriend. UpdateFriend is only reached once rows exist, which
                // happens only after this callback has set it.
                friendItem = item;
                // The count check stops a second build when rows were already added before this
                // load completed.
                if (!bRemove && FriendList.Count == 0)
                {
                    for (int i = 0; i < f_list.Count; i++)
                    {
                        FriendDetail friend = f_list[i];
                        AddFriend(friend_parent, friend, now_time);
                        if (now_time - friend.player.Heart_stamp < 30)
                        {
                            ++OnLine;
                        }
                    }
                    TextMeshProUGUI pagenum = GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "friendPnl/pnlTitle/lblPage");
                    pagenum.text = "(" + OnLine.ToString() + "/" + f_list.Count.ToString() + ")";
                }
            });
            
          
        }
        /// <summary>
        /// 更新好友列表
        /// </summary>
        private void UpdateFriend()
        {
            if (f_list == null || bRemove) return;
            long nowtime = ConfigDataUtils.Instance().GetNowTime();
            GameObject parent = FriendScroll.transform.Find("Viewport/Content").gameObject;
            int OnLine = 0;
            for (int i = 0; i < f_list.Count; i++)
            {
                FriendDetail friend = f_list[i];
                GameObject own_f = GetObjectByGuid(friend.player.GUID);
                if (own_f != null)
                {//在线状态
                    // Online rows are green and show an invite button only when the friend meets
                    // the level requirement; offline rows are grey-green with no invite.
                    if (nowtime - friend.player.Heart_stamp < 30)
                    {
                        own_f.transform.Find("txtOnline").GetComponent<Text>().color = new Color32(0, 255, 0, 255);
                        if (friend.player.Level >= _req_player_level)
                        {
                            own_f.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Online");
                            own_f.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(true);
                        }
                        else
                        {
                            own_f.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "LevelTips");
                            own_f.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(false);
                        }
                        ++OnLine;
                    }
                    else
                    {
                        own_f.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Offline");
                        own_f.transform.Find("txtOnline").GetComponent<Text>().color = new Color32(92, 116, 92, 255);
                        own_f.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(false);
                    }
                    // A friend already seated in the current room loses the invite button,
                    // whatever their online state.
                    if (m_roomPacket != null && m_roomPacket.Players.Count > 0)
                    {
                        for (int j = 0; j < m_roomPacket.Players.Count; j++)
                        {
                            if (m_roomPacket.Players[j].PlayerId == friend.player.GUID)
                            {
                                GameUtility.GetChild(own_f, "btnInvite").gameObject.SetActive(false);
                            }
                        }
                    }
                    own_f.transform.SetSiblingIndex(i);
                }
                else
                {
                    own_f = AddFriend(parent, friend, nowtime);
                    own_f.transform.SetSiblingIndex(i);
                    if (nowtime - friend.player.Heart_stamp < 30)
                    {
                        ++OnLine;
                    }
                }
            }
            // The header is recounted from f_list on every update, so removed friends drop out of
            // the total.
            TextMeshProUGUI pagenum = GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "friendPnl/pnlTitle/lblPage");
            pagenum.text = "(" + OnLine.ToString() + "/" + f_list.Count.ToString() + ")";
        }
        /// <summary>
        /// 添加好友预设
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="f"></param>
        /// <param name="now_time"></param>
        /// <returns></returns>
        private GameObject AddFriend(GameObject parent, FriendDetail f, long now_time)
        {
            GameObject go = UnityEngine.Object.Instantiate(friendItem);
            go.transform.Find("txtName").GetComponent<Text>().text = f.player.Name;
            PlayerHeadUtils.Set(go, f.player.Head.ToString(), f.player.Frame.ToString(), 0);
            if (now_time - f.player.Heart_stamp < 30)
            {
                go.transform.Find("txtOnline").GetComponent<Text>().color = new Color32(0, 255, 0, 255);
                if (f.player.Level >= _req_player_level)
                {//开放了指定等级
                    go.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Online");
                    go.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(true);
                }
                else
                {
                    go.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "LevelTips");
                    go.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(false);
                }
            }
            else
            {
                go.transform.Find("txtOnline").GetComponent<Text>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Room", "Offline");
                go.transform.Find("txtOnline").GetComponent<Text>().color = new Color32(92, 116, 92, 255);
                go.transform.Find("btnInvite").GetComponent<Button>().gameObject.SetActive(false);
            }
            if (m_roomPacket != null && m_roomPacket.Players.Count > 0)
            {
                for (int j = 0; j < m_roomPacket.Players.Count; j++)
                {
                    if (m_roomPacket.Players[j].PlayerId == f.player.GUID)
                    {
                        GameUtility.GetChild(go, "btnInvite").gameObject.SetActive(false);
                    }
                }
            }
            HotFix_Common.EventTriggerListener.Get(GameUtility.GetChild(go, "btnInvite").gameObject, f).onClick = OnInviteButtonClick;
            go.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
            // GetObjectByGuid parses this name back to an int, so it must stay the plain GUID
            // string.
            go.name = f.player.GUID.ToString();
            FriendList.Add(go);
            return go;
        }
        /// <summary>
        /// GUID 获取物体
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private GameObject GetObjectByGuid(int guid)
        {
            for (int i = 0; i < FriendList.Count; i++)
            {
                GameObject g = FriendList[i];
                if (int.Parse(g.name) == guid) return g;
            }
            return null;
        }
        /// <summary>
        /// 邀请按钮点击
        /// </summary>
        /// <param name="go"></param>
        /// <param name="data"></param>
        private void OnInviteButtonClick(GameObject go, System.Object data)
        {
            if (data != null) 
            {
                FriendDetail f = (FriendDetail)data;
                if (f.player.Level >= _req_player_level)
                {
                    FriendProxy p = Facade.RetrieveProxy("FriendProxy") as FriendProxy;
                    p.Invite(f.player.GUID, m_roomHelper.RoomId, RoomType);
                    go.SetActive(false);
                }
            }
        }

        #endregion
        /// <summary>
        /// Packets with RoomId 0 or below are ignored, as are commands not listed. Create, join,
        /// full update, leave, ready and remove all redraw the seats the same way.
        /// </summary>
        public void HandlerRoomPacket(RoomPacket roomPacket)
        {
            if (roomPacket.RoomId > 0)
            {
                switch (roomPacket.Command)
                {
                    case RoomCommand.Room_Create:
                    case RoomCommand.Room_Join:
                        ShowPlayers(roomPacket);
                        break;
                    case RoomCommand.Room_Update_All:
                        ShowPlayers(roomPacket);
                        break;
                    case RoomCommand.Room_Leave:
                    case RoomCommand.Room_Ready:
                    case RoomCommand.Room_Remove:
                        ShowPlayers(roomPacket);
                        break;
                }
            }
        }
        /// <summary>
        /// 显示存在玩家
        /// </summary>
        /// <param name="roomPacket"></param>
        private void ShowPlayers(RoomPacket roomPacket)
        {
            m_roomPacket = roomPacket;
            if (roomPacket.Players.Count > 0)
            {
                for (int i = 0; i < m_listPlayerView.Count; i++)
                {
                    // After this clear, every seat has PlayerId 0, so GetView below returns the
                    // next free seat for each player in turn.
                    m_listPlayerView[i].SetPlayer(null, roomPacket.OwnerId);
                }
                HotFix_Common.RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as HotFix_Common.RoleProxy;
                //判断本角色是否是房主
                if (roomPacket.OwnerId == roleProxy.Data.info.GUID)
                {
                    m_bOwner = true;
                }
                else
                {
                    m_bOwner = false;
                }
                //显示每个玩家的信息
                for (int i = 0; i < roomPacket.Players.Count; i++)
                {
                    PlayerPacket player = roomPacket.Players[i];
                    PlayerView pv = GetView(player.PlayerId);
                    // With more players than seats, GetView returns null and the extra players are
                    // not shown.
                    if (pv != null)
                    {
                        pv.SetPlayer(player, roomPacket.OwnerId);
                    }
                    //判断是否是自己
                    if (roleProxy.Data.info.GUID == player.PlayerId)
                    {
                        m_bReady = player.Ready == 1 ? true : false;
                    }
                }
                // The friend refresh is queued to run on the main thread, and is skipped if the
                // screen was removed before it runs.
                Loom.QueueOnMainThread(delegate ()
                {
                    if (!bRemove)
                    {
                        SendNotification(UPDATE_FRIEND);
                    }
                });
            }
        }
        /// <summary>
        /// 通过ID获得预设对象
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        PlayerView GetView(int playerId)
        {
            PlayerView emptyView = null;
            for (int i = 0; i < m_listPlayerView.Count; i++)
            {
                PlayerView pv = m_listPlayerView[i];
                if (pv.PlayerId == 0 && emptyView == null)
                {
                    emptyView = pv;
                }
                if (pv.PlayerId == playerId)
                {
                    return pv;
                }
            }
            return emptyView;
        }

        /// <summary>
        /// Holds one seat's data and cached widgets. SetPlayer only stores values; Update, called
        /// from the mediator's update, pushes them to the widgets.
        /// </summary>
        class PlayerView
        {
            #region 字段
            public KickPlayerDelegate OnKickClick;
            /// <summary>
            /// Zero marks an empty seat: setNull shows the placeholder, and GetView treats the seat
            /// as free.
            /// </summary>
            public int PlayerId = 0;
            public GameObject View;
            public string CharName;
            public int OwnerId = 0;
            public RaceType raceType;
            public int Frame;
            public int Avatar;
            public int Ladder;
            public int Ad_idx;
            public int ArenaLevel;
            public bool Ready = false;
            /// <summary>
            /// Written by the mediator before each Update; it shows the kick button only on
            /// non-owner seats.
            /// </summary>
            public bool BtnRemoveVisible = false;
            Text m_txtName;
            Image m_imgHead;
            Image m_imgFrame;
            Image m_imgRace;
            Transform m_imgLadder;
            Image m_imgOwner;
            Image m_imgReady;
            Button m_btnRemove;
            Image m_imgNull;
            Text m_txtTips;
            /// <summary>
            /// Set by the mediator's OnRemove so this seat's pending sprite callbacks skip their
            /// assignment.
            /// </summary>
            public bool bRemove = false;
            #endregion
            /// <summary>
            /// Caches child widgets by path, so the pnlPlayer prefab must contain each of these
            /// children.
            /// </summary>
            public PlayerView(GameObject view)
            {
                View = view;
                m_txtName = GameUtility.GetChildComponent<Text>(view, "txtName");
                m_imgHead = GameUtility.GetChildComponent<Image>(view, "imgHead");
                m_imgFrame = GameUtility.GetChildComponent<Image>(view, "imgHead/Image");
                m_imgRace = GameUtility.GetChildComponent<Image>(view, "imgRace");
                m_imgLadder = view.transform.Find("imgLadder");
                m_imgOwner = GameUtility.GetChildComponent<Image>(view, "imgOwner");
                m_imgReady = GameUtility.GetChildComponent<Image>(view, "imgReady");
                m_btnRemove = GameUtility.GetChildComponent<Button>(view, "btnRemove");
                m_imgNull = GameUtility.GetChildComponent<Image>(view, "imgNull");
                m_txtTips = GameUtility.GetChildComponent<Text>(view, "txtTips");
            }
            /// <summary>
            /// 设置玩家
            /// </summary>
            /// <param name="playerPacket"></param>
            /// <param name="ownerId"></param>
            public void SetPlayer(PlayerPacket playerPacket, int ownerId)
            {
                OwnerId = ownerId;
                if (playerPacket == null)
                {
                    PlayerId = 0;
                    return;
                }
                PlayerId = playerPacket.PlayerId;
                CharName = playerPacket.NickName.ToStringUtf8();
                this.raceType = (RaceType)playerPacket.Race;
                Avatar = int.Parse(playerPacket.Avatar.ToStringUtf8());
                Frame = playerPacket.Frame;
                Ladder = playerPacket.ArenaLadder;
                Ad_idx = playerPacket.Adventure;
                ArenaLevel = playerPacket.ArenaLevel;
                Ready = playerPacket.Ready==1?true:false;
            }

            /// <summary>
            /// Shows either the empty-seat placeholder and tip, or the player widgets, never a mix.
            /// </summary>
            private void setNull(bool value)
            {
                m_imgNull.gameObject.SetActive(value);
                m_txtTips.gameObject.SetActive(value);
                m_txtName.gameObject.SetActive(!value);
                m_imgHead.gameObject.SetActive(!value);
                m_imgRace.gameObject.SetActive(!value);
                m_imgLadder.gameObject.SetActive(!value);
                m_imgOwner.gameObject.SetActive(!value);
                m_imgReady.gameObject.SetActive(!value);
                m_btnRemove.gameObject.SetActive(!value);
            }
            /// <summary>
            /// Runs on every mediator update and starts fresh sprite loads each time. The owner
            /// seat shows the owner badge, no kick button, and the ready sprite regardless of its
            /// Ready flag. Other seats show kick per BtnRemoveVisible and a ready or waiting
            /// sprite.
            /// </summary>
            public void Update()
            {
                setNull(PlayerId == 0);
                
                if (PlayerId != 0)
                {
                    m_txtName.text = this.CharName;
                    PlayerHeadUtils.SetHead(m_imgHead,Avatar.ToString(), Frame.ToString());
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "bt_3v3_race_s_" + (int)raceType, m_imgRace, delegate (Sprite sprite)
                    {
                        if (!bRemove)
                        {
                            m_imgRace.sprite = sprite;
                        }
                    });

                    if (OwnerId == PlayerId)
                    {
                        m_imgOwner.gameObject.SetActive(true);
                        m_btnRemove.gameObject.SetActive(false);
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "room_text_ybz", m_imgReady, delegate (Sprite sprite)
                        {
                            if (!bRemove)
                            {
                                m_imgReady.sprite = sprite;
                            }
                        });
                    }
                    else
                    {
                        m_imgOwner.gameObject.SetActive(false);
                        if (BtnRemoveVisible == true)
                        {
                            m_btnRemove.gameObject.SetActive(true);
                        }
                        else
                        {
                            m_btnRemove.gameObject.SetActive(false);
                        }
                        //绑定踢出房间,这边是一个选项
                        HotFix_Common.EventTriggerListener.Get(m_btnRemove.gameObject, PlayerId).onClick = OnRemoveClick;

                        //准备验证
                        if (Ready == true)
                        {
                            SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "room_text_ybz", m_imgReady, delegate (Sprite sprite)
                            {
                                if (m_imgReady != null && !bRemove)
                                {
                                    m_imgReady.sprite = sprite;
                                }
                            });
                        }
                        else
                        {
                            SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "room_text_zbz", m_imgReady, delegate (Sprite sprite)
                            {
                                if (m_imgReady != null && !bRemove)
                                {
                                    m_imgReady.sprite = sprite;
                                }
                            });
                        }
                    }
                    //玩家信息
                    HotFix_Common.LadderAdUtils.Set(m_imgLadder, Ladder, Ad_idx, ArenaLevel);
                }
                else
                {
                    m_txtName.text = "";
                }
            }
            /// <summary>
            /// 踢出玩家
            /// </summary>
            /// <param name="go"></param>
            /// <param name="data"></param>
            void OnRemoveClick(GameObject go, System.Object data)
            {
                int playerId = (int)data;
                if (OnKickClick != null)
                {
                    OnKickClick(playerId);
                }
            }
            public delegate void KickPlayerDelegate(int playerId);
        }
    }
}

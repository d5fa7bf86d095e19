/*
 * Runs a friends window with three tabs: 1 lists friends, 2 lists incoming requests and 3 searches
 * for players to add. A tab click sets select_type and calls updateShow. updateShow recolors the
 * tab labels, toggles the panels and destroys the other tabs' rows. It then builds friends at once
 * from proxy.info, or asks the proxy and waits for the matching success notification. Each update
 * method loads a row prefab asynchronously and starts a coroutine that adds one row per frame. All
 * three builders share m_coroutine, so starting one stops whichever was running. Nothing is shown
 * until FRIEND_GET_INFO_SUCCESS arrives.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AMF;
using HotFix_Common;
using UnityEngine.SceneManagement;

namespace HotFix_View
{
    public class FriendMediator : Mediator
	{
        /// <summary>
        /// Hides the base NAME with `new`. The constructor passes it to base as the registration
        /// name.
        /// </summary>
        public new const string NAME = "FriendMediator";
        private FriendProxy proxy;
        private GameObject _root;
        /// <summary>
        /// Current tab: 1 friends, 2 requests, 3 add. It starts at 1, but no tab is highlighted
        /// until updateShow first runs.
        /// </summary>
        int select_type = 1;
        private static Color SelectedColor = Color.white;
        /// <summary>
        /// Each channel is a byte divided by 255F, giving about (0.067, 0.875, 0.992).
        /// </summary>
        private static Color UnSelectedColor = new Color(0x11 / 255F, 0xDF / 255F, 0xFD / 255F);
        /// <summary>
        /// The tab whose label is currently highlighted. It is null before the first updateShow,
        /// which is why that call skips the reset.
        /// </summary>
        Button select_type_btn_;
        GameObject FriendPnl, ApplyPnl, AddPnl;
        /// <summary>
        /// These three lists are taken from proxy.info when a refresh starts, and the Show
        /// coroutines iterate them frame by frame.
        /// </summary>
        List<FriendDetail> _friendList;
        List<FriendApplyDetail> _applyList;
        List<PlayerDetail> _addList;
        /// <summary>
        /// The rows built for each tab. Each update method replaces its list with a new instance,
        /// and that instance also serves as the refresh marker its load callback compares against.
        /// </summary>
        List<GameObject> FriendItemList = new List<GameObject>();
        List<GameObject> ApplyItemList = new List<GameObject>();
        List<GameObject> AddItemList = new List<GameObject>();
        /// <summary>
        /// Written on each delete click and read when the confirmation's OK runs. It therefore
        /// holds the GUID of the most recent delete click.
        /// </summary>
        int select_delete_guid;
        /// <summary>
        /// Kept for LoadPrivateChatCallBack, which sends it once the chat scene has loaded.
        /// </summary>
        PlayerDetail select_player;
        /// <summary>
        /// A single handle for whichever row builder is running (friends, requests or add).
        /// </summary>
        private Coroutine m_coroutine;

        public FriendMediator( GameObject root ) : base( NAME )
        {
            _root = root;
            GameUtility.GetChildComponent<Button>(root, "frmWindow/btnClose").onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("FriendScene");
            });
            for (int i = 1; i <= 3; i++)
            {
                // btnSelect is declared inside the loop, so each listener captures its own button
                // and not the last one.
                Button btnSelect = GameUtility.GetChildComponent<Button>(root, "frmWindow/tabs/GameObject/btnType" + i.ToString());
                btnSelect.onClick.AddListener(() =>
                {
                    // The tab index is the last character of the button name, so "btnType2" gives
                    // 2. Only one-digit suffixes parse this way.
                    int idx = int.Parse(btnSelect.name.Substring(btnSelect.name.Length - 1));
                    if (select_type != idx)
                    {
                        select_type = idx;
                        updateShow();
                    }
                });
            }
            proxy = (FriendProxy)Facade.RetrieveProxy("FriendProxy");
            FriendPnl = GameUtility.GetChild(root, "frmWindow/listPanel/friendPnl").gameObject;
            ApplyPnl = root.transform.Find("frmWindow/listPanel/applyPnl").gameObject;
            AddPnl = root.transform.Find("frmWindow/listPanel/addPnl").gameObject;
            GameUtility.GetChildComponent<Button>(AddPnl, "btnSearch").onClick.AddListener(() =>
            {
                // The term is read from the Text child under lblInput. An empty term is passed on
                // as well, just as tab 3 does with "".
                string search = GameUtility.GetChildComponent<Text>(AddPnl, "lblInput/Text").text;
                proxy.search(search);
            });
        }
        /// <summary>
        /// Applies select_type to the view. Tab 1 is built synchronously from cached data. Tabs 2
        /// and 3 only send a request here, and their rows appear when FRIEND_GET_APPLY_SUCCESS or
        /// FRIEND_GET_ADD_SUCCESS triggers updateApply or updateAdd.
        /// </summary>
        void updateShow()
        {
            if (select_type_btn_ != null)
            {
                GameUtility.GetChildComponent<TMPro.TextMeshProUGUI>(select_type_btn_.gameObject, "imgText").color = UnSelectedColor;
            }
            select_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "frmWindow/tabs/GameObject/btnType" + select_type.ToString());
            GameUtility.GetChildComponent<TMPro.TextMeshProUGUI>(select_type_btn_.gameObject, "imgText").color = SelectedColor;
            if (select_type == 1)
            {
                FriendPnl.SetActive(true);
                ApplyPnl.SetActive(false);
                AddPnl.SetActive(false);
                // The destroyed rows stay in AddItemList and ApplyItemList until updateAdd or
                // updateApply replaces those lists.
                for (int i = 0; i < AddItemList.Count; i++)
                {
                    GameObject.Destroy(AddItemList[i]);
                }
                for (int i=0;i< ApplyItemList.Count; i++)
                {
                    GameObject.Destroy(ApplyItemList[i]);
                }
                // No request is sent for tab 1. It reads proxy.info.friend_list, which must
                // already be filled by the time FRIEND_GET_INFO_SUCCESS arrives.
                updateFriend();
            }
            else if (select_type == 2)
            {
                FriendPnl.SetActive(false);
                ApplyPnl.SetActive(true);
                AddPnl.SetActive(false);
                for (int i = 0; i < AddItemList.Count; i++)
                {
                    GameObject.Destroy(AddItemList[i]);
                }
                for (int i = 0; i < FriendItemList.Count; i++)
                {
                    GameObject.Destroy(FriendItemList[i]);
                }
                proxy.getApply();
            }
            else if (select_type == 3)
            {
                FriendPnl.SetActive(false);
                ApplyPnl.SetActive(false);
                for (int i = 0; i < ApplyItemList.Count; i++)
                {
                    GameObject.Destroy(ApplyItemList[i]);
                }
                for (int i = 0; i < FriendItemList.Count; i++)
                {
                    GameObject.Destroy(FriendItemList[i]);
                }
                AddPnl.SetActive(true);
                // An empty search fills the add tab as soon as it opens.
                proxy.search("");
            }
        }

        /// <summary>
        /// Rebuilds the friend rows from proxy.info.friend_list. It toggles the empty-list hint,
        /// destroys the old rows, starts a fresh list, stops the running builder and loads
        /// friend_item. Only the most recent call's load callback starts ShowFriend.
        /// </summary>
        void updateFriend()
        {
            _friendList = proxy.info.friend_list;
            // imgTips is shown only when the list is empty, for example 0 friends gives a visible
            // hint and 3 friends hides it.
            if (_friendList.Count > 0)
            {
                GameUtility.GetChildComponent<Image>(FriendPnl, "imgTips").gameObject.SetActive(false);
            }
            else
            {
                GameUtility.GetChildComponent<Image>(FriendPnl, "imgTips").gameObject.SetActive(true);
            }
            for (int i = 0; i < FriendItemList.Count; i++)
            {
                GameObject.Destroy(FriendItemList[i]);
            }
            FriendItemList = new List<GameObject>();
            // This stop runs before the prefab load completes. The new builder starts only in the
            // load callback, and only for the latest refresh: an earlier load that ends after a
            // later refresh has replaced the list builds nothing.
            List<GameObject> rows = FriendItemList;
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }

            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "friend_item", (GameObject item) =>
            {
                // Reference equality: this holds only while no later updateFriend has assigned a
                // new FriendItemList.
                if (rows == FriendItemList)
                {
                    m_coroutine = CoroutineManager.DoCoroutine(ShowFriend(item));
                }
            });

        }

        /// <summary>
        /// Instantiates one friend row per list entry and yields a frame after each one, so 20
        /// friends fill in over about 20 frames. Each row's GameObject name is set to the player's
        /// GUID so FRIEND_DELETE_SUCCESS can find it again.
        /// </summary>
        IEnumerator ShowFriend(GameObject item)
        {
            var parent = GameUtility.GetChild(FriendPnl, "itemList/Viewport/Content").gameObject;
            for (int i = 0; i < _friendList.Count; i++)
            {
                FriendDetail f = _friendList[i];
                // f and p are declared inside the loop, so each row's listeners capture that row's
                // own entry.
                PlayerDetail p = f.player;
                var newItem = GameObject.Instantiate(item);
                var newItemChild = newItem.transform.Find("ActionPnl").gameObject;
                newItemChild.transform.Find("lblName").GetComponent<Text>().text = p.Name;
                PlayerHeadUtils.Set(newItemChild, p.Head.ToString(), p.Frame.ToString(), 0);
                newItemChild.transform.Find("imgHead").GetComponent<Button>().onClick.AddListener(() =>
                {
                    HotFix_Common.ArenaRecordUtils.Instance.Show(_root.transform, p.GUID);
                });
                // Picks the name color by whether BVip is non-zero.
                newItemChild.transform.Find("lblName").GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(p.BVip != 0);
                GameUtility.GetChildComponent<Button>(newItemChild, "btnDelete").onClick.AddListener(() =>
                {
                    select_delete_guid = p.GUID;
                    // The delete request is sent only from the OK path of the Ok_Cancel alert.
                    // Cancel sends nothing.
                    AlertRequest.Instance.show(AlertRequest.ButtonType.Ok_Cancel, () =>
                    {
                        proxy.delete(select_delete_guid);
                    }, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Friend", "ReleaseTips"), "", "", true);
                });
                HotFix_Common.LadderAdUtils.Set(newItemChild.transform.Find("imgLadder"), p.ArenaLadder, p.Ad_idx, p.Ranking);
                newItemChild.transform.Find("starPnl/lblStar").GetComponent<Text>().text = p.ArenaStars.ToString();
                Button btnChat = GameUtility.GetChildComponent<Button>(newItemChild, "btnChat");
                btnChat.onClick.AddListener(() =>
                {
                    this.select_player = p;
                    // Loads PrivateChatScene additively. Inside the load callback it subscribes
                    // LoadPrivateChatCallBack to sceneLoaded and removes this row's red-dot
                    // TipIcon.
                    SimpleLoader.LoadSceneAsync("PrivateChatScene", (bool ret) =>
                    {
                        UnityEngine.SceneManagement.SceneManager.sceneLoaded += LoadPrivateChatCallBack;
                        //小红点
                        TipIcon point = btnChat.gameObject.GetComponent<TipIcon>();
                        if (point != null)
                        {
                            point.Delete();
                            GameObject.Destroy(point);
                        }
                        // Resetting Chat_idx on the shared FriendDetail means a later rebuild of
                        // this row takes the Chat_idx <= 0 branch and adds no red dot.
                        f.Chat_idx = 0;
                    }, LoadSceneMode.Additive, false);
                });

                // Adds the red-dot TipIcon when Chat_idx is positive and the row has none yet. A
                // zero or negative count removes any TipIcon found.
                if (f.Chat_idx > 0 &&
                    btnChat.gameObject.GetComponent<TipIcon>() == null)
                {
                    btnChat.gameObject.AddComponent<TipIcon>();
                }
                else if (f.Chat_idx <= 0)
                {
                    TipIcon point = btnChat.gameObject.GetComponent<TipIcon>();
                    if (point != null)
                    {
                        GameObject.Destroy(point);
                    }
                }
                // Stores the GUID as the name, for example 1024 becomes "1024", which the delete
                // handler parses back with int.Parse.
                newItem.name = p.GUID.ToString();
                // A row is added to the list only once it is built. If a builder is stopped
                // midway, the list keeps just the rows made so far.
                FriendItemList.Add(newItem);
                newItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Sends the chosen friend to whatever handles OPEN_FRIEND_CHAT, then unsubscribes so later
        /// scene loads do not send it again.
        /// </summary>
        private void LoadPrivateChatCallBack(Scene scene, LoadSceneMode sceneType)
        {
            SendNotification("OPEN_FRIEND_CHAT", select_player);
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= LoadPrivateChatCallBack;
        }

        /// <summary>
        /// Same pattern as updateFriend: show the empty hint, clear the old rows, stop any running
        /// builder, then build from the loaded prefab if no later refresh came meanwhile.
        /// </summary>
        void updateApply()
        {
            _applyList = proxy.info.apply_list;
            if (_applyList.Count > 0)
            {
                GameUtility.GetChildComponent<Image>(ApplyPnl, "imgTips").gameObject.SetActive(false);
            }
            else
            {
                GameUtility.GetChildComponent<Image>(ApplyPnl, "imgTips").gameObject.SetActive(true);
            }
            for (int i = 0; i < ApplyItemList.Count; i++)
            {
                GameObject.Destroy(ApplyItemList[i]);
            }
            ApplyItemList = new List<GameObject>();
            List<GameObject> rows = ApplyItemList;
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
            // Uses the friend_apply_item prefab. The list-identity check in the callback works the
            // same way as in updateFriend.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "friend_apply_item", (GameObject item) =>
            {
                if (rows == ApplyItemList)
                {
                    m_coroutine = CoroutineManager.DoCoroutine(ShowApply(item));
                }
            });
        }

        /// <summary>
        /// Builds one request row per frame. Agree calls solveApply(1, f.Id) and refuse calls
        /// solveApply(0, f.Id). Rows are not renamed by GUID, and FRIEND_SOLVE_APPLY_SUCCESS
        /// rebuilds the whole list instead of removing a single row.
        /// </summary>
        IEnumerator ShowApply(GameObject item)
        {
            var parent = GameUtility.GetChild(ApplyPnl, "itemList/Viewport/Content").gameObject;
            for (int i = 0; i < _applyList.Count; i++)
            {
                FriendApplyDetail f = _applyList[i];
                PlayerDetail p = f.player;
                var newItem = GameObject.Instantiate(item);
                var newItemChild = newItem.transform.Find("ActionPnl").gameObject;
                PlayerHeadUtils.Set(newItemChild, p.Head.ToString(), p.Frame.ToString(), 0);
                newItemChild.transform.Find("lblName").GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(p.BVip != 0);
                newItemChild.transform.Find("imgHead").GetComponent<Button>().onClick.AddListener(() =>
                {
                    HotFix_Common.ArenaRecordUtils.Instance.Show(_root.transform, p.GUID);
                });
                newItemChild.transform.Find("lblName").GetComponent<Text>().text = p.Name;
                HotFix_Common.LadderAdUtils.Set(newItemChild.transform.Find("imgLadder"), p.ArenaLadder, p.Ad_idx, p.Ranking);
                newItemChild.transform.Find("starPnl/lblStar").GetComponent<Text>().text = p.ArenaStars.ToString();
                GameUtility.GetChildComponent<Button>(newItemChild, "btnAgree").onClick.AddListener(() =>
                {
                    proxy.solveApply(1, f.Id);
                });
                GameUtility.GetChildComponent<Button>(newItemChild, "btnReFuse").onClick.AddListener(() =>
                {
                    proxy.solveApply(0, f.Id);
                });
                newItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);

                ApplyItemList.Add(newItem);
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Rebuilds the search-result rows from proxy.info.add_list with the friend_add_item
        /// prefab. Unlike the other two tabs, it has no empty-list hint to toggle.
        /// </summary>
        void updateAdd()
        {
            _addList = proxy.info.add_list;
            for (int i = 0; i < AddItemList.Count; i++)
            {
                GameObject.Destroy(AddItemList[i]);
            }
            AddItemList = new List<GameObject>();
            List<GameObject> rows = AddItemList;
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "friend_add_item", (GameObject item) =>
            {
                if (rows == AddItemList)
                {
                    m_coroutine = CoroutineManager.DoCoroutine(ShowAdd(item));
                }
            });
        }

        /// <summary>
        /// Builds one add row per frame in add_list order, so row i matches entry i.
        /// FRIEND_SEND_APPLY_SUCCESS relies on this order.
        /// </summary>
        IEnumerator ShowAdd(GameObject item)
        {
            var parent = GameUtility.GetChild(AddPnl, "itemList/Viewport/Content").gameObject;
            for (int i = 0; i < _addList.Count; i++)
            {
                PlayerDetail p = _addList[i];
                var newItem = GameObject.Instantiate(item);
                var newItemChild = newItem.transform.Find("ActionPnl").gameObject;
                newItemChild.transform.Find("lblName").GetComponent<Text>().text = p.Name;
                PlayerHeadUtils.Set(newItemChild, p.Head.ToString(), p.Frame.ToString(), 0);
                newItemChild.transform.Find("lblName").GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(p.BVip != 0);
                newItemChild.transform.Find("imgHead").GetComponent<Button>().onClick.AddListener(() =>
                {
                    HotFix_Common.ArenaRecordUtils.Instance.Show(_root.transform, p.GUID);
                });
                GameUtility.GetChildComponent<Button>(newItemChild, "btnApply").onClick.AddListener(() =>
                {
                    proxy.sendApply(p.GUID);
                });
                HotFix_Common.LadderAdUtils.Set(newItemChild.transform.Find("imgLadder"), p.ArenaLadder, p.Ad_idx, p.Ranking);
                newItemChild.transform.Find("starPnl/lblStar").GetComponent<Text>().text = p.ArenaStars.ToString();
                // The apply button is hidden once a request has been sent to this player (b_apply
                // true) and shown otherwise.
                if (p.b_apply)
                {
                    GameUtility.GetChildComponent<Button>(newItemChild, "btnApply").gameObject.SetActive(false);
                }
                else
                {
                    GameUtility.GetChildComponent<Button>(newItemChild, "btnApply").gameObject.SetActive(true);
                }
                newItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                AddItemList.Add(newItem);
                yield return null;
            }
            yield return null;
        }


        /// <summary>
        /// Six notifications: three list loads and three action results.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>();
            list.Add("FRIEND_GET_INFO_SUCCESS");
            list.Add("FRIEND_GET_APPLY_SUCCESS");
            list.Add("FRIEND_GET_ADD_SUCCESS");
            list.Add("FRIEND_SEND_APPLY_SUCCESS");
            list.Add("FRIEND_DELETE_SUCCESS");
            list.Add("FRIEND_SOLVE_APPLY_SUCCESS");
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "FRIEND_GET_INFO_SUCCESS":
                    {
                        // A non-empty TIPS_FRIEND value opens the requests tab and clears the
                        // value, so the next FRIEND_GET_INFO_SUCCESS opens tab 1.
                        if (XMLManage.Instance.getVal("TIPS_FRIEND") != "")
                        {
                            XMLManage.Instance.Change("TIPS_FRIEND", "");
                            select_type = 2;
                            // ChangeLineIdx takes a zero-based index, so tab 2 becomes 1.
                            _root.transform.Find("frmWindow/tabs/GameObject").GetComponent<TabGroupSelectedLine>().ChangeLineIdx(select_type-1);
                            updateShow();
                        }
                        else
                        {
                            select_type = 1;
                            updateShow();
                        }
                       
                    }
                    break;
                case "FRIEND_GET_APPLY_SUCCESS":
                    {
                        // A reply that comes after the player left its tab builds nothing, so it
                        // does not stop the shown tab's builder. Opening the tab again asks again.
                        if (select_type == 2)
                        {
                            updateApply();
                        }
                    }
                    break;
                case "FRIEND_GET_ADD_SUCCESS":
                    {
                        if (select_type == 3)
                        {
                            updateAdd();
                        }
                    }
                    break;
                case "FRIEND_SEND_APPLY_SUCCESS":
                    {
                        // The body must be an AMFObject. d_guid is read through ToString and then
                        // parsed, so a value such as 1024 matches the int GUIDs in add_list.
                        AMFObject o = notification.Body as AMFObject;
                        if (o.ContainsKey("d_guid"))
                        {
                            int d_guid = int.Parse(o["d_guid"].ToString());
                            // add_list is read again from the proxy, and a GUID match gives the
                            // index i used to find the row.
                            _addList = proxy.info.add_list;
                            for (int i = 0; i < _addList.Count; i++)
                            {
                                PlayerDetail p = _addList[i];
                                if (p.GUID == d_guid)
                                {
                                    // Row i is taken to belong to add_list entry i, as ShowAdd
                                    // builds one row per entry in list order. A row not built yet
                                    // reads b_apply when ShowAdd reaches it, and a row destroyed
                                    // by a tab switch has nothing to change.
                                    if (i >= AddItemList.Count || AddItemList[i] == null)
                                    {
                                        return;
                                    }
                                    var newItemChild = AddItemList[i].transform.Find("ActionPnl").gameObject;
                                    // The button's visibility follows p.b_apply, the same rule
                                    // ShowAdd applies when it builds the row.
                                    if (p.b_apply)
                                    {
                                        GameUtility.GetChildComponent<Button>(newItemChild, "btnApply").gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        GameUtility.GetChildComponent<Button>(newItemChild, "btnApply").gameObject.SetActive(true);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                    break;
                case "FRIEND_DELETE_SUCCESS":
                    {
                        // The body is unboxed to int, which throws InvalidCastException if it
                        // holds any other type.
                        int d_guid = (int)notification.Body;
                        for (int i = 0; i < FriendItemList.Count; i++)
                        {
                            GameObject newItem = FriendItemList[i];
                            // Parses the GUID back out of the name ShowFriend gave the row.
                            int item_guid = int.Parse(newItem.name);
                            if (item_guid == d_guid)
                            {
                                // The return comes right after Remove, so the loop never continues
                                // over the shortened list. Only the first row with that GUID is
                                // removed.
                                FriendItemList.Remove(newItem);
                                GameObject.Destroy(newItem);
                                return;
                            }
                        }
                    }
                    break;
                case "FRIEND_SOLVE_APPLY_SUCCESS":
                    {
                        // The request list is refreshed only while the requests tab is shown.
                        // Otherwise the next visit to tab 2 requests it again.
                        if (select_type == 2)
                        {
                            updateApply();
                        }
                    }
                    break;
            }
        }

    }
}

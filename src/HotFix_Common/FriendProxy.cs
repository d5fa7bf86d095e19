/*
 * Keeps the client's friend state in one FriendInfo and exchanges it with the server through
 * RemoteClient. Each public method builds a parameter list holding a single AMFObject and calls a
 * "friend.*" remote method. It names a private callback that parses the AMFObject reply, updates
 * info and sends a notification. The friend, apply and search lists in info are shared between
 * callbacks, so some replies depend on earlier calls having filled a list. Paged and per-room
 * results are not stored in info; they travel only as the notification body.
 */
using AMF;
using Packet;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

namespace HotFix_Common
{
    public class FriendProxy : Proxy
    {
        /// <summary>
        /// The callbacks read and replace the lists on this object. It is created in the
        /// constructor, so a callback can assign a list without first creating info.
        /// </summary>
        public FriendInfo info { get; set; }

        /// <summary>
        /// Each notification name is sent once its callback has finished updating info or building
        /// its result. Listeners then read info or the notification body.
        /// </summary>
        public const string FRIEND_GET_INFO_SUCCESS = "FRIEND_GET_INFO_SUCCESS";
        public const string FRIEND_GET_APPLY_SUCCESS = "FRIEND_GET_APPLY_SUCCESS";
        public const string FRIEND_GET_ADD_SUCCESS = "FRIEND_GET_ADD_SUCCESS";
        public const string FRIEND_SEND_APPLY_SUCCESS = "FRIEND_SEND_APPLY_SUCCESS";
        public const string FRIEND_SOLVE_APPLY_SUCCESS = "FRIEND_SOLVE_APPLY_SUCCESS";
        public const string FRIEND_DELETE_SUCCESS = "FRIEND_DELETE_SUCCESS";
        public const string FRIEND_INVITE_SUCCESS = "FRIEND_INVITE_SUCCESS";
        public const string FRIEND_GET_BY_PAGE_SUCCESS = "FRIEND_GET_BY_PAGE_SUCCESS";
        public const string FRIEND_GET_BY_ROOM_SUCCESS = "FRIEND_GET_BY_ROOM_SUCCESS";

        /// <summary>
        /// This name is passed to the base Proxy, which uses it to register and look up the proxy.
        /// </summary>
        public const string NAME = "FriendProxy";

        public FriendProxy()
            : base(NAME)
        {
            info = new FriendInfo();
        }

        /// <summary>
        /// Requests the full friend list with an empty parameter object. The reply goes to
        /// initFriendCallBack, which also sets the friend tip and reports that the proxy has
        /// initialised.
        /// </summary>
        public void init()
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.getList", paramsList, initFriendCallBack);
        }

        private void initFriendCallBack(object data)
        {
            // friend_list is replaced first, and the tip flag is then read from the same reply
            // object.
            getFriendList(data);

            AMFObject obj = (AMFObject)data;
            // The "apply" count picks the TIPS_FRIEND value. For example, "3" parses to 3, which
            // is greater than 0, so the value is "1". A "0" or a missing key gives an empty
            // string.
            if (obj.ContainsKey("apply"))
            {
                if (int.Parse(obj["apply"].ToString()) > 0)
                    XMLManage.Instance.Change("TIPS_FRIEND", 1.ToString());
                else
                    XMLManage.Instance.Change("TIPS_FRIEND", string.Empty);
            }
            else
            {
                XMLManage.Instance.Change("TIPS_FRIEND", string.Empty);
            }

            // This is sent with a fixed body instead of FRIEND_GET_INFO_SUCCESS, so that listeners
            // waiting for proxies to initialise learn this one is ready.
            SendNotification("PROXY_INIT_SUCCESS", "FriendProxy init");
        }

        /// <summary>
        /// Uses the same remote method as init, but the reply only refreshes friend_list and sends
        /// FRIEND_GET_INFO_SUCCESS; the tip is left untouched.
        /// </summary>
        public void getInfo()
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.getList", paramsList, infoFriendCallBack);
        }

        private void infoFriendCallBack(object data)
        {
            getFriendList(data);
            SendNotification(FRIEND_GET_INFO_SUCCESS);
        }

        /// <summary>
        /// Parses friend.getList replies for both init and getInfo. A new list is assigned before
        /// parsing, so a reply with no "list" leaves friend_list empty rather than keeping the old
        /// entries. Every field goes through ToString and Parse, so each key read here must be
        /// present and numeric or parsing throws.
        /// </summary>
        private void getFriendList(object data)
        {
            AMFObject obj = (AMFObject)data;
            IEnumerable list = obj["list"] as IEnumerable;
            info.friend_list = new List<FriendDetail>();
            if (list != null)
            {
                foreach (AMFObject item in list)
                {
                    // Friend entries carry "heart", parsed as a long. The apply, search and solve
                    // parsers pass 0 in that position.
                    PlayerDetail player = new PlayerDetail(int.Parse(item["d_playerguid"].ToString()), item["char_name"].ToString(),
                        int.Parse(item["level"].ToString()), int.Parse(item["arena_stars"].ToString()), int.Parse(item["arena_ladder"].ToString()),
                        int.Parse(item["frame"].ToString()), int.Parse(item["head"].ToString()), long.Parse(item["heart"].ToString()), int.Parse(item["ranking"].ToString()),
                        int.Parse(item["idx"].ToString()), int.Parse(item["bVip"].ToString()));
                    // chat_idx is optional, and a friend without it gets 0.
                    int chatIdx = 0;
                    if (item.ContainsKey("chat_idx"))
                    {
                        chatIdx = int.Parse(item["chat_idx"].ToString());
                    }
                    FriendDetail detail = new FriendDetail(player, int.Parse(item["gift"].ToString()), int.Parse(item["stamp"].ToString()), chatIdx);
                    info.friend_list.Add(detail);
                }
            }
        }

        /// <summary>
        /// Fetches pending friend applications; getApplyCallBack stores them in apply_list.
        /// </summary>
        public void getApply()
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.getApply", paramsList, getApplyCallBack);
        }

        private void getApplyCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            IEnumerable list = obj["list"] as IEnumerable;
            // apply_list is replaced as a whole. Each entry keeps the server's "id", which
            // solveApply later sends back and solveApplyCallBack matches in order to remove the
            // entry.
            info.apply_list = new List<FriendApplyDetail>();
            if (list != null)
            {
                foreach (AMFObject item in list)
                {
                    PlayerDetail temp_player = new PlayerDetail(int.Parse(item["d_playerguid"].ToString()), item["char_name"].ToString(),
                        int.Parse(item["level"].ToString()), int.Parse(item["arena_stars"].ToString()), int.Parse(item["arena_ladder"].ToString()),
                        int.Parse(item["frame"].ToString()), int.Parse(item["head"].ToString()), 0, int.Parse(item["ranking"].ToString()),
                        int.Parse(item["idx"].ToString()), int.Parse(item["bVip"].ToString()));
                    FriendApplyDetail detail = new FriendApplyDetail(temp_player, int.Parse(item["id"].ToString()), int.Parse(item["stamp"].ToString()));
                    info.apply_list.Add(detail);
                }
            }
            SendNotification(FRIEND_GET_APPLY_SUCCESS);
        }

        /// <summary>
        /// Asks the server to send a friend request to the player whose GUID is d_guid.
        /// </summary>
        public void sendApply(int d_guid)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("d_guid", d_guid);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.sendApply", paramsList, friendApplyCallBack);
        }

        private void friendApplyCallBack(object data)
        {
            AMFObject result = data as AMFObject;

            // Marks the matching search result as applied, so this relies on add_list having been
            // filled by a search before the reply arrives. Only the first player with that GUID is
            // updated. The raw reply is sent as the notification body whether or not it held a
            // d_guid.
            if (result.ContainsKey("d_guid"))
            {
                int applyDguid = int.Parse(result["d_guid"].ToString());
                for (int i = 0; i < info.add_list.Count; i++)
                {
                    PlayerDetail player = info.add_list[i];
                    if (player.GUID == applyDguid)
                    {
                        player.b_apply = true;
                        break;
                    }
                }
            }
            SendNotification(FRIEND_SEND_APPLY_SUCCESS, result);
        }

        /// <summary>
        /// The condition string is sent unchanged and the results are handled by getSearchCallBack.
        /// </summary>
        public void search(string condition)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("condition", condition);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.search", paramsList, getSearchCallBack);
        }

        private void getSearchCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            IEnumerable list = obj["list"] as IEnumerable;
            // add_list is replaced on every search reply, so b_apply flags set by
            // friendApplyCallBack do not carry over to a new search.
            info.add_list = new List<PlayerDetail>();
            if (list != null)
            {
                foreach (AMFObject item in list)
                {
                    // Search results identify the player by "guid", not by the "d_playerguid" key
                    // the other parsers use.
                    PlayerDetail temp_player = new PlayerDetail(int.Parse(item["guid"].ToString()), item["char_name"].ToString(),
                        int.Parse(item["level"].ToString()), int.Parse(item["arena_stars"].ToString()), int.Parse(item["arena_ladder"].ToString()),
                        int.Parse(item["frame"].ToString()), int.Parse(item["head"].ToString()), 0, int.Parse(item["ranking"].ToString()),
                        int.Parse(item["idx"].ToString()), int.Parse(item["bVip"].ToString()));
                    info.add_list.Add(temp_player);
                }
            }
            SendNotification(FRIEND_GET_ADD_SUCCESS);
        }

        /// <summary>
        /// result is the answer to the application and id is the application id taken from
        /// apply_list. The reply is handled by solveApplyCallBack.
        /// </summary>
        public void solveApply(int result, int id)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("result", result);
            param.Add("id", id);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.solveApply", paramsList, solveApplyCallBack);
        }

        private void solveApplyCallBack(object data)
        {
            AMFObject item = (AMFObject)data;
            // The handled application is removed from apply_list by its id, and the search stops
            // at the first match.
            if (item.ContainsKey("id"))
            {
                int id = int.Parse(item["id"].ToString());
                for (int i = 0; i < info.apply_list.Count; i++)
                {
                    if (info.apply_list[i].Id == id)
                    {
                        info.apply_list.RemoveAt(i);
                        break;
                    }
                }
            }

            // When the reply includes a "player", the new friend is appended to friend_list with
            // gift 0. stamp is read from the outer reply rather than from the player object, and
            // no chat index is passed.
            if (item.ContainsKey("player"))
            {
                AMFObject obj = (AMFObject)item["player"];
                PlayerDetail temp_player = new PlayerDetail(int.Parse(obj["d_playerguid"].ToString()), obj["char_name"].ToString(),
                    int.Parse(obj["level"].ToString()), int.Parse(obj["arena_stars"].ToString()), int.Parse(obj["arena_ladder"].ToString()),
                    int.Parse(obj["frame"].ToString()), int.Parse(obj["head"].ToString()), 0, int.Parse(obj["ranking"].ToString()),
                    int.Parse(obj["idx"].ToString()), int.Parse(obj["bVip"].ToString()));
                FriendDetail detail = new FriendDetail(temp_player, 0, int.Parse(item["stamp"].ToString()));
                info.friend_list.Add(detail);
            }

            SendNotification(FRIEND_SOLVE_APPLY_SUCCESS);
        }

        /// <summary>
        /// Asks the server to remove the friend d_guid. The local list changes only when
        /// deleteCallBack receives confirmation.
        /// </summary>
        public void delete(int d_guid)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("d_guid", d_guid);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.delete", paramsList, deleteCallBack);
        }

        private void deleteCallBack(object data)
        {
            AMFObject item = (AMFObject)data;
            // Removal and FRIEND_DELETE_SUCCESS happen only when the reply echoes d_guid;
            // otherwise no notification is sent. The body is the removed GUID as an int.
            if (item.ContainsKey("d_guid"))
            {
                int dguid = int.Parse(item["d_guid"].ToString());
                for (int i = 0; i < info.friend_list.Count; i++)
                {
                    if (info.friend_list[i].player.GUID == dguid)
                    {
                        info.friend_list.RemoveAt(i);
                        break;
                    }
                }

                SendNotification(FRIEND_DELETE_SUCCESS, dguid);
            }
        }

        /// <summary>
        /// Invites friend d_guid into a room; roomType is sent as its integer enum value.
        /// </summary>
        public void Invite(int d_guid, int roomId, RoomType roomType)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("d_guid", d_guid);
            param.Add("roomId", roomId);
            param.Add("roomType", (int)roomType);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.invite", paramsList, InviteCallBack);
        }

        private void InviteCallBack(object data)
        {
            AMFObject item = (AMFObject)data;
            // Sets Invited on the first friend with a matching GUID. FRIEND_INVITE_SUCCESS is sent
            // whether or not the reply contained d_guid.
            if (item.ContainsKey("d_guid"))
            {
                int dguid = int.Parse(item["d_guid"].ToString());
                for (int i = 0; i < info.friend_list.Count; i++)
                {
                    PlayerDetail detail = info.friend_list[i].player;
                    if (detail.GUID == dguid)
                    {
                        detail.Invited = true;
                        break;
                    }
                }
            }

            SendNotification(FRIEND_INVITE_SUCCESS);
        }

        /// <summary>
        /// Requests one page of friends; the reply goes to getFriendByPageCallBack.
        /// </summary>
        public void getFriendByPage(int page)
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            param.Add("page", page);
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.getListByPage", paramsList, getFriendByPageCallBack);
        }

        private void getFriendByPageCallBack(object data)
        {
            AMFObject item = (AMFObject)data;

            // page_max changes only when the reply carries it; otherwise the previous value in
            // info is kept.
            if (item.ContainsKey("page_max"))
                info.page_max = int.Parse(item["page_max"].ToString());

            // This page's friends are not stored in info and go out only as the notification body,
            // so listeners must take them from there. chat_idx is not read here.
            List<FriendDetail> friendListByPage = new List<FriendDetail>();
            IEnumerable list = item["list"] as IEnumerable;
            if (list != null)
            {
                foreach (AMFObject friendItem in list)
                {
                    PlayerDetail player = new PlayerDetail(
                        int.Parse(friendItem["d_playerguid"].ToString()),
                        friendItem["char_name"].ToString(),
                        int.Parse(friendItem["level"].ToString()),
                        int.Parse(friendItem["arena_stars"].ToString()),
                        int.Parse(friendItem["arena_ladder"].ToString()),
                        int.Parse(friendItem["frame"].ToString()),
                        int.Parse(friendItem["head"].ToString()),
                        long.Parse(friendItem["heart"].ToString()),
                        int.Parse(friendItem["ranking"].ToString()),
                        int.Parse(friendItem["idx"].ToString()),
                        int.Parse(friendItem["bVip"].ToString()));
                    FriendDetail detail = new FriendDetail(player, int.Parse(friendItem["gift"].ToString()), int.Parse(friendItem["stamp"].ToString()));
                    friendListByPage.Add(detail);
                }
            }

            SendNotification(FRIEND_GET_BY_PAGE_SUCCESS, friendListByPage);
        }

        /// <summary>
        /// Requests the friend list for the room context, with an empty parameter object.
        /// </summary>
        public void getListByRoom()
        {
            List<object> paramsList = new List<object>();
            AMFObject param = new AMFObject();
            paramsList.Add(param);

            RemoteClient.Instance.doCall("friend.getListByRoom", paramsList, getListByRoomCallBack);
        }

        private void getListByRoomCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // As with paging, the parsed list is sent only in the notification body and info is
            // left unchanged. chat_idx is not read.
            List<FriendDetail> friendListByRoom = new List<FriendDetail>();
            IEnumerable list = obj["list"] as IEnumerable;
            if (list != null)
            {
                foreach (AMFObject item in list)
                {
                    PlayerDetail player = new PlayerDetail(int.Parse(item["d_playerguid"].ToString()), item["char_name"].ToString(),
                        int.Parse(item["level"].ToString()), int.Parse(item["arena_stars"].ToString()), int.Parse(item["arena_ladder"].ToString()),
                        int.Parse(item["frame"].ToString()), int.Parse(item["head"].ToString()), long.Parse(item["heart"].ToString()), int.Parse(item["ranking"].ToString()),
                        int.Parse(item["idx"].ToString()), int.Parse(item["bVip"].ToString()));
                    FriendDetail detail = new FriendDetail(player, int.Parse(item["gift"].ToString()), int.Parse(item["stamp"].ToString()));
                    friendListByRoom.Add(detail);
                }
            }
            SendNotification(FRIEND_GET_BY_ROOM_SUCCESS, friendListByRoom);
        }
    }
}

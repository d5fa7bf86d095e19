/*
 * Keeps the client's copy of guild state and talks to the "guild.*" remote methods. Every request
 * builds a list holding one AMFObject of named arguments and hands it to RemoteClient together
 * with a private callback. Each callback patches the shared fields info, guild_list or apply_list
 * from the response and then sends the matching notification, so listeners should read those
 * fields only after the notification arrives. The callbacks for approvals, kicks, titles, notices,
 * talents, icon and name all write into info, so init or getInfo must have filled it first.
 * dismiss and quit set info back to null.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;

namespace HotFix_Common
{
    public class GuildProxy : Proxy
    {
        /// <summary>
        /// 公会信息
        /// </summary>
        public const string GUILD_GET_INFO_SUCCESS = "GUILD_GET_INFO_SUCCESS";
        /// <summary>
        /// 创建公会返回
        /// </summary>
        public const string GUILD_CREATE_SUCCESS = "GUILD_CREATE_SUCCESS";
        /// <summary>
        /// 公会列表返回
        /// </summary>
        public const string GUILD_GET_LIST_SUCCESS = "GUILD_GET_LIST_SUCCESS";
        /// <summary>
        /// 申请加入公会返回
        /// </summary>
        public const string GUILD_APPLY_SUCCESS = "GUILD_APPLY_SUCCESS";
        /// <summary>
        /// 会长审核公会申请返回
        /// </summary>
        public const string GUILD_APPLY_MANAGE_SUCCESS = "GUILD_APPLY_MANAGE_SUCCESS";
        /// <summary>
        /// 踢人返回
        /// </summary>
        public const string GUILD_KICK_SUCCESS = "GUILD_KICK_SUCCESS";
        /// <summary>
        /// 任命返回
        /// </summary>
        public const string GUILD_TITLE_UP_SUCCESS = "GUILD_TITLE_UP_SUCCESS";
        /// <summary>
        /// 免职返回
        /// </summary>
        public const string GUILD_TITLE_DOWN_SUCCESS = "GUILD_TITLE_DOWN_SUCCESS";
        /// <summary>
        /// 修改公会信息返回
        /// </summary>
        public const string GUILD_MODIFY_SUCCESS = "GUILD_MODIFY_SUCCESS";
        /// <summary>
        /// 解散公会返回
        /// </summary>
        public const string GUILD_DISMISS_SUCCESS = "GUILD_DISMISS_SUCCESS";
        /// <summary>
        /// 请求天赋升级返回
        /// </summary>
        public const string GUILD_TALENT_UP_SUCCESS = "GUILD_TALENT_UP_SUCCESS";
        /// <summary>
        /// 请求修改图标返回
        /// </summary>
        public const string GUILD_CHANGE_ICON_SUCCESS = "GUILD_CHANGE_ICON_SUCCESS";
        /// <summary>
        /// 请求日志返回
        /// </summary>
        public const string GUILD_GET_LOG = "GUILD_GET_LOG";
        /// <summary>
        /// 公会改名返回
        /// </summary>
        public const string GUILD_CHANGE_NAME_SUCCESS = "GUILD_CHANGE_NAME_SUCCESS";

        /// <summary>
        /// 创建公会改变图标
        /// </summary>
        public const string GUILD_CHANGE_ICON_BY_CREATE = "GUILD_CHANGE_ICON_BY_CREATE";

        /// <summary>
        /// 公会申请log
        /// </summary>
        public const string GUILD_APPLY_GET_SUCCESS = "GUILD_APPLY_GET_SUCCESS";

        /// <summary>
        /// Passed to the Proxy base constructor as the registration name; other code retrieves this
        /// proxy from the facade by this exact string.
        /// </summary>
        public const string NAME = "GuildProxy";

        /// <summary>  
        /// 公会信息
        /// </summary>  
        public GuildInfo info;

        /// <summary>  
        /// 公会列表数据（不带副本通过情况的）
        /// </summary>  
        public List<GuildDetail> guild_list { get; set; }

        /// <summary>  
        /// 公会申请列表数据（不带副本通过情况的）
        /// </summary>  
        public List<FriendApplyDetail> apply_list { get; set; }

        /// <summary>  
        /// 公会图标 
        /// </summary>  
        public int select_icon = 1;
        /// <summary>
        /// Talent table parsed from Json/basic_guild_talent.json; it is assigned only inside the
        /// loader callback started in the constructor, so it is null until that callback has run.
        /// </summary>
        public JArray basicSkill;
        /// <summary>
        /// 公会职位
        /// </summary>
        public string[] GUILD_TITLE_DESC = { "会长", "副会长", "精英", "成员" };

        public GuildProxy()
            : base(NAME)
        {
            // JArray.Parse requires the file text to be a top-level JSON array and throws
            // otherwise.
            SimpleLoader.LoadTextAsync("Json/basic_guild_talent.json", (dataJson) => {
                basicSkill = JArray.Parse(dataJson);
            });
        }

        public void init()
        {
            List<object> p = new List<object>();
            // Even with no arguments, the call sends a list holding one empty AMFObject; every
            // guild request keeps this one-object shape.
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("guild.init", p, initGuildCallBack);
        }

        private void initGuildCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;

            // init builds GuildInfo from the nested "info" object through the constructor, while
            // getInfoCallBack passes the entire response to setData, so the two paths expect
            // differently shaped data.
            if (obj["info"] != null)
            {
                info = new GuildInfo(obj["info"] as AMFObject);
            }
            else
            {
                // null is the same state that dismissCallBack and quitCallBack leave behind, and
                // it is what other code must test for.
                info = null;
            }

            // Uses a shared string rather than a GuildProxy constant and sends "Guild init" as the
            // body, so a single PROXY_INIT_SUCCESS listener can tell which proxy finished.
            SendNotification("PROXY_INIT_SUCCESS", "Guild init");
        }

        /// <summary>
        /// 获取公会信息和公会列表
        /// </summary>
        public void getInfo()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("guild.getInfo", p, getInfoCallBack);
        }

        private void getInfoCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;

            // "info" serves only as a presence check here; setData receives the whole response
            // object, not obj["info"].
            if (obj["info"] != null)
            {
                info = new GuildInfo();
                info.setData(obj);
                // Applications are refreshed only while info is present; when the response has no
                // "info", apply_list keeps whatever it held before.
                if (obj["apply"] != null)
                {
                    setApplyList(obj["apply"] as IEnumerable);
                }
                else
                {
                    apply_list = new List<FriendApplyDetail>();
                }
            }
            else
            {
                info = null;
            }

            // The guild list is handled apart from membership: it is rebuilt when present and
            // replaced by an empty list when absent, so guild_list is never null after this
            // callback.
            if (obj["list"] != null)
            {
                setList(obj["list"] as IEnumerable);
            }
            else
            {
                guild_list = new List<GuildDetail>();
            }
            // Sent whether or not the player has a guild; listeners have to check info for null
            // themselves.
            SendNotification(GUILD_GET_INFO_SUCCESS);
        }

        /// <summary>
        /// Replaces guild_list with a fresh list rather than appending, so each call discards
        /// earlier results, and a null input yields an empty list. The foreach casts every element
        /// to AMFObject, so an element of another type throws InvalidCastException partway through
        /// and leaves guild_list partly filled.
        /// </summary>
        private void setList(IEnumerable m_list)
        {
            guild_list = new List<GuildDetail>();
            if (m_list != null)
            {
                foreach (AMFObject obj in m_list)
                {
                    GuildDetail detail = new GuildDetail(obj);
                    guild_list.Add(detail);
                }
            }
        }

        /// <summary>
        /// 获取没有加入公会的公会列表，可以根据名字搜索
        /// </summary>
        public void getList(string str = "")
        {
            // The search text is always sent under the key "guild_name"; the default empty string
            // is sent as well, not omitted.
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("guild_name", str);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.getList", p, getListCallBack);
        }

        private void getListCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;

            // If "list" is missing or is not enumerable, the as-cast yields null and setList
            // leaves guild_list empty rather than null.
            setList(obj["list"] as IEnumerable);

            SendNotification(GUILD_GET_LIST_SUCCESS);
        }

        /// <summary>
        /// 创建公会
        /// <param name="guild_name">公会名字</param>
        /// <param name="icon">公会图标</param>
        /// </summary>
        public void createGuild(string guild_name, int icon = 1)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("guild_name", guild_name);
            // The icon default of 1 matches the initial value of select_icon.
            data.Add("icon", icon);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.create", p, createGuildCallBack);
        }

        private void createGuildCallBack(object data)
        {
            // Leaves info untouched, so info stays as it was until init or getInfo runs again.
            AMFObject obj = (AMFObject)data;
            SendNotification(GUILD_CREATE_SUCCESS);
        }

        /// <summary>
        /// 申请加入公会
        /// </summary>
        public void apply(int id)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("id", id);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.apply", p, applyCallBack);
        }

        private void applyCallBack(object data)
        {
            // Stores nothing from the response; only the notification tells listeners that the
            // call returned.
            AMFObject obj = (AMFObject)data;
            SendNotification(GUILD_APPLY_SUCCESS);
        }


        /// <summary>
        /// 查看公会申请信息
        /// </summary>
        public void getApply()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("guild.getApply", p, getApplyCallBack);
        }

        private void getApplyCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // This response carries the applications under "list", whereas getInfo's response
            // carries them under "apply"; both go through the same parser.
            setApplyList(obj["list"] as IEnumerable);
            SendNotification(GUILD_APPLY_GET_SUCCESS);
        }

        /// <summary>
        /// Rebuilds apply_list from scratch, and a null input gives an empty list. Each entry must
        /// hold playerguid, char_name, level, arena_ladder, frame, head, id and stamp. Every one of
        /// these except char_name goes through int.Parse, so a single non-numeric value throws
        /// FormatException and stops the rebuild with the list partly filled.
        /// </summary>
        private void setApplyList(IEnumerable list)
        {
            apply_list = new List<FriendApplyDetail>();
            if (list != null)
            {
                foreach (AMFObject msg in list)
                {
                    // The literal arguments passed to PlayerDetail here are fixed values and are
                    // not read from the message.
                    FriendApplyDetail friend = new FriendApplyDetail(
                        new PlayerDetail(
                            int.Parse(msg["playerguid"].ToString()),
                            msg["char_name"].ToString(),
                            int.Parse(msg["level"].ToString()),
                            1,
                            int.Parse(msg["arena_ladder"].ToString()),
                            int.Parse(msg["frame"].ToString()),
                            int.Parse(msg["head"].ToString()),
                            0,
                            0,
                            0,
                            0,
                            0,
                            1
                            ),
                        int.Parse(msg["id"].ToString()),
                        int.Parse(msg["stamp"].ToString()));

                    apply_list.Add(friend);
                }
            }
        }

        /// <summary>
        /// 会长处理公会申请
        /// </summary>
        /// <param name="id">申请流水</param>
        /// <param name="type">0拒绝，1同意</param>
        public void apply_manage(int id, int type)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("id", id);
            data.Add("type", type);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.apply_manage", p, getApplyManageCallBack);
        }

        private void getApplyManageCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // The outcome depends on the "type" key in the response, not on the type argument that
            // was sent. Without that key neither apply_list nor the roster changes, but
            // GUILD_APPLY_MANAGE_SUCCESS is still sent.
            if (obj.ContainsKey("type"))
            {
                int type = int.Parse(obj["type"].ToString());
                if (obj.ContainsKey("id"))
                {
                    int _id = int.Parse(obj["id"].ToString());
                    // The application is removed for both approval and refusal, and only the first
                    // entry with a matching Id goes: a response id of 42 removes the first entry
                    // whose Id is 42 and stops. apply_list must be non-null, as getApplyCallBack
                    // or getInfoCallBack (when in a guild) leave it.
                    for (int i = 0; i < apply_list.Count; i++)
                    {
                        if (apply_list[i].Id == _id)
                        {
                            apply_list.RemoveAt(i);
                            break;
                        }
                    }
                }
                // 通过
                if (type == 1)
                {
                    // On approval, the server's "role" object is added to the roster through
                    // info.addMember, so info must already be set.
                    info.addMember(obj["role"] as AMFObject);
                }
            }

            SendNotification(GUILD_APPLY_MANAGE_SUCCESS);
        }

        /// <summary>
        /// 会长副会长，踢人
        /// </summary>
        public void kick(int playerguid)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("playerguid", playerguid);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.kick", p, kickCallBack);
        }

        private void kickCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            if (obj.ContainsKey("d_guid"))
            {
                // The request sends "playerguid", but the callback acts only on "d_guid" from the
                // response. It removes the first member whose player.GUID matches and leaves the
                // roster unchanged when none does.
                int d_guid = int.Parse(obj["d_guid"].ToString());
                for (int i = 0; i < info.member_list.Count; i++)
                {
                    if (info.member_list[i].player.GUID == d_guid)
                    {
                        info.member_list.RemoveAt(i);
                        break;
                    }
                }
            }
            SendNotification(GUILD_KICK_SUCCESS);
        }

        /// <summary>
        /// 会长，副会长免职
        /// </summary>
        public void titleDown(int playerguid)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("playerguid", playerguid);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.titleDown", p, titleDownkCallBack);
        }

        private void titleDownkCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;

            if (obj.ContainsKey("d_guid"))
            {
                // The new title is the server's "d_title" value, not one worked out on the client;
                // "d_title" is read only once a matching member is found.
                int d_guid = int.Parse(obj["d_guid"].ToString());
                for (int i = 0; i < info.member_list.Count; i++)
                {
                    GuildMember member = info.member_list[i];
                    if (member.player.GUID == d_guid)
                    {
                        member.title = int.Parse(obj["d_title"].ToString());
                        break;
                    }
                }
            }
            SendNotification(GUILD_TITLE_DOWN_SUCCESS);
        }

        /// <summary>
        /// 会长副会长，任命职位
        /// </summary>
        public void titleUp(int playerguid)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("playerguid", playerguid);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.titleUp", p, titleUpCallBack);
        }

        private void titleUpCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;

            if (obj.ContainsKey("d_guid"))
            {
                // Updates the appointed member in the same way that titleDownkCallBack does.
                int d_guid = int.Parse(obj["d_guid"].ToString());
                for (int i = 0; i < info.member_list.Count; i++)
                {
                    GuildMember member = info.member_list[i];
                    if (member.player.GUID == d_guid)
                    {
                        member.title = int.Parse(obj["d_title"].ToString());
                        break;
                    }
                }
            }

            // An optional second pair, "guid" and "title", updates another member and also
            // info.title. For example, guid 7 with title 0 sets member 7's title to 0 and
            // info.title to 0.
            if (obj.ContainsKey("guid"))
            {
                int guid = int.Parse(obj["guid"].ToString());
                int title = int.Parse(obj["title"].ToString());
                for (int i = 0; i < info.member_list.Count; i++)
                {
                    GuildMember member = info.member_list[i];
                    if (member.player.GUID == guid)
                    {
                        member.title = title;
                        break;
                    }
                }
                // info.title is assigned even when no member with that guid is found in
                // member_list.
                info.title = title;
            }
            SendNotification(GUILD_TITLE_UP_SUCCESS);
        }
        /// <summary>
        /// 修改公告
        /// <param name="notice1">公会公告</param>
        /// <param name="notice2">公会宣言</param>
        /// </summary>
        public void modify(string notice1, string notice2)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("notice1", notice1);
            data.Add("notice2", notice2);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.modify", p, modifyCallBack);
        }

        private void modifyCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // Stores the texts echoed by the server rather than the notice1 and notice2 arguments.
            // Both keys are read without a ContainsKey check.
            info.my_guild.notice1 = obj["notice1"].ToString();
            info.my_guild.notice2 = obj["notice2"].ToString();

            SendNotification(GUILD_MODIFY_SUCCESS);
        }

        /// <summary>
        /// 会长，解散公会
        /// </summary>
        public void dismiss()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("guild.dismiss", p, dismissCallBack);
        }

        private void dismissCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // Clearing info returns the proxy to the no-guild state; callbacks that write into
            // info then need init or getInfo to run again first.
            info = null;
            SendNotification(GUILD_DISMISS_SUCCESS);
        }

        /// <summary>
        /// 成员，退出工会
        /// </summary>
        public void quit()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("guild.quit", p, quitCallBack);
        }
        private void quitCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // quit reuses GUILD_DISMISS_SUCCESS, so listeners cannot tell leaving from dismissal
            // by the notification name alone.
            info = null;
            SendNotification(GUILD_DISMISS_SUCCESS);
        }
        /// <summary>
        /// 请求天赋升级
        /// </summary>
        public void talent_up(int id, int type = 1)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            // The talent index goes out under the key "idx", not "id"; type defaults to 1.
            data.Add("idx", id);
            data.Add("type", type);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.talent_up", p, talentUpCallBack);
        }

        private void talentUpCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // talent and talent_exp are kept as the strings received, while talent_times is parsed
            // to an int.
            info.my_guild.talent = obj["talent"].ToString();
            info.my_guild.talent_exp = obj["talent_exp"].ToString();
            info.talent_times = int.Parse(obj["talent_times"].ToString());
            SendNotification(GUILD_TALENT_UP_SUCCESS);
        }

        /// <summary>
        /// 请求修改图标
        /// </summary>
        public void changeIcon(int icon)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("icon", icon);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.changeIcon", p, changeIconCallBack);
        }

        private void changeIconCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // The icon changes only when the response carries "icon", yet the notification is sent
            // in either case.
            if (obj.ContainsKey("icon"))
            {
                info.my_guild.icon = int.Parse(obj["icon"].ToString());
            }
            SendNotification(GUILD_CHANGE_ICON_SUCCESS);
        }

        /// <summary>
        /// 公会改名
        /// </summary>
        public void changeName(string name)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("name", name);
            p.Add(data);
            RemoteClient.Instance.doCall("guild.changeName", p, changeNameCallBack);
        }

        private void changeNameCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            // As with the icon, the name is updated only when "guild_name" is present, and the
            // notification goes out regardless.
            if (obj.ContainsKey("guild_name"))
            {
                info.my_guild.guild_name = obj["guild_name"].ToString();
            }
            SendNotification(GUILD_CHANGE_NAME_SUCCESS);
        }
    }
}

/*
 * Owns the player's CharacterInfo and the server calls that change it: login and role creation,
 * head and frame changes and purchases, navigation progress, renames, and local gold, stone and
 * money updates. The constructor loads the experience table asynchronously and creates Data only
 * when that load finishes, so each member that touches Data or Basic_Exp_list needs that load done
 * first. Request methods send an AMF object through RemoteClient and name a callback that writes
 * the reply into Data and broadcasts the matching notification. The currency methods change Data
 * directly and notify through Facade without any server call.
 */
using System;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class RoleProxy : Proxy
    {
        public new const string NAME = "RoleProxy";

        public const string LevelUp = "LevelUp";
        public const string LevelChange = "LevelChange";
        public const string GOLD_CHANGE = "GOLD_CHANGE";
        public const string MONEY_CHANGE = "MONEY_CHANGE";
        public const string STONE_CHANGE = "STONE_CHANGE";
        public const string HEAD_CHANGE = "HEAD_CHANGE";
        public const string FRAME_CHANGE = "FRAME_CHANGE";
        public const string CREATE_SUCCESS = "CREATE_SUCCESS";
        public const string LOGIN_SUCCESS = "LOGIN_SUCCESS";
        public const string BUY_HEAD_CHANGE = "BUY_HEAD_CHANGE";
        public const string ROLE_LEVEL_EXP_CHANGE = "ROLE_LEVEL_EXP_CHANGE";
        public const string CHANGE_NAME_SUCCESS = "CHANGE_NAME_SUCCESS";

        /// <summary>
        /// Holds the rows of the experience table loaded from Json/basic_exp.json. GetReqExp reads
        /// each row by its exp field.
        /// </summary>
        public JArray Basic_Exp_list;

        public RoleProxy() : base("RoleProxy")
        {
            SimpleLoader.LoadTextAsync("Json/basic_exp.json", (dataJson1) =>
            {
                Basic_Exp_list = JArray.Parse(dataJson1);//角色属性
                // Data is assigned inside the load callback, so it stays null until the file has
                // loaded.
                Data = new CharacterInfo();
            });
        }

        //----------------------------方法---------------------------
        public void ChangeLevel(int change)
        {
            // Sets the level directly with no server call and sends LevelChange with Data as the
            // body.
            Data.info.Level = change;
            SendNotification(LevelChange, Data);
        }

        /// <summary>
        /// 只适用基础主角经验
        /// </summary>
        /// <returns></returns>
        public int GetReqExp()
        {
            // Row curLv-1 holds the requirement for level curLv, and -1 is returned when curLv is
            // not below the row count. For example, with 50 rows, level 1 reads row 0, level 49
            // reads row 48, and level 50 returns -1.
            int curLv = Data.info.Level;
            int ret = -1;
            if (curLv < Basic_Exp_list.Count)
            {
                ret = int.Parse((Basic_Exp_list[curLv-1] as JObject)["exp"].ToString());
            }
            return ret;
        }

        #region 更换头像
        public void changeHead(int head_id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", head_id);
            param.Add(info);
            RemoteClient.Instance.doCall("role.updateHead", param, this.updateHeadCallback);
        }

        private void updateHeadCallback(object data)
        {
            AMFObject head_result = (AMFObject)data;
            if (head_result.ContainsKey("head"))
            {
                // Head changes only when the reply has head, but HEAD_CHANGE is sent regardless.
                Data.info.Head = int.Parse(head_result["head"].ToString());
            }
            SendNotification(HEAD_CHANGE);
        }
        #endregion

        #region 更换头像框
        public void changeFrame(int frame_id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", frame_id);
            param.Add(info);
            RemoteClient.Instance.doCall("role.updateFrame", param, this.updateFrameCallback);
        }

        private void updateFrameCallback(object data)
        {
            AMFObject frame_result = (AMFObject)data;
            if (frame_result.ContainsKey("frame"))
            {
                // Follows the same pattern as the head callback: Frame changes only if frame is
                // returned, and FRAME_CHANGE is sent either way.
                Data.info.Frame = int.Parse(frame_result["frame"].ToString());
            }
            SendNotification(FRAME_CHANGE);
        }
        #endregion

        #region 导航
        public void updateNav(int index, bool skip=false)
        {
            // Sets bit index-1 locally before the server replies, so checkNav sees it at once. For
            // example, index 3 ORs in 1 << 2, which is 4, because the shift binds tighter than |.
            Data.Nav = Data.Nav | 1 << (index-1);
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("idx", index);
            info.Add("skip", skip);
            param.Add(info);
            RemoteClient.Instance.doCall("role.updateNav", param, this.updateNavCallback);
        }

        public void closeNav()
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            param.Add(info);
            RemoteClient.Instance.doCall("role.closeNav", param, this.updateNavCallback);
        }

        public bool checkNav(int index)
        {
            // Reads bit index-1, matching updateNav, so index 1 tests the lowest bit.
            return ((Data.Nav >> (index - 1)) & 1) == 1;
        }

        /// <summary>
        /// Shared by updateNav and closeNav. When the reply has nav, the server value replaces the
        /// locally set bits, and no notification is sent.
        /// </summary>
        private void updateNavCallback(object data)
        {
            AMFObject nav_result = (AMFObject)data;
            if (nav_result.ContainsKey("nav"))
            {
                Data.Nav = int.Parse(nav_result["nav"].ToString());
            }
        }
        #endregion

        #region buy头像
        public void buyHead(int head_id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id",head_id);
            param.Add(info);
            RemoteClient.Instance.doCall("role.buyHead", param, this.buyHeadCallback);
        }
        private void buyHeadCallback(object data)
        {
            AMFObject head_result = (AMFObject)data;
            if (head_result.ContainsKey("id"))
            {
                // The head is added and BUY_HEAD_CHANGE sent only when the reply carries id;
                // otherwise nothing happens.
                Data.AddHead(int.Parse(head_result["id"].ToString()));
                SendNotification(BUY_HEAD_CHANGE,int.Parse(head_result["id"].ToString()));
            }
        }
        #endregion

        #region login
        public void login(int uid)
        {
            AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
            List<object> param = new List<object>();
            AMFObject role_info = new AMFObject();
            param.Add(role_info);
            RemoteClient.Instance.doCall("role.login", param, this.loginCallback);
        }

        private void loginCallback(object data)
        {
            AMFObject role_info = (AMFObject)data;
            // Only a reply with guid fills Data and sets RemoteClient's guid. LOGIN_SUCCESS is
            // sent in both cases with the reply attached.
            if (role_info.ContainsKey("guid"))
            {
                Data.SetInfo(role_info);
                RemoteClient.Instance.setGuid(Data.info.GUID);
            }
            SendNotification(LOGIN_SUCCESS,role_info);
        }
        #endregion

        #region createRole
        public void createRole(string name)
        {
            AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");

            List<object> param = new List<object>();

            AMFObject role_info = new AMFObject();
            // The new role is tied to AccountProxy's sig_uid, so that proxy must be registered
            // first.
            role_info.Add("uid", accountProxy.sig_uid);
            role_info.Add("name", name);

            param.Add(role_info);

            RemoteClient.Instance.doCall("role.createRole", param, this.createRoleCallback);
        }

        private void createRoleCallback(object data)
        {
            AMFObject role_info = (AMFObject)data;
            // Unlike loginCallback, this makes no guid check and applies the reply directly.
            // setGuid must follow SetInfo because it reads GUID from Data.
            Data.SetInfo(role_info);
            RemoteClient.Instance.setGuid(Data.info.GUID);
            Facade.SendNotification(CREATE_SUCCESS);
        }
        #endregion
        //----------------------------数据相关---------------------------

        //	角色基础
        public CharacterInfo Data { get; set; }

        /// <summary>
        /// 免费改名
        /// </summary>
        /// <param name="name"></param>
        public void UpdateName(string name)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("str", name);
            param.Add(info);
            RemoteClient.Instance.doCall("role.updateName", param, this.changeNameCallback);
        }

        /// <summary>
        /// 改名卡改名
        /// </summary>
        /// <param name="name"></param>
        public void ChangeName(string name)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("str", name);
            param.Add(info);
            RemoteClient.Instance.doCall("role.changeName", param, this.changeNameCallback);
        }

        /// <summary>
        /// Shared by UpdateName and ChangeName. Only a reply with char_name changes Data and sends
        /// CHANGE_NAME_SUCCESS through Facade, and it sets FlaseName to 0 and Free_change_name to 1
        /// whichever request was made.
        /// </summary>
        private void changeNameCallback(object data)
        {
            AMFObject role_info = (AMFObject)data;
            if (role_info.ContainsKey("char_name"))
            {
                Data.FlaseName = 0;
                Data.info.Name = role_info["char_name"].ToString();
                Data.Free_change_name = 1;
                Facade.SendNotification(CHANGE_NAME_SUCCESS);
            }
        }

        #region 金币
        public void SetGold(int gold)
        {
            // SetGold replaces the total, while changeGold adds a signed delta: with Gold at 100,
            // changeGold(-30) leaves 70.
            Data.Gold = gold;
            Facade.SendNotification(GOLD_CHANGE);
        }

        public void changeGold(int gold)
        {
            Data.Gold += gold;
            Facade.SendNotification(GOLD_CHANGE);
        }
        #endregion

        #region 宝石
        public void changeStone(int stone)
        {
            // Adds a signed delta, as changeGold does, then sends STONE_CHANGE through Facade.
            Data.Stone += stone;
            Facade.SendNotification(STONE_CHANGE);
        }
        #endregion
        #region 现金
        public void changeMoney(int money)
        {
            // Changes Data.Money, which is separate from the payInfo.Money that RechargeProxy
            // updates.
            Data.Money += money;
            Facade.SendNotification(MONEY_CHANGE);
        }
        #endregion

        public void clear()
        {
            // Delegates the reset to CharacterInfo.Clear, so Basic_Exp_list and the Data object
            // itself stay in place.
            Data.Clear();
        }
    }
}

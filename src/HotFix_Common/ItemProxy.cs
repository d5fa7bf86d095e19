/*
 * Loads the item list once per session. If ItemManager has not finished its own Init, it is
 * initialised first, and its completion callback sends items.getList. The reply's list is wrapped
 * in an ItemInfo, and then PROXY_INIT_SUCCESS is broadcast.
 */
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace HotFix_Common
{
    public class ItemProxy : Proxy
    {
        public const string QUEST_GET_INFO_SUCCESS = "QUEST_GET_INFO_SUCCESS";
        public new const string NAME = "ItemProxy";
        public ItemProxy() : base(NAME)
        {
        }

        public ItemInfo info { get; set; }

        public void init()
        {
            // When ItemManager is already inited, nothing is requested and this method sends no
            // PROXY_INIT_SUCCESS.
            if (ItemManager.Instance.Inited == false)
                ItemManager.Instance.Init((ret) =>
                {
                    List<object> param = new List<object>();
                    AMFObject info = new AMFObject();
                    param.Add(info);
                    RemoteClient.Instance.doCall("items.getList", param, this.initItemsCallBack);
                });
        }
        private void initItemsCallBack(object amfData)
        {
            AMFObject list = (AMFObject)((AMFObject)amfData)["list"];
            this.info = new ItemInfo(list);
            SendNotification("PROXY_INIT_SUCCESS", "ItemProxy_ init");
        }
    }

}

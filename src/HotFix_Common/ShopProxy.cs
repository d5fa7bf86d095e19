using System.Collections;
using System.Collections.Generic;
using AMF;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;

namespace HotFix_Common
{
    /// <summary>
    /// The player's shop: which boxes are on sale in each catalog and how many were bought, the
    /// purchases, and the daily top-up reward. A box is described by its entry in
    /// Json/basic_shop.json and its contents by Json/basic_shop_box_items.json, both by box - 1.
    /// The currencies and items a purchase gives or takes are applied by the remote service.
    /// </summary>
    public class ShopProxy : Proxy
    {
        public new const string NAME = "ShopProxy";
        public const string SHOP_GET_INFO_SUCCESS = "SHOP_GET_INFO_SUCCESS";
        /// <summary>Sent with the catalog of the box bought.</summary>
        public const string SHOP_BUY_SUCCESS = "SHOP_BUY_SUCCESS";
        public const string DAILY_CHARGE_SUCCESS = "DAILY_CHARGE_SUCCESS";

        public ShopInfo info { get; set; }

        JArray basic_list;
        JArray box_item_list;

        public ShopProxy() : base(NAME)
        {
            info = new ShopInfo();
        }

        public void getInfo()
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            param.Add(info);
            RemoteClient.Instance.doCall("shop.getInfo", param, this.GetInfoCallBack);
        }

        void GetInfoCallBack(object data)
        {
            // The tables are read once; the reply is parsed when both are in.
            LoadTables(() =>
            {
                ShopInfo shopInfo = new ShopInfo();
                IEnumerable list = (data as Hashtable)["list"] as IEnumerable;
                if (list != null)
                {
                    foreach (object entry in list)
                    {
                        Hashtable item = (Hashtable)entry;
                        shopInfo.add(new ShopDetail(int.Parse(item["catalog"].ToString()), int.Parse(item["tag"].ToString()),
                            int.Parse(item["box"].ToString()), int.Parse(item["buy"].ToString()), basic_list, box_item_list));
                    }
                }
                this.info = shopInfo;
                SendNotification(SHOP_GET_INFO_SUCCESS);
            });
        }

        void LoadTables(System.Action done)
        {
            if (basic_list != null && box_item_list != null)
            {
                done();
                return;
            }
            SimpleLoader.LoadTextAsync("Json/basic_shop.json", (shopJson) =>
            {
                basic_list = JArray.Parse(shopJson);
                SimpleLoader.LoadTextAsync("Json/basic_shop_box_items.json", (itemsJson) =>
                {
                    box_item_list = JArray.Parse(itemsJson);
                    done();
                });
            });
        }

        /// <summary>Buys amount of the box on sale under catalog and tag.</summary>
        public void buy(int catalog, int tag, int amount)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("catalog", catalog);
            info.Add("tag", tag);
            info.Add("amount", amount);
            param.Add(info);
            RemoteClient.Instance.doCall("shop.buy", param, this.BuyCallBack);
        }

        /// <summary>
        /// The reply names the entry bought (catalog, tag) and its new bought count; a month card
        /// also carries the card's new end stamp.
        /// </summary>
        void BuyCallBack(object data)
        {
            AMFObject result = data as AMFObject;
            int catalog = int.Parse(result["catalog"].ToString());
            int tag = int.Parse(result["tag"].ToString());
            List<ShopDetail> list = info.getListByCatalog(catalog);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Tag == tag && result.ContainsKey("buy"))
                {
                    list[i].Buy = int.Parse(result["buy"].ToString());
                }
            }
            if (result.ContainsKey("month_end"))
            {
                RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
                roleProxy.Data.payInfo.Month_end = long.Parse(result["month_end"].ToString());
            }
            SendNotification(SHOP_BUY_SUCCESS, catalog);
        }

        /// <summary>Claims the daily top-up reward tier sort (its "sort" in basic_reward.json).</summary>
        public void getDailyChargeReward(int sort)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("sort", sort);
            param.Add(info);
            RemoteClient.Instance.doCall("shop.getDailyChargeReward", param, this.DailyChargeCallBack);
        }

        /// <summary>The reply's "daily_charge" is the new claimed-tier string kept by the quests.</summary>
        void DailyChargeCallBack(object data)
        {
            AMFObject result = data as AMFObject;
            if (result.ContainsKey("daily_charge"))
            {
                QuestProxy questProxy = Facade.RetrieveProxy(QuestProxy.NAME) as QuestProxy;
                questProxy.info.Daily_charge = result["daily_charge"].ToString();
            }
            SendNotification(DAILY_CHARGE_SUCCESS);
        }
    }
}

/*
 * Client side of the inn lottery. getLotteryInfo and RefreshLottery fetch the prize list, and both
 * of their callbacks rebuild the shared LotteryList in the same way; lottery performs the draws.
 * The draw callback reaches other proxies through the facade to update the role's draw count and
 * the quest progress, then forwards the raw response.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;

namespace HotFix_Common
{
    public class InnProxy : Proxy
    {
        /// <summary>
        /// 扭蛋返回
        /// </summary>
        public const string INN_TWISTED_SUCCESS = "INN_TWISTED_SUCCESS";
        /// <summary>
        /// 请求抽奖列表返回
        /// </summary>
        public const string INN_LOTTERY_INFO_SUCCESS = "INN_LOTTERY_INFO_SUCCESS";
        /// <summary>
        /// 抽奖返回
        /// </summary>
        public const string INN_LOTTERY_SUCCESS = "INN_LOTTERY_SUCCESS";

        /// <summary>
        /// 请求刷新列表返回
        /// </summary>
        public const string INN_LOTTERY_REFRESH_SUCCESS = "INN_LOTTERY_REFRESH_SUCCESS";

        public const string NAME = "InnProxy";

        /// <summary>
        /// Replaced, not appended to, by both list callbacks; it is null until the first of them
        /// returns.
        /// </summary>
        public List<LotteryDetail> LotteryList;

        public InnProxy()
            : base(NAME)
        {
        }

        #region
        /// <summary>   
        /// 请求抽奖列表
        /// </summary>
        public void getLotteryInfo()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("inn.getLotteryInfo", p, InnGetLotteryComplete);
        }

        private void InnGetLotteryComplete(object data)
        {
            AMFObject obj = (AMFObject)data;
            LotteryList = new List<LotteryDetail>();
            // If "list" is missing or is not enumerable, the loop is skipped and LotteryList stays
            // empty but non-null.
            IEnumerable list = obj["list"] as IEnumerable;
            if (list != null)
            {
                // Each element is cast to Hashtable and then to AMFObject, and it needs an integer
                // "tag" and an "info" object. An element that fails either cast or parse throws
                // inside the loop and leaves LotteryList partly filled.
                foreach (Hashtable table in list)
                {
                    AMFObject col = (AMFObject)table;
                    int tag = int.Parse(col["tag"].ToString());
                    AMFObject info = (AMFObject)col["info"];
                    LotteryDetail lottery = new LotteryDetail(tag,info);
                    LotteryList.Add(lottery);
                }

            }
            SendNotification(INN_LOTTERY_INFO_SUCCESS);
        }

        /// <summary>   
        /// 刷新抽奖列表
        /// </summary>
        public void RefreshLottery()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            p.Add(data);
            RemoteClient.Instance.doCall("inn.refresh_lottery", p, RefreshLotteryComplete);
        }

        private void RefreshLotteryComplete(object data)
        {
            AMFObject obj = (AMFObject)data;
            LotteryList = new List<LotteryDetail>();
            // Parses the same way as InnGetLotteryComplete and differs only in the notification,
            // so a change to the element format has to be made in both places.
            IEnumerable list = obj["list"] as IEnumerable;
            if (list != null)
            {
                foreach (Hashtable table in list)
                {
                    AMFObject col = (AMFObject)table;
                    int tag = int.Parse(col["tag"].ToString());
                    AMFObject info = (AMFObject)col["info"];
                    LotteryDetail lottery = new LotteryDetail(tag, info);
                    LotteryList.Add(lottery);
                }

            }
            SendNotification(INN_LOTTERY_REFRESH_SUCCESS);
        }

        /// <summary>   
        /// 抽奖
        /// </summary>
        public void lottery(int times)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("times", times);
            p.Add(data);
            RemoteClient.Instance.doCall("inn.lottery", p, InnLotteryComplete, "", false, false);
        }

        private void InnLotteryComplete(object data)
        {
            AMFObject obj = (AMFObject)data;

            // The draw count is stored as the string received, without parsing.
            if (obj.ContainsKey("luck_draw_times"))
            {
                ((RoleProxy)Facade.RetrieveProxy("RoleProxy")).Data.Luck_draw_times = obj["luck_draw_times"].ToString();
            }
            if (obj.ContainsKey("times"))
            {
                int times = int.Parse(obj["times"].ToString());
                // QuestProxy is registered on demand when it is absent, so the quest counters are
                // updated even if nothing else has created it yet.
                QuestProxy quest = ((QuestProxy)Facade.RetrieveProxy("QuestProxy"));
                if (quest == null)
                {
                    Facade.RegisterProxy(new QuestProxy());
                    quest = ((QuestProxy)Facade.RetrieveProxy("QuestProxy"));
                }
                // The same times value is passed to both the daily and the novice quest updates,
                // with the keys "3" and "4" respectively.
                quest.updateDaily("3", times);
                quest.updateNovice("4", times);
            }

            // Unlike the list callbacks, this one sends the full response as the body, so
            // listeners read the draw results from it.
            SendNotification(INN_LOTTERY_SUCCESS, obj);
        }
        #endregion
    }
}

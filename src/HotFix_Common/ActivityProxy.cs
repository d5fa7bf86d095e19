/*
 * Wraps the activity-reward calls to the remote server in a PureMVC proxy. init asks for the
 * activity state and keeps it in Info. Each other public method sends one request and hands the
 * reply, unchanged, to listeners through a notification named after that action. Every request
 * carries a single AMFObject of arguments, which is empty unless the method adds keys. Replies
 * arrive through callbacks given to RemoteClient.Instance.doCall, so results are seen only through
 * notifications, never as return values.
 */
using System.Collections.Generic;
using AMF;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace HotFix_Common
{
    class ActivityProxy : Proxy
    {
        /// <summary>
        /// Registration name given to the base Proxy. It differs from the class name, so facade
        /// lookups must use this constant.
        /// </summary>
        public const string NAME = "ActivityRewardProxy";

        /// <summary>
        /// Notification names sent by the reply callbacks below. Each one carries the raw server
        /// reply as its body.
        /// </summary>
        public const string ACTIVITY_DAILY_LOGIN_SUCCESS = "ACTIVITY_DAILY_LOGIN_SUCCESS";
        public const string ACTIVITY_GET_PAY_SUCCESS = "ACTIVITY_GET_PAY_SUCCESS";
        public const string ACTIVITY_GET_FIRST_CHARGE_SUCCESS = "ACTIVITY_GET_FIRST_CHARGE_SUCCESS";
        public const string ACTIVITY_SEND_FIVE_STARS_SUCCESS = "ACTIVITY_SEND_FIVE_STARS_SUCCESS";
        public const string ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS = "ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS";

        public const string ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS = "ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS";
        public const string ACTIVITY_EXCHANGE_SUCCESS = "ACTIVITY_EXCHANGE_SUCCESS";

        /// <summary>
        /// Null until the reply to init has been handled. In this class only
        /// InitActivityRewardCallBack assigns it.
        /// </summary>
        public ActivityInfo Info { get; set; }

        public ActivityProxy() : base(NAME) { }

        public void init()
        {
            // The server call takes a list holding one argument object. Here that object is empty,
            // so the request carries no parameters.
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            param.Add(ao);

            RemoteClient.Instance.doCall("activityReward.getRewardActivity", param, InitActivityRewardCallBack, "", true, false, null);
        }

        private void InitActivityRewardCallBack(object data)
        {
            // Info is built from the whole reply before the notification goes out, so listeners of
            // PROXY_INIT_SUCCESS can already read it. The body string names the proxy that
            // finished init.
            AMFObject result = (AMFObject)data;
            Info = new ActivityInfo(result);
            SendNotification("PROXY_INIT_SUCCESS", "ActivityRewardProxy_init");
        }

        public void LoginReward()
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            param.Add(ao);

            RemoteClient.Instance.doCall("activityReward.login_reward", param, GetLoginRewardBack, "", true, false, null);
        }

        private void GetLoginRewardBack(object data)
        {
            // The cast throws if the reply is not an AMFObject, so the notification goes out only
            // for AMFObject replies. Listeners receive the original data object, not a parsed
            // form.
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_DAILY_LOGIN_SUCCESS, data);
        }

        public void FirstChargeReward()
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            param.Add(ao);

            RemoteClient.Instance.doCall("activityReward.first_charge_reward", param, GetFirstChargeRewardBack, "", true, false, null);
        }

        private void GetFirstChargeRewardBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_GET_FIRST_CHARGE_SUCCESS, data);
        }

        public void getPay()
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            param.Add(ao);
            RemoteClient.Instance.doCall("activityReward.getPay", param, GetPayBack, "", true, false, null);
        }

        private void GetPayBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_GET_PAY_SUCCESS, data);
        }

        public void FiveStarsSend()
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            param.Add(ao);
            RemoteClient.Instance.doCall("activityReward.sendFiveStars", param, GetFiveStarsSendBack, "", true, false, null);
        }

        private void GetFiveStarsSendBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_SEND_FIVE_STARS_SUCCESS, data);
        }

        public void FiveStarsGet(int sort)
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            // The chosen value is sent under the key sort; FiveStarsGet(2) sends {sort: 2}.
            ao.Add("sort", sort);
            param.Add(ao);
            RemoteClient.Instance.doCall("activityReward.getFiveStarsReward", param, GetFiveStarsRewardBack, "", true, false, null);
        }

        private void GetFiveStarsRewardBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS, data);
        }

        public void GetAchievementReward(int idx)
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            // The index is sent under the key idx, so GetAchievementReward(4) sends {idx: 4}.
            ao.Add("idx", idx);
            param.Add(ao);
            RemoteClient.Instance.doCall("activityReward.getAchievementReward", param, GetAchievementRewardBack, "", true, false, null);
        }

        private void GetAchievementRewardBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS, data);
        }

        /// <summary>
        /// amount defaults to 1, so ActivityExchange(5) sends {sort: 5, amount: 1}.
        /// </summary>
        public void ActivityExchange(int sort, int amount = 1)
        {
            List<object> param = new List<object>();
            AMFObject ao = new AMFObject();
            ao.Add("sort", sort);
            ao.Add("amount", amount);
            param.Add(ao);
            RemoteClient.Instance.doCall("activityReward.activityExchange", param, ActivityExchangeBack, "", true, false, null);
        }

        private void ActivityExchangeBack(object data)
        {
            AMFObject result = (AMFObject)data;
            SendNotification(ACTIVITY_EXCHANGE_SUCCESS, data);
        }
    }
}

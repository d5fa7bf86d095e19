/*
 * Handles payments and mirrors the results into RoleProxy's payInfo. init reads charge.getList and
 * builds a new PayInfo on RoleProxy.Data from the reply's info entry, so RoleProxy must already
 * hold Data. A real purchase runs in steps: Charge asks the server for an order, ChargeCallBack
 * passes that order to SDKManager.SDKPay, and after payment CheckOrder asks the server to check
 * it. CheckOrderCallBack then overwrites the payInfo totals and forwards the order through
 * SDKManagerMediator.ON_CHECK_ORDER. testCharge instead adds the returned inc_money to the local
 * totals.
 */
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace HotFix_Common
{
    public class RechargeProxy : Proxy
    {
        public new const string NAME = "RechargeProxy";
        public const string FRAME_CHANGE = "FRAME_CHANGE";
		public const string CHARGE_SUCCESS = "CHARGE_SUCCESS";

        public RechargeProxy() : base (NAME)
        {
        }

        public void init()
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();

            param.Add(info);
            RemoteClient.Instance.doCall("charge.getList", param, this.initRechargeCallBack);
        }
        private void initRechargeCallBack(object data)
        {
            // PayInfo is built from daily_charge, month_get, month_end, money and pay_first in the
            // reply. Each of these must be present, and the numeric ones are parsed from strings.
            AMFObject payinfo = (((AMFObject)data)["info"]) as AMFObject;
            //Change Role Property
            (Facade.RetrieveProxy("RoleProxy") as RoleProxy).Data.payInfo = new PayInfo(int.Parse(payinfo["daily_charge"].ToString()),
                payinfo["month_get"].ToString(),long.Parse(payinfo["month_end"].ToString()), int.Parse(payinfo["money"].ToString()), payinfo["pay_first"].ToString());
            // Sent only after payInfo is stored, so listeners can read it at once.
            SendNotification("PROXY_INIT_SUCCESS", "RechargeProxy_ init");
        }

		public void testCharge(int idx)
		{
			List<object> param = new List<object>();
			AMFObject info = new AMFObject();
			info.Add("idx", idx);
			AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
			param.Add(info);
			RemoteClient.Instance.doCall("charge.testCharge", param, this.TestChargeCallBack);
        }

		private void TestChargeCallBack(object data)
        {
            AMFObject payinfo = data as AMFObject;
            if (payinfo.ContainsKey("inc_money"))
            {
                RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
                // Adds the increment to the existing totals, whereas CheckOrderCallBack replaces
                // them with server values. For example, Daily_rechager 30 and inc_money 6 gives
                // 36, and Money rises by the same 6.
                roleProxy.Data.payInfo.Daily_rechager = roleProxy.Data.payInfo.Daily_rechager + int.Parse(payinfo["inc_money"].ToString());
                roleProxy.Data.payInfo.Money = roleProxy.Data.payInfo.Money + int.Parse(payinfo["inc_money"].ToString());
                if (payinfo.ContainsKey("pay_first"))
                {
                    // pay_first is stored as a char array, one character per position of the
                    // returned string.
                    roleProxy.Data.payInfo.Pay_first_list = payinfo["pay_first"].ToString().ToCharArray();

                }
            }
            SendNotification(CHARGE_SUCCESS);
        }

        /// <summary>
        /// POST REQ
        /// </summary>
        /// <param name="sku">价格档次</param>
        public void Charge(int sku)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("sku", sku);
            AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
            param.Add(info);
            RemoteClient.Instance.doCall("charge.addOrder", param, this.ChargeCallBack);
        }
        /// <summary>
        /// POST SEND
        /// </summary>
        /// <param name="data"></param>
        private void ChargeCallBack(object data)
        {
            // Logs the reply through RemoteClient before it is used.
            RemoteClient.DebugAmfObject((data as AMFObject));
            AMFObject payinfo = data as AMFObject;
            // If the reply has no order, the SDK payment is not started and nothing is notified.
            if (payinfo.ContainsKey("order"))
            {
                SDKManager.Instance.SDKPay(payinfo["order"].ToString());
            }
        }
        /// <summary>
        /// POST REQ
        /// 
        /// 在PC测试模拟接口，支付成功后需要请求
        /// 支付失败，或者意外情况不需要请求
        /// </summary>
        /// <param name="orderId"></param>
        public void CheckOrder(string orderId,int isReOrder)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("orderId", orderId);
            info.Add("isReOrder", isReOrder);
            AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
            param.Add(info);
            RemoteClient.Instance.doCall("charge.checkOrder", param, this.CheckOrderCallBack);
        }
        /// <summary>
        /// POST SEND
        /// 
        /// 成功通知
        /// </summary>
        /// <param name="data"></param>
        private void CheckOrderCallBack(object data)
        {
            RemoteClient.DebugAmfObject((data as AMFObject));
            AMFObject amfdata = data as AMFObject;
            if (amfdata.ContainsKey("payInfo"))
            {
                AMFObject payinfo = amfdata["payInfo"] as AMFObject;
                RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
                // Totals are replaced with the server's values rather than incremented.
                roleProxy.Data.payInfo.Daily_rechager = int.Parse(payinfo["daily_charge"].ToString());
                roleProxy.Data.payInfo.Money = int.Parse(payinfo["money"].ToString());
                if (payinfo.ContainsKey("pay_first"))
                {
                    roleProxy.Data.payInfo.Pay_first_list = payinfo["pay_first"].ToString().ToCharArray();
                }
            }
            if (amfdata.ContainsKey("order"))
            {
                // Sent through Facade with the order value as the body. It is sent even when the
                // reply had no payInfo.
                Facade.SendNotification("SDKManagerMediator.ON_CHECK_ORDER", amfdata["order"]);
            }
        }
    }
}

/*
 * Keeps a queue of payments that the SDK reported as successful and confirms them with the server
 * one at a time. ON_PAY parses the SDK's JSON and adds the order to the queue. When no check is
 * pending, OnUpdate calls CheckNextOrder, which rotates the queue and asks RechargeProxy to check
 * the order at its head. The result arrives as ON_CHECK_ORDER. A completed order credits any
 * balance increase, is confirmed back to the SDK and leaves the queue; an incomplete one starts a
 * check of the next order at once. m_bChecking keeps the mediator to a single outstanding check.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json.Linq;
using HotFix_Common;

namespace HotFix_View
{
    /// <summary>
    /// The SDKManagerMediator
    /// </summary>
    class SDKManagerMediator : Mediator
    {
        #region Member

        public new const string NAME = "SDKManagerMediator";
        #endregion
        /// <summary>
        /// One payment awaiting server confirmation, identified by the game's order id and the
        /// platform's transaction number.
        /// </summary>
        private class CheckOrder
        {
            public string OrderId = "";
            public string TransNo = "";
            public int IsReOrder = 0;
            public CheckOrder(string orderId, string transNo, int isReOrder)
            {
                OrderId = orderId;
                TransNo = transNo;
                IsReOrder = isReOrder;
            }
        }

        private List<CheckOrder> m_listOrder = null;
        /// <summary>
        /// True from the moment a check is sent until its ON_CHECK_ORDER result arrives, so
        /// OnUpdate sends no second check in the meantime.
        /// </summary>
        private bool m_bChecking = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public SDKManagerMediator() : base(NAME)
        {
            m_listOrder = new List<CheckOrder>();
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string>();

            list.Add("SDKManagerMediator.ON_PAY");
            list.Add("SDKManagerMediator.ON_CHECK_ORDER");

            return list;
        }


        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {

                case "SDKManagerMediator.ON_PAY":
                    {
                        UnityEngine.Debug.LogError("SDKManagerMediator: " + notification.Body.ToString());
                        // The loading overlay is closed for every payment result, whether it
                        // succeeded or not.
                        LoadingManager.Instance.close();
                        JObject json = JObject.Parse(notification.Body.ToString());
                      
                        // Only Code 0 is queued; a missing or nonzero Code drops the result.
                        // isReOrder defaults to 0 when it is absent.
                        if (json.ContainsKey("Code") && int.Parse(json["Code"].ToString()) == 0)
                        {
                            string orderId = json["CpOrderNumber"].ToString();
                            string transNo = json["TransNo"].ToString();
                            int isReOrder = 0;
                            if (json.ContainsKey("isReOrder"))
                                isReOrder = int.Parse(json["isReOrder"].ToString());
                            m_listOrder.Add(new CheckOrder(orderId, transNo, isReOrder));
                        }
                    }
                    break;
                case "SDKManagerMediator.ON_CHECK_ORDER":
                    {
                        // Cleared first, so the next OnUpdate may send a check whatever this
                        // result is.
                        m_bChecking = false;
                        AMF.AMFObject amfObj = notification.Body as AMF.AMFObject;
                        if (int.Parse(amfObj["completed"].ToString()) == 1)
                        {
                            RoleProxy proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
                            int moneyCurrent = int.Parse(amfObj["ballance"].ToString());
                            // Money is only ever added here, by the amount that the server balance
                            // exceeds the local one. Example: a local balance of 100 and a server
                            // balance of 160 credits 60 and shows it as a gained item; an equal or
                            // lower server balance changes nothing.
                            if (proxy.Data.Money < moneyCurrent)
                            {
                                int num = moneyCurrent - proxy.Data.Money;
                                proxy.changeMoney(num);
                                List<ItemShowDetail> listShow = new List<ItemShowDetail>();
                                listShow.Add(new ItemShowDetail(3, "-3", num, -3, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money"), "", "frame_2", 4));
                                CoroutineManager.DoCoroutine(ShowGetMoney(listShow));
                                CoroutineManager.DoCoroutine(ChangeMoney());
                            }

                            JObject backData = new JObject();
                            backData.Add("transNo", amfObj["platform_order_id"].ToString());
                            backData.Add("isReOrder", int.Parse(amfObj["isReOrder"].ToString()));
                            // After CheckNextOrder's rotation the checked order is at the head, so
                            // only the head is compared, by either id. A mismatch leaves the queue
                            // unchanged.
                            if (m_listOrder.Count > 0)
                            {
                                UnityTools.Log("TransNo: " + m_listOrder[0].TransNo + ", platform_order_id: " + amfObj["platform_order_id"].ToString());
                                if (m_listOrder[0].OrderId == amfObj["orderid"].ToString() || m_listOrder[0].TransNo == amfObj["platform_order_id"].ToString())
                                    m_listOrder.RemoveAt(0);
                            }

                            // The SDK is told to complete the order with the server's transaction
                            // id and isReOrder, whether or not a queue entry was removed.
                            SDKManager.Instance.SDKCompleteOrder(backData.ToString());
                            LoadingManager.Instance.close();
                            CoroutineManager.DoCoroutine(ChargeSuccess());
                        }
                        else
                        {
                            CheckNextOrder();
                        }
                        break;
                    }
            }
        }

        IEnumerator ShowGetMoney(List<ItemShowDetail> listShow)
        {
            // Each of these coroutines waits 0.01 s, so its work happens after HandleNotification
            // has returned.
            yield return new WaitForSeconds(0.01f);
            GetItemManager.Instance.show(listShow);
        }


        IEnumerator ChangeMoney()
        {
            yield return new WaitForSeconds(0.01f);
            base.SendNotification("MONEY_CHANGE");
            base.SendNotification("CHARGE_SUCCESS");
        }


        IEnumerator ChargeSuccess()
        {
            yield return new WaitForSeconds(0.01f);
            base.SendNotification("CHARGE_SUCCESS");
        }

        public void OnUpdate()
        {
            if (m_bChecking == false)
            {
                CheckNextOrder();
            }
        }
        private void CheckNextOrder()
        {
            if (m_listOrder.Count > 0)
            {
                m_bChecking = true;
                // With more than one order, the head moves to the tail before the check, so an
                // order that keeps failing does not block the rest. Example: queue A, B becomes B,
                // A, and B is checked.
                if (m_listOrder.Count > 1)
                {
                    CheckOrder order = m_listOrder[0];
                    m_listOrder.RemoveAt(0);
                    m_listOrder.Add(order);
                }
                RechargeProxy rechargeProxy = new RechargeProxy();
                UnityTools.LogError("CheckNextOrder: " + m_listOrder[0].OrderId);
                rechargeProxy.CheckOrder(m_listOrder[0].OrderId, m_listOrder[0].IsReOrder);
            }
        }

    }

}

/*
 * Subscribes to the purchase-success notification and writes its name to the Unity log, plus the
 * product receipt when the body is present; it does nothing else.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Packet;
using HotFix_Common;


namespace HotFix_View
{
    class InAppPurchasingManagerMediator: Mediator
    {
        public new const string NAME = "InAppPurchasingManagerMediator";

        public InAppPurchasingManagerMediator() : base(NAME)
        {

        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>
            {
                "InAppPurchasingManagerMediator.ON_PAY_SUCCESSED"
            };

            return list;
        }

        public override void HandleNotification(PureMVC.Interfaces.INotification notification)
        {
            string name = notification.Name;
            if(name == "InAppPurchasingManagerMediator.ON_PAY_SUCCESSED")
            {
                Debug.Log("HandleNotification: " + name);
                if(notification.Body!=null)
                {
                    // The body is expected to be a Unity IAP Product, and its receipt string is
                    // logged as received.
                    Product product = notification.Body as Product;
                    Debug.Log("receipt: " + product.receipt);
                }                
            }
        }


        public void OnUpdate()
        {

        }

    }
}

/*
 * Runs a window for redeeming a code. The constructor finds the frmWindow child, its text field
 * and the registered CdkProxy, then wires two buttons: btnClose unloads CdkScene and btnOk passes
 * the field's text to proxy.getCDK. CDK_GET_SUCCESS is its only notification, and it clears the
 * field.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AMF;
using HotFix_Common;

namespace HotFix_View
{
    public class CdkMediator : Mediator
	{
        /// <summary>
        /// Hides the base NAME with `new`. The base constructor receives it as this mediator's
        /// registration name.
        /// </summary>
        public new const string NAME = "CdkMediator";
        private GameObject _root;
        InputField lblCdk;
        CdkProxy proxy;
        public CdkMediator( GameObject root )
            : base(NAME)
        {
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;
            lblCdk = GameUtility.GetChildComponent<InputField>(_root, "lblCdk");
            // The explicit cast throws InvalidCastException if the proxy registered as "CdkProxy"
            // is of another type.
            proxy = (CdkProxy)Facade.RetrieveProxy("CdkProxy");
            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("CdkScene");
            });
            GameUtility.GetChildComponent<Button>(_root, "btnOk").onClick.AddListener(() =>
            {
                string cdk = lblCdk.text;
                // Only an exactly empty entry is skipped. Text of spaces alone is still sent.
                if (cdk != "")
                {
                    proxy.getCDK(cdk);
                }
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>();
            list.Add("CDK_GET_SUCCESS");
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "CDK_GET_SUCCESS":
                    {
                        lblCdk.text = "";
                    }
                    break;
            }
        }

    }
}

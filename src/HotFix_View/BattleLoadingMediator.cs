/*
 * Listens for LOAD_PRECENT notifications and writes the text of each body to the log through
 * UnityTools.Log.
 */
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Packet;
using Func_Opt;
using HotFix_Common;

namespace  HotFix_View
{
    public class BattleLoadingMediator : Mediator
    {
        public new const string NAME = "BattleLoadingMediator";
        /// <summary>
        /// This name has no mediator prefix, unlike the other notification names in these
        /// mediators. Any sender using the plain string LOAD_PRECENT reaches this handler.
        /// </summary>
        public const string LOAD_PRECENT = "LOAD_PRECENT";
 
        Text text;
        public BattleLoadingMediator(GameObject root) : base(NAME)
        {
            text = GameUtility.GetChildComponent<Text>(root, "Text");
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interests = new List<string>();
            interests.Add(LOAD_PRECENT);
            return interests;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case LOAD_PRECENT:
                {
                    // The body is converted with ToString, so a notification without a body throws
                    // here instead of logging.
                    UnityTools.Log(notification.Body.ToString());
                    break;
                }
            }
        }
    }
}

/*
 * Drives a loot reward odds panel that has only a close button. The constructor finds
 * oddTipsPnl/btnClose under root and makes it unload LootRewardOddsScene. The interest list is
 * empty, so HandleNotification reads the name and does nothing else.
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
    public class LootRewardOddsMediator : Mediator
	{
        /// <summary>
        /// Hides the base NAME with `new`. The base constructor receives it as the registration
        /// name.
        /// </summary>
        public new const string NAME = "LootRewardOddsMediator";

        public LootRewardOddsMediator( GameObject root ) : base( NAME )
        {
            GameUtility.GetChildComponent<Button>(root, "oddTipsPnl/btnClose").onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("LootRewardOddsScene");
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>();
            return list;
        }

        public override void HandleNotification( INotification notification )
        {
            var name = notification.Name;
        }
		
    }
}

/*
 * Shows an error tip scene: the constructor puts the message saved in PlayerPrefs under errorMsg
 * into lblText and wires btnClose to unload TipsScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using LobbyCommand;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine.UI;

namespace HotFix_View
{
	public class TipsMediator : Mediator
	{
		public new const string NAME = "TipsMediator";

		public TipsMediator(GameObject root) : base(NAME)
        {
            GameUtility.GetChildComponent<Button>(root, "btnClose").
                onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("TipsScene");
            });
            // PlayerPrefs.GetString returns an empty string when errorMsg was never saved, so the
            // label is then blank.
            GameUtility.GetChildComponent<Text>(root, "lblText").text = PlayerPrefs.GetString("errorMsg");
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> notifications = new List<string>();
			return notifications;
		}

		public override void HandleNotification(INotification notification)
        {
			switch (notification.Name)
            {
				case "LADDER_GET_SUCCESS":
					break;
            }
		}
	}
}

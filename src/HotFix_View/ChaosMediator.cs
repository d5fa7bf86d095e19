/*
 * Handles the ChaosScene screen: its close button unloads the scene, and four buttons btn1 to btn4
 * each record a type and move a highlight image onto themselves.
 */
using System.Collections;
using System.Collections.Generic;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
	/// <summary>
	/// The chosen type stays local; select_type starts at 1 before any button is clicked.
	/// </summary>
	public class ChaosMediator : Mediator
	{
		public new const string NAME = "ChaosMediator";

		private Image select_img;
		private int select_type = 1;
		
		#region UI objects
		
		#endregion
		
		public ChaosMediator(GameObject root) : base(NAME)
		{
			root.GetChildComponent<Button> ("topPlane/btnClose").onClick.AddListener (() => {
				GameUtility.UnloadScene("ChaosScene");
			});
			root.GetChildComponent<Button> ("btnGo").onClick.AddListener (() => {
			});
			select_img = root.GetChildComponent<Image> ("imgSelect");
			// btnSelect is declared inside the loop, so each handler captures its own button.
			for (int i = 1; i < 5; ++i) {
				Button btnSelect = root.GetChildComponent<Button> ("btn" + i);
				btnSelect.onClick.AddListener (() => {
					// The type is the last character of the button's name, e.g. "btn3" gives 3, so
					// names must end in one digit.
					select_type = int.Parse(btnSelect.name.Substring(btnSelect.name.Length - 1));
					select_img.transform.position = btnSelect.transform.position;
				});
			}

		}
		
		public override IList<string> ListNotificationInterests()
		{
			var listNotifications = new List<string>();

			return listNotifications;
		}

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case "LADDER_GET_SUCCESS":
					break;
			}
		}

		#region UI methods
		#endregion
	}
}

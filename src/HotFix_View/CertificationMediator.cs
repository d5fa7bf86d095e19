/*
 * Reads an ID number and a name from two inputs and sends them to AccountProxy.certification when
 * both are non-empty, otherwise shows an alert. When ACCOUNT_LOGIN_SUCCESS arrives it loads
 * RealmScene in Single mode, replacing the loaded scenes.
 */
using System.Collections.Generic;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
	public class CertificationMediator : Mediator {
		public new const string NAME = "CertificationMediator";
		private AccountProxy proxy;
		
		#region UI objects
		private GameObject _root;
		#endregion
		
		public CertificationMediator(GameObject root) : base(NAME)
		{
			_root = GameUtility.GetChild(root, "frmWindow").gameObject;
			proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
			//UI button click listeners
			_root.GetChildComponent<Button> ("btnOk").onClick.AddListener (() => {
				// Text is read from the inputs' Text children at click time.
				string cardID = _root.GetChildComponent<Text> ("InputCradId/Text").text;
				string name = _root.GetChildComponent<Text> ("InputName/Text").text;
				// Only empty strings are rejected; whitespace passes to the proxy.
				if (cardID != "" && name != "") {
					proxy.certification (cardID, name);
				} else {
					AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "CardIDIsNull"));
				}
			});
		}
		
		public override IList<string> ListNotificationInterests()
		{
			var listNotifications = new List<string> {"ACCOUNT_LOGIN_SUCCESS"};
			return listNotifications;
		} 

		public override void HandleNotification(INotification notification)
		{
			if (notification.Name == "ACCOUNT_LOGIN_SUCCESS")
			{
				SimpleLoader.LoadScene("RealmScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
			}
		}
		
		#region UI methods
		#endregion
	}
}

/*
 * Builds the name entry window used both to create a role and to rename one. The constructor loads
 * a locale name list asynchronously and, only once it arrives, wires the create and random buttons
 * and picks the title from RoleProxy's FlaseName value. OnClickCreateButton sends UpdateName or
 * createRole depending on that value, and CREATE_SUCCESS unloads the scene.
 */
using System.Collections.Generic;
using HotFix_Common;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
	public class CreateRoleMediator : Mediator {
		public new const string NAME = "CreateRoleMediator";
		
		#region UI objects
		private GameObject _root;
		private InputField userNameText;
		#endregion

		private RoleProxy proxy;

		private bool IsFlaseName;
		
		public CreateRoleMediator(GameObject root) : base(NAME)
		{
			_root = GameUtility.GetChild(root, "frmWindow").gameObject;
			userNameText = _root.GetChildComponent<InputField>("RoleName");
			
			// Buttons are wired inside the callback, so clicks before the file loads do nothing.
			SimpleLoader.LoadTextAsync("Json/locale/summary_fullname-" + LocaleManager.GetCurrentLocale() + ".json", (dataJson) =>
			{
				JArray ja = JArray.Parse(dataJson);
				// A random name joins one entry of ja[2] with one entry of ja[0], in that order.
				JArray x_list = (JArray)ja[2];
				JArray m_list = (JArray)ja[0];
				
				//UI button click listeners
				_root.GetChildComponent<Button> ("loginBtn").onClick.AddListener(OnClickCreateButton);
				
				_root.GetChildComponent<Button> ("btnRandom").onClick.AddListener (() => {
					int idx1 = UnityEngine.Random.Range(0,x_list.Count);
					int idx2 = UnityEngine.Random.Range(0,m_list.Count);
					string name = x_list[idx1].ToString() + m_list[idx2].ToString();
					userNameText.text = name;
				});

				proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
				IsFlaseName = false;
				// A non-zero FlaseName switches the window to rename mode, with the Error1 text as
				// title.
				if (proxy.Data != null && proxy.Data.FlaseName != 0) {
					IsFlaseName = true;
				}
				if (IsFlaseName) {
					var lblTitle = _root.transform.Find("lblTitle").GetComponent<Text>();
					lblTitle.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "CreateRole", "Error1");
				} else {
					var lblTitle = _root.transform.Find("lblTitle").GetComponent<Text>();
					lblTitle.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "CreateRole", "Title");
				}
				
			});

			// Runs right away, without waiting for the name list to load.
			AccountProxy accountProxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
			accountProxy.switchScene(NAME);
		}
		
		private void OnClickCreateButton()
		{
			string userName = userNameText.text;
			// Only an empty name is rejected; IsFlaseName picks rename or create.
			if (userName == "")
			{
				AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "CreateRole", "Error2"));
				return;
			}

			if (IsFlaseName) {
				
				proxy.UpdateName(userName);
			} else {
				proxy.createRole(userName);
			} 
		}
		
		public override IList<string> ListNotificationInterests()
		{
			var listNotifications = new List<string>();
			listNotifications.Add("CREATE_SUCCESS");

			return listNotifications;
		} 

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case "CREATE_SUCCESS":
					GameUtility.UnloadScene("CreateRoleScene");
					break;
			}
		}

		#region UI methods

		public class MonoStub : MonoBehaviour
		{

		}
		#endregion
	}
}

/*
 * Starts a battle from data outside the normal flow. Clicking OK parses the input text as a
 * GameInitPacket JSON, builds a debug MapInfo with map id 0 and a victory condition of 1, passes
 * both to UDPManager.Init and loads the battle scenes. GET_MAP_INFO_SUCCESS does the same with the
 * packet carried in the notification's MapInfo, and does nothing when that packet is null.
 */
using System.Collections.Generic;
using HotFix_Common;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
	public class DebugMediator : Mediator {
		public new const string NAME = "DebugMediator";
		
		#region UI objects
		private GameObject _root;
		#endregion
		
		public DebugMediator(GameObject root) : base(NAME)
		{
			_root = root;
			VictoryManager.Instance.Init();
			root.GetChildComponent<Button> ("btnOk").onClick.AddListener (() => {
				MapInfo mapInfo = new MapInfo();
				mapInfo.Catalog = MapCatalog.Debug;
				mapInfo.MapId = 0;
				mapInfo.victory = new MapVictoryCondition(1);
				string text = _root.GetChildComponent<InputField>("InputText").text;
				UnityTools.Log($"text: {text}");
				
				// Parses with the protobuf JSON parser, so text that does not match the packet
				// format throws here and no battle starts.
				GameInitPacket rsp = GameInitPacket.Parser.ParseJson(text);

				mapInfo.gameInitPacket = rsp;
				
				UDPManager.Instance.Init(100001, rsp, mapInfo);
				// BattleScene replaces every loaded scene, then BattleLoadScene is added on top of
				// it.
				SimpleLoader.LoadScene("BattleScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
				SimpleLoader.LoadSceneAsync("BattleLoadScene", null, LoadSceneMode.Additive, false);
				
			});
		}
		
		public override IList<string> ListNotificationInterests()
		{
			var listNotifications = new List<string>();
			listNotifications.Add("GET_MAP_INFO_SUCCESS");
			return listNotifications;
		} 

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case "GET_MAP_INFO_SUCCESS":
					
					MapInfo mapInfo = (MapInfo)notification.Body;
					GameInitPacket rsp = mapInfo.gameInitPacket;
					if (rsp is null)
					{
						return;
					}
					
					RoleProxy roleProxy = (RoleProxy) Facade.RetrieveProxy("RoleProxy");

					// Here the first argument is 0, while the debug button passes 100001.
					UDPManager.Instance.Init(0, rsp, mapInfo);
					SimpleLoader.LoadScene("BattleScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
					SimpleLoader.LoadSceneAsync("BattleLoadScene", null, LoadSceneMode.Additive, false);
					
					break;
			}
		}
		#region UI methods
		#endregion
	}
}

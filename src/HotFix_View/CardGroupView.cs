/*
 * A PureMVC mediator that sets up three hero buttons under the root object once troop data
 * arrives. HandleNotification stores the troop list from GET_TROOP_OK and calls Show. Show finds
 * the children item1 to item3 and compares each slot's arena ladder requirement from config with
 * the arena proxy's best ladder. An unlocked slot saves its troop id to PlayerPrefs and loads
 * TroopScene additively. A locked slot gets a lock and an alert naming the required ladder. Each
 * slot also gets a hero Spine graphic, loaded asynchronously.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
	public class CardGroupView : Mediator
	{
		new public const string NAME = "CardGroupView";
		public GameObject item;
		GameObject root_;
		List<GameObject> itemList = new List<GameObject>();
		/// <summary>
		/// Index i - 1 gives the Spine asset for button item i, so item1 shows Templar and item3
		/// shows Demon.
		/// </summary>
		readonly string[] hero_skin_list = { "Templar", "Magic", "Demon" };
		List<TroopInfo> troopIdList;
		public CardGroupView(GameObject root) : base(NAME)
		{
			root_ = root;
		}

		void Show()
		{
			object[] unlock_ladder = ConfigDataUtils.Instance().GetVal("race_open_req_arena_ladder") as object[];
			if (unlock_ladder == null)
			{
				// With no config value, each of the three slots needs ladder 0.
				unlock_ladder = new object[3] { 0, 0, 0 };
			}
			var arenaProxy = (ArenaProxy)Facade.RetrieveProxy("ArenaProxy");

			for (int i = 1; i <= 3; i++)
			{
				var btnTransform = root_.transform.Find("item" + i);
				if (btnTransform)
				{
					// Show runs only after HandleNotification has set troopIdList, and the list
					// needs at least three entries: item2 reads troopIdList[1].
					TroopInfo t_info = troopIdList[i - 1];

					Button btn = btnTransform.GetComponent<Button>();

					int _req_ladder = int.Parse(unlock_ladder[i - 1].ToString());
					if (arenaProxy.Data.BestLadder >= _req_ladder)//解锁竞技场对应等级，开放对应职业的卡包
					{
						// t_info is declared inside the loop, so each button's listener keeps its
						// own troop.
						btn.onClick.AddListener(() =>
						{
							int idx = int.Parse(btn.name.Substring(btn.name.Length - 1));
							PlayerPrefs.SetInt("select_troop_id", t_info.Troop_id);
							SimpleLoader.LoadSceneAsync("TroopScene", null, LoadSceneMode.Additive, false);
						});
					}
					else
                    {
						BtnAddLockUtils.AddLock(btn);
						btn.onClick.AddListener(() =>
						{
							string _ladder_name = LocaleManager.GetStringById(LocaleManager.ARENA_LADDER, null, _req_ladder.ToString());
							AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Troop", "Open_Req_Ladder"), _ladder_name));
						});
					}

					string name = hero_skin_list[i - 1];
					var hero_spine = btnTransform.Find("sp_hero").gameObject;//选卡包界面，英雄spine初始化

					SpineUtils.AddToUIAsync(hero_spine, ABManager.PrefabCommon, name, delegate (SkeletonGraphic sa)
					{
						// The callback runs after the asset loads; Unity treats a destroyed object
						// as null, so a hero_spine removed in the meantime is skipped.
						if (hero_spine != null)
						{
							sa.transform.SetParent(hero_spine.transform, false);
							sa.transform.localScale = Vector3.one * 3;
							// Demon uses the blue skin and every other hero the red one.
							if (name.Equals("Demon"))
							{
								sa.Skeleton.SetSkin("blue");
							}
							else
							{
								sa.Skeleton.SetSkin("red");
							}
							sa.AnimationState.SetAnimation(0, "stand", true);
						}
					});
				}
			}
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> list = new List<string>();
			list.Add(NotiConst.GET_TROOP_OK);
			return list;
		}

		public override void HandleNotification(INotification notification)
		{
			if (notification.Name == NotiConst.GET_TROOP_OK)
			{
				troopIdList = notification.Body as List<TroopInfo>;
				Show();
			}
		}

		/// <summary>
		/// Takes the object out of itemList before destroying it, so the list holds no destroyed
		/// entries.
		/// </summary>
		public void RemoveItem(GameObject t)
		{
			var ind = this.itemList.IndexOf(t);
			this.itemList.Remove(t);
			GameObject.Destroy(t);
		}
		public override void OnRemove()
		{
		}
	}
}

/*
 * Runs a timed card draft in which each round in MapSelectCardsUtils.Instance.List offers two
 * cards, and each pick is recorded in ListSelectCard. ShowSelect fills the two slots and starts a
 * five-second countdown. A click or the expired countdown calls SelectCard, which stores the pick,
 * adds a small card to troopPnl and plays a level-up effect whose completion calls ShowSelect
 * again. bSelectCard and bTimeLeft block clicks and the countdown between rounds, and once rounds
 * passes the list count only btnOk is left to close the window.
 */
using AMF;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Core;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using HotFix_Common;

namespace HotFix_View
{
	public class MapSelectTroopMediator : Mediator
	{
		public const string NAME = "MapSelectTroopMediator";
		private GameObject _root;
		private GameObject selectPnl;
		private Button btnOk;
		private float TimeLeft = 5;
		private float Timer;
		private bool bTimeLeft;
		private bool bSelectCard;
		private HotFix_Common.AdventureMapProxy proxy;
		private Text lblTips;
		private Slider timeSlider;
		private List<int> selectIdxList;
		private List<GameObject>SelectTroopItemList;
		/// <summary>
		/// 1-based round; List[rounds - 1] holds two AMFObject options with card_id, amount and
		/// card_level.
		/// </summary>
		private int rounds = 1;
		private Transform troopPnl;
		private int tower_id;
		private int ad_id;
		private GameObject LevelUp;
		private Action<object> m_onClose;


		public MapSelectTroopMediator(GameObject root, object obj, Action<object> onClose)
			: base(NAME)
		{
			_root = root.GetChild("frmWindow").gameObject;
			this.m_onClose = onClose;
			this.selectPnl = _root.GetChild("selectPnl").gameObject;
			// Holder for the level-up effect, which loads asynchronously, starts hidden at 2.4
			// scale and is moved over the chosen slot each round.
			this.LevelUp = new GameObject(); 
			this.LevelUp.transform.SetParent(this.selectPnl.transform, false);
			SpineUtils.AddToUIAsync(LevelUp, ABManager.PrefabCommon, "levelUp", delegate (SkeletonGraphic sa)
			{
				sa.transform.SetParent(LevelUp.transform);
				LevelUp.transform.localPosition = Vector3.zero;
				LevelUp.transform.localScale = Vector3.one * 2.4f;
				LevelUp.name = "levelUp";
				LevelUp.SetActive(false);
				LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
			}, "skeletongraphicdefault");
			this.selectPnl.SetActive(false);
			this.proxy = Facade.RetrieveProxy("AdventureMapProxy") as HotFix_Common.AdventureMapProxy;
			this.tower_id = PlayerPrefs.GetInt("map_select_troop_by_tower_id");
			this.ad_id = PlayerPrefs.GetInt("map_select_troop_by_ad_id");

			troopPnl = _root.GetChild("troopPnl");
			lblTips = selectPnl.GetChildComponent<Text>("lblTips");
			this.btnOk = _root.GetChildComponent<Button>("btnOk");
			this.btnOk.gameObject.SetActive(false);
			// Destroys the whole root passed in, not only frmWindow, removes this mediator and
			// reports closing through onClose with null.
			this.btnOk.onClick.AddListener(delegate
			{
				bSelectCard = false;
				bTimeLeft = false;
				UnityEngine.Object.Destroy(root);
				this.Facade.RemoveMediator(NAME);
				if (this.m_onClose != null)
				{
					this.m_onClose(null);
				}
			});
			_root.GetChildComponent<Button>("btnClose").onClick.AddListener(delegate
			{
				// Fills every remaining round with the first option, so ListSelectCard still gets
				// one pick per round before the window closes.
				while (rounds <= MapSelectCardsUtils.Instance.List.Count)
				{
					AddCardInList(1);
					rounds++;
				}
				bSelectCard = false;
				bTimeLeft = false;
				UnityEngine.Object.Destroy(root);
				this.Facade.RemoveMediator(NAME);
				if (this.m_onClose != null)
				{
					this.m_onClose(null);
				}
			});
			selectPnl.GetChildComponent<Button>("card_item1").onClick.AddListener(delegate
			{
				if (bSelectCard == false)
				{
					return;
				}
				SelectCard(1);

			});
			selectPnl.GetChildComponent<Button>("card_item2").onClick.AddListener(delegate
			{
				if (bSelectCard == false)
				{
					return;
				}
				SelectCard(2);
			});
			this.timeSlider = selectPnl.GetChildComponent<Slider>("timeSr");
			this.timeSlider.value = 1;
			this.selectPnl.SetActive(true);
			this.selectIdxList = new List<int>();
			this.SelectTroopItemList = new List<GameObject>();
			// Cleared before the first round so the list holds only this draft's picks.
			MapSelectCardsUtils.Instance.ListSelectCard.Clear();
			ShowSelect();
		}

		private void setCardShow(GameObject item, AMFObject card_obj) {
			int id = int.Parse(card_obj["card_id"].ToString());
			int amount = int.Parse(card_obj["amount"].ToString());
			HotFix_Common.Card Card = new HotFix_Common.Card(int.Parse(card_obj["card_level"].ToString()), amount, id);
			CardPnlSetUtils.Set(item.transform.Find("cardPnl").gameObject, Card, Card.Amount);

		}
		private void SelectCard(int idx)
		{
			// Clicks and the countdown stop first so a round cannot be picked twice, and rounds
			// advances before the card prefab loads.
			bSelectCard = false;
			bTimeLeft = false;
			selectIdxList.Add(idx);
			AMFObject card_obj = AddCardInList(idx);
			rounds++;
			SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "card_item", delegate (GameObject item) {
				GameObject clone = UnityEngine.Object.Instantiate<GameObject>(item);
				setCardShow(clone, card_obj);
				clone.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				clone.GetComponent<Transform>().SetParent(troopPnl, false);
				SelectTroopItemList.Add(clone); 
				Transform pos = selectPnl.transform.Find("card_item" + idx); ;
				this.LevelUp.gameObject.SetActive(true);
				// The effect sits 2 units below the chosen slot; its Complete handler removes
				// itself in OnCompletes.
				this.LevelUp.transform.localPosition = pos.localPosition + new Vector3(0, -2f, 0);
				this.LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
				this.LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete += this.OnCompletes;
			});

		}
		/// <summary>
		/// Adds amount copies of the chosen card, so an option with amount 3 adds three entries
		/// with the same id and level, and returns the option for display.
		/// </summary>
		private AMFObject AddCardInList(int idx)
		{
			selectIdxList.Add(idx);
			AMFObject item = (MapSelectCardsUtils.Instance.List[rounds - 1] as List<object>)[idx - 1] as AMFObject;

			int id = int.Parse(item["card_id"].ToString());
			int amount = int.Parse(item["amount"].ToString());
			int Level = int.Parse(item["card_level"].ToString());
			for (int j = 0; j < amount; j++) {
				HotFix_Common.MapSelectCard card_obj = new HotFix_Common.MapSelectCard() {
					CardId = id,
					Level = Level

				};
				MapSelectCardsUtils.Instance.ListSelectCard.Add(card_obj);
			}
			return item;
		}

		private void OnCompletes(Spine.TrackEntry entry)
		{
			this.LevelUp.gameObject.SetActive(false);
			this.LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete -= this.OnCompletes;
			// The next pair appears once the effect finishes.
			ShowSelect();
		}

		private void ShowSelect()
		{
			// In-range rounds show a label such as 2/5 and reset the countdown to 5 s; past the
			// last round btnOk appears.
			if (rounds <= MapSelectCardsUtils.Instance.List.Count)
			{
				GameUtility.GetChildComponent<Text>(selectPnl, "lblTips").text = rounds.ToString() + "/" + MapSelectCardsUtils.Instance.List.Count.ToString();
				List<object> l = (MapSelectCardsUtils.Instance.List[rounds - 1] as List<object>);
				for (int i = 1; i < 3; i++)
				{
					GameObject card_item = selectPnl.transform.Find("card_item" + i).gameObject;
					AMFObject d = l[i - 1] as AMFObject;
					setCardShow(card_item, d);

				}
				bTimeLeft = true;
				TimeLeft = 5;
				bSelectCard = true;
				this.timeSlider.value = 1;
			}
			else
			{
				btnOk.gameObject.SetActive(true);
				bSelectCard = false;
				bTimeLeft = false;
			}
		}

		#region Other Functions

		/// <summary>
		/// Ticks in 0.1 s steps, with the slider at TimeLeft/5, so 2.5 s left shows 0.5.
		/// </summary>
		public void Update()
		{
			if (bTimeLeft == true)
			{

				this.Timer += Time.deltaTime;
				if (this.Timer >= 0.1f)
				{
					this.Timer = 0f;
					this.TimeLeft -= 0.1f;
					this.timeSlider.value = Mathf.Lerp(0f, 1f, this.TimeLeft / 5f);
					if (this.TimeLeft <= 0.0f)
					{
						// Integer Random.Range excludes the upper bound, so this picks slot 1 or
						// 2; SelectCard clears bTimeLeft, so it fires once per round.
						int idx = UnityEngine.Random.Range(1, 3);
						SelectCard(idx);
					}
				}
			}
		}
		 
		#endregion


		#region PMF Functions

		public override IList<string> ListNotificationInterests()
		{
			List<string> m_NotifyList = new List<string>();
			m_NotifyList.Add(NotifyConst.SERVICE_LINK_ERROR);
			return m_NotifyList;
		}

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case NotifyConst.SERVICE_LINK_ERROR: {

						// On a connection error, the button's Image material is cleared.
						this.btnOk.GetComponent<Image>().material = null;
					}
					break;
				default:
					break;
			}
		}

		#endregion
	}
}

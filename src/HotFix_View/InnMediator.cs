/*
 * Runs a lottery panel. The buy buttons ask the InnProxy for one or five draws, and the success
 * notification either shows the won items at once or runs a halo that steps round the prize slots.
 * In a halo run, Update moves the halo every rewardTime seconds while drawEnd is false, and the
 * coroutines change that delay and finally set drawWinning. SetHaloPos then stops on the won slot,
 * plays a Spine effect and chains to the next prize through OnCompletes. retval, rewardList and
 * rewardIndex carry the server result between these steps, and bRemove turns every async callback
 * and Update into a no-op after OnRemove.
 */
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using AMF;
using UnityEngine.SceneManagement;
using DG.Tweening;
using HotFix_Common;
namespace HotFix_View
{
	public class InnMediator : Mediator
	{
		public const string NAME = "InnMediator";

		private GameObject _root;
		private InnProxy proxy;
		private HotFix_Common.RoleProxy r_proxy;
		/// <summary>
		/// Last lottery result: its tag_list holds 1-based slot numbers of the prizes and its
		/// show_list goes to GetItemManager when the run ends.
		/// </summary>
		private AMF.AMFObject retval;
		public Transform rewardImgTran;
		public Transform HaloImgTransform;
		private Transform[] rewardTransArr;
		/// <summary>
		/// True stops Update from moving the halo; cleared when a run starts and set again when the
		/// halo lands on a prize.
		/// </summary>
		private bool drawEnd;
		/// <summary>
		/// Only becomes true after the speed-change coroutine finishes, so until then the halo
		/// passes the prize slot without stopping.
		/// </summary>
		private bool drawWinning;

		private float rewardTime = 0.8f;
		private float rewardTiming = 0;
		private int haloIndex = 0;
		/// <summary>
		/// Zero-based slot to stop on, taken as tag minus one, so tag 3 stops on rewardTransArr[2]
		/// and shows LotteryList[2].
		/// </summary>
		private int rewardIndex;
		private List<int> rewardList;
		private List<GameObject> RewardItemList = new List<GameObject>();
		/// <summary>
		/// Set during an animated run so the buy buttons drop clicks until ShowReward clears it.
		/// </summary>
		private bool isOnClickPlaying;
		private Transform showlistPnl;
		private GameObject sp_obj;
		private SkeletonGraphic sp_get;
		private Toggle toggle;

		private string lblRefreshVal = "0";

		private bool bRemove;
		private Coroutine m_coroutine;
		public InnMediator(GameObject root) : base(NAME)
		{

			_root = root;
			toggle = root.GetChildComponent<Toggle>("Toggle");
			// Any non-empty stored INN_ANIMATION value restores the toggle as on; when on,
			// HandleNotification skips the halo run.
			if (XMLManage.Instance.getVal("INN_ANIMATION") != "")
			{
				toggle.isOn = true;
			}
			else
			{
				toggle.isOn = false;
			}
			toggle.onValueChanged.AddListener(delegate (bool b) {
				if (b)
				{
					XMLManage.Instance.Change("INN_ANIMATION", "1");
				}
				else
				{
					XMLManage.Instance.Change("INN_ANIMATION", "");
				}
			});

			root.GetChildComponent<Button>("btnPnl/btnBuy1").onClick.AddListener(delegate
			{

				// Clicks during an animated run are dropped; the draw result arrives later as
				// INN_LOTTERY_SUCCESS.
				if (isOnClickPlaying)
				{
					return;
				}

				
				proxy.lottery(1);

				AudioManager.Am.PlaySound("open_loot_box.wav");

			});

			root.GetChildComponent<LocaleForText>("btnPnl/btnBuy1/lblTips").getTextMethodDelegate = UpdateBtn1Tips;

			// Shown in place of btnBuy1 when the single-draw count is 0 (see ShowBtn), but sends
			// the same one-draw request.
			root.GetChildComponent<Button>("btnPnl/btnBuyFree").onClick.AddListener(delegate
			{

				if (isOnClickPlaying)
				{
					return;
				}

				proxy.lottery(1);
				AudioManager.Am.PlaySound("open_loot_box.wav");
			});

			root.GetChildComponent<Button>("btnPnl/btnBuy5").onClick.AddListener(delegate
			{

				if (isOnClickPlaying)
				{
					return;
				}


				proxy.lottery(5);
				AudioManager.Am.PlaySound("open_loot_box.wav");

			});

			root.GetChildComponent<LocaleForText>("btnPnl/btnBuy5/lblTips").getTextMethodDelegate = UpdateBtn5Tips;

			Button btnRefresh = root.GetChildComponent<Button>("btnRefresh");
			btnRefresh.onClick.AddListener(delegate
			{
				// The prompt uses lblRefreshVal, filled from lottery_refresh_req further down; a
				// successful refresh comes back as INN_LOTTERY_REFRESH_SUCCESS and redraws the
				// slots through Show.
				AlertRequest.Instance.show(AlertRequest.ButtonType.YesAndNo, () => {
					proxy.RefreshLottery();
				}, String.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "RefreshInnTips"), lblRefreshVal));

			});
			lblRefreshVal = ConfigDataUtils.Instance().GetVal("lottery_refresh_req").ToString();
			btnRefresh.gameObject.GetChildComponent<TextMeshProUGUI>("lblReq").text = lblRefreshVal.ToString();

			root.GetChildComponent<Button>("pnlPrivacy").onClick.AddListener(delegate
			{

				SimpleLoader.LoadSceneAsync("LootRewardOddsScene", null, LoadSceneMode.Additive, false);


			});

			// Loads the Spine effect played over a won slot; SetHaloPos needs sp_obj and sp_get
			// set by the time a run lands.
			SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabCommon, "lottery", delegate (GameObject go)
			{
				if(bRemove)
				{
					return;
				}

				this.sp_obj = go;

				go.transform.SetParent(this._root.transform, false);
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.Euler(0,0,0);
				go.transform.localScale = Vector3.one;
				go.name = "lottery";
				go.SetActive(false);

				this.sp_get = go.GetComponent<SkeletonGraphic>();
				this.sp_get.AnimationState.SetAnimation(0, "animation", false);

			});

			// Fetched before Show at the end of the constructor, which reads LotteryList.
			proxy = Facade.RetrieveProxy("InnProxy") as InnProxy;
			HaloImgTransform = root.GetChildComponent<Image>("imgHalo").transform;
			rewardImgTran = _root.transform.Find("itemListPnl");
			showlistPnl = root.GetChildComponent<Image>("showPnl").transform;
			// Each child of itemListPnl is one prize slot; child order is the order the halo walks
			// and matches LotteryList indices.
			rewardTransArr = new Transform[rewardImgTran.childCount];
			for (int i = 0; i < rewardImgTran.childCount; i++)
			{
				rewardTransArr[i] = rewardImgTran.GetChild(i);
			}

			rewardTime = 0.6f;
			rewardTiming = 0;
			drawEnd = true;
			drawWinning = false;
			isOnClickPlaying = false;
			r_proxy = Facade.RetrieveProxy("RoleProxy") as HotFix_Common.RoleProxy;
			ConfigDataUtils.Instance().GetVal("twisted_inn_req");
			Show();
		}


		/// <summary>
		/// Luck_draw_times holds space-separated used counts, the first for single draws and the
		/// second for five-draw batches; with a daily total of 10 and "3 1" this shows 7.
		/// </summary>
		string UpdateBtn1Tips()
		{
			int total = int.Parse(ConfigDataUtils.Instance().GetVal("lottery_daily_times").ToString());
			string[] l = r_proxy.Data.Luck_draw_times.Split(' ');
			return LocaleManager.GetStringById(LocaleManager.SYSTEM, "Shop", "Tips_BuyTimes") + (total - int.Parse(l[0])).ToString();

		}

		/// <summary>
		/// Same calculation on the second count, so "3 1" against a total of 10 shows 9.
		/// </summary>
		string UpdateBtn5Tips()
		{
			int total = int.Parse(ConfigDataUtils.Instance().GetVal("lottery_daily_times").ToString());
			string[] l = r_proxy.Data.Luck_draw_times.Split(' ');
			return LocaleManager.GetStringById(LocaleManager.SYSTEM, "Shop", "Tips_BuyTimes") + (total - int.Parse(l[1])).ToString();

		}
		/// <summary>
		/// Fills slot i from LotteryList[i], so LotteryList needs at least as many entries as there
		/// are slots; the amount label is the third space-separated token of Loots.
		/// </summary>
		private void Show()
		{
			if(bRemove)
			{
				return;
			}

			for (int i = 0; i < rewardTransArr.Length; i++)
			{
				HotFix_Common.LotteryDetail model = proxy.LotteryList[i];
				Transform InnItemPnl = rewardTransArr[i];
				string path = model.Icon.ToString();
				// Sprites arrive later, so each callback rechecks bRemove before touching the
				// slot.
				SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, path, InnItemPnl, (sprite) => {
					if(!bRemove)
					{
						InnItemPnl.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
					}
					
				}, ".png");

				SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_" + model.Frame, InnItemPnl, (sprite) => {
					if (!bRemove)
					{
						InnItemPnl.Find("itemPnl/imgFrame").GetComponent<Image>().sprite = sprite;
					}
				}, ".png");

				InnItemPnl.Find("lblName").GetComponent<LocaleForText>().getTextMethodDelegate = model.GetName;
				InnItemPnl.Find("lblName").GetComponent<Text>().text = model.GetName();
				string amount = model.Loots.Split(' ')[2];
				InnItemPnl.Find("lblAmount").GetComponent<TextMeshProUGUI>().text = amount;
			}
			ShowBtn();

		}

		/// <summary>
		/// draw_costs index 0 belongs to btnBuy1 and index 1 to btnBuy5, matching arrPath.
		/// </summary>
		private void ShowBtn() 
		{

			string[] l = r_proxy.Data.Luck_draw_times.Split(' ');;
			object[] draw_costs = ConfigDataUtils.Instance().GetVal("lottery_req") as object[];

			string[] arrPath = new string[] { "btnPnl/btnBuy1", "btnPnl/btnBuy5" };
			if (int.Parse(l[0]) == 0)
			{
				_root.GetChildComponent<Button>("btnPnl/btnBuyFree").gameObject.SetActive(true);
				_root.GetChildComponent<Button>("btnPnl/btnBuy1").gameObject.SetActive(false);
			}
			else
			{

				_root.GetChildComponent<Button>("btnPnl/btnBuyFree").gameObject.SetActive(false);
				_root.GetChildComponent<Button>("btnPnl/btnBuy1").gameObject.SetActive(true);
			}
			for (int i = 1; i <= 2; i++)
			{
				GameObject tips = _root.transform.Find(arrPath[i - 1]).gameObject;
				int total = int.Parse(ConfigDataUtils.Instance().GetVal("lottery_daily_times").ToString());
				tips.GetChildComponent<Text>("lblTips").text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "Shop", "Tips_BuyTimes") + (total - int.Parse(l[i - 1])).ToString();
				tips.GetChildComponent<TextMeshProUGUI>("lblStone").text = draw_costs[i - 1].ToString();

			}

		}

		/// <summary>
		/// Starts an animated run from retval: removes the previous icons, takes the first tag as
		/// the stop slot and keeps the rest for PlaySpineEnd; tag_list needs at least one entry.
		/// </summary>
		private void LuckDraw()
		{
			if (isOnClickPlaying)
			{
				return;
			}

			for (int i = 0; i < RewardItemList.Count; i++)
			{
				UnityEngine.Object.Destroy(RewardItemList[i]);
			}

			RewardItemList = new List<GameObject>();

			IEnumerable l = retval["tag_list"] as IEnumerable;
			rewardList = new List<int>();
			foreach (int i in l)
			{
				rewardList.Add(i);
			}

			rewardIndex = rewardList[0] - 1;
			rewardList.RemoveAt(0);
			isOnClickPlaying = true;
			drawEnd = false;
			drawWinning = false;

			// Stops an earlier StartDrawAni so two coroutines do not rewrite rewardTime and
			// drawWinning together.
			if(m_coroutine != null)
			{
				CoroutineManager.StopCoroutine(m_coroutine);
			}
			m_coroutine = CoroutineManager.DoCoroutine(StartDrawAni());
		}


		/// <summary>
		/// The step delay goes from 0.4 s to about 0.1 s over three 0.1 s ticks, holds 0.5 s, rises
		/// to about 0.2 s over two ticks, and 0.5 s later lets the halo stop.
		/// </summary>
		IEnumerator StartDrawAni()
		{
			rewardTime = 0.4f;
			for (int i = 0; i < 3; i++)
			{
				yield return new WaitForSeconds(0.1f);
				rewardTime = rewardTime - 0.1f;
			}

			yield return new WaitForSeconds(0.5f);

			for (int i = 0; i < 2; i++)
			{
				yield return new WaitForSeconds(0.1f);
				rewardTime = rewardTime + 0.05f;
			}

			yield return new WaitForSeconds(0.5f);


			drawWinning = true;

		}

		public void Update()
		{
			if (drawEnd)
			{
				return;
			}

			if(bRemove)
			{
				return;
			}

			rewardTiming += Time.deltaTime;
			// Advances one slot per elapsed rewardTime, wrapping from the last slot back to 0.
			if (rewardTiming >=rewardTime)
			{
				rewardTiming = 0;
				haloIndex++;
				if (haloIndex >= rewardTransArr.Length)
				{
					haloIndex = 0;
				}

				SetHaloPos(haloIndex);
			}
		}
		/// <summary>
		/// Every step moves the halo and plays the tick sound; only a step onto rewardIndex after
		/// drawWinning adds the prize icon, ends the run and plays the effect.
		/// </summary>
		private void SetHaloPos(int index)
		{
			HaloImgTransform.position = rewardTransArr[index].position;
			AudioManager.Am.PlaySound("loot_start.wav");
			if (!drawWinning)
			{
				return;
			}

			if (index != rewardIndex)
			{
				return;
			}

			SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "itemPnl", delegate (GameObject item) {
				if(bRemove)
				{
					return;
				}

				GameObject clone = UnityEngine.Object.Instantiate<GameObject>(item);

				HotFix_Common.LotteryDetail model = proxy.LotteryList[rewardIndex];

				SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, model.Icon, clone, (sprite) => {
					
					if (!bRemove)
					{
						clone.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
					}
					
				}, ".png");

				SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_" + model.Frame, clone, (sprite) => {
					if (!bRemove)
					{
						clone.transform.Find("imgFrame").GetComponent<Image>().sprite = sprite;
					}
				}, ".png");
				clone.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				clone.GetComponent<Transform>().SetParent(showlistPnl, false);
				RewardItemList.Add(clone);
			});

			// Set before the icon prefab loads, so Update holds the halo here while the effect
			// plays.
			drawEnd = true;

			sp_obj.transform.position = rewardTransArr[index].position;
			sp_obj.gameObject.SetActive(true);
			sp_get.AnimationState.SetAnimation(0, "animation", false);
			// OnCompletes removes this handler, so it fires once per landing.
			sp_get.AnimationState.Complete += this.OnCompletes;
		}

		private void OnCompletes(Spine.TrackEntry entry)
		{
			sp_obj.gameObject.SetActive(false);
			sp_get.AnimationState.Complete -= this.OnCompletes;
			PlaySpineEnd();
		}
		/// <summary>
		/// For tags 4, 2, 7 the halo stops on slots 3, 1, then 6, after which ShowReward ends the
		/// run.
		/// </summary>
		private void PlaySpineEnd()
		{
			if (rewardList.Count > 0)
			{
				rewardIndex = rewardList[0] - 1;
				rewardList.RemoveAt(0);
				CoroutineManager.DoCoroutine(ContinueDrawAni());
			}
			else
			{
				CoroutineManager.DoCoroutine(ShowReward());
			}

		}

		/// <summary>
		/// Restarts from the current slot: the delay drops from 0.5 s to about 0.1 s over four
		/// ticks, and one second later the next stop is allowed.
		/// </summary>
		IEnumerator ContinueDrawAni()
		{
			yield return new WaitForSeconds(0);
			isOnClickPlaying = true;
			drawEnd = false;
			drawWinning = false;
			rewardTime = 0.5f;
			for (int i = 0; i < 4; i++)
			{
				yield return new WaitForSeconds(0.1f);
				rewardTime = rewardTime - 0.1f;
			}

			yield return new WaitForSeconds(1f);

			drawWinning = true;
		}


		IEnumerator ShowReward()
		{
			yield return new WaitForSeconds(0);
			isOnClickPlaying = false;
			GetItemManager.Instance.show(retval["show_list"]);
		}

		#region PMF Functions

		public override IList<string> ListNotificationInterests()
		{
			List<string> m_NotifyList = new List<string>();
			m_NotifyList.Add(NotifyConst.INN_LOTTERY_SUCCESS);
			m_NotifyList.Add(NotifyConst.INN_LOTTERY_REFRESH_SUCCESS);
			return m_NotifyList;
		}

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case NotifyConst.INN_LOTTERY_SUCCESS:
					{
						// Kept for LuckDraw and ShowReward; ShowBtn runs first so the counts
						// reflect this draw on both paths.
						retval = notification.Body as AMFObject;

						ShowBtn();

						// With the toggle on, all icons are built in one prefab callback and the
						// reward display opens right away, while isOnClickPlaying stays false.
						if (toggle.isOn == true)
						{
							for (int i = 0; i < RewardItemList.Count; i++)
							{
								UnityEngine.Object.Destroy(RewardItemList[i]);
							}

							RewardItemList = new List<GameObject>();

							IEnumerable l = retval["tag_list"] as IEnumerable;
							rewardList = new List<int>();
							SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "itemPnl", delegate (GameObject item) {
								if (bRemove)
								{
									return;
								}

								// l is enumerated only when the prefab arrives, making one icon
								// per tag at LotteryList index tag minus one.
								foreach (int i in l)
								{
									int index = i - 1;

									HotFix_Common.LotteryDetail model = proxy.LotteryList[index];
									GameObject clone = UnityEngine.Object.Instantiate<GameObject>(item);

									SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, model.Icon, clone, (sprite) => {

										if (!bRemove)
										{
											clone.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
										}

									}, ".png");

									SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_" + model.Frame, clone, (sprite) => {
										if (!bRemove)
										{
											clone.transform.Find("imgFrame").GetComponent<Image>().sprite = sprite;
										}
									}, ".png");

									clone.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
									clone.GetComponent<Transform>().SetParent(showlistPnl, false);
									RewardItemList.Add(clone);
								}
								
							});


							GetItemManager.Instance.show(retval["show_list"]);

						}
						else
						{
							LuckDraw();
						}

					}

					break;

				case NotifyConst.INN_LOTTERY_REFRESH_SUCCESS:
					{
						Show();
					}
					break;

				default:
					break;
			}
		}

		public override void OnRemove()
		{
			// Makes pending loads and Update exit; the stored StartDrawAni coroutine is then
			// stopped.
			bRemove = true;

			if(m_coroutine != null)
			{
				CoroutineManager.StopCoroutine(m_coroutine);
			}
		}

		#endregion
	}
}

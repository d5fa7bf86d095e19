/*
 * A PureMVC mediator for the card collection screen. It filters the card catalogue by race, energy
 * cost and owned-or-all, then lays the matching cards out in a grid. The constructor wires the
 * filter buttons, sizes the grid to the screen and starts loading the card prefab. Once the prefab
 * loads, the grid cells are sized and "all" is selected, which draws the first view. Each filter
 * change calls UpdateView, which rebuilds cardList and restarts the ShowCard coroutine. Level-up,
 * FENJIE and compose notifications refresh one card panel in place by id, and OnRemove stops any
 * unfinished build.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
	public class CardView : Mediator
	{
		new public const string NAME = "CardView";
		public GameObject item;
		GameObject parent;
		/// <summary>
		/// SetGridPanel overwrites this through its out parameter once the prefab has loaded.
		/// </summary>
		int _card_page_amount = 12;

		Button btnHave;
		Button btnAll;

		/// <summary>
		/// Its int value picks the button "typePnl/btnType" + n, so RaceType values must match
		/// those button digits.
		/// </summary>
		[SerializeField] RaceType select_card_race_ = RaceType.Race_Human;
		/// <summary>
		/// 0 means no energy filter; 1 to 5 match the buttons energyPnl/item1 to item5.
		/// </summary>
		int select_card_consume_ = 0;
		public enum CardHasState
		{
			Have,
			ALL
		}
		/// <summary>
		/// Starts as Have, the first enum member, so the OnClickAllCardButton call after the prefab
		/// loads switches to ALL and draws the first view.
		/// </summary>
		CardHasState select_all_card;

		Button select_card_type_btn_;
		Button select_card_consum_btn_;
		[SerializeField] GameObject _root;
		/// <summary>
		/// Set by OnRemove; ShowCard and AddItem check it to stop building cards.
		/// </summary>
		bool bRemove;

		/// <summary>
		/// Static, so it holds the column count from the most recently built view for every caller.
		/// </summary>
		public static int CardColAmount;

		float centerCardScale = 1;
		Vector2 centerCardSize = Vector2.one;
		List<GameObject> itemList = new List<GameObject>();
		List<GameObject> cardPnlList = new List<GameObject>();
		List<Card> cardList = new List<Card>();

		List<Color32> golwList = new List<Color32>()
		{
			new Color32((byte)11,(byte)116,(byte)206,255),
			new Color32((byte)0,(byte)178,(byte)113,255),
			new Color32((byte)226,(byte)148,(byte)44,255)
		};

		List<Color32> backgolwList = new List<Color32>()
		{
			new Color32((byte)121,(byte)234,(byte)255,255),
			new Color32((byte)255,(byte)243,(byte)0,255),
			new Color32((byte)255,(byte)80,(byte)0,255)
		};

		public CardView(GameObject root) : base(NAME)
		{
			_root = root;
			btnHave = GameUtility.GetChildComponent<Button>(root, "typePnl/btnHave");
			btnHave.onClick.AddListener(OnClickMyHaveCardButton);
			btnAll = GameUtility.GetChildComponent<Button>(root, "typePnl/btnAll");
			btnAll.onClick.AddListener(OnClickAllCardButton);
			roleProxy = (RoleProxy)this.Facade.RetrieveProxy("RoleProxy");
			proxy = (CardProxy)Facade.RetrieveProxy("CardProxy");
			ArenaProxy arenaProxy = (ArenaProxy)Facade.RetrieveProxy("ArenaProxy");

			parent = root.transform.Find("itemList/Viewport/Content").gameObject;
			select_card_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType" + (int)select_card_race_);
			GameUtility.GetChildComponent<Image>(_root, "typePnl/" + select_card_type_btn_.name + "/imgSelect").gameObject.SetActive(true);
			var rootCanvasScaler = _root.transform.GetComponent<CanvasScaler>();

            #region 手机适配

            var width = 0f;
			// Example: 1920x1080 gives a ratio of 1.777, above 1.775, so width = 1440 / 1080 *
			// 1920 = 2560. Narrower screens take the else branch, where width always works out to
			// 2560.
			if (((float)Screen.width / (float)Screen.height) > 1.775f)
			{
				width = 1440f / Screen.height * Screen.width;
			}
			else
			{
				var ratio = Screen.width / 2560f;
				width = Screen.width / ratio;
			}
			var btnWidth = 660f;
			var leftWidth = width - btnWidth;
			var colAmount = 1;
			// The first column needs only cellSize.x and each further column needs cell plus
			// spacing. Example: 1900 left, cell 300, spacing 20: 1600, 1280, 960, 640, 320, then
			// 0. That gives 5 columns, because an exact fit of 0 is not counted.
			leftWidth -= parent.GetComponent<GridLayoutGroup>().cellSize.x;
			while (leftWidth > 0)
			{
				leftWidth -= parent.GetComponent<GridLayoutGroup>().cellSize.x + parent.GetComponent<GridLayoutGroup>().spacing.x;
				if (leftWidth > 0)
				{
					colAmount++;
				}
            }
            // This is the space left after colAmount columns, with one spacing added back because
            // n columns have n - 1 gaps. For the example: 1900 - 5 * 320 + 20 = 320. Half of it
            // (160) moves the content's left edge to centre the grid.
            var realLeftWidth = width - btnWidth - colAmount * (parent.GetComponent<GridLayoutGroup>().cellSize.x + parent.GetComponent<GridLayoutGroup>().spacing.x) + parent.GetComponent<GridLayoutGroup>().spacing.x;
			var parentRectTransform = parent.GetComponent<RectTransform>();
			parentRectTransform.offsetMin = new Vector2(parentRectTransform.offsetMin.x + realLeftWidth / 2, parentRectTransform.offsetMin.y);
			
			CardColAmount = colAmount;

            #endregion

            #region 角色皮肤解锁

            object[] unlock_ladder = ConfigDataUtils.Instance().GetVal("race_open_req_arena_ladder") as object[];
			if (unlock_ladder == null)
			{
				unlock_ladder = new object[3] { 0, 0, 0 };
			}
			for (int i = 1; i <= 3; i++)
			{
				Button btn = GameUtility.GetChildComponent<Button>(root, "typePnl/btnType" + i);
				int _req_ladder = int.Parse(unlock_ladder[i - 1].ToString());
				if (arenaProxy.Data.BestLadder >= _req_ladder)//解锁竞技场对应等级，开放对应职业的卡包
				{
					btn.onClick.AddListener(() =>
					{
						// The race comes from the last character of the button name. Clicking the
						// race that is already selected does nothing, so a race can't be
						// deselected this way.
						RaceType race = (RaceType)int.Parse(btn.name.Substring(btn.name.Length - 1));
						if (select_card_race_ != race)
						{
							select_card_race_ = race;
							if (select_card_type_btn_ != null)
							{
								GameUtility.GetChildComponent<Image>(_root, "typePnl/" + select_card_type_btn_.name + "/imgSelect").gameObject.SetActive(false);
							}
							// Race_None clears the highlighted-button reference, so the next
							// change has nothing to unhighlight.
							if (select_card_race_ != RaceType.Race_None)
							{
								select_card_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType" + (int)select_card_race_);
								GameUtility.GetChildComponent<Image>(_root, "typePnl/" + select_card_type_btn_.name + "/imgSelect").gameObject.SetActive(true);
							}
							else
                            {
								select_card_type_btn_ = null;
							}
							UpdateView();
						}
					});
				}
                else
                {
					// A locked race button only shows the alert with the required ladder and never
					// changes the filter.
					BtnAddLockUtils.AddLock(btn);
					btn.onClick.AddListener(() =>
					{
						string _ladder_name = LocaleManager.GetStringById(LocaleManager.ARENA_LADDER, null, _req_ladder.ToString());
						AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Troop", "Open_Req_Ladder"), _ladder_name));
					});
                }
			}
            #endregion

			for (int i = 1; i <= 5; i++)
			{
				var btn = GameUtility.GetChildComponent<Button>(root, "energyPnl/item" + i);
				btn.onClick.AddListener(() =>
				{
					// The energy cost is the last digit of the button name, so buttons must be
					// named item1 to item5.
					int consume = int.Parse(btn.name.Substring(btn.name.Length - 1));

					// If a button is already highlighted, its plain "card_energy_" sprite is
					// loaded first, and the filter changes only inside that callback. Example:
					// with 3 selected, clicking 3 resets it and sets the cost to 0 (no filter).
					// Clicking 4 instead resets 3, sets the cost to 4 and highlights item4.
					if (select_card_consum_btn_ != null)
					{
						GameObject _energy = _root.transform.Find("energyPnl/" + select_card_consum_btn_.name).gameObject;
						SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_" + select_card_consume_, _energy, delegate (Sprite sprite)
						{
							_energy.GetComponent<Image>().sprite = sprite;
							if (select_card_consume_ == consume)
							{
								select_card_consume_ = 0;
							}
							else
							{
								select_card_consume_ = consume;
							}

							if (select_card_consume_ > 0)
							{
								select_card_consum_btn_ = GameUtility.GetChildComponent<Button>(_root, "energyPnl/item" + select_card_consume_);
								// _energy is reassigned so the nested callback sets the sprite on
								// the newly selected button, not the old one.
								_energy = _root.transform.Find("energyPnl/" + select_card_consum_btn_.name).gameObject;
								SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_select_" + select_card_consume_, _energy,
									delegate (Sprite sprite1)
									{
										_energy.GetComponent<Image>().sprite = sprite1;
									}, ".png");
							}
							else
							{
								select_card_consum_btn_ = null;
							}

							UpdateView();
						}, ".png");
					}
					else
					{
						// With nothing highlighted there is no sprite to restore, so the filter
						// changes at once.
						if (select_card_consume_ == consume)
						{
							select_card_consume_ = 0;
						}
						else
						{
							select_card_consume_ = consume;
						}

						if (select_card_consume_ > 0)
						{
							select_card_consum_btn_ = GameUtility.GetChildComponent<Button>(_root, "energyPnl/item" + select_card_consume_);
							GameObject _energy = _root.transform.Find("energyPnl/" + select_card_consum_btn_.name).gameObject;
							SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_select_" + select_card_consume_, _energy, delegate (Sprite sprite)
							{
								_energy.GetComponent<Image>().sprite = sprite;
							}, ".png");
						}
						else
						{
							select_card_consum_btn_ = null;
						}

						UpdateView();
					}
				});
			}

			// item stays null until this callback runs; ShowCard waits for it.
			SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "card_item", delegate (GameObject prefab)
			{
				item = prefab;
				SetGridPanel(parent, out _card_page_amount, out centerCardScale, out centerCardSize);
				OnClickAllCardButton();
			});
		}

        /// <summary>
        /// cardScale is the cell height divided by the prefab height, and the cell width is
        /// rescaled to keep the prefab's aspect. Example: cell height 400 and a 200x300 prefab give
        /// a scale of 1.333 and a width of 266.7. n columns take n * cell + (n - 1) * spacing,
        /// which is why spacing is added to the panel width before dividing. pageAmount is the
        /// number of columns times the number of rows.
        /// </summary>
        private void SetGridPanel(GameObject panel, out int pageAmount, out float cardScale, out Vector2 cardSize)
        {
			var grid = panel.GetComponent<GridLayoutGroup>();
			var panelRect = panel.GetComponent<RectTransform>();

			var itemRect = item.GetComponent<RectTransform>().rect;

			cardScale = grid.cellSize.y / itemRect.height;
			panelRect.rotation = Quaternion.Euler(0, 0, 0);
			var itemNewWidth = cardScale * itemRect.width;
			grid.cellSize = new Vector2(itemNewWidth, grid.cellSize.y);
			var heightAmount = (int)Mathf.Floor(panelRect.rect.height / grid.cellSize.y);
			var widthAmount = (int)Mathf.Floor((panelRect.rect.width + grid.spacing.x) / (grid.cellSize.x + grid.spacing.x));
			pageAmount = widthAmount * heightAmount;

			float gridWidth = widthAmount * (itemNewWidth + grid.spacing.x) - grid.spacing.x;
			float newX = (panelRect.rect.width - gridWidth) / 2;
			cardSize = new Vector2(grid.cellSize.x, grid.cellSize.y);
		}

		CardProxy proxy;
		RoleProxy roleProxy;
		void OnClickLevelUpButton()
		{
			proxy.level_up(1);
		}

		/// <summary>
		/// Shows imgSelect and hides imgBg when selected, and the reverse when not.
		/// </summary>
		void SetButtonSelected(GameObject btn, bool value)
		{
			GameUtility.GetChildComponent<Image>(btn, "imgSelect").gameObject.SetActive(value);
			GameUtility.GetChildComponent<Image>(btn, "imgBg").gameObject.SetActive(!value);
		}

		void OnClickMyHaveCardButton()
		{
			// Acts only when the state changes, so tapping the active button again does not
			// redraw.
			if (select_all_card == CardHasState.ALL)
			{
				select_all_card = CardHasState.Have;
				SetButtonSelected(btnHave.gameObject, true);
				SetButtonSelected(btnAll.gameObject, false);
				UpdateView();
			}
		}

		void OnClickAllCardButton()
		{
			if (select_all_card == CardHasState.Have)
			{
				select_all_card = CardHasState.ALL;
				SetButtonSelected(btnHave.gameObject, false);
				SetButtonSelected(btnAll.gameObject, true);
				UpdateView();
			}
		}

		Coroutine m_coroutine;

		/// <summary>
		/// Stops any running ShowCard so two builds never add items at the same time.
		/// </summary>
		void UpdateView()
		{
			if (m_coroutine != null)
			{
				CoroutineManager.StopCoroutine(m_coroutine);
			}
			cardList = new List<Card>();
			List<Card> tmpList = new List<Card>();
			for (int i = 0; i < CardManager.Instance.list.Count; i++)
			{
				int cardId = CardManager.Instance.list[i].cardId;
				// Cards that are missing from proxy.info keep this Card built from the catalogue
				// id.
				Card card = new Card(0, 0, cardId);
				Card card_tmp = proxy.info.GetCardById(cardId);
				if (card_tmp != null)
				{
					card = card_tmp;
				}
				//筛选
				if (select_card_race_ == RaceType.Race_None || select_card_race_ == card._base.cardRace || card._base.cardRace == RaceType.Race_None)//职业判定
				{
					if (select_card_consume_ == 0 || card._base.cardEnergy == select_card_consume_)//消耗判定
					{
						if (card._base.cardInList)//卡牌列表中卡牌，剔除古神卡
						{
							// Owned cards go straight into cardList. Unowned ones are gathered
							// only in ALL mode and appended afterwards, so owned cards always come
							// first, each group in catalogue order.
							if (card.Amount > 0)
							{
								card.bHave = true;
								cardList.Add(card);
							}
							else
							{
								card.bHave = false;
								if (select_all_card == CardHasState.ALL)
								{
									tmpList.Add(card);
								}
							}
						}
					}
				}
			}
			if (select_all_card == CardHasState.ALL)
			{
				cardList.AddRange(tmpList);
			}
			m_coroutine = CoroutineManager.DoCoroutine(ShowCard());
		}

		/// <summary>
		/// Destroys the previous items, then adds cards across frames. Since n always equals i, the
		/// coroutine yields after cards 0, 2, 4 and so on: the first frame shows one card and each
		/// later frame shows two.
		/// </summary>
		IEnumerator ShowCard()
		{
			// A filter tapped before the card prefab has loaded waits for it.
			while (item == null)
			{
				yield return null;
			}
			for (var i = 0; i < itemList.Count; i++)
			{
				GameObject.Destroy(itemList[i]);
			}
			itemList = new List<GameObject>();
			cardPnlList = new List<GameObject>();
			// Cleared at each rebuild; OnRemove sets it while a build is running so the loop
			// breaks.
			bRemove = false;
			for (int n = 0, i = 0; i < cardList.Count; n++, i++)
			{
				if (bRemove)
				{
					break;
				}
				AddItem(cardList[i]);

                if (n % 2 == 0)
                {
					yield return null;
                }
			}
			yield return null;
		}

		/// <summary>
		/// Returns early after OnRemove, which clears _root.
		/// </summary>
		void AddItem(Card c)
		{
			if (bRemove || _root == null)
			{
				return;
			}
			// The grid lays out a plain wrapper sized to the cell. The prefab instance is scaled
			// by centerCardScale and offset by half the cell inside it.
			GameObject item_new = new GameObject();
			item_new.name = c._base.cardName;
			item_new.AddComponent<RectTransform>().sizeDelta = new Vector2(centerCardSize.x, centerCardSize.y);
			item_new.transform.SetParent(parent.GetComponent<Transform>(), false);
			if (!bRemove)
			{
				GameObject newObj = GameObject.Instantiate(item);
				GameObject cardPnl = newObj.transform.Find("cardPnl").gameObject;
				// UpdateCardViewById finds panels by this name.
				cardPnl.name = "card_id_" + c._base.cardId;
				CardPnlSetUtils.Set(cardPnl, c, c.Amount);

				// Turns on imgTips when CardShowTips accepts the card level requirement list and
				// the player's Stone.
				if (c.CardShowTips(proxy.info.card_level_req_list, roleProxy.Data.Stone))
				{
					cardPnl.transform.Find("imgTips").gameObject.SetActive(true);
				}

				newObj.transform.localScale = Vector3.one * centerCardScale;
				newObj.transform.localPosition = new Vector3(centerCardSize.x / 2, centerCardSize.y / 2, 0);
				newObj.GetComponent<Transform>().SetParent(item_new.transform, false);
				newObj.GetComponent<Button>().onClick.AddListener(() => CardInfoRequest.Instance.Show(c.Card_id));
	
				if (!c.bHave)
				{
					SetGray(cardPnl);
				}
                else
                {
					ClearGray(cardPnl);
				}
                cardPnlList.Add(cardPnl);
				itemList.Add(item_new);
			}
		}

		/// <summary>
		/// Each of the three images gets the shared Gray material.
		/// </summary>
		void SetGray(GameObject a)
		{
			a.transform.Find("Mask/imgHead").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
			a.transform.Find("Mask/Glow").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
			a.transform.Find("imgBg").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;

		}
		void ClearGray(GameObject a)
		{
			// Setting the material to null makes Unity fall back to the default UI material.
			a.transform.Find("Mask/imgHead").GetComponent<Image>().material = null;
			a.transform.Find("Mask/Glow").GetComponent<Image>().material = null;
			a.transform.Find("imgBg").GetComponent<Image>().material = null;

		}
		/// <summary>
		/// Finds the panel by its card_id_ name and refreshes its label, level sprite and greying
		/// from proxy data. The card is not filtered again, so a card stays shown even if its
		/// amount now fails the current filter.
		/// </summary>
		public void UpdateCardViewById(int card_id)
		{
			for (int i = 0; i < cardPnlList.Count; i++)
			{
				GameObject cardPnl = cardPnlList[i];
				if (cardPnl.name == "card_id_" + card_id)
				{
					Card card = new Card(0, 0, card_id);
					Card card_tmp = proxy.info.GetCardById(card_id);
					if (card_tmp != null)
					{
						card = card_tmp;
					}
					cardPnl.transform.Find("lblName").GetComponent<Text>().text = card._base.cardName + " x" + card.Amount;
					SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_level_di_" + card.Level, cardPnl, delegate (Sprite sprite)
					{
						cardPnl.transform.Find("imgLevel").GetComponent<Image>().sprite = sprite;
					}, ".png");
					// Amount <= 0 gives the same result as the bHave rule used when the card was
					// built.
					if (card.Amount <= 0)
					{
						SetGray(cardPnl);
					}
                    else
                    {
						ClearGray(cardPnl);
					}

					// Hides the tip for a card that is in a troop and has reached the length of
					// its level list.
					if(card.inTroopAmount>0 && card.Level>=card._base.cardLevelList.Count)
					{
						cardPnl.transform.Find("imgTips").gameObject.SetActive(false);
					}
                }
			}
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> list = new List<string>();
			list.Add(NotiConst.CARD_LEVEL_UP_SUCCESS);
			list.Add(NotiConst.CARD_FENJIE_SUCCESS);
			list.Add(NotiConst.CARD_COMPOSE_SUCCESS);
			return list;
		}

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case NotiConst.CARD_LEVEL_UP_SUCCESS:
					// A level-up notification's body is the card id itself.
					UpdateCardViewById(int.Parse(notification.Body.ToString()));
					break;

				case NotiConst.CARD_FENJIE_SUCCESS:
					// FENJIE and compose notifications carry an AMFObject; only its "id" entry is
					// used, and a body without one is ignored.
					AMF.AMFObject obj1 = notification.Body as AMF.AMFObject;
					if (obj1.ContainsKey("id"))
					{
						UpdateCardViewById(int.Parse(obj1["id"].ToString()));
					}

					break;

				case NotiConst.CARD_COMPOSE_SUCCESS:
					AMF.AMFObject obj2 = notification.Body as AMF.AMFObject;

					if (obj2.ContainsKey("id"))
					{
						UpdateCardViewById(int.Parse(obj2["id"].ToString()));
					}

					break;

				default:
					break;
			}
		}

		public override void OnRemove()
		{
			// Stops card building in three ways: bRemove breaks the ShowCard loop, the null _root
			// makes AddItem return, and the running coroutine is halted.
			bRemove = true;
			_root = null;
			if (m_coroutine != null)
			{
				CoroutineManager.StopCoroutine(m_coroutine);
			}
		}
	}
}

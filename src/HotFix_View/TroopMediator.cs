/*
 * Runs the deck editor screen. The player drags owned cards from a filtered, paged grid into a
 * 25-card deck shown in a paged bottom strip, or drags deck cards back out. Setup is deferred to a
 * coroutine, and sizing and the first render wait until the shared card prefab has loaded. Every
 * edit goes straight into the loaded TroopInfo's detail list, and the visible lists are rebuilt
 * from that list. The type tabs switch between the editor, per-cost and per-type count bars, and a
 * read-only preview. Closing the screen can top up a short deck at random before saving, and a
 * save confirmation notification unloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace HotFix_View
{
    [RequireComponent(typeof(EventTrigger))]
    public class TroopMediator : Mediator
    {
        /// <summary>
        /// Hides the base mediator NAME so Facade registration and lookup use this key.
        /// </summary>
        public new const string NAME = "TroopMediator";

        private TroopProxy proxy;

        public GameObject item_select;
        public GameObject item;
        private GameObject card_parent;
        private GameObject _root;
        private RectTransform m_rt;

        /// <summary>
        /// True while a picked card follows the pointer. It is shared by the pointer handlers,
        /// update() and the type tabs, which ignore clicks during a drag.
        /// </summary>
        private bool bMove = false;

        /// <summary>
        /// Read from PlayerPrefs during setup. It picks the deck to load, becomes the owner id of
        /// new detail rows and is the key passed to saveTroop.
        /// </summary>
        private int select_troop_id;

        private CardProxy card_proxy;

        private GameObject troop_parent;

        /// <summary>
        /// Deck cards with inTroopAmount set. UpdateCard rebuilds this list on every call, so the
        /// bottom strip and the stats panels reflect only the most recent rebuild.
        /// </summary>
        private List<Card> troop_list;
        /// <summary>
        /// Library cards that pass the race and cost filters. Cards that can still be added come
        /// first.
        /// </summary>
        private List<Card> card_list;
        private List<GameObject> cardItemList = new List<GameObject>();
        private List<GameObject> troopItemList = new List<GameObject>();
        private List<GameObject> previewItemList = new List<GameObject>();

        /// <summary>
        /// Page numbers start at 1. SetGridPanel overwrites both page sizes below with the number
        /// of cells that fit each panel.
        /// </summary>
        private int _card_page = 1;
        private int _card_page_amount = 12;
        private int _troop_page = 1;
        private int _troop_page_amount = 7;

        /// <summary>
        /// 1 = edit view, 2 = count statistics, 3 = deck preview. The tab buttons set this value by
        /// parsing the last digit of their names.
        /// </summary>
        private int select_type = 1;
        /// <summary>
        /// Deck size cap. It is checked before a drag starts and on close, and it is shown as the
        /// denominator of the bottom counter.
        /// </summary>
        private int troop_max_amount = 25;
        /// <summary>
        /// Maximum copies of one card id in the deck. It gates dragging, graying out and auto-fill.
        /// </summary>
        private int _card_in_troop_amount = 3;

        private Card select_card;
        private TroopInfo t_info;

        /// <summary>
        /// Total copies in the deck, summed over troop_list during UpdateCard.
        /// </summary>
        private int troop_amount = 0;

        //牌组卡牌数量显示
        private TextMeshProUGUI lblTroopAmount;
        //编辑界面
        private GameObject editPnl;
        //牌数界面
        private GameObject countPnl;
        //预览界面
        private GameObject previewPnl;
        //底部界面
        private GameObject bottomPlane;

        //当前选中的卡牌消耗
        private int select_card_consume_ = 0;
        //当前选中的卡牌消耗按钮
        private Button select_card_consum_btn_ = null;

        //记录点击时间
        private long clickTimeStamp;
        //记录点击位置
        private Vector3 clickPoint;

        //是否活动界面主场景
        private bool bMainScene = false;
 		/// <summary>
 		/// Each panel's scale and size come from SetGridPanel once the prefab has loaded. They stay
 		/// at 1 until then.
 		/// </summary>
 		private float bottomCardScale = 1;
        private float centerCardScale = 1;
        private float previewCardScale = 1;
        private Vector2 bottomCardSize = Vector2.one;
        private Vector2 centerCardSize = Vector2.one;
        private Vector2 PreviewCardSize = Vector2.one;
        /// <summary>
        /// Stores the root and flags whether a scene named mainScene exists. Only in that scene
        /// does a short tap on a card open its detail view. The rest of the setup is handed to a
        /// coroutine.
        /// </summary>
        public TroopMediator(GameObject root) : base(NAME)
        {
            _root = root;

            if (SceneManager.GetSceneByName("mainScene").name == "mainScene")
            {
                bMainScene = true;
            }

            CoroutineManager.DoCoroutine(DelayShow());
        }

        /// <summary>
        /// Waits one frame, then finds the panels, wires every button and loads the deck. Card
        /// sizing and the first updateShow happen later, in the prefab-load callback at the end.
        /// Nothing is drawn before that callback runs.
        /// </summary>
        private IEnumerator DelayShow()
        {
            yield return null;

            troop_list = new List<Card>();
            editPnl = _root.transform.Find("editPnl").gameObject;
            card_parent = editPnl.transform.Find("cardPnl").gameObject;

            countPnl = _root.transform.Find("countPnl").gameObject;
            previewPnl = _root.transform.Find("previewPnl").gameObject;

            GameObject go1 = GameObject.CreatePrimitive(PrimitiveType.Plane);
            go1.GetComponent<Renderer>();
            UnityEngine.Object.Destroy(go1);

            select_troop_id = PlayerPrefs.GetInt("select_troop_id");

            proxy = (TroopProxy) Facade.RetrieveProxy("TroopProxy");

            GameUtility.GetChildComponent<Button>(editPnl, "arrow_right").onClick.AddListener(() =>
            {
                // Rounds the page count up. For example, 30 cards at 12 per page gives ceil(2.5) =
                // 3 pages, so the right arrow stops at page 3.
                float page_amount = Mathf.Ceil(card_list.Count / (float) _card_page_amount);
                if (_card_page < page_amount)
                {
                    _card_page++;
                    UpdateCard();
                }
            });

            bottomPlane = _root.transform.Find("bottomPlane").gameObject;
            lblTroopAmount = GameUtility.GetChildComponent<TextMeshProUGUI>(bottomPlane, "Image/lblTroopAmount");

            GameUtility.GetChildComponent<Button>(editPnl, "arrow_left").onClick.AddListener(() =>
            {
                if (_card_page > 1)
                {
                    _card_page--;
                    UpdateCard();
                }
            });

            GameUtility.GetChildComponent<Button>(bottomPlane, "arrow_right").onClick.AddListener(() =>
            {
                // The same rule applies to the bottom strip, but it counts distinct card entries
                // in troop_list, not total copies.
                float page_amount = Mathf.Ceil(troop_list.Count / (float) _troop_page_amount);
                if (_troop_page < page_amount)
                {
                    _troop_page++;
                    // Re-renders only the strip from the current troop_list. The library grid and
                    // the lists are not rebuilt.
                    UpdateInTroopCard();
                }
            });

            GameUtility.GetChildComponent<Button>(bottomPlane, "arrow_left").onClick.AddListener(() =>
            {
                if (_troop_page > 1)
                {
                    _troop_page--;
                    UpdateInTroopCard();
                }
            });

            GameUtility.GetChildComponent<Button>(_root, "topPlane/btnClose")
                .onClick.AddListener(OnClickCloseButton);

            card_proxy = (CardProxy) Facade.RetrieveProxy("CardProxy");

            // The TroopInfo held here is edited in place by updateTroopCard, and every rebuild
            // reads it.
            t_info = proxy.getTroopInfoById(select_troop_id);

            //初始化选择逻辑
            for (int i = 1; i < 4; i++)
            {
                // The loop covers tabs 1 to 3. Each listener reads its own button, because
                // btnSelect is declared inside the loop body.
                Button btnSelect = GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType" + i);
                
                btnSelect.onClick.AddListener(() =>
                {
                    
                    // For example, "btnType2" gives 2. The tab switches only when it differs from
                    // the current one and no card is being dragged.
                    int index = int.Parse(btnSelect.name.Substring(btnSelect.name.Length - 1));
                    if (select_type != index && !bMove)
                    {                        
                        select_type = index;
                        updateShow();
                    }
                }); 
            }

            // Cost filter buttons item1 to item5. Clicking the active cost clears the filter to 0,
            // and any other cost replaces it. For example, with 3 active, clicking 3 shows all
            // costs and clicking 5 shows cost 5 only.
            for (int k = 1; k <= 5; k++)
            {
                Button btn = GameUtility.GetChildComponent<Button>(editPnl, "energyPnl/item" + k);
                btn.onClick.AddListener(() =>
                {
                    int consume = int.Parse(btn.name.Substring(btn.name.Length - 1));
                    // When a cost is already highlighted, its button first gets its normal sprite
                    // back. The toggle and re-render then run inside that load callback, so they
                    // happen after the sprite arrives.
                    if (select_card_consum_btn_ != null)
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_" + select_card_consume_, editPnl, (sprite) =>
                        {
                            GameUtility.GetChildComponent<Image>(editPnl, "energyPnl/" + select_card_consum_btn_.name)
                                .sprite = sprite;
                            if (select_card_consume_ == consume)
                            {
                                select_card_consume_ = 0;
                            }
                            else
                                select_card_consume_ = consume;

                            if (select_card_consume_ > 0)
                            {
                                select_card_consum_btn_ = GameUtility.GetChildComponent<Button>(editPnl,
                                    "energyPnl/item" + select_card_consume_);
                                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_select_" + select_card_consume_, editPnl, (sprite1) =>
                                {
                                    GameUtility.GetChildComponent<Image>(editPnl, "energyPnl/" + select_card_consum_btn_.name)
                                        .sprite = sprite1;
                                },".png");
                            }
                            else
                                select_card_consum_btn_ = null;

                            // Resets to page 1, because the filtered list may be shorter than the
                            // current page reaches.
                            _card_page = 1;
                            show();
                        },".png");
                    }
                    else
                    {
                        // With no cost highlighted, the same toggle runs at once. Only the
                        // highlight sprite is loaded asynchronously.
                        if (select_card_consume_ == consume)
                        {
                            select_card_consume_ = 0;
                        }
                        else
                            select_card_consume_ = consume;

                        if (select_card_consume_ > 0)
                        {
                            select_card_consum_btn_ = GameUtility.GetChildComponent<Button>(editPnl,
                                "energyPnl/item" + select_card_consume_);
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_select_" + select_card_consume_, editPnl, (sprite) =>
                            {
                                GameUtility.GetChildComponent<Image>(editPnl, "energyPnl/" + select_card_consum_btn_.name)
                                    .sprite = sprite;
                            },".png");
                        }
                        else
                            select_card_consum_btn_ = null;


                        _card_page = 1;
                        show();

                    }
                });
            }

            // Everything that needs the card prefab's dimensions runs here: grid sizing for all
            // three panels, creating the drag proxy and the first render.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "card_item", (_item) =>
                {
                    item = _item;
                    troop_parent = _root.transform.Find("bottomPlane/Panel").gameObject;

                    SetGridPanel(card_parent,out _card_page_amount,out centerCardScale,out centerCardSize);
                    SetGridPanel(troop_parent,out _troop_page_amount,out bottomCardScale,out bottomCardSize);
                    int previewCount = 0;
                    // Only the scale and cell size matter for the preview panel, which scrolls.
                    // Its per-page count is discarded.
                    SetGridPanel(previewPnl.transform.Find("itemList/Viewport/Content").gameObject,out previewCount,out previewCardScale,out PreviewCardSize);
                    // A single hidden card instance, parented to the root. updateSselectItem
                    // refills it and it follows the pointer while dragging.
                    item_select = GameObject.Instantiate(item);
                    item_select.GetComponent<Transform>().SetParent(_root.GetComponent<Transform>(), false);
                    item_select.transform.localScale = Vector3.one * centerCardScale;
                    item_select.SetActive(false);
                    m_rt = item_select.GetComponent<RectTransform>();
                    updateShow();
                }
            );
        }

        /// <summary>
        /// Scales the card prefab to the grid's cell height and widens the cell to keep the
        /// prefab's aspect ratio. It then counts the cells that fit and insets the panel's left
        /// edge by half the leftover width. For example, with a 300x400 prefab and a 200-high cell,
        /// the scale is 0.5 and the cell is 150 wide. A 1050x420 panel with 20 spacing then holds
        /// floor(1070/170) = 6 columns and floor(420/200) = 2 rows, giving 12 per page. The row is
        /// 6*170-20 = 1000 wide, so the left edge moves in by 25.
        /// </summary>
        private void SetGridPanel(GameObject panel, out int pageAmount,out float cardScale, out Vector2 cardSize)
        {
            GridLayoutGroup panel1GridLayoutGroup = panel.GetComponent<GridLayoutGroup>();
            RectTransform panel1RectTransform = panel.GetComponent<RectTransform>();
            Rect rect = item.GetComponent<RectTransform>().rect;
            cardScale = panel1GridLayoutGroup.cellSize.y / rect.height;
            panel1RectTransform.rotation = Quaternion.Euler(0, 0, 0);
            float w = cardScale * rect.width;
            panel1GridLayoutGroup.cellSize = new Vector2(w, panel1GridLayoutGroup.cellSize.y);

            
            int rowAmount = (int)Mathf.Floor(panel1RectTransform.rect.height/ panel1GridLayoutGroup.cellSize.y);
            
            // Adds one spacing to the width because n cells have only n-1 gaps between them.
            int columAmount = (int)Mathf.Floor((panel1RectTransform.rect.width+panel1GridLayoutGroup.spacing.x)/(panel1GridLayoutGroup.cellSize.x+panel1GridLayoutGroup.spacing.x));
            pageAmount = columAmount * rowAmount;

            float panelWidth = columAmount * (w + panel1GridLayoutGroup.spacing.x) - panel1GridLayoutGroup.spacing.x;

            float deltaX = (panel1RectTransform.rect.width - panelWidth) / 2;
            panel1RectTransform.offsetMin= new Vector2(panel1RectTransform.offsetMin.x + deltaX,
                panel1RectTransform.offsetMin.y);
            cardSize = new Vector2(panel1GridLayoutGroup.cellSize.x, panel1GridLayoutGroup.cellSize.y);
        }

        /// <summary>
        /// A button shows its imgSelect child when selected and its imgBg child otherwise. The two
        /// are never shown together.
        /// </summary>
        private void SetButtonSelected(GameObject btn,bool value)
        {
            GameUtility.GetChildComponent<Image>(btn, "imgSelect").gameObject.SetActive(value);
            GameUtility.GetChildComponent<Image>(btn, "imgBg").gameObject.SetActive(!value);
        }

        /// <summary>
        /// Highlights the tab matching select_type and shows its panel. Any value other than 1 or 2
        /// falls through to the preview.
        /// </summary>
        private void updateShow()
        {
            if (select_type == 1)
            {
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType1").gameObject, true);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType2").gameObject, false);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType3").gameObject, false);
                show();

            }
            else if (select_type == 2)
            {
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType1").gameObject, false);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType2").gameObject, true);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType3").gameObject, false);
                updateCountPnl();
            }
            else
            {
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType1").gameObject, false);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType2").gameObject, false);
                SetButtonSelected(GameUtility.GetChild(_root, "typePnl/btnType3").gameObject, true);
                updatePreviewPnl();
            }
        }

        //显示编辑内容
        private void show()
        {
            editPnl.SetActive(true);
            bottomPlane.SetActive(true);
            countPnl.SetActive(false);
            previewPnl.SetActive(false);
            UpdateCard();
            UpdateInTroopCard();
        }

        //更新中间卡牌
        private void UpdateCard()
        {
            troop_list = new List<Card>();
            card_list = new List<Card>();
            List<List<Card>> temp_card_list = new List<List<Card>>();
            temp_card_list.Add(new List<Card>());
            temp_card_list.Add(new List<Card>());
            // Only cards of the deck's race or of undefined race, with cardInList set, reach the
            // library grid. Deck membership is recorded before this filter, so it does not affect
            // the deck list.
            RaceType raceType = t_info.Troop_race;
            troop_amount = 0;

            for (int i = 0; i < CardManager.Instance.list.Count; i++)
            {
                int card_id = CardManager.Instance.list[i].cardId;
                Card c = new Card(0, 0, card_id);
                Card c1 = card_proxy.info.GetCardById(card_id);
                if (c1 != null)
                {
                    c = c1;
                }

                int inTroopAmount = inTroopByCardId(t_info.Troop_list, c.Card_id);
                if (inTroopAmount > 0)
                {
                    c.inTroopAmount = inTroopAmount;
                    troop_list.Add(c);
                    troop_amount += inTroopAmount;
                }
                else
                    c.inTroopAmount = 0;

                //筛选牌库卡牌种族
                if ((raceType == c._base.cardRace || c._base.cardRace == RaceType.undefined) && c._base.cardInList)
                {
                    if (select_card_consume_ == 0 || c._base.cardEnergy == select_card_consume_)
                    {
                        // Addable means at least one owned copy is not already in the deck. For
                        // example, Amount 2 with inTroopAmount 2 goes to the second group.
                        if (c.Amount > c.inTroopAmount)
                        {
                            temp_card_list[0].Add(c);
                        }
                        else
                            temp_card_list[1].Add(c);
                    }
                   
                }   
            }

            //可添加的卡牌优先显示，不可添加的次之
            for (int i = 0; i < temp_card_list.Count; i++)
            {
                List<Card> temp_card = temp_card_list[i];
                for (int j = 0; j < temp_card.Count; j++)
                {
                    card_list.Add(temp_card[j]);
                }
            }

            //删除中间卡牌
            for (int i = 0; i < cardItemList.Count; i++)
            {
                UnityEngine.Object.Destroy(cardItemList[i]);
            }

            cardItemList = new List<GameObject>();

            for (int i = 0; i < _card_page_amount; i++)
            {
                // Turns a slot on the page into an index in the list. Page 2 with 12 per page
                // covers indexes 12 to 23, and slots past the end are skipped.
                int index = i + (_card_page - 1) * _card_page_amount;
                if (index < card_list.Count)
                    AddCardItem(card_list[index]);
            }
        }

        //更新牌组卡牌
        private void UpdateInTroopCard()
        {
            //删除底部卡牌
            for (int i = 0; i < troopItemList.Count; i++)
            {
                UnityEngine.Object.Destroy(troopItemList[i]);
            }

            troopItemList = new List<GameObject>();
            for (int i = 0; i < _troop_page_amount; i++)
            {
                int index = i + (_troop_page - 1) * _troop_page_amount;
                if (index < troop_list.Count)
                    AddTroopItem(troop_list[index]);
            }

            lblTroopAmount.text = troop_amount + "/" + troop_max_amount;
        }

        //显示牌数统计
        private void updateCountPnl()
        {
            editPnl.SetActive(false);
            bottomPlane.SetActive(false);
            countPnl.SetActive(true);
            previewPnl.SetActive(false);
            int max = 0;
            int max_type = 0;
            int all_cost = 0;
            int all_card = 0;
            List<int> energy_list = new List<int> {0, 0, 0, 0, 0};
            List<int> type_list = new List<int> {0, 0, 0};
            for (int i = 0; i < troop_list.Count; i++)
            {
                Card c = troop_list[i];
                int inTroopAmount = c.inTroopAmount;
                int consume = c._base.cardEnergy;
                int type = (int)c._base.cardType;
                // Values are shifted to zero-based indexes, so costs must lie in 1 to 5 and types
                // in 1 to 3, or the index is out of range.
                energy_list[consume - 1] += inTroopAmount;
                type_list[type - 1] += inTroopAmount;

                if (energy_list[consume - 1] > max)
                {
                    max = energy_list[consume - 1];
                }

                if (type_list[type - 1] > max_type)
                {
                    max = type_list[type - 1];
                }

                all_cost += inTroopAmount * consume;
                all_card += inTroopAmount;
            }

            for (int i = 0; i < 5; i++)
            {
                int count = energy_list[i];
                GameObject go = countPnl.transform.Find("energyPnl" + (i + 1)).gameObject;
                GameUtility.GetChildComponent<TextMeshProUGUI>(go, "TroopCountScrollbar/Slider01_Icon2/Text").text =
                    count.ToString();
                // Each bar is the share of all cards in the deck. Lerp clamps it to 0..1. An empty
                // deck counts as one card, so its bars and average show 0.
                float percent = count / (float) Mathf.Max(all_card, 1);
                GameUtility.GetChildComponent<Slider>(go, "TroopCountScrollbar").value = Mathf.Lerp(0, 1, percent);
            }

            for (int i = 0; i < 3; i++)
            {
                int count = type_list[i];
                GameObject go = countPnl.transform.Find("typePnl" + (i + 1)).gameObject;
                GameUtility.GetChildComponent<TextMeshProUGUI>(go, "TroopCountScrollbar/Slider01_Icon2/Text").text =
                    count.ToString();
                float percent = count / (float) Mathf.Max(all_card, 1);
                GameUtility.GetChildComponent<Slider>(go, "TroopCountScrollbar").value = Mathf.Lerp(0, 1, percent);
            }


            // The "F" format uses the default of two decimal places.
            GameUtility.GetChildComponent<Text>(countPnl, "lblVal").text =
                string.Format("{0:F}", all_cost / (float) Mathf.Max(all_card, 1));
        }

        //显示牌组预览
        private void updatePreviewPnl()
        {
            editPnl.SetActive(false);
            bottomPlane.SetActive(false);
            countPnl.SetActive(false);
            previewPnl.SetActive(true);
            for (int i = 0; i < previewItemList.Count; i++)
            {
                UnityEngine.Object.Destroy(previewItemList[i]);
            }

            previewItemList = new List<GameObject>();

            Transform content = previewPnl.transform.Find("itemList/Viewport/Content").transform;
            for (int i = 0; i < troop_list.Count; i++)
            {
                Card c = troop_list[i];
                GameObject item_parent = new GameObject();
                item_parent.name = c._base.cardName;
                // Each card sits in a plain wrapper sized to the grid cell, so the GridLayoutGroup
                // positions the wrapper. The card is centered in it by placing it at half the cell
                // size.
                item_parent.AddComponent<RectTransform>().sizeDelta = new Vector2(PreviewCardSize.x, PreviewCardSize.y);
                item_parent.transform.SetParent(content, false);
                GameObject card = GameObject.Instantiate(item);
                
                CardPnlSetUtils.Set(card.transform.Find("cardPnl").gameObject, c, c.inTroopAmount);
                card.transform.localScale = Vector3.one * previewCardScale;
                card.transform.localPosition = new Vector3(PreviewCardSize.x / 2, PreviewCardSize.y / 2, 0);
                card.GetComponent<Transform>().SetParent(item_parent.transform, false);
                card.GetComponent<Button>().onClick.AddListener(()=>
                {
                    CardInfoRequest.Instance.Show(c.Card_id, null);
                });
                previewItemList.Add(item_parent);
            }
        }

        /// <summary>
        /// Builds one library cell. Its badge shows the copies still addable, which is Amount minus
        /// inTroopAmount. The art is grayed when the per-card cap is reached or no copies are left,
        /// and pointer down and up handlers are attached.
        /// </summary>
        private void AddCardItem(Card c)
        {
            GameObject item_parent = new GameObject();
            item_parent.name = c._base.cardName;
            item_parent.AddComponent<RectTransform>().sizeDelta = new Vector2(centerCardSize.x, centerCardSize.y);
            item_parent.transform.SetParent(card_parent.GetComponent<Transform>(), false);
            GameObject card = GameObject.Instantiate(item);

            var bgCard = card.transform.Find("cardPnl").gameObject;
            CardPnlSetUtils.Set(bgCard, c, c.Amount - c.inTroopAmount);
            card.transform.localScale = Vector3.one * centerCardScale;
            card.transform.localPosition = new Vector3(centerCardSize.x / 2, centerCardSize.y / 2, 0);
            card.GetComponent<Transform>().SetParent(item_parent.transform, false);
            EventTrigger trigger;
            // Reuses an EventTrigger already on the prefab, or adds one, so the entries below
            // always have a trigger to go on.
            if (card.GetComponent<EventTrigger>())
            {
                trigger = card.GetComponent<EventTrigger>();
            }
            else
                trigger = card.gameObject.AddComponent<EventTrigger>();

            if (c.inTroopAmount >= _card_in_troop_amount || (c.Amount - c.inTroopAmount) <= 0)
            {
                bgCard.transform.Find("Mask/imgHead").GetComponent<Image>().material =
                    SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                bgCard.transform.Find("Mask/Glow").GetComponent<Image>().material =
                    SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                bgCard.transform.Find("imgBg").GetComponent<Image>().material =
                    SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
            }
            else
            {
                // Clears the materials explicitly, so an image never keeps the gray material.
                bgCard.transform.Find("Mask/imgHead").GetComponent<Image>().material = null;
                bgCard.transform.Find("Mask/Glow").GetComponent<Image>().material = null;
                bgCard.transform.Find("imgBg").GetComponent<Image>().material = null;
            }

            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp,
                callback = new EventTrigger.TriggerEvent()
            };
            entry.callback.AddListener(OnCardItemUp);
            trigger.triggers.Add(entry);

            EventTrigger.Entry entry1 = new EventTrigger.Entry
            {
                eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown,
                callback = new EventTrigger.TriggerEvent()
            };
            // Pointer down captures this cell's card. Pointer up reads the shared select_card that
            // the down handler set.
            UnityEngine.Events.UnityAction<BaseEventData> unityAction = (a) => OnCardItemDown(c);
            entry1.callback.AddListener(unityAction);
            trigger.triggers.Add(entry1);
            cardItemList.Add(item_parent);
        }

        /// <summary>
        /// Builds one bottom-strip cell labeled with its deck count. Pressing it always starts a
        /// drag, and releasing over the library grid removes one copy.
        /// </summary>
        private void AddTroopItem(Card c)
        {
            GameObject item_parent = new GameObject();
            item_parent.name = c._base.cardName;
            item_parent.AddComponent<RectTransform>().sizeDelta = new Vector2(bottomCardSize.x,bottomCardSize.y);
            item_parent.transform.SetParent(troop_parent.transform, false);
            var card = GameObject.Instantiate(item);

            CardPnlSetUtils.Set(card.transform.Find("cardPnl").gameObject, c, c.inTroopAmount);
            card.transform.localScale = Vector3.one * bottomCardScale;
            card.transform.localPosition = new Vector3(bottomCardSize.x / 2, bottomCardSize.y / 2, 0);
            card.GetComponent<Transform>().SetParent(item_parent.transform, false);
            EventTrigger trigger;
            if (card.GetComponent<EventTrigger>())
            {
                trigger = card.GetComponent<EventTrigger>();
            }
            else
                trigger = card.gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp,
                callback = new EventTrigger.TriggerEvent()
            };
            entry.callback.AddListener(OnTroopItemUp);
            trigger.triggers.Add(entry);

            EventTrigger.Entry entry1 = new EventTrigger.Entry
            {
                eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown,
                callback = new EventTrigger.TriggerEvent()
            };
            UnityEngine.Events.UnityAction<BaseEventData> unityAction = (a) => OnTroopItemDown(c);
            entry1.callback.AddListener(unityAction);
            trigger.triggers.Add(entry1);
            troopItemList.Add(item_parent);
        }


        //获取牌组中卡牌数目
        private int inTroopByCardId(List<TroopDetail> list, int card_id)
        {
            int amount = 0;
            for (int i = 0; i < list.Count; i++)
            {
                TroopDetail td = list[i];
                if (td.Card_id == card_id)
                {
                    amount = td.Amount;
                    break;
                }
            }

            return amount;
        }


        /// <summary>
        /// When the deck is short of 25, asks whether to fill it. The deck is saved in that
        /// dialog's callback, and saved directly when full.
        /// </summary>
        private void OnClickCloseButton()
        {
            //如果牌库不满，补充卡牌
            if (troop_amount < troop_max_amount)
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.One, () =>
                {
                    // Builds a pool with one entry per copy that could still be added, limited to
                    // the per-card cap. For example, a card with Amount 5, two of which are in the
                    // deck, adds one entry, because 2+1 reaches 3. Random entries are then drawn
                    // without replacement.
                    int spare_amount = troop_max_amount - troop_amount;
                    List<int> spare_list = new List<int>();
                    RaceType raceType = t_info.Troop_race;
                    List<Card> race_card_list = card_proxy.info.GetCardByRace(raceType);
                    troop_amount = 0;
                    for (int i = 0; i < race_card_list.Count; i++)
                    {
                        Card c = race_card_list[i];
                        int can_add = c.Amount - c.inTroopAmount;
                        int has = c.inTroopAmount;
                        for (int j = 0; j < can_add; j++)
                        {
                            if (has >= _card_in_troop_amount)
                            {
                                break;
                            }

                            spare_list.Add(c.Card_id);
                            has++;
                        }
                    }

                    // Fills only when the pool covers the whole shortfall. Otherwise no cards are
                    // added and the deck is saved as it is.
                    if (spare_list.Count >= spare_amount)
                    {
                        for (int i = 0; i < spare_amount; i++)
                        {
                            int index = Random.Range(0, spare_list.Count);
                            updateTroopCard(spare_list[index], 1);
                            spare_list.RemoveAt(index);
                        }

                        // Rebuilds troop_list from the race card list, so saveCard writes the new
                        // counts.
                        troop_list = new List<Card>();
                        card_list = new List<Card>();

                        troop_amount = 0;
                        for (int i = 0; i < race_card_list.Count; i++)
                        {
                            Card c = race_card_list[i];
                            int inTroopAmount = inTroopByCardId(t_info.Troop_list, c.Card_id);
                            if (inTroopAmount > 0)
                            {
                                c.inTroopAmount = inTroopAmount;
                                troop_list.Add(c);
                                troop_amount += inTroopAmount;
                            }
                            else
                                c.inTroopAmount = 0;

                            if (c.Amount > c.inTroopAmount)
                            {
                                if (select_card_consume_ == 0 || c._base.cardEnergy == select_card_consume_)
                                {
                                    card_list.Add(c);
                                }
                            }
                        }
                    }

                    saveCard();
                }, "卡组未满，是否需要自动补充卡牌到卡组中？", "", "", true);
            }
            else
            {
                saveCard();
            }
        }

        /// <summary>
        /// Serializes the deck as "cardId count" pairs separated by commas, sends the string to
        /// saveTroop, then reports progress to QuestProxy.
        /// </summary>
        private void saveCard()
        {
            string troop_list_str = "";
            for (int i = 0; i < troop_list.Count; i++)
            {
                Card c = troop_list[i];
                if (c.inTroopAmount > 0)
                {
                    if (i < troop_list.Count - 1)
                        troop_list_str += c.Card_id + " " + c.inTroopAmount + ",";
                    else
                        troop_list_str += c.Card_id + " " + c.inTroopAmount;
                }
            }

            proxy.saveTroop(select_troop_id, troop_list_str);

            var questProxy = (QuestProxy) Facade.RetrieveProxy("QuestProxy");
            questProxy.updateNovice("6", 1);
        }


        //点击卡牌中的卡牌
        private void OnCardItemDown(Card c)
        {
            // DateTime ticks are 100 ns, so dividing by 1,000,000 counts tenths of a second. The
            // constant offset cancels when two stamps are subtracted.
            clickTimeStamp = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 1000000;
            clickPoint = Input.mousePosition;
            select_card = c;
            // A drag starts only if the deck has room, this card is under its cap and copies
            // remain. select_card is set regardless, so a tap on a grayed card can still open its
            // details.
            if (troop_amount < troop_max_amount && c.inTroopAmount < _card_in_troop_amount &&
                (c.Amount - c.inTroopAmount) > 0)
            {
                AudioManager.Am.PlaySound("troop_card_click.wav");
                updateSselectItem(c);
                bMove = true;
            }
        }

        //放下卡牌
        private void OnCardItemUp(BaseEventData pointData)
        {
            //点击 , 放开，如果鼠标没移动，在0.5秒内则认为点击卡牌，角色主场景可打开卡牌详情
            long deltaTime = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 1000000 -
                             clickTimeStamp;
            // The pointer has not moved, fewer than 5 tenths (half a second) have passed, and the
            // scene is mainScene. This counts as a tap: the drag is cancelled before the drop test
            // below runs.
            if (Input.mousePosition == clickPoint && deltaTime < 5 && bMainScene)
            {
                bMove = false;
                item_select.SetActive(false);
                CardInfoRequest.Instance.Show(select_card.Card_id, null);
            }

            if (bMove)
            {
                bMove = false;
                item_select.SetActive(false);

                // Dropping inside the bottom strip adds one copy. Dropping anywhere else only
                // hides the proxy.
                if (RectTransformUtility.RectangleContainsScreenPoint(troop_parent.GetComponent<RectTransform>(),
                    Input.mousePosition))
                {
                    updateTroopCard(select_card.Card_id, 1);
                    show();
                }
            }
        }

        /// <summary>
        /// Unlike the library cell, this applies no capacity check: any deck card can be dragged
        /// back out.
        /// </summary>
        private void OnTroopItemDown(Card c)
        {
            clickTimeStamp = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 1000000;
            clickPoint = Input.mousePosition;
            AudioManager.Am.PlaySound("troop_card_click.wav");
            updateSselectItem(c);
            bMove = true;
        }

        private void OnTroopItemUp(BaseEventData pointData)
        {
            //点击 , 放开，如果鼠标没移动，在0.5秒内则认为点击卡牌，角色主场景可打开卡牌详情
            long deltaTime = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 1000000 -
                             clickTimeStamp;
            if (Input.mousePosition == clickPoint && deltaTime < 5 && bMainScene)
            {
                bMove = false;
                item_select.SetActive(false);
                CardInfoRequest.Instance.Show(select_card.Card_id, null);
            }

            if (bMove)
            {
                bMove = false;
                item_select.SetActive(false);

                // Dropping over the library grid removes one copy and then re-renders both panels.
                if (RectTransformUtility.RectangleContainsScreenPoint(card_parent.GetComponent<RectTransform>(),
                    Input.mousePosition))
                {
                    updateTroopCard(select_card.Card_id, -1);
                    show();
                }
            }
        }

        //更新牌组卡牌
        private void updateTroopCard(int card_id, int change)
        {
            AudioManager.Am.PlaySound("troop_card_push.wav");
            List<TroopDetail> temp_list = t_info.Troop_list;
            bool find = false;
            for (int i = temp_list.Count - 1; i >= 0; i--)
            {
                TroopDetail td = temp_list[i];
                if (td.Card_id == card_id)
                {
                    find = true;
                    td.Amount += change;
                    if (td.Amount >= 1)
                        break;
                    else
                    {
                        temp_list.RemoveAt(i);
                        break;
                    }
                }
            }

            if (!find && change > 0)
            {
                TroopDetail td = new TroopDetail(select_troop_id, card_id, change);
                temp_list.Add(td);
            }
        }


        //更新跟随鼠标的卡牌
        private void updateSselectItem(Card c)
        {
            select_card = c;
           
            CardPnlSetUtils.Set(item_select.transform.Find("cardPnl").gameObject, c, 1);
            item_select.SetActive(true);
        }
       

        /// <summary>
        /// Public per-frame hook for the owner to call. While dragging, it moves the proxy to the
        /// pointer's world position on the root rectangle. The null camera matches a screen-space
        /// overlay canvas.
        /// </summary>
        public void update()
        {
            if (bMove)
            {
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_root.GetComponent<RectTransform>(),
                    Input.mousePosition, null, out var worldPos))
                {
                    item_select.transform.position = worldPos;
                }
            }
        }

        /// <summary>
        /// Subscribes to save confirmation and to compose and level-up success, the two events that
        /// change owned card data.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string>();
            list.Add("TROOP_SAVE_OK");
            list.Add("CARD_COMPOSE_SUCCESS");
            list.Add("CARD_LEVEL_UP_SUCCESS");
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "TROOP_SAVE_OK":
                {
                    // A save always ends the editor by unloading its scene.
                    GameUtility.UnloadScene("TroopScene");
                    break;
                }
                case "CARD_COMPOSE_SUCCESS":
                {
                    // Rebuilds the editor from current card data, so changed counts appear. This
                    // also switches the view back to the edit panel.
                    show();
                    break;
                }
                case "CARD_LEVEL_UP_SUCCESS":
                {
                    show();
                    break;
                }
            }
        }
    }
}

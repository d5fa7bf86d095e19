/*
 * Shows a paged help window of card entries for the current adventure map, and keeps the game
 * paused while the window is open. The constructor wires up the close button and an end-of-drag
 * hook on the scroll view, then picks this map's entry list from the proxy. It then loads the item
 * prefab and the highlight sprite asynchronously, and builds one card item and one page dot for
 * each entry. Releasing a drag (ScrollOnUpback) and clicking a dot both go through ChangeShow,
 * which tweens the content to a page and moves the highlight. ChangeComplete ends the tween and
 * clears the bChange lock.
 */
using DG.Tweening;
using Google.Protobuf.Collections;
using HotFix_Common;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    public class AdventureCardHelpMediator : Mediator
    {
        public new const string NAME = "AdventureCardHelpMediator";

        /// <summary>
        /// The "frmWindow" child of the root passed in; the list, the page dot template and the
        /// page panel are all looked up under it.
        /// </summary>
        GameObject _root;

        AdventureMapProxy proxy;
        /// <summary>
        /// Help entries for the current map. It stays null unless the constructor finds a JArray in
        /// the map's slot, and ScrollOnUpback uses its count as the last-page bound.
        /// </summary>
        JArray BasicCardHelp;
        ScrollRect _Scroll;
        RectTransform rectTransform;
        /// <summary>
        /// Content position where the current page settled. ScrollOnUpback measures each drag from
        /// here, and ChangeComplete resets it after every tween.
        /// </summary>
        Vector2 startPosition;
        /// <summary>
        /// Index of the page currently shown; it starts at 0, which matches the first dot being
        /// highlighted.
        /// </summary>
        int idx;

        GameObject select_page;
        /// <summary>
        /// Page dots in entry order, so index i is the dot for page i. The list is filled only
        /// after both async loads finish, so ChangeShow returns early before then.
        /// </summary>
        List<GameObject> pageList= new List<GameObject>();
        /// <summary>
        /// True while a page tween runs; ScrollOnUpback ignores drag releases during that time.
        /// </summary>
        bool bChange;
        public AdventureCardHelpMediator(GameObject root, object obj, Action<object> onClose) : base(NAME)
        {
            // The pause lasts for the whole life of this window; OnRemove clears the flag.
            GameData.g_bPause = true;
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;

            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(() =>
            {
                GameObject.Destroy(root);
                // Removing the mediator makes PureMVC call OnRemove, which lifts the pause before
                // onClose runs.
                Facade.RemoveMediator(NAME);
                if (onClose != null)
                {
                    onClose(null);
                }
            });
            proxy = (AdventureMapProxy)Facade.RetrieveProxy("AdventureMapProxy");
            int mapId = UDPManager.Instance.MapInfo.MapId;

            _Scroll = GameUtility.GetChildComponent<ScrollRect>(_root, "itemList");
            // An EventTrigger already on the scroll object is reused, otherwise one is added; in
            // both cases an EndDrag entry is appended.
            EventTrigger trigger = _Scroll.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = _Scroll.gameObject.AddComponent<EventTrigger>();
            }
            if (trigger.triggers.Count == 0)
            {
                trigger.triggers = new List<EventTrigger.Entry>();
            }
            EventTrigger.Entry endEntry = new EventTrigger.Entry();
            endEntry.eventID = EventTriggerType.EndDrag;
            endEntry.callback.AddListener((BaseEventData data) => {
                ScrollOnUpback(data);
            });
            trigger.triggers.Add(endEntry);
            rectTransform = _Scroll.content.transform.GetComponent<RectTransform>();
            // Captured before any page is built, so the first drag is measured from page 0's
            // position.
            startPosition = rectTransform.anchoredPosition;

            // mapId is one-based: map 3 reads basicCardHelp[2]. If the map has no slot or no
            // JArray, the window opens with no items and no dots.
            if (mapId <= proxy.basicCardHelp.Count)
            {
                BasicCardHelp = proxy.basicCardHelp[mapId - 1] as JArray;
                if (BasicCardHelp != null)
                {
                    GameObject item_parent = _root.transform.Find("itemList/Viewport/Content").gameObject;

                    GameObject page_item = _root.transform.Find("imgPage").gameObject;
                    GameObject page_pnl = _root.transform.Find("pagePnl").gameObject;
                   

                    // The item prefab loads first, then the highlight sprite. All items and dots
                    // are built inside the inner callback, so both assets are ready by then.
                    SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "adventrue_card_help_item", delegate (GameObject item)
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_ch_page_2",page_pnl,delegate(Sprite page_2)
                        {
                            for (int i = 0; i < BasicCardHelp.Count; i++)
                            {
                                JObject jObject = BasicCardHelp[i] as JObject;
                                GameObject itemObject = UnityEngine.GameObject.Instantiate(item);
                                itemObject.GetComponent<Transform>().SetParent(item_parent.GetComponent<Transform>(), false);
                                // An entry that is not a JObject still gets an empty item and a
                                // dot, which keeps pages and dots aligned by index.
                                if (jObject != null)
                                {
                                    int card_id = jObject.Value<int>("card_id");
                                    Card card = new Card(0, 0, card_id);
                                    // Name, card art and attribute values come from the Card built
                                    // for this id; only the description text comes from the help
                                    // entry itself.
                                    CardPnlSetUtils.Set(itemObject.transform.Find("card_item").gameObject.transform.Find("cardPnl").gameObject,card,card.Amount);
                                    GameUtility.GetChildComponent<Text>(itemObject,"lblDesc").text = jObject.Value<string>("desc");
                                    GameUtility.GetChildComponent<Text>(itemObject,"lblName").text = card._base.cardName;
                                    GameUtility.GetChildComponent<Text>(itemObject,"attributePnl/attPnl/lblVal").GetComponent<Text>().text = card._unit_basc.unitAtkDescription;
                                    GameUtility.GetChildComponent<Text>(itemObject,"attributePnl/aSpeedPnl/lblVal").GetComponent<Text>().text = card._unit_basc.unitAtkSpeed.ToString();
                                    GameUtility.GetChildComponent<Text>(itemObject,"attributePnl/hpPnl/lblVal").GetComponent<Text>().text = card._unit_basc.unitHp.ToString();
                                    GameUtility.GetChildComponent<Text>(itemObject,"attributePnl/atkDistancePnl/lblVal").GetComponent<Text>().text = card._unit_basc.AtkDistanceDescription;
                                    // Skill cards hide the attribute panel; every other card type
                                    // shows it.
                                    if (card._base.cardType == CardType.Skill)
                                    {
                                        itemObject.transform.Find("attributePnl").gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        itemObject.transform.Find("attributePnl").gameObject.SetActive(true);
                                    }
                                }
                                GameObject pageObject = UnityEngine.GameObject.Instantiate(page_item);
                                pageObject.SetActive(true);
                                pageObject.GetComponent<Transform>().SetParent(page_pnl.GetComponent<Transform>(), false);
                                // The first dot starts highlighted and becomes select_page,
                                // matching idx 0.
                                if (i == 0)
                                {
                                    
                                    pageObject.GetComponent<Image>().sprite = page_2;
                                    select_page = pageObject;
                                    // The dot's name carries its page index, and the click handler
                                    // reads it back.
                                    pageObject.name = "pageBtn_" + i.ToString();
                                    select_page = pageObject;
                                    pageList.Add(pageObject);
                                    pageObject.GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        // Reads only the last character of the name: "pageBtn_0"
                                        // gives 0.
                                        int poage_idx=int.Parse(pageObject.name.Substring(pageObject.name.Length-1));
                                        ChangeShow(poage_idx);
                                    });
                                }
                                else
                                {
                                   
                                    pageObject.name = "pageBtn_" + i.ToString();
                                    pageList.Add(pageObject);
                                    pageObject.GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        // Takes everything after the prefix: "pageBtn_12" gives
                                        // 12.
                                        int poage_idx=int.Parse(pageObject.name.Substring("pageBtn_".Length));
                                        ChangeShow(poage_idx);
                                    });
                                }
                            }
                        },".png");
                    });
                }
            }

        }

        /// <summary>
        /// Runs at the end of a drag and picks the page to snap to from the horizontal offset since
        /// the last settled position.
        /// </summary>
        void ScrollOnUpback(BaseEventData data)
        {
            if (bChange)
            {
                return;
            }
            int _idx = idx;
            // A negative offset means the content moved left. Example: settled at x=-1660 and
            // released at x=-1720 gives -60, so page 1 moves to page 2 if that page exists.
            float x = rectTransform.anchoredPosition.x - startPosition.x;
            // Offsets within ±40 keep the current index, so ChangeShow snaps back to the same
            // page.
            if (x < -40f)
            {
                if (BasicCardHelp != null && _idx < BasicCardHelp.Count - 1)
                {
                    _idx += 1;
                }
            }
            else if (x > 40f)
            {
                if (_idx > 0)
                {
                    _idx -= 1;
                }
            }
            ChangeShow(_idx);
        }

        /// <summary>
        /// Scrolls to page _idx and moves the highlight to its dot; an index at or past the number
        /// of dots is ignored.
        /// </summary>
        void ChangeShow(int _idx)
        {
            if (_idx >= pageList.Count)
            {
                return;
            }
            // The lock goes on before the tween starts, and ChangeComplete releases it.
            bChange = true;
            // Stops the ScrollRect's inertia so it does not fight the tween.
            _Scroll.StopMovement();
            DOTween.To(()=> rectTransform.anchoredPosition, delegate (Vector2 lerpValue)
            {
                rectTransform.anchoredPosition = lerpValue;
            }, new Vector2(-_idx*1660,0), 0.3f).OnComplete(ChangeComplete);
            // The tween runs even when the index is unchanged, so a short drag snaps back; the
            // highlight changes only when the index does.
            if (idx != _idx)
            {
                idx = _idx;
                if(select_page!=null)
                {
                    // The old dot gets "ad_ch_page_1" first. Only after that load does select_page
                    // move to the new dot and receive "ad_ch_page_2", so the two swaps happen in
                    // that order.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_ch_page_1",select_page , delegate (Sprite sprite)
                    {
                        select_page.GetComponent<Image>().sprite = sprite;
                        select_page = pageList[idx];
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_ch_page_2",select_page,delegate(Sprite sprite2)
                        {
                            select_page.GetComponent<Image>().sprite = sprite2;
                        },".png");
                    },".png");
                }
                else
                {
                    // With no highlighted dot yet, only the new dot is highlighted.
                    select_page = pageList[idx];
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ad_ch_page_2",select_page,delegate(Sprite sprite)
                    {
                        select_page.GetComponent<Image>().sprite = sprite;
                    },".png");
                }

            }
            
        }

        void ChangeComplete()
        {
            // The landed position becomes the baseline for the next drag.
            startPosition = rectTransform.anchoredPosition;
            bChange = false;
        }
        /// <summary>
        /// No notifications are handled; the window is driven only by UI events.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> retVal = new List<string>();

            return retVal;
        }
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
               
            }
        }

        /// <summary>
        /// Called by PureMVC when the mediator is removed; it unpauses the game.
        /// </summary>
        public override void OnRemove()
        {
            GameData.g_bPause = false;
        }
    }
}

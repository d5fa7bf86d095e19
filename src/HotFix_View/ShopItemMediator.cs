/*
 * Shows a detail popup for one shop box item and lets the player buy it. The constructor finds the
 * "window" child, reads the selected box id from PlayerPrefs and fetches that item from ShopProxy.
 * It then wires the close, quantity and buy buttons, calls Show and plays a scale-in tween. Show
 * works out the purchasable maximum, fills in the description and price, and picks either the
 * quantity slider panel or a single buy button. It also builds one row per box content entry
 * asynchronously. Purchases go through proxy.buy, and a SHOP_BUY_SUCCESS notification unloads
 * ShopItemScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using HotFix_Common;
using DG.Tweening;
using TMPro;

namespace HotFix_View
{
    public class ShopItemMediator : Mediator
    {
        /// <summary>
        /// Registration name passed to the base constructor; the new modifier hides the base
        /// Mediator.NAME.
        /// </summary>
        new public const string NAME = "ShopInfoMediator";
        /// <summary>
        /// Row objects built for the box contents; Show destroys them and starts a fresh list each
        /// time it runs.
        /// </summary>
        private List<GameObject> ItemViewList = new List<GameObject>();
        private int box_id;
        ShopProxy proxy;
        ShopDetail item;
        private GameObject _root;
        private GameObject buyPnl;
        /// <summary>
        /// Purchase cap computed in Show: the item's "max", reduced by the already-bought count
        /// when "limit" is positive.
        /// </summary>
        private int slider_max;
        private Slider slider;
        /// <summary>
        /// Unit price taken from the "sell" reward amount; the shown total is this times the slider
        /// value.
        /// </summary>
        private int item_price;
        public ShopItemMediator(UnityEngine.GameObject root) : base(NAME)
        {
            this._root = root.transform.Find("window").gameObject;
            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(() => {
                GameUtility.UnloadScene("ShopItemScene");
            });
            // The box id must already be stored under this key before construction, because the
            // item lookup below depends on it.
            this.box_id = PlayerPrefs.GetInt("click_shop_item_box_id");
            proxy = (ShopProxy)this.Facade.RetrieveProxy("ShopProxy");
            item = proxy.info.getShopItemByBox(box_id);
            buyPnl = _root.transform.Find("buyPnl").gameObject;
            slider = GameUtility.GetChildComponent<Slider>(buyPnl, "Slider");
            // Keeps the count label and total price in sync when the player drags the slider.
            slider.onValueChanged.AddListener((value) => {
                OnSliderValueChange(value);
            });
            GameUtility.GetChildComponent<Button>(buyPnl, "btnDec").onClick.AddListener(() => {
                // The decrement stops at 1. Setting slider.value also fires OnSliderValueChange,
                // so the two label writes below repeat what that listener does. For example, value
                // 3, max 5 and price 20 give "2/5" and a total of 40.
                if(slider.value > 1){
                    slider.value--;
                    slider.transform.Find("lblVal").GetComponent<Text>().text = slider.value.ToString() + "/" + slider.maxValue.ToString();
                    buyPnl.transform.Find("btnBuy/lblVal").GetComponent<TextMeshProUGUI>().text = (item_price * slider.value).ToString();
                }
            });
            GameUtility.GetChildComponent<Button>(buyPnl, "btnInc").onClick.AddListener(() => {
                if(slider.value < slider.maxValue){
                    slider.value++;
                    slider.transform.Find("lblVal").GetComponent<Text>().text = slider.value.ToString() + "/" + slider.maxValue.ToString();
                    buyPnl.transform.Find("btnBuy/lblVal").GetComponent<TextMeshProUGUI>().text = (item_price * slider.value).ToString();
                }
            });
            buyPnl.transform.Find("btnBuy").GetComponent<Button>().onClick.AddListener(() => {
                // The slider value is truncated to an int, and a quantity of 0 sends no purchase
                // request.
                int val = (int)slider.value;
                if(val > 0){
                    proxy.buy(item.Shop_catalog, item.Tag, val);
                }
            });
            // Single-purchase button, shown only when the configured max is 1 or less; it always
            // buys quantity 1.
            GameUtility.GetChildComponent<Button>(_root, "btnBuy").onClick.AddListener(() => {
                proxy.buy(item.Shop_catalog, item.Tag, 1);
            });
            
            // Show runs after buyPnl and slider are assigned because it writes to both.
            Show();

            // Scale starts at zero and tweens to full size over 0.2 seconds for a pop-in effect.
            _root.transform.localScale = new Vector3(0, 0, 0);
            _root.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.2f).SetEase(Ease.InOutSine);

        }
        private void OnSliderValueChange(float value){
            // The label format is "value/max", and the total is price times value. For example,
            // price 50 and value 3 show "150".
            slider.transform.Find("lblVal").GetComponent<Text>().text = slider.value.ToString() + "/" + slider.maxValue.ToString();
            buyPnl.transform.Find("btnBuy/lblVal").GetComponent<TextMeshProUGUI>().text = (item_price * slider.value).ToString();
        }

        private void Show(){
            //计算可购买数量
            int limit = item.Basic.Value<int>("limit");
            slider_max = item.Basic.Value<int>("max");
            // Example: max 10, limit 1 and Buy 4 give slider_max 6. When limit is 0 or less, past
            // purchases are ignored.
            if(limit > 0){
                //全局限购数量限制
                slider_max -= item.Buy;
            }

            //开箱内容
            GameObject parent = _root.transform.Find("itemList/Viewport/Content").gameObject;
            //物品描述,卡牌要重新获取卡牌描述
            string desc = "";
            string CardName = "";
            // Catalog 1 is handled as a card. Description and name come from a Card built from the
            // Loot reward's id and amount, not from item.Desc. CardName is later used as the name
            // of every content row.
            if(item.Item_Catalog == 1){
                //卡牌
                RewardItem reward = new RewardItem(item.Loot);
                Card card = new Card(0, reward.Amount, reward.id);
                desc = card._base.cardDescription;
                CardName = card._base.cardName;
            }else{
                desc = item.Desc;
            }

            GameUtility.GetChildComponent<Text>(_root, "lblDesc").text = desc;
            //价格刷新
            RewardItem rewardItem = new RewardItem(item.Basic.Value<string>("sell"));
            // The reward's icon is loaded below as the currency icon on whichever buy button is
            // shown.
            item_price = rewardItem.Amount;
            // The panel choice uses the raw configured "max", not slider_max, so the slider
            // appears even when fewer units remain.
            if(item.Basic.Value<int>("max") > 1){
                buyPnl.SetActive(true);
                GameUtility.GetChildComponent<Button>(_root, "btnBuy").gameObject.SetActive(false);
                Image imgIcon = buyPnl.transform.Find("btnBuy/imgIcon").GetComponent<Image>();
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon, buyPnl, (sprite) =>
                {
                    imgIcon.sprite = sprite;
                    imgIcon.SetNativeSize();
                }, ".png");
                buyPnl.transform.Find("btnBuy/lblVal").GetComponent<TextMeshProUGUI>().text = item_price.ToString();
                // maxValue is set before value so that the slider clamps the value of 1 against
                // the new range.
                slider.maxValue = slider_max;
                slider.value = 1;
                slider.transform.Find("lblVal").GetComponent<Text>().text = slider.value.ToString() + "/" + slider.maxValue.ToString();
            }else{
                buyPnl.SetActive(false);
                GameUtility.GetChildComponent<Button>(_root, "btnBuy").gameObject.SetActive(true);
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon, _root, (sprite) =>
                {
                    GameUtility.GetChildComponent<Image>(_root, "btnBuy/imgIcon").sprite = sprite;
                    GameUtility.GetChildComponent<Image>(_root, "btnBuy/imgIcon").SetNativeSize();
                }, ".png");
                _root.transform.Find("btnBuy/lblVal").GetComponent<TextMeshProUGUI>().text = item_price.ToString();
            }

            //物品列表
            for(int i = 0; i < ItemViewList.Count; i++)
            {
                // Removes rows from any earlier Show call before rebuilding.
                UnityEngine.Object.Destroy(ItemViewList[i]);
            }
            ItemViewList = new List<GameObject>();
            JArray list = item.BoxItemList;

            // Rows are created inside the prefab-load callback, so ItemViewList stays empty until
            // the prefab arrives; list and CardName are captured by the closure.
            ABManager.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ShopItemInfo", (shopItem) => 
            {
                for(int idx = 0; idx < list.Count; idx ++){
                    var subItem = list[idx] as JObject;
                    GameObject instanceItem =UnityEngine.Object.Instantiate(shopItem);

                    //图片
                    int icon_type = subItem.Value<int>("icon_type");
                    // Only icon types 1 and 2 load a sprite from the item images; other types keep
                    // the prefab's default image.
                    if(icon_type == 2 || icon_type == 1)
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, subItem.Value<string>("icon"), instanceItem, (sprite) =>
                        {
                            Image imgIcon = instanceItem.transform.Find("itemPnl/imgItem").GetComponent<Image>();
                            imgIcon.sprite = sprite;
                            imgIcon.SetNativeSize();
                        }, ".png");
                    }
                    //名称
                    if(item.Item_Catalog == 1){
                        //卡牌类型直接取卡牌名称
                        instanceItem.transform.Find("lblName").GetComponent<Text>().text = CardName;
                    }else{
                        // Non-card rows get a localized name keyed by the entry's box and sort
                        // values.
                        string itemname = LocaleManager.GetStringById(LocaleManager.SHOP_BOX_ITEMS_NAME, subItem.Value<int>("box").ToString(), subItem.Value<int>("sort").ToString());
                        instanceItem.transform.Find("lblName").GetComponent<Text>().text = itemname;
                    }
                    //底框
                    int frame = subItem.Value<int>("frame");
                    if(frame > 0)
                    {
                        // Any positive frame is clamped to 1, so every framed row loads "frame_1".
                        // Zero or negative hides both frame and background.
                        frame = Math.Min(frame, 1);  //当前只用白色底框
                        instanceItem.transform.Find("itemPnl/imgFrame").GetComponent<Image>().gameObject.SetActive(true);
                        instanceItem.transform.Find("itemPnl/bg").GetComponent<Image>().gameObject.SetActive(true);
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "frame_" + frame.ToString(), instanceItem, (sprite) =>
                        {
                            Image imgFrame = instanceItem.transform.Find("itemPnl/imgFrame").GetComponent<Image>();
                            imgFrame.sprite = sprite;
                            imgFrame.SetNativeSize();
                        }, ".png");
                    }else{
                        instanceItem.transform.Find("itemPnl/imgFrame").GetComponent<Image>().gameObject.SetActive(false);
                        instanceItem.transform.Find("itemPnl/bg").GetComponent<Image>().gameObject.SetActive(false);
                    }
                    //数量
                    instanceItem.transform.Find("lblAmount").GetComponent<Text>().text = subItem.Value<string>("number");
                    // worldPositionStays is false, so the row keeps its local layout values under
                    // the list content.
                    instanceItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                    ItemViewList.Add(instanceItem);
                }
            });
        }

        /// <summary>
        /// SHOP_BUY_SUCCESS is the only notification this mediator receives.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> notifications = new List<string>();
            notifications.Add("SHOP_BUY_SUCCESS");
            return notifications;
        }

        public override void HandleNotification(INotification notification)
		{
            // Any successful purchase, single or slider-based, closes the popup by unloading its
            // scene.
            if(notification.Name == "SHOP_BUY_SUCCESS")
            {
                GameUtility.UnloadScene("ShopItemScene");
            }
        }
    }
}

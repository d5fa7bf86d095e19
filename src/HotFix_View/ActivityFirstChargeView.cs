/*
 * Shows the first-charge offer for activity 1: three reward items, the card's stats, and one
 * button. The button's sprite, text and action depend on whether the reward is claimed and whether
 * the player has paid anything. The constructor wires the button, fills in the fixed reward and
 * card fields, then calls Update. Update re-reads the player's record and reloads the button
 * sprite, and sets the text and enabled state inside the load callback. HandleNotification stores
 * the server's returned record in the proxy before calling Update. bRemove, set by OnRemove, turns
 * Update and every load callback into no-ops.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    public class ActivityFirstChargeView : Mediator
    {
        public new const string NAME = "ActivityFirstChargeView";

        /// <summary>
        /// Player's record for this activity. Sort above 0 means the reward has been claimed.
        /// Update refreshes it, and the button handler reads it at click time.
        /// </summary>
        private RoleRewardDetail RoleReward = null;
        private ActivityProxy proxy;
        private GameObject _root;
        private readonly int ActivityId = 1;
        private readonly string IdName = "activity_first_charge";
        private Button BtnGet;
        private ActivityDetail ad = null;
        private bool bRemove = false;
        /// <summary>
        /// Panel that holds the reward items item1 to item3, the attribute labels and btnGet. All
        /// lookups in this view start from it.
        /// </summary>
        private GameObject pnlShow;
        public ActivityFirstChargeView(GameObject root) : base(NAME)
        {
            _root = root;
            proxy = (ActivityProxy)Facade.RetrieveProxy("ActivityRewardProxy");

            ad = proxy.Info.GetActivityById(IdName);
            pnlShow = _root.transform.Find("pnlShow").gameObject;
            BtnGet = GameUtility.GetChildComponent<Button>(pnlShow, "btnGet");
            // Reads RoleReward and Pay_all at click time. If nothing is claimed and nothing has
            // been paid, the click opens the shop; in every other case it sends the claim request.
            // After a claim, Update leaves the button disabled, so in practice the claim path runs
            // only when the player has paid but not yet claimed.
            BtnGet.onClick.AddListener(() =>
            {
                if (RoleReward.Sort == 0 && proxy.Info.Pay_all <= 0)
                {
                    // Stores the RMB recharge type under the PlayerPrefs key OpenShopSceneType,
                    // then loads ShopScene additively on top of this scene.
                    PlayerPrefs.SetInt("OpenShopSceneType", (int)rechargeType.RECHARGE_TYPE_RMB);
                    SimpleLoader.LoadSceneAsync("ShopScene", null, LoadSceneMode.Additive, false);
                    return;
                }
                proxy.FirstChargeReward();
            });
            // Item3's label gets its text from the name delegate of the base data of a Card built
            // with id 605. The same id is used in UpdateCardatkDistance.
            Card c = new Card(0, 0, 605);
            pnlShow.transform.Find("item3/lblText").GetComponent<LocaleForText>().getTextMethodDelegate = c._base.GetName;

            // Only the first reward row of activity 1 is used. Entry i fills pnlShow's
            // "item(i+1)", so the panel needs one item child per entry.
            string[] rewardArr = proxy.Info.GetActivityRewardById(ActivityId)[0].Reward.Split(',');
            for (int i = 0; i < rewardArr.Length; i++)
            {
                GameObject r_item = pnlShow.transform.Find("item" + (i + 1)).gameObject;
                RewardItem rewardItem = new RewardItem(rewardArr[i]);
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon, r_item, (sprite) =>
                {
                    if (!bRemove)
                    {
                        r_item.transform.Find("item/imgItem").GetComponent<Image>().sprite = sprite;
                    }
                }, ".png");
                r_item.transform.Find("item/lblAmount").GetComponent<TextMeshProUGUI>().text = rewardItem.Amount.ToString();
            }
            // The third entry (index 2) is treated as the card, and its id is used to look up the
            // UnitBase for the stat labels. The reward string must therefore have at least three
            // entries, or this index throws.
            RewardItem rewardItemCard = new RewardItem(rewardArr[2]);
            UnitBase card = UnitManager.Instance.getUnitBaseById(rewardItemCard.id);
            GameUtility.GetChildComponent<Text>(pnlShow, "attributes/attPnl/lblVal").GetComponent<Text>().text = card.unitAtkDescription;
            GameUtility.GetChildComponent<Text>(pnlShow, "attributes/aSpeedPnl/lblVal").GetComponent<Text>().text = card.unitAtkSpeed.ToString();
            GameUtility.GetChildComponent<Text>(pnlShow, "attributes/hpPnl/lblVal").GetComponent<Text>().text = card.unitHp.ToString();
            // The attack-distance label is not set once. It gets its text from a delegate that
            // looks up unit 605 each time it is called.
            GameUtility.GetChildComponent<Text>(pnlShow, "attributes/atkDistancePnl/lblVal").GetComponent<LocaleForText>().getTextMethodDelegate = UpdateCardatkDistance;

            Update();
        }

        /// <summary>
        /// Looks up the fixed unit 605, not the id parsed from the reward string, so the two must
        /// match for the labels to agree.
        /// </summary>
        string UpdateCardatkDistance()
        {
            return UnitManager.Instance.getUnitBaseById(605).AtkDistanceDescription;
        }
        /// <summary>
        /// Chooses one of three button states: gray "Receive1" when claimed, yellow "Receive" when
        /// paid but unclaimed, or red "Goto" when nothing has been paid. It loads the matching
        /// sprite and applies the text and enabled state once the sprite arrives.
        /// </summary>
        void Update()
        {
            if (bRemove)
            {
                return;
            }
            RoleReward = proxy.Info.GetRoleRewardById(ActivityId);

            // The button stays disabled until the chosen sprite loads. The claimed branch never
            // re-enables it.
            BtnGet.enabled = false;
            if (RoleReward.Sort > 0)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Btn_MainButton_Gray", BtnGet, (sprite) =>
                {
                    if (!bRemove)
                    {
                        BtnGet.GetComponent<Image>().sprite = sprite;
                        BtnGet.transform.Find("imgText").GetComponent<TextMeshProUGUI>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Receive1");
                        BtnGet.transform.Find("imgText").GetComponent<LocaleForStaticTMProText>().ID = "Receive1";

                        // Item1 and item2 hide their icon animation and show imgGet. Item3 is
                        // handled separately below because its animation sits at bgAnimation
                        // instead of item/imgItem/animation.
                        for (int i = 0; i < 2; i++)
                        {
                            GameObject rItem = pnlShow.transform.Find("item" + (i + 1)).gameObject;
                            rItem.transform.Find("item/imgItem/animation").gameObject.SetActive(false);
                            rItem.transform.Find("imgGet").gameObject.SetActive(true);
                        }
                        pnlShow.transform.Find("item3/bgAnimation").gameObject.SetActive(false);
                        pnlShow.transform.Find("item3/imgGet").gameObject.SetActive(true);
                    }
                }, 100f, 1, SpriteMeshType.Tight, new Vector4(27, 0, 28, 0), ".png");
            }
            else
            {
                // Paid but not yet claimed, so the button sends FirstChargeReward.
                if (proxy.Info.Pay_all > 0)
                {
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Btn_MainButton_Yellow", BtnGet, (sprite) =>
                    {
                        if (!bRemove)
                        {
                            BtnGet.GetComponent<Image>().sprite = sprite;
                            BtnGet.enabled = true;
                            BtnGet.transform.Find("imgText").GetComponent<TextMeshProUGUI>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Receive");
                            BtnGet.transform.Find("imgText").GetComponent<LocaleForStaticTMProText>().ID = "Receive";
                        }
                    }, 100f, 1, SpriteMeshType.Tight, new Vector4(28, 0, 27, 0), ".png");
                }
                else
                {
                    // Nothing paid, so the click handler sends the player to the shop instead of
                    // claiming.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Btn_MainButton_Red", BtnGet, (sprite) =>
                    {
                        if (!bRemove)
                        {
                            BtnGet.GetComponent<Image>().sprite = sprite;
                            BtnGet.enabled = true;
                            BtnGet.transform.Find("imgText").GetComponent<TextMeshProUGUI>().text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Goto");
                            BtnGet.transform.Find("imgText").GetComponent<LocaleForStaticTMProText>().ID = "Goto";
                        }
                    }, 100f, 1, SpriteMeshType.Tight, new Vector4(26, 0, 29, 0), ".png");
                }
            }
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interestList = new List<string>
            {
                NotificationConst.ACTIVITY_GET_FIRST_CHARGE_SUCCESS,
            };
            return interestList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case NotificationConst.ACTIVITY_GET_FIRST_CHARGE_SUCCESS:
                    {
                        AMF.AMFObject obj = notification.Body as AMF.AMFObject;
                        // A reply without "id" or "info" stores nothing, but Update still runs
                        // from the existing record.
                        if (obj.ContainsKey("id"))
                        {
                            int retId = int.Parse(obj["id"].ToString());
                            if (obj.ContainsKey("info"))
                            {
                                AMF.AMFObject info = obj["info"] as AMF.AMFObject;
                                if (info != null)
                                {
                                    RoleRewardDetail rd = new RoleRewardDetail(info);
                                    proxy.Info.UpdateRoleRewardById(retId, rd);
                                }
                            }
                        }
                        Update();
                        break;
                    }
                case NotificationConst.CHARGE_SUCCESS:
                    break;
            }
        }

        public override void OnRemove()
        {
            bRemove = true;
        }
    }
}

/*
 * Shows a row of daily-login reward slots for activity 2 and marks each one as claimed, claimable
 * today, or pending, based on the player's progress record. Pressing the claimable slot sends a
 * claim. The constructor reads the reward rows from the shared activity proxy once, then calls
 * Update, which re-reads the player's record and redraws every slot. On the claim-success
 * notification, the returned record is written back into the proxy before Update redraws, so the
 * slots follow the proxy's latest record. bRemove is set on removal and stops late sprite
 * callbacks from touching the UI.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    public class ActivityDailyLoginView : Mediator
    {
        public new const string NAME = "ActivityDailyLoginView";

        /// <summary>
        /// Reward rows for this activity, read once in the constructor. Row i is drawn into the
        /// child "itemList/item(i+1)", so the hierarchy needs at least as many item slots as there
        /// are rows.
        /// </summary>
        private List<ActivityRewardDetail> item_list;
        /// <summary>
        /// Player's progress record, replaced on every Update. Slots whose Sort is at or below its
        /// Sort count as claimed, and its Stamp is compared with today's day-start stamp to allow
        /// one claim per day.
        /// </summary>
        private RoleRewardDetail RoleReward = null;
        private ActivityProxy proxy;
        private GameObject _root;
        private readonly int ActivityId = 2;
        private readonly string IdName = "activity_daily_login";
        /// <summary>
        /// Set in OnRemove. Async sprite callbacks check it before writing to Images that may no
        /// longer be in use.
        /// </summary>
        private bool bRemove = false;
        public ActivityDailyLoginView(GameObject root) : base(NAME)
        {
            _root = root;
            // The proxy is looked up under the key "ActivityRewardProxy" and cast to
            // ActivityProxy. The cast throws if an object of another type is registered under that
            // key.
            proxy = (ActivityProxy)Facade.RetrieveProxy("ActivityRewardProxy");

            item_list = proxy.Info.GetActivityRewardById(ActivityId);
            ActivityDetail ad = proxy.Info.GetActivityById(IdName);
            RectTransform itemListTrans = _root.transform.Find("itemList").GetComponent<RectTransform>();

            // Draws the slots right away from the proxy's current record.
            Update();
        }

        void MoveToComplete()
        {

        }
        /// <summary>
        /// Redraws every slot from scratch. It is called from the constructor and again after each
        /// claim reply, so each pass first resets the button and overlays to a hidden, disabled
        /// state and then turns on only what applies.
        /// </summary>
        void Update()
        {
            // Re-read on each call so the redraw sees the record that HandleNotification just
            // stored with UpdateRoleRewardById.
            RoleReward = proxy.Info.GetRoleRewardById(ActivityId);

            for (int i = 0; i < item_list.Count; i++)
            {
                ActivityRewardDetail ard = item_list[i];

                GameObject itemBtn = _root.transform.Find("itemList/item" + (i + 1)).gameObject;

                // Listeners are removed first because Update runs again after every claim. Without
                // this, each redraw would add one more LoginReward call to the same button.
                itemBtn.transform.GetComponent<Button>().onClick.RemoveAllListeners();
                itemBtn.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    proxy.LoginReward();
                });
                itemBtn.transform.GetComponent<Button>().enabled = false;
                itemBtn.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(false);
                itemBtn.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(false);
                bool bClaimed = false;
                // Claimed case. For example, with RoleReward.Sort 3, the slots with Sort 1, 2 and
                // 3 show imgOk and imgLock.
                if (RoleReward.Sort >= ard.Sort)
                {
                    itemBtn.transform.Find("imgOk").GetComponent<Image>().gameObject.SetActive(true);
                    itemBtn.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(true);
                    bClaimed = true;
                }
                else
                {
                    itemBtn.transform.Find("imgOk").GetComponent<Image>().gameObject.SetActive(false);
                    // A slot is claimable only if it is the next one in order and the last claim
                    // happened before today. For example, with RoleReward.Sort 3 the slot with
                    // Sort 4 is enabled only when today's day-start stamp is greater than
                    // RoleReward.Stamp; otherwise it stays pending until tomorrow.
                    if (ard.Sort - 1 == RoleReward.Sort && ConfigDataUtils.Instance().GetNowDay0Stamp() > RoleReward.Stamp)
                    {
                        itemBtn.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(true);
                        itemBtn.transform.GetComponent<Button>().enabled = true;
                    }
                }
                GameObject itemPnl = itemBtn.transform.Find("itemPnl").gameObject;


                // Reward is a comma-separated list. Each entry is parsed by RewardItem into an
                // icon, an id and an amount.
                string[] rewardArr = ard.Reward.Split(',');
                // Each slot has exactly three reward children. Entries beyond the third are not
                // shown, and children with no entry are hidden.
                for (int j = 0; j < 3; j++)
                {
                    GameObject r_item = itemPnl.transform.Find("item" + (j + 1)).gameObject;
                    if (j < rewardArr.Length)
                    {
                        r_item.gameObject.SetActive(true);
                        RewardItem rewardItem = new RewardItem(rewardArr[j]);
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon, r_item, (sprite) =>
                        {
                            if (!bRemove)
                            {
                                r_item.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
                            }
                        }, ".png");
                        r_item.transform.Find("lblAmount").GetComponent<TextMeshProUGUI>().text = rewardItem.Amount.ToString();
                        if (bClaimed)
                        {
                            r_item.transform.Find("imgItem/animation").gameObject.SetActive(false);
                        }
                        else
                        {
                            // The highlight animation plays only on rewards that are not yet
                            // claimed.
                            r_item.transform.Find("imgItem/animation").gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        r_item.gameObject.SetActive(false);
                    }
                }
                // Index 6 is the seventh slot by position, whatever its Sort value.
                if (bClaimed && i == 6)//最后一个忽略动画
                {
                    itemBtn.transform.Find("bgAnimation").gameObject.SetActive(false);
                }
            }
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interestList = new List<string>
            {
                NotificationConst.ACTIVITY_DAILY_LOGIN_SUCCESS,
            };
            return interestList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case NotificationConst.ACTIVITY_DAILY_LOGIN_SUCCESS:
                    {
                        AMF.AMFObject obj = notification.Body as AMF.AMFObject;
                        // A reply without "id" or "info" stores nothing, but the view still
                        // redraws from the existing record.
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
            }
        }
        public override void OnRemove()
        {
            bRemove = true;
        }
    }
}

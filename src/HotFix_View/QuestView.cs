/*
 * Lists the daily quests as rows built from a prefab inside a scroll view. Each row has a progress
 * bar, its rewards, and a claim or go button, and a label counts down to the next daily refresh.
 * On construction the view either asks the quest proxy for fresh data or draws at once; it fetches
 * when the QuestUpdate preference is 1 or today's day-start stamp differs from the proxy's
 * Update_Stamp, and the fetch's success notification calls Show later. Show destroys the old rows,
 * loads the row prefab, and starts a coroutine that builds one row per frame. The coroutine
 * appends rows to ItemViewList in item_list order, so notifications can find a row by index.
 * OnRemove sets bRemove and stops the coroutine so late callbacks skip the UI.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using HotFix_Common;
using System.Collections;
using UnityEngine.SceneManagement;

namespace HotFix_View
{
    public class QuestView : Mediator
    {
        public new const string NAME = "QuestView";

        /// <summary>
        /// Quest list read in Show's prefab callback. Its order matches ItemViewList, which
        /// HandleNotification relies on when it maps a quest id to a row.
        /// </summary>
        private List<QuestDetail> item_list;
        private RoleProxy role_proxy;
        private QuestProxy proxy;
        private GameObject _root;
        private bool bRemove = false;
        private Text lblTime;
        /// <summary>
        /// Seconds between countdown label refreshes in Update.
        /// </summary>
        private const float M_Time = 1.0f;
        /// <summary>
        /// Time accumulated since the last label refresh.
        /// </summary>
        private float timmer;
        /// <summary>
        /// Running row-building coroutine, if any. It is stopped before a rebuild and in OnRemove
        /// so two builds never fill the list at once.
        /// </summary>
        Coroutine m_coroutine = null;
        /// <summary>
        /// Row objects created by ShowQuest, in the same order as item_list.
        /// </summary>
        private List<GameObject> ItemViewList = new List<GameObject>();
        public QuestView(GameObject root) : base(NAME)
        {
            _root = root;
            proxy = (QuestProxy)Facade.RetrieveProxy("QuestProxy");
            role_proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            string daily_box = proxy.info.Daily_box;
            daily_box.ToCharArray();


            lblTime = GameUtility.GetChildComponent<Text>(root, "lblTime");
            // The label's text also comes from the same method through the LocaleForText delegate.
            lblTime.GetComponent<LocaleForText>().getTextMethodDelegate = UpdateTimeOverMethod;
            lblTime.text = UpdateTimeOverMethod();
            long now = ConfigDataUtils.Instance().GetNowDay0Stamp();
            // The flag is cleared before the fetch so it forces only one refresh. When a fetch
            // happens, QUEST_GET_INFO_SUCCESS later calls Show; otherwise Show runs now.
            if (PlayerPrefs.GetInt("QuestUpdate") == 1 || now != proxy.Update_Stamp) //日期变更重新获取
            {
                PlayerPrefs.SetInt("QuestUpdate", 0);
                proxy.getInfo();
            }
            else
            {
                Show();
            }
        }

        void Show()
        {
            // Stops any build still in progress before its rows are destroyed. Without this, it
            // would keep adding rows after the old ones were removed.
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
            for (int j = 0; j < ItemViewList.Count; j++)
            {
                GameObject.Destroy(ItemViewList[j]);
            }
            // A new list is assigned rather than the old one cleared. The destroyed objects are
            // dropped along with the old list.
            ItemViewList = new List<GameObject>();

            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "quest_item", item =>
            {
                // Read once the row prefab is in, after a fresh getInfo's quest table has loaded.
                item_list = proxy.info.GetList();
                if (m_coroutine != null)
                {
                    CoroutineManager.StopCoroutine(m_coroutine);
                }
                m_coroutine = CoroutineManager.DoCoroutine(ShowQuest(item));
            });
        }
        /// <summary>
        /// Refreshes the countdown about once a second. For example, at 60 frames a second timmer
        /// passes 1.0 after roughly 60 calls and is then reset to 0, dropping any overshoot.
        /// </summary>
        public void Update()
        {
            timmer = timmer + Time.deltaTime;
            if (timmer >= M_Time)
            {
                timmer = 0;
                if (!bRemove)
                {
                    lblTime.text = UpdateTimeOverMethod();
                }
            }
        }

        string UpdateTimeOverMethod()
        {
            // Seconds left until the next midnight: day-start stamp + 86400 - now. For example, if
            // now is 20000 s past the day start, 66400 s remain.
            long time = ConfigDataUtils.Instance().GetNowDay0Stamp() + 3600 * 24 - ConfigDataUtils.Instance().GetNowTime();
            // For the ar-eg locale the countdown is placed before the localized text; every other
            // locale puts it after.
            if (LocaleManager.GetCurrentLocale() == "ar-eg")
            {
                return DateFormatUtils.ToDayDH(time) + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "DailyRefreshCountdown");
            }
            return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "DailyRefreshCountdown") + DateFormatUtils.ToDayDH(time);
        }

        /// <summary>
        /// Builds one row per frame for every quest in item_list, using the loaded row prefab.
        /// </summary>
        IEnumerator ShowQuest(GameObject item)
        {

            // Checked only at the start. If the view is removed mid-build, OnRemove stops this
            // coroutine.
            if (bRemove)
            {
                yield break;
            }
            GameObject parent = _root.transform.Find("itemList/Viewport/Content").gameObject;

            for (int i = 0; i < item_list.Count; i++)
            {
                QuestDetail qd = item_list[i];
                GameObject qd_item = GameObject.Instantiate(item);
                GameObject pnlAction = qd_item.transform.Find("ActionPnl").gameObject;

                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, qd.Icon, pnlAction, sprite =>
                {
                    if (!bRemove)
                    {
                        pnlAction.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
                    }
                }, ".png");

                pnlAction.transform.Find("lblName").GetComponent<LocaleForText>().getTextMethodDelegate = qd.GetDesc;

                // Each listener captures its own qd, so every row claims its own quest id.
                pnlAction.transform.Find("btnGet").GetComponent<Button>().onClick.AddListener(() =>
                {
                    proxy.completeDaily(qd.Id);
                });
                pnlAction.transform.Find("btnGo").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The go button does something only for quests with a Window scene name. Ids 3
                    // and 7 first pass a shop tab through OpenShopSceneType. W_Style 1 opens the
                    // scene additively, and any other style loads it in Single mode, which
                    // replaces the current scenes.
                    if (qd.Window != null && qd.Window != "")
                    {
                        if (qd.Id == 3)
                            PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Inn);
                        if (qd.Id == 7)
                            PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Buy);
                        if (qd.W_Style == 1)
                        {
                            // Quest 2 also sets IsFromQuest and sends the main-type change to
                            // SETTING before its scene loads.
                            if (qd.Id == 2)
                            {
                                PlayerPrefs.SetInt("IsFromQuest", 1);
                                SendNotification(NotificationConst.NOTIFICATION_MAIN_TYPE_CHANGE, (int)MAIN_TYPE.SETTING);
                            }

                            SimpleLoader.LoadSceneAsync(qd.Window, null, LoadSceneMode.Additive);
                        }
                        else
                        {
                            SimpleLoader.LoadSceneAsync(qd.Window, null, LoadSceneMode.Single);
                        }
                    }
                });

                GameObject reward_pnl = pnlAction.transform.Find("pnlReward").gameObject;

                // The reward prefab is loaded separately for each row. Its callback may run after
                // the row is already parented, and it then fills pnlReward with one child per
                // comma-separated reward entry.
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "quest_reward_item", reward_item =>
                {
                    if (bRemove)
                    {
                        return;
                    }
                    string[] rewardArr = qd.Reward.Split(',');

                    for (int r = 0; r < rewardArr.Length; r++)
                    {
                        GameObject r_item = GameObject.Instantiate(reward_item);

                        RewardItem rewardItem = new RewardItem(rewardArr[r]);

                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon, r_item, (sprite) =>
                        {
                            if (!bRemove)
                            {
                                r_item.transform.Find("imgIcon").GetComponent<Image>().sprite = sprite;
                                r_item.transform.Find("imgIcon").GetComponent<Image>().SetNativeSize();
                            }
                        }, ".png");
                        r_item.transform.Find("lblAmount").GetComponent<Text>().text = rewardItem.Amount.ToString();


                        // Passing false keeps the prefab's local position and scale, so the
                        // parent's layout places the child.
                        r_item.GetComponent<Transform>().SetParent(reward_pnl.GetComponent<Transform>(), false);
                    }
                });
                // Sets the buttons and progress before the row is attached and recorded, so the
                // row is complete when it appears.
                UpdateQuestView(qd, pnlAction);
                qd_item.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                ItemViewList.Add(qd_item);
                // Yields after each row so a long list is spread over several frames.
                yield return null;
            }
            yield return null;
        }
        /// <summary>
        /// Chooses which of btnGo, btnGet and imgGet a row shows, then writes the progress label
        /// and bar. Completed quests show imgGet. Catalog 3 is claimable when the month-card stamp
        /// is positive and otherwise shows btnGo. Catalog 4 is always claimable. Other quests are
        /// claimable once Number reaches Require, and otherwise show btnGo only if a Window is set.
        /// This method changes qd.Number for completed, Catalog 3 and Catalog 4 quests.
        /// </summary>
        private void UpdateQuestView(QuestDetail qd, GameObject pnlAction)
        {
            pnlAction.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(false);
            if (qd.Complete == 1)
            {
                pnlAction.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(false);
                pnlAction.transform.Find("imgGet").GetComponent<Image>().gameObject.SetActive(true);
                // A completed quest is drawn as full progress.
                qd.Number = qd.Require;
            }
            else
            {
                pnlAction.transform.Find("imgGet").GetComponent<Image>().gameObject.SetActive(false);
                pnlAction.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(false);
                if (qd.Catalog == 3)
                {
                    if (role_proxy.Data.Month_stamp() > 0)
                    {
                        qd.Number = 1;
                        pnlAction.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(true);
                    }
                    else
                    {
                        pnlAction.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(true);
                    }
                }
                else if (qd.Catalog == 4)
                {
                    qd.Number = 1;
                    pnlAction.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(true);
                }
                else
                {
                    if (qd.Number >= qd.Require)
                    {
                        pnlAction.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(true);
                    }
                    else
                    {
                        if (qd.Window == null || qd.Window == "")
                        {
                            pnlAction.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(false);
                        }
                        else
                        {
                            pnlAction.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(true);
                        }
                    }
                }
            }

            // For example, Number 3 and Require 5 give a ratio of 0.6 and the label "3/5". Number
            // 7 and Require 5 show "5/5", and the ratio of 1.4 is clamped to 1 by Scrollbar.size.
            float ratio = (float)qd.Number / (float)qd.Require;
            int shownNumber = qd.Number;
            if (qd.Number > qd.Require)
            {
                shownNumber = qd.Require;
            }
            pnlAction.transform.Find("Scrollbar/lblVal").GetComponent<Text>().text = shownNumber.ToString() + "/" + qd.Require.ToString();
            GameUtility.GetChildComponent<Scrollbar>(pnlAction, "Scrollbar").size = ratio;
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interestList = new List<string>
            {
                NotificationConst.QUEST_GET_INFO_SUCCESS,
                NotificationConst.QUEST_COMPLETE_DAILY_SUCCESS,
                NotificationConst.QUEST_DAILY_BOX_SUCCESS,
                NotificationConst.QUEST_UPDATE_DAILY_SUCCESS,
                NotificationConst.SHOP_BUY_SUCCESS,
            };
            return interestList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case NotificationConst.QUEST_COMPLETE_DAILY_SUCCESS:
                    {
                        AMF.AMFObject reply = notification.Body as AMF.AMFObject;
                        if (reply != null && reply.ContainsKey("id"))
                        {
                            int retId = int.Parse(reply["id"].ToString());
                            // Finds the quest by id and redraws only its row, using the same index
                            // in ItemViewList. This requires both lists to be in the same order
                            // and the row to have been built already.
                            for (int i = 0; i < item_list.Count; i++)
                            {
                                QuestDetail qd = item_list[i];
                                if (qd.Id == retId)
                                {
                                    GameObject pnlAction = ItemViewList[i].transform.Find("ActionPnl").gameObject;
                                    UpdateQuestView(qd, pnlAction);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // These replies rebuild the whole list from the proxy.
                case NotificationConst.QUEST_GET_INFO_SUCCESS:
                case NotificationConst.QUEST_DAILY_BOX_SUCCESS:
                case NotificationConst.QUEST_UPDATE_DAILY_SUCCESS:
                    {
                        Show();
                    }
                    break;
                case NotificationConst.SHOP_BUY_SUCCESS:
                    {
                        // The body is unboxed as an int shop type. Only a month-card purchase
                        // rebuilds the list, since Catalog 3 rows depend on Month_stamp.
                        if ((int)notification.Body == (int)SHOP_TYPE.MonthCard)
                        {
                            Show();
                        }
                    }
                    break;
            }
        }
        public override void OnRemove()
        {
            bRemove = true;
            // Stops the row build so no more rows are created once the view is removed.
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
                m_coroutine = null;
            }
        }
    }
}

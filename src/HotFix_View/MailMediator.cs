/*
 * Shows the player's mail as a scrolling list of rows, each with its text, an item icon and a
 * claim button. The constructor hooks the close button and asks MailProxy for the list. Rows are
 * built only when MAIL_GET_LIST_SUCCESS arrives: showList clears the old rows, loads the row
 * prefab and starts the ShowMail coroutine. Each row is kept in MailList and named by its mail id,
 * so a later MAIL_GET_REWARD_SUCCESS can find it and hide its claim button. The coroutine runs on
 * CoroutineManager, so showList and OnRemove stop any run still in progress.
 */
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using HotFix_Common;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
    /// <summary>
    /// The MailMediator
    /// </summary>
    public class MailMediator : Mediator
    {
        #region Member

        public new const string NAME = "MailMediator";

        private GameObject _root;
        /// <summary>
        /// Row objects currently on screen, in list order; each is named with its mail id so
        /// HandleNotification can find it.
        /// </summary>
        private List<GameObject> MailList = new List<GameObject>();
        private MailProxy m_proxy;

        private List<MailDetail> _mailList;
        /// <summary>
        /// The row-building coroutine from the last showList, or null before the first one; it is
        /// kept so it can be stopped.
        /// </summary>
        private Coroutine m_coroutine;
        
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public MailMediator( GameObject root ) : base(NAME)
        {
            _root = root;
            GameUtility.GetChildComponent<Button>(root, "frmWindow/btnClose").onClick.AddListener(() =>{
                GameUtility.UnloadScene("MailScene");
            });
            m_proxy = (MailProxy)Facade.RetrieveProxy("MailProxy");
            m_proxy.getList();
        }

        private void showList()
        {
            // Stopping the earlier run first keeps two ShowMail loops from adding rows to the list
            // at the same time.
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
            _mailList = m_proxy.list_;
            for (int i = 0; i < MailList.Count; i ++){
                GameObject.Destroy(MailList[i]);
            }
            // A fresh list, so rows added by a stopped run are not mixed with the new ones.
            MailList = new List<GameObject>();
            // Rows are built only once the prefab has loaded; the callback then starts the
            // coroutine and records it in m_coroutine.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "mailItem", delegate (GameObject item) {
                m_coroutine = CoroutineManager.DoCoroutine(ShowMail(item));
            });
        }

        IEnumerator ShowMail(GameObject item)
        {
            GameObject parent = _root.transform.Find("frmWindow/itemList/Viewport/Content").gameObject;
            // Adds one row per mail and waits 0.01 s between rows, so a long list is spread over
            // several frames.
            for (var i = 0; i < _mailList.Count; i++)
            {
                // Declared inside the loop, so each claim-button listener captures its own mail
                // and id.
                MailDetail mailDetail = _mailList[i];
                GameObject newItem = GameObject.Instantiate(item);
                GameObject actionPnl = newItem.transform.Find("ActionPnl").gameObject;

                var lblTitle = actionPnl.transform.Find("lblTitle").GetComponent<Text>();
                lblTitle.text = mailDetail.content;
                if (LocaleManager.GetCurrentLocale() == "ar-eg")
                {
                    RTLTextFixer.Create(lblTitle);
                    lblTitle.alignment = TextAnchor.MiddleRight;
                }
                else
                    lblTitle.alignment = TextAnchor.MiddleLeft;


                Button btnGet = GameUtility.GetChildComponent<Button>(actionPnl, "btnGet");
                btnGet.gameObject.SetActive(false);

                // Only mails with a reward get an item icon and, when get is 0, a visible claim
                // button. For a reward of a,b only a is used for the icon.
                if (mailDetail.reward != null && mailDetail.reward != "")
                {
                    RewardItem rewardItem = new RewardItem(mailDetail.reward.Split(',')[0]);
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, rewardItem.icon,
                        actionPnl, delegate (Sprite sprite) {
                            actionPnl.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                        }, ".png");
                    if (mailDetail.get == 0)
                        btnGet.gameObject.SetActive(true);
                }
                else
                {
                    // Mails without a reward show the mail_nil placeholder icon, and their claim
                    // button stays hidden.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, "mail_nil", 
                        actionPnl, delegate (Sprite sprite) {
                            actionPnl.transform.Find("itemPnl/imgItem").GetComponent<Image>().sprite = sprite;
                        }, ".png");
                }

                btnGet.onClick.AddListener(delegate () {
                    m_proxy.getReward(mailDetail.id);
                });

                newItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                // This name is the key that HandleNotification compares with the reward id.
                newItem.name = mailDetail.id.ToString();
                MailList.Add(newItem);
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> notifications = new List<string>();
            notifications.Add("MAIL_GET_REWARD_SUCCESS");
            notifications.Add("MAIL_GET_LIST_SUCCESS");
            return notifications;
        }
        public override void HandleNotification( INotification notification )
        {
            switch ( notification.Name )
            {
                case "MAIL_GET_REWARD_SUCCESS":
                {
                    // The body's text must be an integer id, or int.Parse throws.
                    int id = int.Parse(notification.Body.ToString());
                    for (int i = 0; i < MailList.Count; i ++)
                    {
                        GameObject go = MailList[i];
                        // Every row with that id loses its claim button, so the reward cannot be
                        // requested again from this list.
                        if(go.name == id.ToString())
                        {
                            go.transform.Find("ActionPnl/btnGet").gameObject.SetActive(false);
                        }
                    }
                    break;
                }
                case "MAIL_GET_LIST_SUCCESS":
                {
                    showList();
                    break;
                }
            }
        }

        public override void OnRemove()
        {
            // The rows' coroutine runs on the shared CoroutineManager, so it is stopped with the
            // window.
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
        }
    }
}

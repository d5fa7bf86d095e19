/*
 * Lists novice quests in a scrollable window, shows time left until the quests end, and lets the
 * player claim rewards or jump to the related screen. The constructor looks up QuestProxy and
 * RoleProxy, reads the "multiplayer_open_level" thresholds, then builds the list and the
 * countdown. Show clears old rows, sorts the quests and loads the row prefab, and a coroutine adds
 * one row per frame. A claim goes through QuestProxy.completeNovice, and its success notification
 * either rebuilds the list or unloads the scene. The owner must call update every frame for the
 * countdown. OnRemove sets flags that make pending async callbacks skip their work and stops the
 * coroutine.
 */
using HotFix_Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace HotFix_View
{
    public class NoviceQuestMediator : Mediator
    {
        public new const string NAME = "NoviceQuestMediator";
        private QuestProxy proxy;
        private RoleProxy roleProxy;
        private List<NoviceQuestDetail> item_list;
        private GameObject _root;
        /// <summary>
        /// Cleared in OnRemove so update stops refreshing the countdown.
        /// </summary>
        private bool bUpdate = true;

        /// <summary>
        /// Rows from the last build; Show destroys them before building again.
        /// </summary>
        List<UnityEngine.GameObject> ItemViewList = new List<GameObject>();
        /// <summary>
        /// Set in OnRemove; the coroutine start and every sprite and prefab callback check it so
        /// none touches views after removal.
        /// </summary>
        bool bRemove = false;

        private const float M_Time = 1.0f;
        private float timmer;
        private Text lblTime;
        private Coroutine m_coroutine;

        /// <summary>
        /// Indices 0, 1 and 2 hold the level thresholds for quests 7, 9 and 11; without config,
        /// zeros mean no level gate.
        /// </summary>
        private object[] _open_level_list;
        public NoviceQuestMediator(GameObject root) : base(NAME)
        {
            _root = GameUtility.GetChild(root, "window").gameObject;

            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(delegate
            {
                GameUtility.UnloadScene("NoviceQuestScene");
            });

            proxy = (QuestProxy)Facade.RetrieveProxy(QuestProxy.NAME);
            roleProxy = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);
            _open_level_list = ConfigDataUtils.Instance().GetVal("multiplayer_open_level") as object[];
            if (_open_level_list == null)
            {
                _open_level_list = new object[] { 0, 0, 0 };
            }
            lblTime = GameUtility.GetChildComponent<Text>(_root, "lblTime");
            Show();
            ShowTime();
        }

        public void update()
        {
            // Adds frame time and refreshes the label once a second; the timer resets to 0 and
            // drops any overshoot, e.g. 1.02 becomes 0.
            timmer += Time.deltaTime;
            if (timmer >= M_Time)
            {
                timmer = 0f;
                if (bUpdate)
                {
                    ShowTime();
                }
            }
        }

        void ShowTime()
        {
            // Time left is register time plus the "novice_quest_stamp" config value minus now,
            // e.g. 1000 + 500 - 1200 = 300, in GetNowTime's units; int.Parse throws if the config
            // value is not an integer string.
            var tmp_str = DateFormatUtils.ToDayDH(roleProxy.Data.RegisterTime+ int.Parse(ConfigDataUtils.Instance().GetVal("novice_quest_stamp").ToString()) - ConfigDataUtils.Instance().GetNowTime());
            // For "ar-eg" the time goes before the label so it reads correctly right to left.
            if (LocaleManager.GetCurrentLocale()== "ar-eg") {
                lblTime.text = tmp_str + LocaleManager.GetStringById(LocaleManager.SYSTEM, "NoviceQuest", "EndTime");
            }else{
                lblTime.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "NoviceQuest", "EndTime")+ tmp_str;
            }
        }
        void Show() {
            // The running build coroutine is stopped before rows are destroyed, so a half-built
            // list does not keep adding rows to the new one.
            if (m_coroutine != null) {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
            for (int i = 0; i < ItemViewList.Count; i++) {
                UnityEngine.Object.Destroy(ItemViewList[i]);
            }
            ItemViewList = new List<GameObject>();

            item_list = proxy.info.GetNoviceList();
            //按照服务器下发的sort字段排序
            item_list.Sort((x, y) => x.Sort - y.Sort);
            
            // The prefab callback stops any coroutine again, since two Show calls before a load
            // finishes would otherwise start two builds.
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "novice_quest_item", (item) => {
                if (m_coroutine != null) {
                    CoroutineManager.StopCoroutine(m_coroutine);
                }
                m_coroutine = CoroutineManager.DoCoroutine(ShowNoviceQuest(item));
            });
        }

        /// <summary>
        /// Adds one row per frame (yield return null) to spread the instantiation cost.
        /// </summary>
        IEnumerator ShowNoviceQuest(GameObject item) {
            if (bRemove) {
                yield break;
            }
            GameObject parent = _root.transform.Find("itemList/Viewport/Content").gameObject;
            for (int i = 0; i < item_list.Count; i++) {
                NoviceQuestDetail s = item_list[i];
                GameObject _item = UnityEngine.Object.Instantiate(item);
                GameObject _action = _item.transform.Find("ActionPnl").gameObject;
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi,s.Icon,_action,(sprite)=> {
                    if (!bRemove) {
                        _action.transform.Find("imgItem").GetComponent<Image>().sprite = sprite;
                    }
                });
                // The row name comes from the quest's GetDesc through LocaleForText instead of a
                // fixed string.
                _action.transform.Find("lblName").GetComponent<LocaleForText>().getTextMethodDelegate = s.GetDesc;
                _action.transform.Find("btnGet").GetComponent<Button>().onClick.AddListener(delegate {
                    // The result comes back as QUEST_COMPLETE_NOVICE_SUCCESS in
                    // HandleNotification.
                    proxy.completeNovice(s.Id);
                });
                _action.transform.Find("btnGo").GetComponent<Button>().onClick.AddListener(delegate {
                    int tmp_open_level = 0;
                    // Clicks do nothing for quests with no window. Ids 1, 3 and 5 preselect arena
                    // race "0", "1" and "2", id 4 the inn shop, and ids 7, 9 and 11 multiplayer
                    // types 1 to 3 with their level gates; other ids keep threshold 0.
                    if (s.Window != "" && s.Window != null) {
                        switch (s.Id) {
                            case 1:
                                XMLManage.Instance.Change(ArenaProxy.SELECT_RACE_ARENA, "0");
                                break;
                            case 3:
                                XMLManage.Instance.Change(ArenaProxy.SELECT_RACE_ARENA, "1");
                                break;
                            case 4:
                                PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Inn);
                                break;
                            case 5:
                                XMLManage.Instance.Change(ArenaProxy.SELECT_RACE_ARENA, "2");
                                break;
                            case 7:
                                PlayerPrefs.SetInt("OpenMultiplaySceneType", 1);
                                tmp_open_level = (int)_open_level_list[0];
                                break;
                            case 9:
                                PlayerPrefs.SetInt("OpenMultiplaySceneType", 2);
                                tmp_open_level = (int)_open_level_list[1];
                                break;
                            case 11:
                                PlayerPrefs.SetInt("OpenMultiplaySceneType", 3);
                                tmp_open_level = (int)_open_level_list[2];
                                break;
                        }
                        // Catalogs 9 and 10 switch the main view by notification instead of
                        // loading a scene; W_Style 1 loads the window additively. Every passing
                        // branch then unloads the quest scene.
                        if (roleProxy.Data.info.Level >= tmp_open_level) {
                            if (s.Catalog == 9) {
                                SendNotification("NOTIFICATION_MAIN_TYPE_CHANGE", 2);
                            } else if (s.Catalog == 10) {
                                SendNotification("NOTIFICATION_MAIN_TYPE_CHANGE", 3);
                            } else if (s.W_Style == 1) {
                                SimpleLoader.LoadSceneAsync(s.Window, null, LoadSceneMode.Additive);
                            } else {
                                SimpleLoader.LoadSceneAsync(s.Window);
                            }
                            GameUtility.UnloadScene("NoviceQuestScene");
                        } else {
                            // The alert text is the PlayerLevelOpen string with the threshold
                            // formatted in.
                            AlertRequest.Instance.show(AlertRequest.ButtonType.Once, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "PlayerLevelOpen"), tmp_open_level), "", "");
                        }
                    }
                });

                GameObject reward_pnl = _action.transform.Find("pnlReward").gameObject;
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "quest_reward_item", (reward_item) => {
                    if (!bRemove) {
                        // s.Reward is a comma-separated list; each piece becomes one icon and
                        // amount entry in the row's reward panel.
                        var _rewards = s.Reward.Split(',');
                        for (var j = 0; j < _rewards.Length; j++) {
                            GameObject r_item = UnityEngine.Object.Instantiate(reward_item);
                            var _reward = new RewardItem(_rewards[j]);
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, _reward.icon, r_item, (sprite) => {
                                if (!bRemove) {
                                    r_item.transform.Find("imgIcon").GetComponent<Image>().sprite = sprite;
                                    r_item.transform.Find("imgIcon").GetComponent<Image>().SetNativeSize();
                                }
                            });
                            r_item.transform.Find("lblAmount").GetComponent<Text>().text = _reward.Amount.ToString();
                            r_item.GetComponent<Transform>().SetParent(reward_pnl.GetComponent<Transform>(), false);
                        }
                    }
                });

                // Button state and progress are set before parenting, and the row is recorded so
                // the next Show destroys it.
                UpdateQuestView(s, _action);
                _item.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                ItemViewList.Add(_item);
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Sets which of btnGet, imgGet or btnGo a row shows and fills its progress bar; btnGo is
        /// hidden first and turned back on only for unfinished quests with a window.
        /// </summary>
        void UpdateQuestView(NoviceQuestDetail item,GameObject _action) {
            int tmp_open_level = 0;
            int level = roleProxy.Data.info.Level;

            switch (item.Id) {
                case 7:
                    tmp_open_level = (int)_open_level_list[0];
                    break;
                case 9:
                    tmp_open_level = (int)_open_level_list[1];
                    break;
                case 11:
                    tmp_open_level = (int)_open_level_list[2];
                    break;
            }

            _action.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(false);
            // A completed quest shows the claimed image, and Number is written back to Require so
            // the bar is full.
            if (item.Complete == 1) {
                _action.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(false);
                _action.transform.Find("imgGet").GetComponent<Image>().gameObject.SetActive(true);
                item.Number = item.Require;
            } else {
                _action.transform.Find("imgGet").GetComponent<Image>().gameObject.SetActive(false);
                _action.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(false);
                // Progress at or past Require shows the claim button; below it, btnGo appears if a
                // window is set.
                if (item.Number >= item.Require) {
                    _action.transform.Find("btnGet").GetComponent<Button>().gameObject.SetActive(true);
                } else {
                    if (item.Window == "" || item.Window == null) {
                        _action.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(false);
                        
                    } else {
                        _action.transform.Find("btnGo").GetComponent<Button>().gameObject.SetActive(true);
                        if (level >= tmp_open_level) {
                            _action.transform.Find("btnGo").GetComponent<Image>().material = null;
                        } else {
                            // Below the level gate btnGo stays visible and clickable but grayed,
                            // and its click shows the level alert.
                            _action.transform.Find("btnGo").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                        }
                    }
                    
                }
            }
            // E.g. Number 3 of Require 5 gives size 0.6 and "3/5"; Number 7 shows "5/5", while the
            // size ratio is 1.4 before Unity's Scrollbar clamps it to 1.
            var tmp_val = (float)item.Number / (float)item.Require;
            var tmp_number = item.Number;
            if (item.Number > item.Require) {
                tmp_number = item.Require;
            }
            _action.transform.Find("Scrollbar/lblVal").GetComponent<Text>().text = tmp_number.ToString() + "/" + item.Require.ToString();
            GameUtility.GetChildComponent<Scrollbar>(_action, "Scrollbar").size = tmp_val;
        }

        public override IList<string> ListNotificationInterests()
        {
            var list = new List<string>();
            list.Add(QuestProxy.QUEST_COMPLETE_NOVICE_SUCCESS);
            return list;
        }
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case QuestProxy.QUEST_COMPLETE_NOVICE_SUCCESS:
                    // A non-null GetShowNoviceQuest result rebuilds the whole list with fresh
                    // data; null closes the window.
                    if (proxy.info.GetShowNoviceQuest() != null)
                    {
                        Show();
                    }
                    else
                    {
                        GameUtility.UnloadScene("NoviceQuestScene");
                    }
                    break;
            }
        }

        /// <summary>
        /// PureMVC calls this on removal; the flags stop the countdown and make outstanding load
        /// callbacks skip their view updates.
        /// </summary>
        public override void OnRemove()
        {
            bRemove = true;
            bUpdate = false;
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
            }
        }
    }
}

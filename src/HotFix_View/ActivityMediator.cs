/*
 * Builds the activity screen: once the type-button prefab loads, one button is made per entry of
 * the proxy's show list, and each gets an icon and a tip badge. The button for the tab index saved
 * in PlayerPrefs is then opened. ChangePnl saves a new index and blocks further switching while
 * ChangeFun loads the panel named by the activity id. ChangeFun then swaps out the old panel,
 * along with the child mediator registered for it. Reward notifications re-check the badge on the
 * selected button. OnRemove sets bRemove, which every pending async callback checks before
 * touching the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
    public class ActivityMediator : Mediator
    {
        public new const string NAME = "ActivityMediator";
        /// <summary>
        /// -1 means no tab is open yet, so the first ChangePnl call with any index passes the
        /// inequality test.
        /// </summary>
        private int select_idx = -1;
        private GameObject TempPnl;
        private GameObject showView;
        private GameObject _root;
        private GameObject _select_btn;
        private ActivityProxy proxy;
        private RoleProxy role_proxy;
        private List<ActivityDetail> System_Activity_List;
        private List<GameObject> ItemTypeList;
        /// <summary>
        /// Set first thing in OnRemove; callbacks that finish afterwards skip their work, and
        /// ChangeFun destroys the view it receives instead of showing it.
        /// </summary>
        private bool bRemove;
        /// <summary>
        /// MediatorName of the child mediator created for the current panel; an empty string means
        /// none is registered.
        /// </summary>
        private string M_Name = "";
        /// <summary>
        /// False while a panel load is pending; ChangePnl ignores requests until ChangeFun's load
        /// callback sets it back to true.
        /// </summary>
        private bool bChangePnl = true;
        public ActivityMediator(GameObject root) : base(NAME)
        {
            GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose").onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("ActivityScene");
                AccountProxy account = (AccountProxy) Facade.RetrieveProxy(AccountProxy.NAME);
                account.switchScene("MainChallengeView");
            });
            PlayerPrefs.SetString("MainTypeScene", "1");
            _root = root;
            TempPnl = root.transform.Find("tempPnl").gameObject;
            proxy = (ActivityProxy) Facade.RetrieveProxy("ActivityRewardProxy");
            role_proxy = (RoleProxy) Facade.RetrieveProxy(RoleProxy.NAME);
            // The position in this list is the index that buttons, ChangePnl, ChangeFun and
            // ItemTypeList all share.
            System_Activity_List = proxy.Info.GetActivityShowList();
            ItemTypeList = new List<GameObject>();
            for (int i = 0; i < ItemTypeList.Count; i++)
            {
                    Object.Destroy(ItemTypeList[i]);
            }

            GameObject typeObj = _root.transform.Find("typeList/Viewport/Content").gameObject;
            System.Type type = ActivityTipsUtils.Instance().GetType();
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "ActivityTypeItem", (item) =>
            {
                if (bRemove) return;
                for (int i = 0; i < System_Activity_List.Count; i++)
                {
                    GameObject typeItem = Object.Instantiate(item);
                    ActivityDetail ad = System_Activity_List[i];
                    string typeId = ad.GetVal("id").ToString();
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, ad.GetVal("icon").ToString(), typeItem, (sprite) =>
                    {
                        if (!bRemove)
                        {
                            typeItem.transform.Find("imgIcon").GetComponent<Image>().sprite = sprite;
                            typeItem.transform.Find("imgIcon").GetComponent<Image>().SetNativeSize();
                            typeItem.transform.Find("imgIcon").GetComponent<LocaleForStaticImage>().UpdateImageName(ad.GetVal("icon").ToString ());
                        }
                    });
                    typeItem.transform.Find("imgTitle").GetComponent<TextMeshProUGUI>().text = "";
                    typeItem.GetComponent<Transform>().SetParent(typeObj.GetComponent<Transform>(), false);
                    // A public method on ActivityTipsUtils named "Tip_" plus the activity id
                    // decides the badge; for id 3 it looks up Tip_3. A non-bool result hides the
                    // badge, and a missing method leaves the badge as the prefab has it.
                    System.Reflection.MethodInfo method_M = type.GetMethod("Tip_" + typeId);
                    if (method_M != null)
                    {
                        object rel = method_M.Invoke(ActivityTipsUtils.Instance(), null);
                        if (rel is bool content)
                        {
                            if (content) typeItem.transform.Find("imgTips").gameObject.SetActive(true);
                            else typeItem.transform.Find("imgTips").gameObject.SetActive(false);
                        }
                        else
                        {
                            typeItem.transform.Find("imgTips").gameObject.SetActive(false);
                        }
                    }
                    // typeId is overwritten with the list position, so the click handler passes an
                    // index, not the activity id.
                    ad.typeId = i;
                    typeItem.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        ChangePnl(ad.typeId);
                    });
                    ItemTypeList.Add(typeItem);
                }
                // The saved tab is reopened; int.Parse requires an integer string under
                // "ActivityType".
                int activityType = int.Parse(PlayerPrefs.GetString("ActivityType"));
                ChangePnl(activityType);
            });
        }

        /// <summary>
        /// Saves the index before the range check. With 4 activities, tag 5 is stored and becomes
        /// select_idx, but nothing opens. A later click on any other index still passes the
        /// inequality test.
        /// </summary>
        private void ChangePnl(int tag)
        {
            if (select_idx != tag && bChangePnl)
            {
                select_idx = tag;
                PlayerPrefs.SetString("ActivityType", tag.ToString());       // 记录下挑战页面
                if (select_idx < System_Activity_List.Count)
                {
                    bChangePnl = false;
                    // The previous button is reset to the normal sprite first, and ChangeFun runs
                    // from that callback. If the mediator is removed meanwhile, ChangeFun never
                    // runs and bChangePnl stays false.
                    if (_select_btn != null)
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ac_type_btn", _select_btn, (sprite) =>
                        {
                            if (!bRemove)
                            {
                                _select_btn.GetComponent<Image>().sprite = sprite;
                                ChangeFun();
                            }
                        });
                    }
                    else ChangeFun();
                }
            }
        }

        /// <summary>
        /// Expects select_idx to be a valid index. It moves _select_btn to the new button at once,
        /// then asynchronously instantiates the prefab whose name is the activity id.
        /// </summary>
        private void ChangeFun()
        {
            ActivityDetail ac = System_Activity_List[select_idx];
            string id = ac.GetVal("id").ToString();
            _select_btn = ItemTypeList[select_idx];
            SimpleLoader.InstantiateGameObjectAsync(ABManager.UiMainScenes, id, (view) =>
            {
                if(bRemove)
                {
                    Object.Destroy(view);
                    return;
                }
                bChangePnl = true;
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "ac_type_btn_select", _select_btn, (sprite) =>
                {
                    if (!bRemove)
                    {
                        _select_btn.GetComponent<Image>().sprite = sprite;
                    }
                });
                // The old panel and its mediator are dropped only once the new view exists, so the
                // screen never sits empty during the load.
                if (showView != null)
                {
                    Object.Destroy(showView);
                    if (M_Name != "")
                    {
                        Facade.RemoveMediator(M_Name);
                        M_Name = "";
                    }
                }

                showView = view;
                showView.GetComponent<Transform>().SetParent(TempPnl.GetComponent<Transform>(), false);
                string content = ac.GetVal("view").ToString();
                // The "view" value must name a Mediator class in the HotFix_View namespace that
                // has a constructor taking one GameObject. Without an assembly name, Type.GetType
                // searches only the calling assembly and the core library.
                System.Type type = System.Type.GetType("HotFix_View." + content);
                Mediator m = (Mediator)System.Activator.CreateInstance(type, new object[] {showView});
                Facade.RegisterMediator(m);
                this.M_Name = m.MediatorName;
            });
        }

        /// <summary>
        /// Re-checks the badge only for the selected button, after a 0.01 second wait. Unlike the
        /// constructor, a missing Tip_ method hides the badge here.
        /// </summary>
        IEnumerator UpdateSelectBtnTips()
        {
            yield return new WaitForSeconds(0.01f);
            if (_select_btn != null && select_idx>=0)
            {
                ActivityDetail ac = System_Activity_List[select_idx];
                string id = ac.GetVal("id").ToString();

                System.Type type = ActivityTipsUtils.Instance().GetType();
                MethodInfo method_M = type.GetMethod("Tip_" + id);
                if (method_M != null)
                {
                    object rel = method_M.Invoke(ActivityTipsUtils.Instance(), null);
                    if (rel is bool content)
                    {
                        if(content) _select_btn.transform.Find("imgTips").gameObject.SetActive(true);
                        else _select_btn.transform.Find("imgTips").gameObject.SetActive(false);
                    }
                    else
                    {
                        _select_btn.transform.Find("imgTips").gameObject.SetActive(false);
                    }
                }
                else
                {
                    _select_btn.transform.Find("imgTips").gameObject.SetActive(false);
                }
            }
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> notificationList = new List<string>();
            notificationList.Add(ActivityProxy.ACTIVITY_GET_FIRST_CHARGE_SUCCESS);       // 获得首冲活动成功
            notificationList.Add(ActivityProxy.ACTIVITY_DAILY_LOGIN_SUCCESS);       // 领取免费活动成功
            notificationList.Add(ActivityProxy.ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS);             // 领取商店抽到五星卡牌活动成功
            notificationList.Add(ActivityProxy.ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS);        // 领取成就活动成功
            notificationList.Add(CMD.ZERO_UPDATE_GAME);
            return notificationList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                // The four reward notifications only refresh the selected button's badge; the open
                // panel is kept.
                case ActivityProxy.ACTIVITY_GET_FIRST_CHARGE_SUCCESS:
                    CoroutineManager.DoCoroutine(UpdateSelectBtnTips());
                    break;
                case ActivityProxy.ACTIVITY_DAILY_LOGIN_SUCCESS:
                    CoroutineManager.DoCoroutine(UpdateSelectBtnTips());
                    break;
                case ActivityProxy.ACTIVITY_GET_FIVE_STARS_REWARD_SUCCESS:
                    CoroutineManager.DoCoroutine(UpdateSelectBtnTips());
                    break;
                case ActivityProxy.ACTIVITY_GET_ACHIEVEMENT_REWARD_SUCCESS:
                    CoroutineManager.DoCoroutine(UpdateSelectBtnTips());
                    break;
                case CMD.ZERO_UPDATE_GAME:
                    // Calls ChangeFun directly, so the current panel is rebuilt even though its
                    // index has not changed; with no panel selected yet there is none to rebuild.
                    if (select_idx >= 0 && select_idx < System_Activity_List.Count) ChangeFun();
                    CoroutineManager.DoCoroutine(UpdateSelectBtnTips());
                    break;
                default:
                    return;
            }
        }
        
        public void Update()
        {
            
        }
        
        /// <summary>
        /// bRemove is set before the child panel is destroyed so that loads still in flight discard
        /// their results.
        /// </summary>
        public override void OnRemove()
        {
            bRemove = true;
            if (showView != null)
            {
                Object.Destroy(showView);
                if (M_Name != "")
                {
                    Facade.RemoveMediator(M_Name);
                    M_Name = "";
                }
            }
        }            
    }
}

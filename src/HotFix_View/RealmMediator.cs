/*
 * Runs the realm screen shown after login. The constructor wires the start button, the privacy
 * links and the age-tips panel. It also requests the notice, records the switch to RealmScene,
 * unloads the login scene and uploads saved error records. The start button either loads the
 * game-loading scene or, when the account is marked deleted, offers to undo the deletion.
 * HandleNotification completes these flows, and newJson carries the records held back from the
 * upload until the upload's reply arrives.
 */
using System.Collections.Generic;
using HotFix_Common;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UI.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace HotFix_View
{
    public class RealmMediator : Mediator 
    {
        public new const string NAME = "RealmMediator";
        private GameObject _root;
         private AccountProxy a_proxy;
        private GameObject AgeTipsView;
        /// <summary>
        /// Error records past the first 30. They are written back locally once the upload succeeds.
        /// </summary>
        private JArray newJson = new JArray();
        public RealmMediator(GameObject root)
        : base(NAME)
        {
            _root = root;
            a_proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
            GameUtility.GetChildComponent<Button>(root, "btnGo").onClick.AddListener(delegate
            {
                // deleted holds the deletion timestamp in seconds. Any value above zero shows the
                // undo prompt instead of starting the game.
                if (a_proxy.deleted > 0)
                {
                    //解锁时间，1296000 = 15天的时间
                    long revokeRemove = a_proxy.deleted + (60*60*24*15);
                    //将获得到的时间戳转换为为0时区时间
                    ConfigDataUtils.Instance().GetDateTimeByStamp(revokeRemove);
                    //获取当前时间时间戳
                    long tNow = ConfigDataUtils.Instance().GetNowTime();
                    //获取距离到期解锁剩余时间
                    long timeStay = revokeRemove - tNow;
                    //弹框提示玩家撤销删除账号
                    AlertRequest.Instance.show(AlertRequest.ButtonType.confirm_and_close, OkCallBack, CancelCallBack, 
                        string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "RevokeRemove"), DateFormatUtils.ToDayHM(timeStay)),
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "OK"), "",
                        LocaleManager.GetStringById(LocaleManager.SYSTEM, "ButtonText", "Close"), "", true);
                    return;
                }
                SimpleLoader.LoadSceneAsync("LoadingGame1Scene", null, LoadSceneMode.Additive, false);
                // Disabling the button stops a second tap from loading the scene twice.
                GameUtility.GetChildComponent<Button>(root, "btnGo").enabled = false;
            });
            // The reply arrives as GET_NOTICE_SUCCESS, which also shows btnGo.
            a_proxy.getNotice();

            // Without a platform SDK, the two login tip objects are hidden.
            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.None)
            {
                _root.transform.Find("txtTips").gameObject.SetActive(false);
                _root.transform.Find("login_tips").gameObject.SetActive(false);
            }

            var pnlPrivacy = _root.transform.Find("pnlPrivacy").gameObject;
            
            GameUtility.GetChildComponent<Button>(pnlPrivacy, "lblService").onClick.AddListener(delegate
            {
                SDKManager.Instance.SDKOpenService();
            });
            
            GameUtility.GetChildComponent<Button>(pnlPrivacy, "lblPrivacy").onClick.AddListener(delegate
            {
                SDKManager.Instance.SDKOpenPrivacy();
            });
            
            GameUtility.GetChildComponent<Button>(pnlPrivacy, "lblChildPrivacy").onClick.AddListener(delegate
            {
                SDKManager.Instance.SDKOpenChildPrivacy();
            });

            GameUtility.GetChildComponent<Button>(root, "imgAgeTips").onClick.AddListener(delegate
            {
                // Only one age panel at a time. Close destroys it and clears the field, so the
                // next tap loads it again. A panel from a second tap made while the first one
                // loaded is dropped.
                if (AgeTipsView == null)
                {
                    SimpleLoader.InstantiateGameObjectAsync(ABManager.UiFirst, "ageTipsPnl", delegate(GameObject view)
                    {
                        if (AgeTipsView != null)
                        {
                            UnityEngine.GameObject.Destroy(view);
                            return;
                        }
                        AgeTipsView = view;
                        AgeTipsView.GetComponent<Transform>().SetParent(_root.GetComponent<Transform>(),false);
                        GameUtility.GetChildComponent<Text>(AgeTipsView, "window/sv/Viewport/lblText").text = a_proxy.Age_Tips;
                        GameUtility.GetChildComponent<Button>(AgeTipsView, "window/btnClose").onClick.AddListener(delegate
                        {
                            if (AgeTipsView != null)
                            { 
                                UnityEngine.GameObject.Destroy(AgeTipsView);
                                AgeTipsView = null;
                            }
                        });
                    });
                }
                
            });
            
            //切换进度到RealmScene
            a_proxy.switchScene("RealmScene");
            GameUtility.UnloadSceneByExist("LoginScene");
            //上报本地保存的报错记录，每次最多30条
            var str = JsonLocalManage.Instance.GetJsonToString();
            // At most the first 30 saved records are sent. For example, 45 records send entries 0
            // to 29 and keep 15 in newJson.
            if (str != "")
            {
                JArray jsonBack = JArray.Parse(str);
                newJson = new JArray();
                JArray outA = new JArray();
                for (int i = 0; i < jsonBack.Count; i++)
                {
                    if (i < 30)
                    {
                        outA.Add(jsonBack[i]);
                    }
                    else
                    {
                        newJson.Add(jsonBack[i]);
                    }
                }
                a_proxy.linkError(outA.ToString());
            }
        }

        /// <summary>
        /// 账号解锁回调
        /// </summary>
        private void OkCallBack()
        {
            // The result arrives as UN_DELETE_ACCOUNT_SUCCESS, which then loads the game.
            a_proxy.UndeleteAccount(a_proxy.sig_uid);
        }

        /// <summary>
        /// 关闭解锁提示
        /// </summary>
        private void CancelCallBack()
        {
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> attentionList = new List<string>();
            attentionList.Add("GET_NOTICE_SUCCESS");
            attentionList.Add("UN_DELETE_ACCOUNT_SUCCESS");
            attentionList.Add("LINK_ERRO_SUCCESS");
            return attentionList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "GET_NOTICE_SUCCESS":

                    AMF.AMFObject data = notification.Body as AMF.AMFObject;
                    if (data != null && data.ContainsKey("content"))
                    {
                        // The notice content is stored under notice_str before the notice scene
                        // loads. A reply without content still opens the scene.
                        PlayerPrefs.SetString("notice_str", data["content"].ToString());
                    }
                    SimpleLoader.LoadSceneAsync("NoticeScene", null, LoadSceneMode.Additive, false);
                    GameUtility.GetChildComponent<Button>(_root, "btnGo").gameObject.SetActive(true);    
                    break;
                case "UN_DELETE_ACCOUNT_SUCCESS":
                    SimpleLoader.LoadSceneAsync("LoadingGame1Scene", null, LoadSceneMode.Additive, false);
                    break;
                case "LINK_ERRO_SUCCESS":
                    // After the upload, the held-back records replace the local store, or the
                    // store is deleted when nothing was held back.
                    if (newJson.Count > 0)
                    {
                        JsonLocalManage.Instance.ResetJson(newJson.ToString());
                    }
                    else
                    {
                        JsonLocalManage.Instance.DeleteJson();
                    }
                    
                    break;
            }
            
        }
    }
}

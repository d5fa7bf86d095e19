/*
 * Sets up the login screen according to the SDK platform and finishes login through notifications.
 * On every platform branch, a pending account deletion stored under "deleteaccount" is handed to
 * the SDK first and its keys are cleared. Platform.playit uses the username/password form and logs
 * in by itself when a saved token exists; the other platforms hide the form and drive SDKLogin,
 * showing their own button panels. ACCOUNT_LOGIN_SUCCESS then picks RealmScene, CertificationScene
 * or a certification alert from proxy.idcard and proxy.adult. The autoLogin flag, shared between
 * the constructor and HandleNotification, decides whether a link error counts as a failed
 * saved-token login.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HotFix_Common;
using SDKBase;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;

namespace HotFix_View
{
    //登陆界面
    internal class LoginMediator : Mediator
    {
        public new const string NAME = "LoginMediator";

        /// <summary>
        /// The input and button fields are assigned only on the playit branch of the constructor
        /// and stay null on every other platform.
        /// </summary>
        private InputField userNameText;
        private InputField passwordText;
        private Button loginBtn;
        private Button registerBtn;
        AccountProxy proxy;
        private bool autoLogin; // a saved-token login waits for its answer


        private GameObject _root;
        /// <summary>
        /// Toggled only through showPnl; the three platform panels below start hidden and are shown
        /// by the constructor or by PLATFORM_LOGIN_SUCCESSED.
        /// </summary>
        private GameObject _frmLogin;   //登陆
        private GameObject _pnlTencent; //腾讯快捷登陆qq wx
        private GameObject _pnlTaptap;  //taptap快捷登陆
        private GameObject _pnlIos; //苹果登陆

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginMediator"/> class.
        /// </summary>
        /// <param name="root">The view root.</param>
        public LoginMediator(GameObject root) : base(NAME)
        {
            _root = root;
            _frmLogin = GameUtility.GetChild(root, "frmLogin").gameObject;
            _pnlTencent = GameUtility.GetChild(root, "pnlTencent").gameObject;
            _pnlTencent.SetActive(false);
            _pnlTaptap = GameUtility.GetChild(root, "pnlTaptap").gameObject;
            _pnlTaptap.SetActive(false);
            _pnlIos = GameUtility.GetChild(root, "pnlIos").gameObject;
            _pnlIos.SetActive(false);


            Debug.Log("Platform: " + SDKManager.Instance.GetPlatformId());
            proxy = Facade.RetrieveProxy(AccountProxy.NAME) as AccountProxy;

            // Every branch below repeats the same deletion step: the stored account and nickname
            // go to SDKDeleteAccount, then both "deleteaccount" and "deletetoken" are blanked so
            // the deletion runs only once.
            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.playit)
            {
                string delete_account = XMLManage.Instance.getVal("deleteaccount");
                if (!String.IsNullOrEmpty(delete_account))
                {
                    SDKManager.Instance.SDKDeleteAccount(delete_account,XMLManage.Instance.getVal("nickname"));
                    XMLManage.Instance.Change("deleteaccount", "");
                    XMLManage.Instance.Change("deletetoken", "");
                }
                
                userNameText = _frmLogin.GetChildComponent<InputField>("UserName");
                passwordText = _frmLogin.GetChildComponent<InputField>("Password");
                loginBtn = _frmLogin.GetChildComponent<Button>("loginBtn");
                registerBtn = _frmLogin.GetChildComponent<Button>("registerBtn");

                showPnl(false);
                loginBtn.onClick.RemoveAllListeners();
                loginBtn.onClick.AddListener(OnClickLoginButton);

                loginBtn.onClick.RemoveListener(OnClickLoginButton);//加此防止返回按钮又再次注册
                loginBtn.onClick.AddListener(OnClickLoginButton);
                registerBtn.onClick.AddListener(OnClickRegisterButton);
                
                userNameText.text = XMLManage.Instance.getVal("username");
                // With a saved token, the stored username is sent with an empty password and the
                // form stays hidden until AUTO_LOGIN_FAIL arrives; without one the form is shown
                // at once.
                autoLogin = XMLManage.Instance.getVal("token") != "" ? true : false;
                if (autoLogin)
                {
                    proxy.Login(userNameText.text, "");
                }
                else
                {
                    showPnl(true);
                }

                //版本信息 playit（暂时隐藏）
                _root.transform.Find("txtTips").gameObject.SetActive(false);
                _root.transform.Find("login_tips").gameObject.SetActive(false);
            }
            else
            {
                showPnl(false);

                // On Platform.Tencent, Taptap and Ios, SDKLogin is skipped when a deletion was
                // just handled; the final else branch calls it in both cases. The Tencent panel is
                // always shown, the Ios panel only right after a deletion, and the Taptap panel
                // only later from PLATFORM_LOGIN_SUCCESSED.
                if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Tencent)
                {
                    string delete_account = XMLManage.Instance.getVal("deleteaccount");
                    if (!String.IsNullOrEmpty(delete_account))
                    {
                        SDKManager.Instance.SDKDeleteAccount(delete_account, XMLManage.Instance.getVal("nickname"));
                        XMLManage.Instance.Change("deleteaccount", "");
                        XMLManage.Instance.Change("deletetoken", "");
                    }
                    else
                    {
                        SDKManager.Instance.SDKLogin();
                    }
                    _pnlTencent.SetActive(true);
                    _pnlTencent.GetChildComponent<Button>("btnQQ").onClick.AddListener(TencentLoginQQ);
                    _pnlTencent.GetChildComponent<Button>("btnWX").onClick.AddListener(TencentLoginWX);
                }
                else if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Taptap)
                {
                    string delete_account = XMLManage.Instance.getVal("deleteaccount");
                    if (!String.IsNullOrEmpty(delete_account))
                    {
                        SDKManager.Instance.SDKDeleteAccount(delete_account, XMLManage.Instance.getVal("nickname"));
                        XMLManage.Instance.Change("deleteaccount", "");
                        XMLManage.Instance.Change("deletetoken", "");
                    }
                    else
                    {
                        SDKManager.Instance.SDKLogin();
                    }
                    _pnlTaptap.GetChildComponent<Button>("btnTaptap").onClick.AddListener(TaptapLogin);
                }
                else if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Ios)
                {

                    string delete_account = XMLManage.Instance.getVal("deleteaccount");
                    
                    
                    if (!String.IsNullOrEmpty(delete_account))
                    {
                        SDKManager.Instance.SDKDeleteAccount(delete_account, XMLManage.Instance.getVal("nickname"));
                        XMLManage.Instance.Change("deleteaccount", "");
                        XMLManage.Instance.Change("deletetoken", "");
                        
                        _pnlIos.SetActive(true);
                    }
                    else
                    {
                        SDKManager.Instance.SDKLogin();
                    }
                    _pnlIos.GetChildComponent<Button>("btnIos").onClick.AddListener(IosLogin);
                }
                else
                {
                    string delete_account = XMLManage.Instance.getVal("deleteaccount");
                    if (!String.IsNullOrEmpty(delete_account))
                    {
                        SDKManager.Instance.SDKDeleteAccount(delete_account,XMLManage.Instance.getVal("nickname"));
                        XMLManage.Instance.Change("deleteaccount", "");
                        XMLManage.Instance.Change("deletetoken", "");
                    }

                    SDKManager.Instance.SDKLogin();
                }
            }
            // Runs after whichever platform branch was taken.
            GameUtility.UnloadSceneByExist("StartAppScene");
        }

        /// <summary>
        /// Wraps the channel in a JSON object such as {"Platform": "qq_m"} and passes it to
        /// SDKLogin; btnQQ sends "qq_m", btnWX sends "wechat".
        /// </summary>
        private void TencentLogin(string plt)   //登陆
        {
            var json = new JObject();
            json.Add("Platform", plt);
            SDKManager.Instance.SDKLogin(json.ToString());
        }
        private void TencentLoginQQ()   //qq登陆
        {
            TencentLogin("qq_m");
        }
        private void TencentLoginWX()   //wx登陆
        {
            TencentLogin("wechat");
        }




        private void TaptapLogin()//taptap
        {
            var json = new JObject();
            json.Add("Platform", "Taptap");
            SDKManager.Instance.SDKLogin(json.ToString());
        }

        /// <summary>
        /// Same argument-free SDKLogin call the constructor makes, so the panel's button simply
        /// retries the platform login.
        /// </summary>
        private void IosLogin()// Ios
        {
            SDKManager.Instance.SDKLogin();
        }












        // 显示登陆界面
        /// <summary>
        /// 显示登陆界面
        /// </summary>
        /// <param name="show"></param>
        private void showPnl(bool show)
        {
            _frmLogin.SetActive(show);
        }
        /// <summary>
        /// Handles the OnClick event of the _loginButton control.
        /// </summary>
        private void OnClickLoginButton()
        {
            // Sends the typed password; autoLogin is not set here, so a SERVICE_LINK_ERROR after
            // this attempt raises AUTO_LOGIN_FAIL only if a saved-token attempt is still marked
            // pending.
            proxy.Login(userNameText.text, passwordText.text);
        }

        /// <summary>
        /// 点击注册按钮
        /// </summary>
        private void OnClickRegisterButton()
        {
            SimpleLoader.LoadScene("registerGameScene");
        }

        /// <summary>
        /// 页面循环：监听消息
        /// </summary>
        /// <returns>The notification interests.</returns>
        public override IList<string> ListNotificationInterests()
        {
            // PLATFORM_LOGIN_SUCCESSED carries the mediator name as a prefix. The other names
            // are plain strings that must match the sender exactly.
            List<string> result = new List<string> { "ACCOUNT_LOGIN_SUCCESS", "AUTO_LOGIN_FAIL", PLATFORM_LOGIN_SUCCESSED, NotifyConst.SERVICE_LINK_ERROR };
            return result;
        }

        /// <summary>
        /// Being a const, it can be used in the interest list and as a case label above its
        /// declaration.
        /// </summary>
        const string PLATFORM_LOGIN_SUCCESSED = "LoginMediator.PLATFORM_LOGIN_SUCCESSED";

        /// <summary>
        /// 返回消息内容
        /// </summary>
        /// <param name="notification">Notification.</param>
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "ACCOUNT_LOGIN_SUCCESS":
                    // Clearing the flag keeps a later SERVICE_LINK_ERROR from being read as a
                    // failed saved-token login.
                    autoLogin = false;
                    if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.playit)
                    {
                        // userNameText exists only on playit, which is why this write sits inside
                        // the same platform check.
                        XMLManage.Instance.Change("username", userNameText.text);

                        // On playit, a stored idcard loads RealmScene additively and also shows
                        // the certification tips alert; without one, CertificationScene is loaded
                        // instead.
                        if (proxy.idcard != null && proxy.idcard != "")
                        {
                            SimpleLoader.LoadSceneAsync("RealmScene", null, LoadSceneMode.Additive, false);
                            AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null,
                                CertificationTips.Instance.GetTips());
                        }
                        else
                        {
                            SimpleLoader.LoadSceneAsync("CertificationScene", null, LoadSceneMode.Additive, false);
                        }
                    }
                    else
                    {

                        // Elsewhere adult == 1 goes straight to RealmScene. A non-adult on Ios
                        // goes to RealmScene with LoadScene if an idcard is stored, otherwise to
                        // CertificationScene; on any other platform a non-adult only gets the
                        // alert and no scene is loaded.
                        if (proxy.adult == 1)
                        {
                            SimpleLoader.LoadSceneAsync("RealmScene", null, LoadSceneMode.Additive, false);
                        }
                    else
                    {
                        if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Ios)
                        {
                            if (proxy.idcard != null && proxy.idcard != "")
                            {
                                SimpleLoader.LoadScene("RealmScene");
                            }
                            else
                            {
                                SimpleLoader.LoadSceneAsync("CertificationScene", null, LoadSceneMode.Additive, false);
                            }
                        }else{

                            AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null,
                                CertificationTips.Instance.GetTips());
                        }
                            
                        }
                        
                    }
                    break;
                case "AUTO_LOGIN_FAIL":
                    showPnl(true);
                    break;
                case NotifyConst.SERVICE_LINK_ERROR:
                    // A refused saved-token login brings up the form.
                    if (autoLogin)
                    {
                        autoLogin = false;
                        // The flag is cleared before sending, so repeated link errors send
                        // AUTO_LOGIN_FAIL once; it reaches the case above only if
                        // AccountProxy.AUTO_LOGIN_FAIL holds that same string.
                        SendNotification(AccountProxy.AUTO_LOGIN_FAIL);
                    }
                    break;
                case PLATFORM_LOGIN_SUCCESSED:
                    // An empty UID means the platform login produced no account, so Taptap and Ios
                    // show their button panel for a manual retry; other platforms do nothing here.
                    // With a UID, the account login is sent with both arguments empty.
                    if (string.IsNullOrEmpty(SDKManager.Instance.GetUID()))
                    {
                        switch (SDKManager.Instance.GetPlatformId())
                        {
                            case SDKBase.Platform.Taptap:
                                _pnlTaptap.SetActive(true);
                                break;
                            case SDKBase.Platform.Ios:
                                _pnlIos.SetActive(true);
                                break;
                        }
                    }
                    else
                    {
                        proxy.Login("","");
                    }
                    break;
            }
        }

        /// <summary>
        /// 移除页面
        /// </summary>
        public override void OnRemove()
        {
            // Uses the NAME key that the constructor passed to the base class.
            Facade.RemoveMediator(NAME);
        }
    }
}

/*
 * Handles the registration form. The confirm button checks that the user name and both passwords
 * are filled and that the passwords match, showing a localized alert and stopping at the first
 * failed check. When all checks pass, it passes the name and password to AccountProxy.Register.
 * Close and the login link both reload the login scene, and REGISTER_SUCCESS opens the
 * certification scene.
 */
using System;
using System.Collections.Generic;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UI.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace HotFix_View
{
    public class RegisterGameMediator : Mediator 
    {
        public new const string NAME = "RegisterGameMediator";

        private InputField userNameText;
        private InputField passwordText;
        private InputField password1Text;
        private Button registerBtn;
        private AccountProxy proxy;
        
        public RegisterGameMediator(GameObject root)
        : base(NAME)
        {
            userNameText = GameUtility.GetChildComponent<InputField>(root, "UserName");
            passwordText = GameUtility.GetChildComponent<InputField>(root, "Password");
            password1Text = GameUtility.GetChildComponent<InputField>(root, "Password1");
            registerBtn = GameUtility.GetChildComponent<Button>(root, "btnRegisterOK");
            
            GameUtility.GetChildComponent<Button>(root, "btnClose").onClick.AddListener(Exit);
            GameUtility.GetChildComponent<Button>(root, "Text_Login").onClick.AddListener(Exit);
            registerBtn.onClick.AddListener(OnClickRegisterOKButton);
        }

        private void Exit()
        {
            //回到登录页面
            SimpleLoader.LoadScene("LoginScene",LoadSceneMode.Single);
        }

        /// <summary>
        /// The checks run in order, so an empty name is reported even when the passwords are also
        /// empty.
        /// </summary>
        private void OnClickRegisterOKButton()
        {
            var userName = userNameText.text;
            var pw = passwordText.text;
            var pw1 = password1Text.text;

            // Only a fully empty string is rejected; a name made only of spaces passes this check.
            if (userName == "")
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.confirm, null,
                    LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "AccountIsNull"), "", "", true);
                return;
            }
            
            if (pw == "" || pw1 == "")
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.confirm, null,
                    LocaleManager.GetStringById(LocaleManager.SYSTEM,"Alert", "PasswordIsNull"), "", "", true);
                return;
            }

            // string equality here is ordinal, so the two passwords must match exactly, including
            // letter case.
            if (pw != pw1)
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.confirm, null,
                    LocaleManager.GetStringById(LocaleManager.SYSTEM,"Alert", "PasswordTwoDiff"), "", "", true);
                return;
            }
            
            // The proxy is looked up on each submit that passes validation.
            proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
            proxy.Register(userName, pw);
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> attentionList = new List<string>();
            attentionList.Add("REGISTER_SUCCESS");
            return attentionList;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "REGISTER_SUCCESS":
                    // Loaded additively, so the registration scene stays loaded beneath it.
                    SimpleLoader.LoadSceneAsync("CertificationScene", null, LoadSceneMode.Additive, false);
                    break;
            }
        }
    }
}

/*
 * Shows a notice panel whose text is read from the "notice_str" PlayerPrefs entry; the close
 * button destroys the panel root and unloads NoticeScene. No notifications are registered.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace HotFix_View
{
    public class NoticeMediator : Mediator
    {
        public new const string NAME = "NoticeMediator";
        private Text lblText;
        private GameObject _root;
        public NoticeMediator(GameObject root) : base(NAME)
        {
            _root = root;
            lblText = root.GetChildComponent<Text>("imgBg/sv/Viewport/lblText");

            string str = PlayerPrefs.GetString("notice_str");
            // The stored text holds literal backslash-n pairs, which would show as-is without
            // being turned into real line breaks.
            str = str.Replace("\\n", "\n");
            lblText.text = LocaleManager.GetRTLSupportText(str);

            Button btnClose = root.GetChildComponent<Button>("imgBg/btnClose");
            btnClose.onClick.AddListener(() => {
                GameObject.Destroy(_root);
                GameUtility.UnloadScene("NoticeScene");
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            // An empty interest list means PureMVC routes no notifications here, so the switch
            // below stays empty.
            return new List<string>() { };
        }
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {

            }
        }
    }
}

/*
 * Builds a modal alert from the shared AlertRequest singleton. The constructor reads the message,
 * the button layout and optional button labels from it, and attaches click handlers that run the
 * stored callbacks. Cancel always clears its callback and unloads "AlertScene". OK unloads and
 * clears both callbacks only when CloseWindow is set. The mediator registers no notification
 * interests, so all behaviour lives in the constructor, which reads AlertRequest once and must
 * therefore run after it is filled in.
 */
using System.Collections.Generic;
using HotFix_Common;
using Protocol;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HotFix_View
{
    public class AlertMediator : Mediator
    {
        public new const string NAME = "AlertMediator";
        
        public AlertMediator(GameObject root) : base(NAME)
        {
            var btnOk = GameUtility.GetChildComponent<Button>(root, "window/btnOk");
            var btnClose = GameUtility.GetChildComponent<Button>(root, "window/btnClose");
            
            btnClose.onClick.AddListener(() =>
            {
                
                if (AlertRequest.Instance.CancelCallback != null)
                {
                    AlertRequest.Instance.CancelCallback();
                }
                // Cleared after invoking, so a later alert that sets no cancel handler does not
                // rerun this one.
                AlertRequest.Instance.CancelCallback = null;
                GameUtility.UnloadScene("AlertScene");
            });
            
            GameUtility.GetChildComponent<Text>(root, "window/lblText").text = AlertRequest.Instance.AlertText;
            btnOk.onClick.AddListener(() =>
            {
                if (AlertRequest.Instance.OkCallback != null)
                {
                    AlertRequest.Instance.OkCallback();
                }

                // When CloseWindow is false the window stays open and OkCallback is kept, so
                // pressing OK again runs it again.
                if (AlertRequest.Instance.CloseWindow)
                {
                    AlertRequest.Instance.OkCallback = null;
                    AlertRequest.Instance.CancelCallback = null;
                    GameUtility.UnloadScene("AlertScene");
                }
            });

            // An OK-only alert hides cancel and centres OK at x 0. Otherwise OK moves to x 260
            // beside the close button, keeping its y.
            if (AlertRequest.Instance.AlertBtnType == AlertRequest.ButtonType.OK)
            {
                btnClose.gameObject.SetActive(false);
                btnOk.gameObject.transform.localPosition =
                    new Vector3(0, btnOk.gameObject.transform.localPosition.y, 0);
            }
            else
            {
                btnClose.gameObject.SetActive(true);
                btnOk.gameObject.transform.localPosition =
                    new Vector3(260, btnOk.gameObject.transform.localPosition.y, 0);
            }
            
            // An empty string keeps the prefab's label.
            if (AlertRequest.Instance.BtnOkTextUrl!="")
            {
                GameUtility.GetChildComponent<TextMeshProUGUI>(root, "window/btnOk/Text (TMP)").text =
                  AlertRequest.Instance.BtnOkTextUrl;
            }
            
            if (AlertRequest.Instance.BtnCloseTextUrl!="")
            {
                GameUtility.GetChildComponent<TextMeshProUGUI>(root, "window/btnClose/Text (TMP)").text =
                    AlertRequest.Instance.BtnCloseTextUrl;
            }
            
        }

        /// <summary>
        /// With an empty list this mediator never receives notifications.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification)
        {
        }
    }
}

/*
 * Shows a rename dialog. The constructor finds the name input, then loads a name-list JSON for the
 * current locale. Only inside that load callback does it wire the OK, random and close buttons,
 * fetch RoleProxy and show the cost. OK passes the typed name to RoleProxy.ChangeName. The dialog
 * closes from the close button or on a CHANGE_NAME_SUCCESS notification; either way it destroys
 * the root and unregisters the mediator. Until the JSON has loaded no button has a listener and
 * proxy is still null.
 */
using AMF;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Packet;
using TMPro;
using Newtonsoft.Json.Linq;
using HotFix_Common;

namespace HotFix_View
{
    public class ChangeNameMediator : Mediator
    {
        public class MonoStub : MonoBehaviour
        {
        }
        public new const string NAME = "ChangeNameMediator";
        private GameObject _root;
        private GameObject frmWindow;
        private InputField userNameText;
        private RoleProxy proxy;

        public ChangeNameMediator(GameObject root) : base(NAME)
        {
            this._root = root;
            frmWindow = GameUtility.GetChild(root, "frmWindow").gameObject;
            this.userNameText = GameUtility.GetChildComponent<InputField>(frmWindow, "RoleName");
            // The path joins the current locale code into the file name, so each language has its
            // own list; the callback receives the file text and parses it as a JSON array.
            SimpleLoader.LoadTextAsync("Json/locale/summary_fullname-" + LocaleManager.GetCurrentLocale() + ".json", (dataJson) =>
            {
                JArray arr = JArray.Parse(dataJson);
                // Element 2 of the top-level array supplies the first part of a random name and
                // element 0 the second part; element 1 is not read here.
                JArray x_list = arr[2] as JArray;
                JArray m_list = arr[0] as JArray;
                GameUtility.GetChildComponent<Button>(frmWindow, "btnOk").onClick.AddListener(OnClickOkButton);
                GameUtility.GetChildComponent<Button>(frmWindow, "btnRandom").onClick.AddListener(delegate
                {
                    // Random.Range with int arguments excludes the upper bound, so each index
                    // falls in 0..Count-1; with 5 entries in x_list the index is 0 to 4.
                    int x_index = Random.Range(0, x_list.Count);
                    int m_index = Random.Range(0, m_list.Count);
                    string _name = x_list[x_index].ToString() + m_list[m_index].ToString();
                    userNameText.text = _name;
                });
                
                GameUtility.GetChildComponent<Button>(frmWindow, "btnClose").onClick.AddListener(delegate
                {
                    Object.Destroy(_root);
                    base.Facade.RemoveMediator(NAME);
                });

                proxy = (RoleProxy)this.Facade.RetrieveProxy("RoleProxy");
                // The config value is turned into text by concatenating an empty string, so that
                // text must be an integer or Parse throws.
                int _val = System.Int32.Parse(ConfigDataUtils.Instance().GetVal("change_name_req") + "");
                // A Free_change_name of 0 shows the tip under the OK button and any other value
                // hides it; the cost label is set in both cases.
                if (proxy.Data.Free_change_name == 0)
                {
                    frmWindow.transform.Find("btnOk/lblTips").gameObject.SetActive(true);
                }
                else
                {
                    frmWindow.transform.Find("btnOk/lblTips").gameObject.SetActive(false);
                }
                GameUtility.GetChildComponent<TextMeshProUGUI>(frmWindow, "btnOk/lblVal").text = _val.ToString();
            });
            
        }
        
        private void OnClickOkButton()
        {
            string value = userNameText.text;
            
            // Only an exactly empty string is stopped here and answered with a localized alert;
            // any other text, including spaces, is handed to the proxy.
            if (value == "")
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "CharNameIsNull"), "", "", true);
                return;
            }
            proxy.ChangeName(value);
        }

        /// <summary>
        /// Subscribes only to CHANGE_NAME_SUCCESS, which closes the dialog the same way the close
        /// button does.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>
            {
                "CHANGE_NAME_SUCCESS"
            };

            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            string name = notification.Name;
            object data = notification.Body;

            switch (name)
            {
                case "CHANGE_NAME_SUCCESS": {
                        Object.Destroy(_root);
                        base.Facade.RemoveMediator(NAME);
                    }
                    break;
            }
        }

    }
}

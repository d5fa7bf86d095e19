/*
 * Builds one clickable row per locale description once the localeItem prefab has loaded, and marks
 * the row of the current locale. A click switches locale only when a different row was picked.
 * Every row click, and the close button, destroys the root and unregisters the mediator. A row
 * click also sends LOCALE_CHANGE_SUCCESS, even when the locale stayed the same.
 */
using System.Collections;
using System.Collections.Generic;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using AMF;
using HotFix_Common;

namespace HotFix_View
{
    /// <summary>
    /// Language picker built from LocaleManager.Locale_Desc. The row index also selects from
    /// LocaleManager.Locale, so the two lists must share order. The settings screen builds the
    /// same list itself (SetupMediator), which also shows the picked language on its button; that
    /// one is used, and this mediator is made by nothing.
    /// </summary>
    public class LocaleSelectView : Mediator
    {

        public new const string NAME = "LocaleSelectView";
        /// <summary>
        /// Notification name sent after any row click.
        /// </summary>
        public const string LOCALE_CHANGE_SUCCESS = "LOCALE_CHANGE_SUCCESS";

        private GameObject dataPnl;
        private GameObject _root;
        private List<GameObject> ItemViewList = new List<GameObject>();

        public LocaleSelectView(GameObject root) : base(NAME)
        {
            _root = root;
            dataPnl = _root.transform.Find("dataPnl").gameObject;


            dataPnl.transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(delegate
            {
                Object.Destroy(root);
                base.Facade.RemoveMediator(NAME);
            });

            ItemViewList = new List<GameObject>();

            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "localeItem", (item) =>
            {
                Transform parent = dataPnl.transform.Find("localePnl");
                for (int i = 0, count = LocaleManager.Locale_Desc.Count; i < count; i++)
                {
                    string _name = LocaleManager.Locale_Desc[i];
                    GameObject itemObj = Object.Instantiate<GameObject>(item);
                    itemObj.transform.Find("lblLocale").GetComponent<Text>().text = _name;
                    // The row index is stored as the object's name and parsed back in the click
                    // handler, so the rows must keep these names; the third row is named "2" and
                    // selects Locale[2].
                    itemObj.name = i + "";
                    itemObj.GetComponent<Button>().onClick.AddListener(delegate
                    {
                        // Comparing with the current index skips ChangeLocale when the already
                        // active language is tapped.
                        if(int.Parse(itemObj.name) != LocaleManager.GetCurrentLocaleIndex())
                        {
                            LocaleManager.ChangeLocale(LocaleManager.Locale[int.Parse(itemObj.name)]);
                        }

                        Object.Destroy(root);
                        base.Facade.RemoveMediator(NAME);
                        SendNotification(LOCALE_CHANGE_SUCCESS);
                    });   
                    // imgSelect is first switched off and then on only for the row matching the
                    // current locale index, so at most one row is marked.
                    itemObj.transform.Find("imgSelect").gameObject.SetActive(false);
                    if(i == LocaleManager.GetCurrentLocaleIndex())
                    {
                        itemObj.transform.Find("imgSelect").gameObject.SetActive(true);
                    }
                    itemObj.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                }
            });
        }

        /// <summary>
        /// No interests are registered, so HandleNotification receives nothing.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>
            {

            };

            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            string name = notification.Name;
            object data = notification.Body;
        }
    }
}

/*
 * Runs the private chat window. OPEN_FRIEND_CHAT sets the friend, shows their name and calls
 * ChatroomProxy.readPrivate; PRIVATECHAT_READ_SUCCESS carries the List<AMFObject> that showList
 * turns into rows. The send button passes the friend's GUID and the typed text to writePrivate,
 * and the close button unloads PrivateChatScene. The friend field is the state the handler and the
 * send button share, so sending does nothing until OPEN_FRIEND_CHAT has arrived.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AMF;
using HotFix_Common;

namespace HotFix_View
{
    /// <summary>
    /// Private chat window: reads the messages with the friend given by OPEN_FRIEND_CHAT, shows
    /// one row per message, and sends the typed text through ChatroomProxy.
    /// </summary>
    public class PrivateChatMediator : Mediator
    {
        public new const string NAME = "PrivateChatMediator";
        private GameObject _root;
        private ChatroomProxy proxy;
        private PlayerDetail friend;
        private InputField lblInput;
        /// <summary>
        /// The rows on show, destroyed and replaced on each showList.
        /// </summary>
        private List<GameObject> ItemList = new List<GameObject>();

        public PrivateChatMediator(GameObject root)
            : base(NAME)
        {
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;
            // Looked up once here, so the facade must register ChatroomProxy before it creates
            // this mediator.
            proxy = (ChatroomProxy)Facade.RetrieveProxy(ChatroomProxy.NAME);
            lblInput = GameUtility.GetChildComponent<InputField>(_root, "lblInput");
            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(() =>
            {
                GameUtility.UnloadScene("PrivateChatScene");
            });
            GameUtility.GetChildComponent<Button>(_root, "btnSend").onClick.AddListener(() =>
            {
                // Nothing is sent before the friend is known or with an empty text.
                if (friend != null && lblInput.text != "")
                {
                    proxy.writePrivate(friend.GUID, lblInput.text);
                    // Clearing the box after the call keeps a second press from sending the same
                    // text again.
                    lblInput.text = "";
                }
            });
        }

        /// <summary>Rebuilds the rows from the messages read, each the sender's name and the text.</summary>
        private void showList(List<AMFObject> list)
        {
            // The old rows go before the prefab loads, so the list stays empty until the new rows
            // arrive.
            for (int i = 0; i < ItemList.Count; i++)
            {
                GameObject.Destroy(ItemList[i]);
            }
            ItemList = new List<GameObject>();
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "chat_item", (GameObject item) =>
            {
                GameObject parent = GameUtility.GetChild(_root, "itemList/Viewport/Content").gameObject;
                for (int i = 0; i < list.Count; i++)
                {
                    // Each message is read by its "name" and "content" keys; SetParent with false
                    // keeps the prefab's local layout under Content.
                    GameObject newItem = GameObject.Instantiate(item);
                    newItem.transform.Find("lblName").GetComponent<Text>().text = list[i]["name"].ToString();
                    newItem.transform.Find("lblContent").GetComponent<Text>().text = list[i]["content"].ToString();
                    newItem.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                    ItemList.Add(newItem);
                }
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>();
            list.Add("OPEN_FRIEND_CHAT");
            list.Add(ChatroomProxy.PRIVATECHAT_READ_SUCCESS);
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "OPEN_FRIEND_CHAT":
                    {
                        // The body is cast to PlayerDetail and kept for the send button.
                        friend = (PlayerDetail)notification.Body;
                        GameUtility.GetChildComponent<Text>(_root, "lblName").text = friend.Name;
                        proxy.readPrivate(friend.GUID);
                    }
                    break;
                case ChatroomProxy.PRIVATECHAT_READ_SUCCESS:
                    {
                        showList((List<AMFObject>)notification.Body);
                    }
                    break;
            }
        }
    }
}

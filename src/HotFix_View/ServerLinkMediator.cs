/*
 * Drives a loading indicator through PureMVC. The constructor finds the child Text and Image,
 * fills the label with LoadingManager's tip string, keeps the root alive across scene loads and
 * starts it hidden. update does not run by itself, so a caller must invoke it each frame. Each
 * call spins the image, hides the root once LoadingManager stops showing, and refreshes the label
 * while TCPClientUtils has an error message. The mediator listens to no notifications.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace HotFix_View
{
    public class ServerLinkMediator : Mediator
    {
        public new const string NAME = "ServerLinkMediator";

        private GameObject _root;
        private Image img;
        private Text label;

        public bool bUpdate = false;
        public int z = 0;
        public ServerLinkMediator(GameObject root) : base(NAME)
        {
            _root = root;

            label = GameUtility.GetChildComponent<Text>(root, "Text");
            label.text = HotFix_Common.LoadingManager.Instance.loadTipStr;

            img = GameUtility.GetChildComponent<Image>(root, "img");
            root.name = "[Loading]ServerLink";
            // DontDestroyOnLoad keeps the indicator alive when scenes change. The rename gives the
            // surviving object a recognisable name in the hierarchy.
            UnityEngine.Object.DontDestroyOnLoad(root);

            bUpdate = true;
            _root.SetActive(false);
        }

        public void update ()
        {
            z += 10;
            // The Vector3 is the rotation axis, not the angle. Each call turns the image 3 degrees
            // about Z, and the growing z only sets the direction of that axis.
            img.transform.Rotate(new Vector3(0, 0, z), 3);
            if (!HotFix_Common.LoadingManager.Instance.Show) {
                _root.SetActive(false);
            }
            if (!string.IsNullOrEmpty(TCPClientUtils.ErrorMessage))
            {
                // This re-reads the tip string rather than showing the error text itself.
                label.text = HotFix_Common.LoadingManager.Instance.loadTipStr;
            }

        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string>();
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                default:
                    break;
            }
        }
    }
}

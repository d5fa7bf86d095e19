/*
 * Shows the network error window for a battle. Its close button resets MainMediator's query, loads
 * mainScene as a single scene and closes the UDP connection. Each call to OnUpdate unloads
 * BattleNetworkErrorScene once NetErrorViewRequest.bIsOn is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Packet;
using Func_Opt;
using System.Linq;
using HotFix_Common;

namespace HotFix_View
{
    public class BattleNetworkErrorMediator : Mediator
    {
        public new const string NAME = "BattleNetworkErrorMediator";
        private GameObject _root;

        public BattleNetworkErrorMediator(GameObject root) : base(NAME)
        {
            // _root is the frmWindow child, not the scene root, so the btnClose path is resolved
            // inside that window.
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;
            GameUtility.GetChildComponent<Button>(_root,"btnClose").onClick.AddListener(delegate() 
            {
                MainMediator.ResetQuery();
                SimpleLoader.LoadSceneAsync("mainScene", null, LoadSceneMode.Single);
                UDPManager.Instance.CloseUdpConnection();
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                default:
                    break;
            }
        }

        public void OnUpdate()
        {
            // The error window stays only as long as the request flag is on; the first poll that
            // sees it off removes the scene.
            if(!NetErrorViewRequest.bIsOn)
            {
                GameUtility.UnloadScene("BattleNetworkErrorScene");
            }
        }
    }
}

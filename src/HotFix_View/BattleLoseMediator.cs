/*
 * Builds the defeat screen when its scene loads. It finds the local player's score in
 * UDPManager.GameResult and writes ChangeStars into the reward amount. It shows the Rewards block
 * only when that change is non-zero. It then reveals the close button and plays lose.mp3. Closing
 * loads AdventureScene for a positive MapId and ArenaScene otherwise, each as a single scene.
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

namespace  HotFix_View
{
    public class BattleLoseMediator : Mediator
    {
        public new const string NAME = "BattleLoseMediator";

        private GameObject _root;
        Button btnClose;
        private bool m_bShowChangeStar = false;

        public BattleLoseMediator(GameObject root) : base(NAME)
        {
            _root = root;
            btnClose = GameUtility.GetChildComponent<Button>(root, "btnClose");
            // The close button and Rewards start hidden; ActiveShow reveals them at the end of the
            // constructor.
            btnClose.gameObject.SetActive(false);
            btnClose.onClick.AddListener(delegate ()
            {
                MapInfo map = UDPManager.Instance.MapInfo;
                // A MapId above 0 returns to AdventureScene. A MapId of 0, which is the value
                // BattleHelpMediator sets, or a negative MapId returns to ArenaScene.
                if(map.MapId>0)
                {
                    SimpleLoader.LoadSceneAsync("AdventureScene", null, LoadSceneMode.Single);
                }
                else
                {
                    SimpleLoader.LoadSceneAsync("ArenaScene", null, LoadSceneMode.Single);
                }
            });


            GameObject Rewards = GameUtility.GetChild(_root, "Rewards").gameObject;
            Rewards.SetActive(false);
            // With no result or no scores, the amount keeps its prefab text and Rewards stays
            // hidden.
            if (null !=  UDPManager.Instance.GameResult && UDPManager.Instance.GameResult.Scores.Count > 0)
            {
                for (int i = 0; i < UDPManager.Instance.GameResult.Scores.Count; i++)
                {
                    GameResultPacket.Types.PlayerScorePacket score = UDPManager.Instance.GameResult.Scores[i];
                    if (score.PlayerId == UDPManager.Instance.PlayerId)
                    {
                        GameUtility.GetChildComponent<TextMeshProUGUI>(root, "Rewards/Items/Item1/Amount").text = score.ChangeStars.ToString();
                        // The amount is written even when the change is zero, but a zero change
                        // leaves m_bShowChangeStar false, so the block stays hidden. Only the
                        // first score that matches the local player is used.
                        if(score.ChangeStars == 0)
                        {
                            break;
                        }
                        m_bShowChangeStar = true;
                        break;
                    }
                }
            }
            ActiveShow();

            AudioManager.Am.PlaySound("lose.mp3");
            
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

        /// <summary>
        /// Reveals the close button every time, and reveals Rewards only when a non-zero star
        /// change was found.
        /// </summary>
        private void ActiveShow()
        {
            GameUtility.GetChildComponent<Button>(_root, "btnClose").gameObject.SetActive(true);
            if (m_bShowChangeStar)
            {
                GameObject Rewards = GameUtility.GetChild(_root, "Rewards").gameObject;
                Rewards.SetActive(true);
            }
        }
    }
}

/*
 * Builds the 3v3 result screen. It hides the four team slots, item1 to item4. It then fills them
 * in order with team 1 players from UDPManager's game packet who have a score, attaching a
 * LogResult3V3PlayerView to each slot. Next it finds the local player's score, asks ArenaProxy for
 * the win rewards and shows the win or lose panel. On close, GetItemManager gets the first chance
 * to show items, with Close as its callback. If its show call returns false, Close runs at once.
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
    public class BattleTdResultMediator : Mediator
    {
        public new const string NAME = "BattleTdResultMediator";

        private GameObject _root;
        
        private GameObject m_winPanel;
        private GameObject m_losePanel;

        public BattleTdResultMediator(GameObject root) : base(NAME)
        {
            _root = root;
            GameObject teamPnl = GameUtility.GetChild(root, "Panel/teamPnl").gameObject;
            m_winPanel = GameUtility.GetChildComponent<Image>(root, "Panel/winPanel").gameObject;
            m_losePanel = GameUtility.GetChildComponent<Image>(root, "Panel/losePanel").gameObject;
            // i runs from 1 to 4, matching item1 to item4; iindex below uses the same range.
            for (int i = 1; i < 5; i++)
            {
                GameUtility.GetChild(teamPnl,"item"+i).gameObject.SetActive(false);
            }
            
            if (null != UDPManager.Instance.gameInitPacket)
            {
                // iindex is the next free slot. It starts at 1 and advances only when a slot is
                // filled, so players are placed without gaps. For example, with team 1 players A,
                // B and C where B has no score, A goes to item1 and C to item2. A fifth scored
                // team 1 player gets no slot.
                int iindex = 1;
                for (int i = 0; i < UDPManager.Instance.gameInitPacket.Players.Count; i++)
                {
                    PlayerPacket packet = UDPManager.Instance.gameInitPacket.Players[i];
                    // A player whose GetPlayerScore result is null gets no slot.
                    GameResultPacket.Types.PlayerScorePacket score = UDPManager.Instance.GetPlayerScore(packet.PlayerId);
                    if(score != null)
                    {
                        LogResult3V3PlayerView _Player = null;
                        if (packet.Team == 1 && iindex < 5)
                        {
                            Component item = GameUtility.GetChild(teamPnl, "item" + iindex);
                            _Player = item.gameObject.AddComponent<LogResult3V3PlayerView>();
                            item.gameObject.SetActive(true);
                            _Player.playerScorePacket = score;
                            ++iindex;
                        }
                    }
                }
            }
           
            for (int i = 0; i < UDPManager.Instance.GameResult.Scores.Count; i++)
            {
                GameResultPacket.Types.PlayerScorePacket score = UDPManager.Instance.GameResult.Scores[i];
                
                // The loop stops at the local player's score: Get3v3WinRewards runs for that one
                // only, and Win == 1 shows winPanel and anything else shows losePanel.
                if(UDPManager.Instance.PlayerId == score.PlayerId)
                {
                    ArenaProxy proxy = Facade.RetrieveProxy(ArenaProxy.NAME) as ArenaProxy;
                    proxy.Get3v3WinRewards(score.Win);
                    if(score.Win == 1)
                    {
                        m_winPanel.SetActive(true);
                    }
                    else
                    {
                        m_losePanel.SetActive(true);
                    }
                    break;
                }
            }      

            GameUtility.GetChildComponent<Button>(root, "btnClose").onClick.AddListener(delegate ()
            {
                // When show returns false, Close runs directly. When it returns true, Close is
                // only passed to it as its second argument.
                if(!GetItemManager.Instance.show(null,Close))
                {
                    Close();
                }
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

        public void Update()
        {
        }

        /// <summary>
        /// mainScene replaces the open scenes, IsFromQuest is reset to 0, and MultiplayerScene is
        /// then loaded asynchronously.
        /// </summary>
        void Close()
        {
                SimpleLoader.LoadScene("mainScene", LoadSceneMode.Single);
                PlayerPrefs.SetInt("IsFromQuest", 0);
                SimpleLoader.LoadSceneAsync("MultiplayerScene");
        }
    }
}

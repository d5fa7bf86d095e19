/*
 * Shows the result of a replayed battle in two side panels, bluePanel and then redPanel, each
 * wrapped in a LogResultView. Show runs once, from the constructor. It draws only when
 * UDPManager's game packet exists, has exactly as many players as there are panels, and carries at
 * least one GameResult; otherwise the panels stay as built. The close button reloads mainScene as
 * a single scene and adds BattleLogScene on top of it.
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
    public class BattleLogResultMediator : Mediator
    {
        public new const string NAME = "BattleLogResultMediator";
        private List<LogResultView> m_listViews;

        public BattleLogResultMediator(GameObject root) : base(NAME)
        {
            m_listViews = new List<LogResultView>();

            // The order of these two lines sets the pairing: Players[0] goes to bluePanel and
            // Players[1] goes to redPanel.
            m_listViews.Add(new LogResultView(root.transform.Find("bluePanel").gameObject));
            m_listViews.Add(new LogResultView(root.transform.Find("redPanel").gameObject));

            Show();
            var Button = GameUtility.GetChildComponent<Button>(root, "btnClose");
            Button.onClick.AddListener(delegate ()
            {
                SimpleLoader.LoadScene("mainScene", LoadSceneMode.Single);
                SimpleLoader.LoadScene("BattleLogScene", LoadSceneMode.Additive);
            });
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interests = new List<string>();
            return interests;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                default:
                    break;
            }
        }

        public void Show()
        {
            if (null != UDPManager.Instance.gameInitPacket &&
                UDPManager.Instance.gameInitPacket.Players.Count == m_listViews.Count &&
                UDPManager.Instance.gameInitPacket.GameResult.Count > 0)
            {
                // Only the first GameResultPacket is used.
                GameResultPacket result = UDPManager.Instance.gameInitPacket.GameResult[0];

                GameResult gameResult = new GameResult();
                for (int i = 0; i < UDPManager.Instance.gameInitPacket.Players.Count; i++)
                {
                    PlayerInfo info = PlayerPacketToPlayerInfo.ToPlayerInfo(UDPManager.Instance.gameInitPacket.Players[i]);
                    gameResult.Scores.Add(info);

                    // Each player's Win is copied from the score whose PlayerId matches. A player
                    // with no match keeps the Win that ToPlayerInfo gave it, and if several scores
                    // match, the last one is used.
                    for (int j = 0; j < result.Scores.Count; j++)
                    {
                        GameResultPacket.Types.PlayerScorePacket score = result.Scores[j];
                        if (score.PlayerId == info.PlayerId)
                        {
                            info.Win = score.Win;
                        }
                    }
                }

                for (int i = 0; i < m_listViews.Count; i++)
                {
                    // Each view receives its own player's info along with the whole GameResult.
                    m_listViews[i].Show(gameResult.Scores[i], gameResult);
                }
            }
        }
    }
}

/*
 * Shows the loading panel for a starting battle and tracks its progress through PureMVC
 * notifications. The constructor wraps playerPanel in a LoadingProgressView, shows the first
 * player of UDPManager's game packet, and then sends LOADDER_INIT_SUCCESSED. GAME_INIT_PROGRESS
 * stores the latest progress packet, GAME_INIT_SUCCESSED sets Inited, and CLOSE unloads
 * BattleLoadScene and starts looping map.wav. Each call to Update pushes the stored progress to
 * the view. Nothing is drawn until a progress packet has arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Packet;
using Func_Opt;
using HotFix_Common;

namespace  HotFix_View
{
    public class BattleLoadMediator : Mediator
    {
        public new const string NAME = "BattleLoadMediator";
        public const string GAME_INIT = NAME + ".GAME_INIT";
        public const string GAME_INIT_PROGRESS = NAME + ".GAME_INIT_PROGRESS";
        public const string GAME_INIT_SUCCESSED = NAME + ".GAME_INIT_SUCCESSED";
        public const string CLOSE = NAME + ".CLOSE";

        private bool m_bInited;
        public bool Inited { get { return m_bInited; } }

        LoadingProgressView m_View;
        private PlayerInitProgressPacket m_initProgressPacket;
        public PlayerInitProgressPacket InitProgressPacket { get { return m_initProgressPacket; } }

        public BattleLoadMediator(GameObject root) : base(NAME)
        {
            m_View = new LoadingProgressView(GameUtility.GetChild(root, "playerPanel").gameObject);
            Show();
            SendNotification("LOADDER_INIT_SUCCESSED");
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interests = new List<string>();
            interests.Add(GAME_INIT_PROGRESS);
            interests.Add(GAME_INIT_SUCCESSED);
            interests.Add(CLOSE);

            return interests;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case GAME_INIT_PROGRESS:
                {
                    // The body must be a PlayerInitProgressPacket, or the cast throws. Each
                    // notification replaces the previous packet, so only the latest progress is
                    // kept.
                    m_initProgressPacket = (PlayerInitProgressPacket)notification.Body;
                    break;
                }
                case GAME_INIT_SUCCESSED:
                {
                    // Inited only ever goes from false to true; nothing here resets it.
                    m_bInited = true;
                    break;
                }
                case CLOSE:
                {
                    GameUtility.UnloadScene("BattleLoadScene");
                    AudioManager.Am.PlayMusic("map.wav", true);
                    break;
                }
            }
        }

        public void Show()
        {
            // Reads Players[0] of the packet already held by UDPManager, so the packet must be set
            // before this mediator is built.
            m_View.Show(PlayerPacketToPlayerInfo.ToPlayerInfo(UDPManager.Instance.gameInitPacket.Players[0]));
        }

        public void Update()
        {
            if (null != m_initProgressPacket)
            {
                // Only Players[0] is read, so the bar follows the first player's progress.
                // Progress is cast to float before it reaches the view.
                m_View.Update((float)m_initProgressPacket.Players[0].Progress);
            }
        }
    }
}

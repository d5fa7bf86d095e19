/*
 * Drives the 2v2 loading screen, with two blue progress panels and two red ones. The panels are
 * filled with player info at construction and updated from progress packets. Notifications store
 * the newest progress packet, set the Inited flag, or unload the scene and destroy the root.
 * Update pushes the stored progress into the panels and has to be called by the owner, since a
 * Mediator is not a MonoBehaviour. LOADDER_INIT_SUCCESSED is sent right after construction.
 */
using HotFix_Common;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
    /// <summary>
    /// 加载界面
    /// </summary>
    public class Battle2V2LoadMediator : Mediator
    {
        public new const string NAME = "Battle2V2LoadMediator";


        /// <summary>
        /// GAME_INIT is not listed in ListNotificationInterests, so it never reaches
        /// HandleNotification here.
        /// </summary>
        public const string GAME_INIT = NAME + ".GAME_INIT";//游戏初始化中
        public const string GAME_INIT_PROGRESS = NAME + ".GAME_INIT_PROGRESS";//游戏初始化进度
        public const string GAME_INIT_SUCCESSED = NAME + ".GAME_INIT_SUCCESSED";//游戏初始化成功


        public const string CLOSE = NAME + ".CLOSE";

        GameObject _root;
        private bool m_bInited;
        PlayerInitProgressPacket m_initProgressPacket;

        /// <summary>
        /// Becomes true once GAME_INIT_SUCCESSED arrives; this class never resets it.
        /// </summary>
        public bool Inited { get { return m_bInited; } }

        /// <summary>
        /// Order is blue 1, blue 2, red 1, red 2, and player i of each packet maps to view i.
        /// </summary>
        List<LoadingProgressView> m_listViews = new List<LoadingProgressView>();
        public Battle2V2LoadMediator(GameObject root) : base(NAME)
        {
            _root = root;
            m_listViews.Add(new LoadingProgressView(root.transform.Find("bulePnl/bluePnl1").gameObject));
            m_listViews.Add(new LoadingProgressView(root.transform.Find("bulePnl/bluePnl2").gameObject));
            m_listViews.Add(new LoadingProgressView(root.transform.Find("redPnl/redPnl1").gameObject));
            m_listViews.Add(new LoadingProgressView(root.transform.Find("redPnl/redPnl2").gameObject));
            Show();

            //加载成功
            Facade.SendNotification("LOADDER_INIT_SUCCESSED");
        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> retVal = new List<string>();

            retVal.Add(GAME_INIT_PROGRESS);
            retVal.Add(GAME_INIT_SUCCESSED);
            retVal.Add(CLOSE);

            return retVal;
        }
        public override void HandleNotification(INotification notification)
        {


            switch (notification.Name)
            {
                case GAME_INIT_PROGRESS:
                    // Only the latest packet is kept, and Update reads it on its next call.
                    m_initProgressPacket = (PlayerInitProgressPacket)notification.Body;
                    break;
                case GAME_INIT_SUCCESSED:
                    m_bInited = true;
                    break;
                case CLOSE:
                    // Unloads the loading scene, switches the music back to the map track and
                    // destroys the root.
                    GameUtility.UnloadScene("Battle2V2LoadScene");
                    AudioManager.Am.PlayMusic("map.wav");
                    GameObject.Destroy(_root);
                    break;
                default:
                    break;
            }


        }

        public void Show()
        {
            // The panels fill only when the packet has exactly four players.
            if (UDPManager.Instance.gameInitPacket != null && UDPManager.Instance.gameInitPacket.Players.Count == m_listViews.Count)
            {
                for (int i = 0; i < m_listViews.Count; i++)
                {
                    LoadingProgressView obj = m_listViews[i];
                    PlayerPacket packet = UDPManager.Instance.gameInitPacket.Players[i];
                    obj.Show(PlayerPacketToPlayerInfo.ToPlayerInfo(packet));
                }
            }
        }
        public void Update()
        {
            //更新进度条
            if (m_initProgressPacket != null)
            {
                // With four players, each view gets its own player's progress.
                if (m_initProgressPacket.Players.Count == m_listViews.Count)
                {
                    for (int i = 0; i < m_listViews.Count; i++)
                    {
                        LoadingProgressView obj = m_listViews[i];
                        PlayerInitPacket packet = m_initProgressPacket.Players[i];
                        obj.Update(packet.Progress);
                    }
                }
                else if (GameData.g_bReplayMode && m_initProgressPacket.Players.Count == 1)
                {
                    //回放模式 有可能一个客户端的播放器没加载到 提前播放了回放，所以此处改为容错处理，使用第一个玩家的进度
                    for (int i = 0; i < m_listViews.Count; i++)
                    {
                        LoadingProgressView obj = m_listViews[i];
                        obj.Update(m_initProgressPacket.Players[0].Progress);
                    }
                }
            }
        }
    }
}

/*
 * Drives the 3v3 loading screen. It sizes each side to half the players, with up to five slots per
 * side, and hides the slots it does not use. The used slots are filled with player info, and
 * LOADDER_INIT_SUCCESSED is sent from Show. Notifications store the newest progress packet, set
 * Inited, or unload the scene and destroy the root. Update pushes the stored progress into the
 * bars and has to be called by the owner, since a Mediator is not a MonoBehaviour.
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
    public class Battle3V3LoadMediator : Mediator
    {
        public new const string NAME = "Battle3V3LoadMediator";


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
        /// Blue views come first, then red views, so the first count players go to blue and the
        /// next count go to red.
        /// </summary>
        List<LoadingProgressView> m_listViews = new List<LoadingProgressView>();
        public Battle3V3LoadMediator(GameObject root) : base(NAME)
        {
            _root = root;
            // Players are split evenly between the sides using integer division: 6 players gives 3
            // slots per side, and so does 7.
            int count = UDPManager.Instance.gameInitPacket.Players.Count / 2;
            // Each side has five slots, and slots past count are hidden. With more than ten
            // players, each side still gets five views.
            for (int i = 0; i < 5; i++)
            {
                GameObject obj = root.transform.Find("bulePnl/item" + (i + 1).ToString()).gameObject;
                if (i < count)
                {
                    m_listViews.Add(new LoadingProgressView(obj));
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
            }
            // The red side uses the same count and hides its slots the same way as blue.
            for (int i = 0; i < 5; i++)
            {
                GameObject obj = root.transform.Find("redPnl/item" + (i + 1).ToString()).gameObject;
                if (i < count)
                {
                    m_listViews.Add(new LoadingProgressView(obj));
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
            }
            // Unlike the 1v1 and 2v2 screens, the ready notification is sent from Show, once the
            // packet holds a player for each view.
            Show();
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
                    GameUtility.UnloadScene("Battle3V3LoadScene");
                    AudioManager.Am.PlayMusic("map.wav");
                    GameObject.Destroy(_root);
                    break;
                default:
                    break;
            }


        }

        public void Show()
        {
            // Without a player for each view the views stay empty and LOADDER_INIT_SUCCESSED is
            // never sent.
            if (UDPManager.Instance.gameInitPacket != null && UDPManager.Instance.gameInitPacket.Players.Count >= m_listViews.Count)
            {
                for (int i = 0; i < m_listViews.Count; i++)
                {
                    LoadingProgressView obj = m_listViews[i];
                    PlayerPacket packet = UDPManager.Instance.gameInitPacket.Players[i];
                    obj.Show(PlayerPacketToPlayerInfo.ToPlayerInfo(packet));
                }
                Facade.SendNotification("LOADDER_INIT_SUCCESSED");
            }
        }
        public void Update()
        {
            //更新进度条
            if (m_initProgressPacket != null)
            {
                // Unlike Show, bars update only on an exact count match, or through the
                // single-player replay fallback below.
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

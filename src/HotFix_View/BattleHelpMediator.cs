/*
 * Runs the battle-help screen. Its start button builds a one-player Tduel game setup from the
 * local role's data, hands it to UDPManager, and loads the battle scenes. Its close button tells
 * RoleProxy to update navigation, broadcasts CLOSE, unregisters this mediator and unloads
 * BattleHelpScene. The mediator keeps no state beyond its root object and listens to no
 * notifications, so all its work happens in the two button handlers wired in the constructor.
 */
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
using System.Text;
using Google.Protobuf;

namespace  HotFix_View
{
    public class BattleHelpMediator : Mediator
    {
        public new const string NAME = "BattleHelpMediator";
        public const string CLOSE = "BattleHelpMediator.CLOSE";
        private GameObject _root;

        public BattleHelpMediator(GameObject root) : base(NAME)
        {
            _root = root;
            // Both listeners are attached once, in the constructor. Their paths are relative to
            // root, so the scene needs pnlBattleHelp with btnStart and btnClose children.
            GameUtility.GetChildComponent<Button>(root, "pnlBattleHelp/btnStart").onClick.AddListener(delegate () 
            {
                StartHelp();
            });
            GameUtility.GetChildComponent<Button>(root, "pnlBattleHelp/btnClose").onClick.AddListener(delegate ()
            {
                // Closing runs in a fixed order: update navigation entry 5 on RoleProxy, broadcast
                // CLOSE while this mediator is still registered, unregister it, and only then
                // unload BattleHelpScene.
                RoleProxy proxy = Facade.RetrieveProxy(RoleProxy.NAME) as RoleProxy;
                proxy.updateNav(5, true);
                SendNotification("BattleHelpMediator.CLOSE");
                Facade.RemoveMediator(NAME);
                GameUtility.UnloadScene("BattleHelpScene");
            });
        }
        /// <summary>
        /// Builds a MapInfo with catalog BattleHelp and map 0, plus a GameInitPacket that holds one
        /// PlayerPacket filled from RoleProxy's current role and fixed values.
        /// UDPManager.Instance.Init receives the role GUID, the packet and the MapInfo. BattleScene
        /// is then loaded, and BattleLoadScene is loaded asynchronously.
        /// </summary>
        private void StartHelp()
        {
            RoleProxy RoleProxy = Facade.RetrieveProxy(RoleProxy.NAME) as RoleProxy;
            MapInfo mapInfo = new MapInfo();
            mapInfo.Catalog = MapCatalog.BattleHelp;
            mapInfo.MapId = 0;

            GameInitPacket m_gameInitPacket = new GameInitPacket();

            // These are six zero bytes. They pass through a UTF-8 string and back, and each zero
            // byte stays a single zero byte, so Buildings ends up as six zero bytes.
            byte[] buildings = new byte[6];

            // 玩家
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = RoleProxy.Data.info.GUID;
            // Head goes through ToString before encoding, so the avatar is sent as the UTF-8 text
            // of that value.
            playerPacket.NickName = ByteString.CopyFromUtf8(RoleProxy.Data.info.Name);
            playerPacket.Avatar = ByteString.CopyFromUtf8(RoleProxy.Data.info.Head.ToString());
            playerPacket.Frame = 1;
            playerPacket.Race = 1;
            playerPacket.Team = 1;
            playerPacket.Base = 1;
            playerPacket.AiOpen = 0;
            playerPacket.EnergyFreq = 100;
            playerPacket.VipLevel = 0;
            playerPacket.MonthCard = 0;
            playerPacket.ArenaLadder = 1;
            playerPacket.ArenaStars = 0;
            playerPacket.RaceLevel = 0;
            playerPacket.CardAddFreq = 500;
            playerPacket.ArenaLevel = 0;

            m_gameInitPacket.Players.Add(playerPacket);

            m_gameInitPacket.GameType = Packet.RoomType.Tduel;
            m_gameInitPacket.Tower = 9;
            m_gameInitPacket.Treasure = 0;
            m_gameInitPacket.Buildings = ByteString.CopyFromUtf8(Encoding.UTF8.GetString(buildings));
            m_gameInitPacket.Map = 0;
            m_gameInitPacket.Randomseed = 1648535849883L; //随机种子
            m_gameInitPacket.CurrentFrame = 0;
            // GameUniqueId reuses the fixed seed, so every help session carries the same id and
            // the same seed.
            m_gameInitPacket.GameUniqueId = m_gameInitPacket.Randomseed;
            mapInfo.gameInitPacket = m_gameInitPacket;
            UDPManager.Instance.Init(RoleProxy.Data.info.GUID, m_gameInitPacket, mapInfo);
            SimpleLoader.LoadScene("BattleScene");
            SimpleLoader.LoadSceneAsync("BattleLoadScene");
        }

        /// <summary>
        /// The list is empty, so the facade delivers no notifications to this mediator.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
            }
        }
        public override void OnRemove()
        {

        }
    }
}

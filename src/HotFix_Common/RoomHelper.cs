/*
 * Runs one player's multiplayer room lifecycle over TCP as a PureMVC mediator: creating or joining
 * a room, changing race, readying, kicking, and starting or cancelling a hall match. SendData
 * wraps outgoing protobuf commands in a NetPacket, and OnTCPClientReceiveData unwraps incoming
 * ones and routes them to room handling or game-matched handling. The first CreateRoom only opens
 * the socket; the init callback then calls CreateRoom again with the stored race, so every other
 * send assumes that socket already exists. Room replies set State and the room id, and queue scene
 * loads or alerts on the main thread through Loom. A game-matched reply stores the match globally
 * and starts UDP, whose notifications move State toward battle.
 */
using Google.Protobuf;
using HotFix_View;
using Packet;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace HotFix_Common
{
    public class RoomHelper : PureMVC.Patterns.Mediator
    {
        /// <summary>
        /// `new` hides the base mediator's name constant, so this mediator is registered and
        /// removed under this class's own name.
        /// </summary>
        public new const string NAME = "RoomHelper";

        /// <summary>
        /// ListNotificationInterests and HandleNotification match this notification by the literal
        /// text, not by this constant, so changing the value here alone would stop it being
        /// handled.
        /// </summary>
        public const string UDP_INITED = "UDP_INITED";

        public const string UDP_ENTER_GAME = "UDP_ENTER_GAME";

        /// <summary>
        /// Called for every room packet, after HandlerRoomPacket has already updated State and the
        /// room id.
        /// </summary>
        public delegate void OnHandlerRoomPacket(RoomPacket roomPacket);

        /// <summary>
        /// Busing marks an outstanding create or join. Nothing in this class assigns LoadingScene,
        /// but once it is set, UDP notifications cannot overwrite it.
        /// </summary>
        public enum RoomMediatorState
        {
            Idle,
            Busing,
            Matching,
            Entering,
            EnterBattle,
            Kicked,
            LoadingScene
        }

        private RoomMediatorState m_state;

        /// <summary>
        /// Stays 0 until a Create or Join reply arrives with a positive id. Later room and hall
        /// commands send whatever value it holds.
        /// </summary>
        private int m_roomId;

        /// <summary>
        /// Keeps repeated Match replies from loading the wait scene more than once. A Cancel reply
        /// clears it.
        /// </summary>
        private bool m_bMatching;

        private OnHandlerRoomPacket m_OnHandlerRoomPacket;

        /// <summary>
        /// Null until the first CreateRoom or QuickStart. SendData dereferences it, so every other
        /// command needs one of those calls first.
        /// </summary>
        private TCPClientUtils m_tcpClient;

        private bool m_bTCPInited;

        /// <summary>
        /// Nothing here clears this flag, so every later Create or Join reply also starts matching.
        /// </summary>
        private bool m_bQuickStart;

        private RoomType m_roomType;

        /// <summary>
        /// Holds the requested race across the socket-open round trip, so that OnTCPClientInited
        /// can retry CreateRoom with it.
        /// </summary>
        private RaceType MultiplayerRaceType;

        public RoomMediatorState State
        {
            get
            {
                return m_state;
            }
            set
            {
                m_state = value;
            }
        }

        public int RoomId => m_roomId;

        public RoomType roomType
        {
            get
            {
                return m_roomType;
            }
            set
            {
                m_roomType = value;
            }
        }

        /// <summary>
        /// The callback may be null; incoming room packets are still handled internally.
        /// </summary>
        public RoomHelper(RoomHelper.OnHandlerRoomPacket onHandlerRoomPacket, RoomType roomType)
        {
            m_OnHandlerRoomPacket = onHandlerRoomPacket;
            m_roomType = roomType;
        }

        /// <summary>
        /// Each call creates a fresh client. Its init result goes to OnTCPClientInited and its
        /// incoming data to OnTCPClientReceiveData.
        /// </summary>
        private void OpenTCP()
        {
            m_tcpClient = new TCPClientUtils();
            m_tcpClient.InitSocket(OnTCPClientInited, OnTCPClientReceiveData);
        }

        private void OnTCPClientInited(bool successed)
        {
            // Only a success resumes the pending CreateRoom; after a failure the next CreateRoom
            // opens the socket again.
            m_bTCPInited = successed;
            if (successed)
            {
                CreateRoom(MultiplayerRaceType);
            }
        }

        private void OnTCPClientReceiveData(Stream stream)
        {
            // Packets with any opcode other than the two below are parsed and then dropped.
            NetPacket netPacket = NetPacket.Parser.ParseFrom(stream);
            switch (netPacket.OpCode)
            {
                case OpCode.RoomOpCode:
                    {
                        RoomPacket roomPacket = RoomPacket.Parser.ParseFrom(netPacket.OpData);
                        HandlerRoomPacket(roomPacket);
                        if (m_OnHandlerRoomPacket != null)
                        {
                            m_OnHandlerRoomPacket(roomPacket);
                        }
                        break;
                    }
                case OpCode.GamematchedOpCode:
                    {
                        GameMatchedPacket gameMatchedPacket = GameMatchedPacket.Parser.ParseFrom(netPacket.OpData);
                        HandlerGameMatched(gameMatchedPacket);
                        break;
                    }
            }
        }

        public void QuickStart(RaceType raceType = RaceType.RealPlayer)
        {
            m_bQuickStart = true;
            CreateRoom(raceType);
        }

        /// <summary>
        /// Sets Busing before anything else, so a pending request shows even while the socket is
        /// still opening.
        /// </summary>
        public void CreateRoom(RaceType raceType = RaceType.RealPlayer)
        {
            State = RoomMediatorState.Busing;
            MultiplayerRaceType = raceType;
            if (!m_bTCPInited)
            {
                OpenTCP();
                return;
            }

            RoomPacket roomPacket = new RoomPacket();
            // A pending invite turns the create into a join of the invited room. The invite is
            // cleared so that a later call creates a fresh room.
            if (HeartBeatProxy.InviteInfo == null)
            {
                roomPacket.Command = RoomCommand.Create;
                // Room id 0 asks the server to assign one; the reply carries the real id, which
                // HandlerRoomPacket stores.
                roomPacket.RoomId = 0;
            }
            else
            {
                roomPacket.Command = RoomCommand.Join;
                roomPacket.RoomId = HeartBeatProxy.InviteInfo.RoomId;
                HeartBeatProxy.InviteInfo = null;
            }

            roomPacket.RoomType = m_roomType;
            // Versions are parsed with the invariant culture so the dot is read the same on any
            // device locale, then scaled and truncated: app "1.25" becomes 1.25 × 100 = 125, and
            // res "3.4" becomes 3.4 × 10 = 34.
            roomPacket.AppVersion = (int)(float.Parse(VersionConfig.app_version, System.Globalization.CultureInfo.InvariantCulture) * (100f));
            roomPacket.ResVersion = (int)(float.Parse(VersionConfig.res_version, System.Globalization.CultureInfo.InvariantCulture) * (10f));

            // The proxy must already be registered: `as` gives null otherwise, and the next member
            // access throws.
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;

            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = roleProxy.Data.info.GUID;
            // Name and avatar travel as UTF-8 bytes; the avatar is the Head value turned into
            // text.
            playerPacket.NickName = ByteString.CopyFromUtf8(roleProxy.Data.info.Name);
            playerPacket.Avatar = ByteString.CopyFromUtf8(roleProxy.Data.info.Head.ToString());
            playerPacket.Frame = roleProxy.Data.info.Frame;

            ArenaProxy arenaProxy = Facade.RetrieveProxy("ArenaProxy") as ArenaProxy;
            playerPacket.ArenaLadder = arenaProxy.Data.NowSeason.ArenaLadder;
            playerPacket.ArenaStars = arenaProxy.Data.NowSeason.ArenaStars;

            playerPacket.ArenaLevel = arenaProxy.Data.NowSeason.Ranking;

            playerPacket.Race = (int)raceType;

            AdventureMapProxy adventureMapProxy = Facade.RetrieveProxy("AdventureMapProxy") as AdventureMapProxy;
            playerPacket.Adventure = arenaProxy.Data.AllWin;

            roomPacket.Players.Add(playerPacket);
            SendData(roomPacket, OpCode.RoomOpCode);
        }

        /// <summary>
        /// Uses the stored RoomId, which is still 0 if no Create or Join reply has arrived yet.
        /// </summary>
        public void ChangeRace(int race)
        {
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            RoomPacket roomPacket = new RoomPacket();
            roomPacket.Command = RoomCommand.SelectRace;
            roomPacket.RoomId = RoomId;
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = roleProxy.Data.info.GUID;
            playerPacket.Race = race;
            roomPacket.Players.Add(playerPacket);
            SendData(roomPacket, OpCode.RoomOpCode);
        }

        /// <summary>
        /// Identifies the player only by GUID; the server works out which slot is meant from the
        /// room id.
        /// </summary>
        public void Ready()
        {
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            RoomPacket roomPacket = new RoomPacket();
            roomPacket.Command = RoomCommand.Ready;
            roomPacket.RoomId = RoomId;
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = roleProxy.Data.info.GUID;
            roomPacket.Players.Add(playerPacket);
            SendData(roomPacket, OpCode.RoomOpCode);
        }

        public void ReadyCancel()
        {
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            RoomPacket roomPacket = new RoomPacket();
            roomPacket.Command = RoomCommand.ReadyCancel;
            roomPacket.RoomId = RoomId;
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = roleProxy.Data.info.GUID;
            roomPacket.Players.Add(playerPacket);
            SendData(roomPacket, OpCode.RoomOpCode);
        }

        /// <summary>
        /// Sends the target's id, not the caller's own GUID.
        /// </summary>
        public void Kick(int playerId)
        {
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            RoomPacket roomPacket = new RoomPacket();
            roomPacket.Command = RoomCommand.Kick;
            roomPacket.RoomId = RoomId;
            PlayerPacket playerPacket = new PlayerPacket();
            playerPacket.PlayerId = playerId;
            roomPacket.Players.Add(playerPacket);
            SendData(roomPacket, OpCode.RoomOpCode);
        }

        /// <summary>
        /// Sets Matching locally before the server confirms; the request is a hall packet, not a
        /// room packet.
        /// </summary>
        public void StartMatch()
        {
            UnityTools.Log("start match");
            State = RoomMediatorState.Matching;
            HallPacket hallPacket = new HallPacket();
            hallPacket.Command = HallCommand.Match;
            hallPacket.RoomId = RoomId;
            SendData(hallPacket, OpCode.HallOpCode);
        }

        /// <summary>
        /// Leaves State unchanged. State returns to Idle only when the server sends a Cancel room
        /// reply.
        /// </summary>
        public void CancelMatch()
        {
            UnityTools.Log("CancelMatch");
            HallPacket hallPacket = new HallPacket();
            hallPacket.Command = HallCommand.Cancel;
            hallPacket.RoomId = RoomId;
            SendData(hallPacket, OpCode.HallOpCode);
        }

        /// <summary>
        /// Needs UDPManager.g_gameMatchedPacket, which HandlerGameMatched sets, and sends over UDP
        /// rather than the TCP socket.
        /// </summary>
        public void EnterGame()
        {
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            GameEnterPacket gameEnterPacket = new GameEnterPacket();
            gameEnterPacket.GameId = UDPManager.g_gameMatchedPacket.GameId;
            gameEnterPacket.PlayerId = roleProxy.Data.info.GUID;
            UDPManager.Instance.SendData(gameEnterPacket, OpCode.GameenterOpCode);
        }

        /// <summary>
        /// Closes the socket if one was opened, then unregisters under MediatorName, so later TCP
        /// callbacks no longer reach the facade through this mediator.
        /// </summary>
        public void Remove()
        {
            if (m_tcpClient != null)
            {
                m_tcpClient.SocketQuit();
            }
            Facade.RemoveMediator(MediatorName);
        }

        /// <summary>
        /// A positive room id marks a reply about a live room. With id 0, only a version mismatch
        /// is acted on, and it is shown as a cancelled room.
        /// </summary>
        private void HandlerRoomPacket(RoomPacket roomPacket)
        {
            if (roomPacket.RoomId > 0)
            {
                switch (roomPacket.Command)
                {
                    case RoomCommand.Join:
                    // Create and Join replies are handled the same way: adopt the server's id, go
                    // Idle, and chain into matching if QuickStart was used.
                    case RoomCommand.Create:
                        m_roomId = roomPacket.RoomId;
                        State = RoomMediatorState.Idle;
                        if (m_bQuickStart)
                            StartMatch();
                        break;
                    case RoomCommand.Match:
                        State = RoomMediatorState.Matching;
                        if (!m_bMatching)
                        {
                            // The wait time is stored on the static before the scene loads. The
                            // mediator lookup also skips the load if the wait scene is already
                            // open.
                            Loom.QueueOnMainThread(delegate
                            {
                                if (Facade.RetrieveMediator("BattleWaitMediator") == null)
                                {
                                    BattleWaitMediator.WaitTime = roomPacket.WaitTime;
                                    SimpleLoader.LoadSceneAsync("BattleWaitScene", null, LoadSceneMode.Additive);
                                }
                            });
                        }
                        m_bMatching = true;
                        break;
                    case RoomCommand.Cancel:
                        State = RoomMediatorState.Idle;
                        // The wait scene is unloaded only if its mediator is registered, which
                        // means it actually loaded.
                        Loom.QueueOnMainThread(delegate
                        {
                            if (Facade.RetrieveMediator("BattleWaitMediator") != null)
                            {
                                GameUtility.UnloadScene("BattleWaitScene");
                            }
                        });
                        m_bMatching = false;
                        break;
                    case RoomCommand.Kick:
                        State = RoomMediatorState.Kicked;
                        break;
                    case RoomCommand.Leave:
                        State = RoomMediatorState.Idle;
                        break;
                    case RoomCommand.AppVersionIncorrect:
                        // Each alert closes back to the main scene through CloseScene.
                        Loom.QueueOnMainThread(delegate
                        {
                            AlertRequest.Instance.show(AlertRequest.ButtonType.ONE_BUTTON, CloseScene, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "DifferentVersions"), "", "", true);
                        });
                        break;
                    case RoomCommand.RoomIsFull:
                        Loom.QueueOnMainThread(delegate
                        {
                            AlertRequest.Instance.show(AlertRequest.ButtonType.ONE_BUTTON, CloseScene, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "RoomIsFull"), "", "", true);
                        });
                        break;
                }
            }
            else if (roomPacket.Command == RoomCommand.AppVersionIncorrect)
            {
                // A version mismatch without a valid room id is shown to the player as a cancelled
                // room.
                Loom.QueueOnMainThread(delegate
                {
                    AlertRequest.Instance.show(AlertRequest.ButtonType.ONE_BUTTON, CloseScene, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "RoomIsCancelled"), "", "", true);
                });

            }
        }

        /// <summary>
        /// Single mode replaces every loaded scene, which also removes the additive wait scene.
        /// </summary>
        private void CloseScene()
        {
            SimpleLoader.LoadScene("mainScene", LoadSceneMode.Single);
        }

        private void HandlerGameMatched(GameMatchedPacket gameMatchedPacket)
        {
            // Serializing and re-parsing stores a distinct copy in the global, separate from the
            // packet being handled.
            var bytes = gameMatchedPacket.ToByteArray();
            Stream stream = new MemoryStream(bytes, 0, bytes.Length);
            UDPManager.g_gameMatchedPacket = GameMatchedPacket.Parser.ParseFrom(stream);
            UnityTools.Log("RoomMediator HandlerGameMatched: " + UDPManager.g_gameMatchedPacket);
            RoleProxy roleProxy = Facade.RetrieveProxy("RoleProxy") as RoleProxy;
            // Starts UDP with the player's GUID; the resulting UDP_INITED and UDP_ENTER_GAME
            // notifications then advance State.
            UDPManager.Instance.Init(roleProxy.Data.info.GUID, null, null);
        }

        private void SendData(IMessage message, OpCode opCode)
        {
            NetPacket netPacket = new NetPacket();
            netPacket.OpCode = opCode;
            MemoryStream memoryStream = new MemoryStream();
            message.WriteTo(memoryStream);
            // WriteTo leaves the stream at its end and ByteString.FromStream reads from the
            // current position, so without this rewind OpData would be empty.
            memoryStream.Seek(0L, SeekOrigin.Begin);
            netPacket.OpData = ByteString.FromStream(memoryStream);
            m_tcpClient.SocketSend(netPacket);
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string>();
            list.Add("UDP_INITED");
            list.Add("UDP_ENTER_GAME");
            list.Add("ArenaMediator.MATCH_CANCEL");
            return list;
        }

        /// <summary>
        /// While State is LoadingScene, UDP progress does not change it. A match cancel from the
        /// arena view becomes a hall Cancel request.
        /// </summary>
        public override void HandleNotification(PureMVC.Interfaces.INotification notification)
        {
            switch (notification.Name)
            {
                case "UDP_INITED":
                    if (State != RoomMediatorState.LoadingScene)
                        State = RoomMediatorState.Entering;
                    break;
                case "UDP_ENTER_GAME":
                    if (State != RoomMediatorState.LoadingScene)
                        State = RoomMediatorState.EnterBattle;
                    break;
                case "ArenaMediator.MATCH_CANCEL":
                    CancelMatch();
                    break;
            }
        }
    }
}

// Stand-in of the game's lobby (TCP, 127.0.0.1): length-prefixed NetPackets each way (a varint
// length, as WriteDelimitedTo writes it). It keeps rooms as the client's RoomPackets ask: create,
// join (refused for another app version, a full room, or a room that is gone), pick a race, ready
// and unready, kick (the owner only), leave (or close the link); after each change every member
// gets the room as it now is. A match request (HallPacket) tells the room's members Match with the
// expected wait, and after MatchDelay puts the rooms of that kind waiting then into one game,
// filling the empty seats with AI players; each member gets GAME_MATCHED with the battle
// endpoint's address. A room query answers GAME_MATCHED while the player's game runs, else
// ROOM_QUERY.
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using Packet;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>Packet.RoomCommand's numbers (src/Packet/RoomCommand.cs).</summary>
        enum Command
        {
            Create = 1, Join = 2, Leave = 3, Ready = 4, ReadyCancel = 5, Kick = 6, Remove = 7,
            SelectRace = 8, UpdateAll = 9, Match = 10, Cancel = 11, AppVersionIncorrect = 13, RoomIsFull = 14
        }

        /// <summary>One client's link, and the room and player it is in.</summary>
        sealed class Session
        {
            public Stream Stream;
            public int PlayerId;
            public Room Room;

            public void Send(OpCode opCode, IMessage message)
            {
                try
                {
                    lock (this) new NetPacket { OpCode = opCode, OpData = message.ToByteString() }.WriteDelimitedTo(Stream);
                }
                catch (Exception)
                {
                    // The client has gone; its reader ends the session.
                }
            }
        }

        sealed class Room
        {
            public int Id;
            public int Type;
            public int AppVersion;
            public int ResVersion;
            public int OwnerId;
            public bool Matching;
            public readonly List<PlayerPacket> Players = new List<PlayerPacket>();
            public readonly List<Session> Sessions = new List<Session>();
        }

        System.Net.Sockets.TcpListener lobby;
        readonly object lobbyLock = new object();
        readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        int lastRoomId;

        /// <summary>The lobby's port; 0 asks for a free one.</summary>
        public int LobbyPort { get; private set; }

        /// <summary>The op codes of the lobby packets taken so far.</summary>
        public List<string> LobbyPackets { get; } = new List<string>();

        /// <summary>How long a match request waits for other rooms before its game is made.</summary>
        public TimeSpan MatchDelay { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>The players a room of each kind holds (Packet.RoomType's numbers); a game is two such teams.</summary>
        static int Capacity(int roomType)
        {
            switch (roomType)
            {
                case 3: return 4;
                case 4: return 3;
                case 5: return 2;
                default: return 1;
            }
        }

        void StartLobby(int lobbyPort)
        {
            lobby = new System.Net.Sockets.TcpListener(IPAddress.Loopback, lobbyPort);
            lobby.Start();
            LobbyPort = ((IPEndPoint)lobby.LocalEndpoint).Port;
            _ = ServeLobby();
        }

        async Task ServeLobby()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await lobby.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Lobby(client));
            }
        }

        void Lobby(TcpClient client)
        {
            var session = new Session { Stream = client.GetStream() };
            using (client)
            {
                try
                {
                    while (true)
                    {
                        var packet = NetPacket.Parser.ParseDelimitedFrom(session.Stream);
                        lock (LobbyPackets) LobbyPackets.Add(packet.OpCode.ToString());
                        OnRequest("lobby." + packet.OpCode, new JObject { ["data"] = JObject.Parse(JsonFormatter.Default.Format(Parse(packet))) });
                        lock (lobbyLock) Take(session, packet);
                    }
                }
                catch (Exception)
                {
                    // The client closed the link.
                }
                lock (lobbyLock) Leave(session, (int)Command.Leave);
            }
        }

        static IMessage Parse(NetPacket packet)
        {
            switch (packet.OpCode)
            {
                case OpCode.Room:
                case OpCode.RoomQuery:
                    return RoomPacket.Parser.ParseFrom(packet.OpData);
                case OpCode.Hall:
                    return HallPacket.Parser.ParseFrom(packet.OpData);
                default:
                    return packet;
            }
        }

        void Take(Session session, NetPacket packet)
        {
            switch (packet.OpCode)
            {
                case OpCode.RoomQuery:
                    {
                        var query = RoomPacket.Parser.ParseFrom(packet.OpData);
                        var game = query.Players.Count > 0 ? RunningGame(query.Players[0].PlayerId) : null;
                        if (game != null) session.Send(OpCode.GameMatched, Matched(game));
                        else session.Send(OpCode.RoomQuery, new RoomPacket { CommandValue = 12 });
                        break;
                    }
                case OpCode.Room:
                    TakeRoom(session, RoomPacket.Parser.ParseFrom(packet.OpData));
                    break;
                case OpCode.Hall:
                    {
                        var hall = HallPacket.Parser.ParseFrom(packet.OpData);
                        var room = session.Room;
                        if (room == null || (hall.RoomId != 0 && hall.RoomId != room.Id)) break;
                        if (hall.Command == HallCommand.Match && !room.Matching)
                        {
                            room.Matching = true;
                            Tell(room, Command.Match, (int)MatchDelay.TotalSeconds + 1);
                            _ = MatchLater(room);
                        }
                        else if (hall.Command == HallCommand.Cancel && room.Matching)
                        {
                            room.Matching = false;
                            Tell(room, Command.Cancel);
                        }
                        break;
                    }
            }
        }

        void TakeRoom(Session session, RoomPacket packet)
        {
            var command = (Command)packet.CommandValue;
            var player = packet.Players.Count > 0 ? packet.Players[0] : new PlayerPacket();
            switch (command)
            {
                case Command.Create:
                    {
                        Leave(session, (int)Command.Leave);
                        var room = new Room { Id = ++lastRoomId, Type = packet.RoomTypeValue, AppVersion = packet.AppVersion, ResVersion = packet.ResVersion, OwnerId = player.PlayerId };
                        rooms[room.Id] = room;
                        Enter(session, room, player, Command.Create);
                        break;
                    }
                case Command.Join:
                    {
                        rooms.TryGetValue(packet.RoomId, out var room);
                        if (room == null)
                        {
                            // The room is gone: the client tells the room was cancelled.
                            session.Send(OpCode.Room, new RoomPacket { CommandValue = (int)Command.AppVersionIncorrect });
                        }
                        else if (room.AppVersion != packet.AppVersion)
                        {
                            session.Send(OpCode.Room, new RoomPacket { CommandValue = (int)Command.AppVersionIncorrect, RoomId = room.Id });
                        }
                        else if (room.Players.Count >= Capacity(room.Type))
                        {
                            session.Send(OpCode.Room, new RoomPacket { CommandValue = (int)Command.RoomIsFull, RoomId = room.Id });
                        }
                        else
                        {
                            Leave(session, (int)Command.Leave);
                            Enter(session, room, player, Command.Join);
                        }
                        break;
                    }
                case Command.SelectRace:
                case Command.Ready:
                case Command.ReadyCancel:
                    {
                        var room = session.Room;
                        var own = room?.Players.Find(p => p.PlayerId == session.PlayerId);
                        if (own == null) break;
                        if (command == Command.SelectRace) own.Race = player.Race;
                        else if (own.PlayerId != room.OwnerId) own.Ready = command == Command.Ready ? 1 : 0;
                        Tell(room, Command.UpdateAll);
                        break;
                    }
                case Command.Kick:
                    {
                        var room = session.Room;
                        if (room == null || room.OwnerId != session.PlayerId || player.PlayerId == session.PlayerId) break;
                        var kicked = room.Sessions.Find(s => s.PlayerId == player.PlayerId);
                        if (kicked == null) break;
                        kicked.Send(OpCode.Room, new RoomPacket { CommandValue = (int)Command.Kick, RoomId = room.Id });
                        Leave(kicked, (int)Command.Remove);
                        break;
                    }
                case Command.Leave:
                    Leave(session, (int)Command.Leave);
                    break;
            }
        }

        /// <summary>Puts the player in the room and tells the room; the owner counts as ready.</summary>
        void Enter(Session session, Room room, PlayerPacket player, Command command)
        {
            player = player.Clone();
            player.Ready = player.PlayerId == room.OwnerId ? 1 : 0;
            player.Team = 1;
            session.PlayerId = player.PlayerId;
            session.Room = room;
            room.Players.Add(player);
            room.Sessions.Add(session);
            session.Send(OpCode.Room, Packet(room, command));
            foreach (var other in room.Sessions.Where(s => s != session)) other.Send(OpCode.Room, Packet(room, Command.UpdateAll));
        }

        /// <summary>Takes the session's player out of its room and tells the rest with the command; an empty room is gone.</summary>
        void Leave(Session session, int command)
        {
            var room = session.Room;
            if (room == null) return;
            session.Room = null;
            room.Sessions.Remove(session);
            room.Players.RemoveAll(p => p.PlayerId == session.PlayerId);
            if (room.Players.Count == 0)
            {
                rooms.Remove(room.Id);
                room.Matching = false;
                return;
            }
            if (room.OwnerId == session.PlayerId)
            {
                room.OwnerId = room.Players[0].PlayerId;
                room.Players[0].Ready = 1;
            }
            Tell(room, (Command)command);
        }

        RoomPacket Packet(Room room, Command command, int waitTime = 0)
        {
            var packet = new RoomPacket
            {
                CommandValue = (int)command,
                RoomId = room.Id,
                RoomTypeValue = room.Type,
                AppVersion = room.AppVersion,
                ResVersion = room.ResVersion,
                OwnerId = room.OwnerId,
                WaitTime = waitTime
            };
            packet.Players.AddRange(room.Players.Select(p => p.Clone()));
            return packet;
        }

        void Tell(Room room, Command command, int waitTime = 0)
        {
            foreach (var session in room.Sessions) session.Send(OpCode.Room, Packet(room, command, waitTime));
        }

        async Task MatchLater(Room room)
        {
            await Task.Delay(MatchDelay);
            lock (lobbyLock)
            {
                if (!room.Matching) return;
                var size = Capacity(room.Type);
                var waiting = rooms.Values.Where(r => r.Matching && r.Type == room.Type).ToList();
                waiting.Remove(room);
                waiting.Insert(0, room);
                var teams = new[] { new List<Room>(), new List<Room>() };
                foreach (var r in waiting)
                {
                    var team = teams.FirstOrDefault(t => t.Sum(x => x.Players.Count) + r.Players.Count <= size);
                    team?.Add(r);
                }
                var players = new List<PlayerPacket>();
                for (int t = 0; t < 2; t++)
                {
                    var members = teams[t].SelectMany(r => r.Players).Select(p => p.Clone()).ToList();
                    while (members.Count < size) members.Add(Ai(players.Count + members.Count + 1));
                    foreach (var p in members) p.Team = t + 1;
                    players.AddRange(members);
                }
                var game = NewGame(room.Type, players);
                foreach (var r in teams.SelectMany(t => t))
                {
                    r.Matching = false;
                    foreach (var session in r.Sessions) session.Send(OpCode.GameMatched, Matched(game));
                }
            }
        }

        /// <summary>A computer player for an empty seat.</summary>
        static PlayerPacket Ai(int seat) => new PlayerPacket
        {
            PlayerId = 90000 + seat,
            NickName = ByteString.CopyFromUtf8("AI " + seat),
            Avatar = ByteString.CopyFromUtf8("1"),
            Frame = 1,
            Race = 1,
            AiOpen = 1
        };

        GameMatchedPacket Matched(Game game) => new GameMatchedPacket { GameId = game.Id, Ip = "127.0.0.1", Port = BattlePort };
    }
}

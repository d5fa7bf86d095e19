using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Packet;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The lobby's room rules and its packet framing, played on sockets against the Server class.</summary>
    public class LobbyTests : IDisposable
    {
        readonly string answers = Directory.CreateTempSubdirectory("lobby-test").FullName;
        readonly GameServer.Server server;

        public LobbyTests()
        {
            server = new GameServer.Server(GameServer.Server.FreePort(), answers, 0) { MatchDelay = TimeSpan.FromMilliseconds(100) };
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(answers, true);
        }

        /// <summary>One client of the lobby, sending and reading NetPackets as TCPClientUtils does.</summary>
        sealed class Client : IDisposable
        {
            public readonly TcpClient Tcp = new TcpClient();
            public readonly int Id;

            public Client(GameServer.Server server, int id)
            {
                Id = id;
                Tcp.Connect(IPAddress.Loopback, server.LobbyPort);
                Tcp.ReceiveTimeout = 5000;
            }

            public void Send(OpCode opCode, IMessage message) =>
                new NetPacket { OpCode = opCode, OpData = message.ToByteString() }.WriteDelimitedTo(Tcp.GetStream());

            public void Room(RoomCommand command, int roomId = 0, int appVersion = 100, RoomType type = RoomType.RoomType_1V1, int race = 0)
            {
                var packet = new RoomPacket { Command = command, RoomId = roomId, RoomType = type, AppVersion = appVersion };
                packet.Players.Add(new PlayerPacket { PlayerId = Id, NickName = ByteString.CopyFromUtf8("P" + Id), Avatar = ByteString.CopyFromUtf8("1"), Race = race });
                Send(OpCode.Room, packet);
            }

            public NetPacket Read() => NetPacket.Parser.ParseDelimitedFrom(Tcp.GetStream());

            public RoomPacket ReadRoom()
            {
                var packet = Read();
                Assert.Equal(OpCode.Room, packet.OpCode);
                return RoomPacket.Parser.ParseFrom(packet.OpData);
            }

            public void Dispose() => Tcp.Dispose();
        }

        static string Members(RoomPacket room) => string.Join(",", room.Players.Select(p => p.PlayerId + ":" + p.Ready + ":" + p.Race));

        [Fact]
        public void AJoinerAndTheOwnerAreToldTheRoomAsItNowIs()
        {
            using var owner = new Client(server, 1);
            using var guest = new Client(server, 2);
            owner.Room(RoomCommand.Create);
            var created = owner.ReadRoom();
            Assert.Equal((RoomCommand.Create, 1, "1:1:0"), (created.Command, created.OwnerId, Members(created)));

            guest.Room(RoomCommand.Join, created.RoomId);
            Assert.Equal((RoomCommand.Join, "1:1:0,2:0:0"), (guest.ReadRoom() is var joined ? (joined.Command, Members(joined)) : default));
            Assert.Equal(RoomCommand.Room_Update_All, owner.ReadRoom().Command);

            guest.Room(RoomCommand.SelectRace, created.RoomId, race: 3);
            Assert.Equal("1:1:0,2:0:3", Members(owner.ReadRoom()));
            guest.ReadRoom();
            guest.Room(RoomCommand.Ready, created.RoomId);
            Assert.Equal("1:1:0,2:1:3", Members(owner.ReadRoom()));
            guest.ReadRoom();
            guest.Room(RoomCommand.ReadyCancel, created.RoomId);
            Assert.Equal("1:1:0,2:0:3", Members(guest.ReadRoom()));
        }

        [Fact]
        public void AJoinIsRefusedForAnotherAppVersionAFullRoomOrARoomThatIsGone()
        {
            using var owner = new Client(server, 1);
            using var guest = new Client(server, 2);
            using var third = new Client(server, 3);
            owner.Room(RoomCommand.Create);
            var room = owner.ReadRoom().RoomId;

            guest.Room(RoomCommand.Join, room, appVersion: 90);
            Assert.Equal((RoomCommand.AppVersionIncorrect, room), guest.ReadRoom() is var old ? (old.Command, old.RoomId) : default);
            guest.Room(RoomCommand.Join, room);
            guest.ReadRoom();
            third.Room(RoomCommand.Join, room);
            Assert.Equal((RoomCommand.RoomIsFull, room), third.ReadRoom() is var full ? (full.Command, full.RoomId) : default);
            third.Room(RoomCommand.Join, room + 1);
            Assert.Equal((RoomCommand.AppVersionIncorrect, 0), third.ReadRoom() is var gone ? (gone.Command, gone.RoomId) : default);
        }

        [Fact]
        public void TheOwnerKicksAndALeaverHandsTheRoomOn()
        {
            using var owner = new Client(server, 1);
            using var guest = new Client(server, 2);
            owner.Room(RoomCommand.Create, type: RoomType.RoomType_3);
            var room = owner.ReadRoom().RoomId;
            guest.Room(RoomCommand.Join, room);
            guest.ReadRoom();
            owner.ReadRoom();

            // Only the owner kicks.
            var kick = new RoomPacket { Command = RoomCommand.Kick, RoomId = room };
            kick.Players.Add(new PlayerPacket { PlayerId = 1 });
            guest.Send(OpCode.Room, kick);
            kick.Players[0].PlayerId = 2;
            owner.Send(OpCode.Room, kick);
            Assert.Equal((RoomCommand.Kick, room), guest.ReadRoom() is var kicked ? (kicked.Command, kicked.RoomId) : default);
            Assert.Equal((RoomCommand.Room_Remove, "1:1:0"), owner.ReadRoom() is var rest ? (rest.Command, Members(rest)) : default);

            guest.Room(RoomCommand.Join, room);
            guest.ReadRoom();
            owner.ReadRoom();
            owner.Dispose();
            var left = guest.ReadRoom();
            Assert.Equal((RoomCommand.Room_Leave, 2, "2:1:0"), (left.Command, left.OwnerId, Members(left)));
        }

        [Fact]
        public void AMatchTellsTheWaitThenTheBattleEndpointAndCanBeCancelled()
        {
            using var owner = new Client(server, 1);
            owner.Room(RoomCommand.Create, type: RoomType.RoomType_1V1);
            var room = owner.ReadRoom().RoomId;
            server.MatchDelay = TimeSpan.FromSeconds(30);
            owner.Send(OpCode.Hall, new HallPacket { Command = HallCommand.Match, RoomId = room });
            var match = owner.ReadRoom();
            Assert.Equal(RoomCommand.Match, match.Command);
            Assert.True(match.WaitTime > 0);
            owner.Send(OpCode.Hall, new HallPacket { Command = HallCommand.Cancel, RoomId = room });
            Assert.Equal(RoomCommand.Cancel, owner.ReadRoom().Command);

            server.MatchDelay = TimeSpan.FromMilliseconds(100);
            owner.Send(OpCode.Hall, new HallPacket { Command = HallCommand.Match, RoomId = room });
            owner.ReadRoom();
            var matched = owner.Read();
            Assert.Equal(OpCode.GameMatched, matched.OpCode);
            var game = GameMatchedPacket.Parser.ParseFrom(matched.OpData);
            Assert.Equal(("127.0.0.1", server.BattlePort), (game.Ip, game.Port));

            // Asked again, the lobby names the running game.
            var query = new RoomPacket { Command = RoomCommand.Query };
            query.Players.Add(new PlayerPacket { PlayerId = 1 });
            owner.Send(OpCode.RoomQuery, query);
            Assert.Equal(game, GameMatchedPacket.Parser.ParseFrom(owner.Read().OpData));

            // The battle endpoint lets the player in with the game of two teams of two, then ends it as told.
            using var udp = new UdpClient();
            udp.Client.ReceiveTimeout = 5000;
            udp.Connect(IPAddress.Loopback, game.Port);
            SendUdp(udp, OpCode.GameEnter, new GameEnterPacket { GameId = game.GameId, PlayerId = 1 });
            var init = GameInitPacket.Parser.ParseFrom(ReadUdp(udp, OpCode.GameEnter).OpData);
            Assert.Equal(RoomType.RoomType_1V1, init.GameType);
            Assert.Equal("1:1,90002:1,90003:2,90004:2", string.Join(",", init.Players.Select(p => p.PlayerId + ":" + p.Team)));
            var report = new GameResultPacket();
            report.Scores.Add(new GameResultPacket.Types.PlayerScorePacket { PlayerId = 1, Win = 0 });
            SendUdp(udp, OpCode.GameResult, report);
            var result = GameResultPacket.Parser.ParseFrom(ReadUdp(udp, OpCode.GameResult).OpData);
            Assert.Equal("1:0,90002:0,90003:1,90004:1", string.Join(",", result.Scores.Select(s => s.PlayerId + ":" + s.Win)));
            owner.Send(OpCode.RoomQuery, query);
            Assert.Equal(OpCode.RoomQuery, owner.Read().OpCode);
        }

        static void SendUdp(UdpClient udp, OpCode opCode, IMessage message)
        {
            var stream = new MemoryStream();
            new NetPacket { OpCode = opCode, OpData = message.ToByteString() }.WriteDelimitedTo(stream);
            udp.Send(stream.ToArray(), (int)stream.Length);
        }

        static NetPacket ReadUdp(UdpClient udp, OpCode opCode)
        {
            IPEndPoint from = null;
            var packet = NetPacket.Parser.ParseDelimitedFrom(new MemoryStream(udp.Receive(ref from)));
            Assert.Equal(opCode, packet.OpCode);
            return packet;
        }

        [Fact]
        public void PacketsSplitOrRunTogetherAreEachTaken()
        {
            using var owner = new Client(server, 1);
            var stream = new MemoryStream();
            var create = new RoomPacket { Command = RoomCommand.Create, RoomType = RoomType.RoomType_3 };
            create.Players.Add(new PlayerPacket { PlayerId = 1 });
            new NetPacket { OpCode = OpCode.Room, OpData = create.ToByteString() }.WriteDelimitedTo(stream);
            var race = new RoomPacket { Command = RoomCommand.SelectRace };
            race.Players.Add(new PlayerPacket { PlayerId = 1, Race = 2 });
            new NetPacket { OpCode = OpCode.Room, OpData = race.ToByteString() }.WriteDelimitedTo(stream);
            // Both packets in one write but for the last byte, which comes a moment later.
            var bytes = stream.ToArray();
            owner.Tcp.GetStream().Write(bytes, 0, bytes.Length - 1);
            Assert.Equal(RoomCommand.Create, owner.ReadRoom().Command);
            Thread.Sleep(50);
            owner.Tcp.GetStream().Write(bytes, bytes.Length - 1, 1);
            Assert.Equal("1:1:2", Members(owner.ReadRoom()));
        }
    }
}

// Stand-in of the game's battle server (UDP, 127.0.0.1): one length-prefixed NetPacket a
// datagram. GAME_ENTER (a GameEnterPacket) for a matched game answers GAME_ENTER with the game's
// GameInitPacket, built from the matched players. No battle is played here: when a client says
// how its battle ended (GAME_RESULT, a GameResultPacket with its own score, win 1 or 0), every
// player of that game who entered gets GAME_RESULT with a score a player, the reporter's team
// winning or losing as it said, and the game is over.
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using Packet;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class Game
        {
            public int Id;
            public int Type;
            public List<PlayerPacket> Players;
            public readonly Dictionary<int, IPEndPoint> Entered = new Dictionary<int, IPEndPoint>();
            public bool Over;
        }

        UdpClient battle;
        readonly Dictionary<int, Game> games = new Dictionary<int, Game>();
        int lastGameId;

        /// <summary>The battle endpoint's UDP port: the lobby's number where it is free.</summary>
        public int BattlePort { get; private set; }

        void StartBattle()
        {
            try
            {
                battle = new UdpClient(new IPEndPoint(IPAddress.Loopback, LobbyPort));
            }
            catch (SocketException)
            {
                battle = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            }
            BattlePort = ((IPEndPoint)battle.Client.LocalEndPoint).Port;
            _ = ServeBattle();
        }

        /// <summary>Closes the battle endpoint, as a battle server that went down mid-game.</summary>
        public void StopBattle() => battle.Close();

        Game NewGame(int type, List<PlayerPacket> players)
        {
            var game = new Game { Id = ++lastGameId, Type = type, Players = players };
            games[game.Id] = game;
            return game;
        }

        /// <summary>The game the player is matched into and that has not ended, or null.</summary>
        Game RunningGame(int playerId) => games.Values.FirstOrDefault(g => !g.Over && g.Players.Any(p => p.PlayerId == playerId && p.AiOpen == 0));

        async Task ServeBattle()
        {
            while (true)
            {
                UdpReceiveResult datagram;
                try
                {
                    datagram = await battle.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // A client's link went away (the system's answer to an earlier datagram).
                    continue;
                }
                NetPacket packet;
                try
                {
                    packet = NetPacket.Parser.ParseDelimitedFrom(new MemoryStream(datagram.Buffer));
                }
                catch (InvalidProtocolBufferException)
                {
                    continue;
                }
                lock (LobbyPackets) LobbyPackets.Add(packet.OpCode.ToString());
                OnRequest("battle." + packet.OpCode, new JObject());
                lock (lobbyLock) TakeBattle(datagram.RemoteEndPoint, packet);
            }
        }

        void TakeBattle(IPEndPoint from, NetPacket packet)
        {
            switch (packet.OpCode)
            {
                case OpCode.GameEnter:
                    {
                        var enter = GameEnterPacket.Parser.ParseFrom(packet.OpData);
                        if (!games.TryGetValue(enter.GameId, out var game) || game.Over || !game.Players.Any(p => p.PlayerId == enter.PlayerId)) break;
                        game.Entered[enter.PlayerId] = from;
                        var init = new GameInitPacket { GameTypeValue = game.Type, GameUniqueId = game.Id, Randomseed = Random.Shared.Next() };
                        init.Players.AddRange(game.Players.Select(p => p.Clone()));
                        SendBattle(from, OpCode.GameEnter, init);
                        break;
                    }
                case OpCode.GameResult:
                    {
                        var report = GameResultPacket.Parser.ParseFrom(packet.OpData);
                        if (report.Scores.Count == 0) break;
                        var game = RunningGame(report.Scores[0].PlayerId);
                        var reporter = game?.Players.First(p => p.PlayerId == report.Scores[0].PlayerId);
                        if (game == null) break;
                        game.Over = true;
                        var result = new GameResultPacket();
                        foreach (var p in game.Players)
                        {
                            int win = p.Team == reporter.Team ? report.Scores[0].Win : 1 - report.Scores[0].Win;
                            int change = win == 1 ? 1 : (p.ArenaStars > 0 ? -1 : 0);
                            result.Scores.Add(new GameResultPacket.Types.PlayerScorePacket
                            {
                                PlayerId = p.PlayerId,
                                NickName = p.NickName,
                                Avatar = p.Avatar,
                                Frame = p.Frame,
                                Win = win,
                                Ladder = p.ArenaLadder,
                                Star = p.ArenaStars + change,
                                NewLadder = p.ArenaLadder,
                                NewStar = p.ArenaStars + change,
                                ChangeStars = change
                            });
                        }
                        var mvp = result.Scores.FirstOrDefault(s => s.Win == 1);
                        if (mvp != null) mvp.Mvp = 1;
                        foreach (var to in game.Entered.Values) SendBattle(to, OpCode.GameResult, result);
                        break;
                    }
            }
        }

        void SendBattle(IPEndPoint to, OpCode opCode, IMessage message)
        {
            var stream = new MemoryStream();
            new NetPacket { OpCode = opCode, OpData = message.ToByteString() }.WriteDelimitedTo(stream);
            try
            {
                battle.Send(stream.ToArray(), (int)stream.Length, to);
            }
            catch (SocketException)
            {
                // The client has gone.
            }
        }
    }
}

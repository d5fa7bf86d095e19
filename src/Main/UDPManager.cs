using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using HotFix_Common;
using Packet;
using PureMVC.Patterns;

/// <summary>
/// The battle (UDP) client and the battle about to run. A matched game links to the battle
/// server that g_gameMatchedPacket names, one NetPacket a datagram with a length prefix (a varint,
/// as WriteDelimitedTo writes it); a game started here (map, tutorial, replay) brings its own
/// GameInitPacket and needs no link. What arrives is handed to the frame loop.
/// </summary>
public class UDPManager
{
    public static readonly UDPManager Instance = new UDPManager();

    /// <summary>Sent once the battle link is open.</summary>
    public const string UDP_INITED = "UDP_INITED";

    /// <summary>Sent when the battle server lets the player in (with the game's GameInitPacket).</summary>
    public const string UDP_ENTER_GAME = "UDP_ENTER_GAME";

    /// <summary>The last match the lobby found: the battle server and the game.</summary>
    public static GameMatchedPacket g_gameMatchedPacket;

    volatile UdpClient m_udp;

    /// <summary>The local player in the battle; 0 when only watching.</summary>
    public int PlayerId { get; private set; }

    /// <summary>What the battle starts from; from the battle server for a matched game.</summary>
    public GameInitPacket gameInitPacket { get; private set; }

    /// <summary>The battle's map; an empty one (MapId 0) for a matched game.</summary>
    public MapInfo MapInfo { get; private set; }

    /// <summary>How the battle ended, once the battle server (or a local battle) has said; null until then.</summary>
    public GameResultPacket GameResult { get; set; }

    /// <summary>True while the battle runs with a battle server.</summary>
    public bool Linked => m_udp != null;

    /// <summary>
    /// Sets up the next battle. Without an init packet it links to the matched game's battle
    /// server and sends UDP_INITED; the caller then sends GameEnter until UDP_ENTER_GAME.
    /// </summary>
    public void Init(int playerId, GameInitPacket initPacket, MapInfo mapInfo = null)
    {
        CloseUdpConnection();
        PlayerId = playerId;
        MapInfo = mapInfo ?? new MapInfo();
        GameResult = null;
        SetGame(initPacket);
        if (initPacket != null)
        {
            return;
        }

        try
        {
            var udp = new UdpClient();
            udp.Connect(g_gameMatchedPacket.Ip, g_gameMatchedPacket.Port);
            m_udp = udp;
            var thread = new Thread(() => Receive(udp)) { IsBackground = true, Name = "UDPManager" };
            thread.Start();
            Loom.QueueOnMainThread(() =>
            {
                if (m_udp == udp) Facade.Instance.SendNotification(UDP_INITED);
            });
        }
        catch (Exception e)
        {
            UnityTools.LogError("UDPManager: " + e.Message);
            Loom.QueueOnMainThread(NetErrorViewRequest.Show);
        }
    }

    /// <summary>Takes the game to run; one that already holds its results is a recording.</summary>
    void SetGame(GameInitPacket initPacket)
    {
        gameInitPacket = initPacket;
        if (initPacket != null)
        {
            GameData.g_GameType = initPacket.GameType;
            GameData.g_bReplayMode = initPacket.GameResult.Count > 0;
        }
        else
        {
            GameData.g_bReplayMode = false;
        }
    }

    void Receive(UdpClient udp)
    {
        while (m_udp == udp)
        {
            byte[] datagram;
            try
            {
                System.Net.IPEndPoint from = null;
                datagram = udp.Receive(ref from);
            }
            catch (SocketException e)
            {
                if (m_udp != udp) return;
                // The battle server is not there (for now); the link stays open.
                UnityTools.LogError("UDPManager: " + e.Message);
                Loom.QueueOnMainThread(() =>
                {
                    if (m_udp == udp) NetErrorViewRequest.Show();
                });
                continue;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (m_udp != udp)
            {
                return;
            }

            NetPacket packet;
            try
            {
                packet = NetPacket.Parser.ParseDelimitedFrom(new MemoryStream(datagram));
            }
            catch (InvalidProtocolBufferException e)
            {
                UnityTools.LogError("UDPManager: " + e.Message);
                continue;
            }
            Loom.QueueOnMainThread(() =>
            {
                if (m_udp == udp) Handle(packet);
            });
        }
    }

    void Handle(NetPacket packet)
    {
        if (NetErrorViewRequest.bIsOn)
        {
            NetErrorViewRequest.Close();
        }
        switch (packet.OpCode)
        {
            case OpCode.GameEnter:
                if (packet.OpData.Length > 0)
                {
                    SetGame(GameInitPacket.Parser.ParseFrom(packet.OpData));
                }
                Facade.Instance.SendNotification(UDP_ENTER_GAME);
                break;
            case OpCode.GameResult:
                GameResult = GameResultPacket.Parser.ParseFrom(packet.OpData);
                break;
        }
    }

    /// <summary>Sends one message to the battle server; without a link it is dropped.</summary>
    public void SendData(IMessage message, OpCode opCode)
    {
        UdpClient udp = m_udp;
        if (udp == null)
        {
            UnityTools.LogError("UDPManager: " + opCode + " dropped, no battle link");
            return;
        }
        var netPacket = new NetPacket();
        netPacket.OpCode = opCode;
        netPacket.OpData = message.ToByteString();
        var ms = new MemoryStream();
        netPacket.WriteDelimitedTo(ms);
        try
        {
            udp.Send(ms.GetBuffer(), (int)ms.Length);
        }
        catch (SocketException e)
        {
            UnityTools.LogError("UDPManager: " + e.Message);
        }
    }

    /// <summary>The player's score in the battle's result, or null.</summary>
    public GameResultPacket.Types.PlayerScorePacket GetPlayerScore(int playerId)
    {
        if (GameResult == null)
        {
            return null;
        }
        for (int i = 0; i < GameResult.Scores.Count; i++)
        {
            if (GameResult.Scores[i].PlayerId == playerId)
            {
                return GameResult.Scores[i];
            }
        }
        return null;
    }

    /// <summary>Closes the battle link; nothing more is handed on from it.</summary>
    public void CloseUdpConnection()
    {
        UdpClient udp = m_udp;
        m_udp = null;
        if (udp != null)
        {
            udp.Close();
        }
        NetErrorViewRequest.Close();
    }
}

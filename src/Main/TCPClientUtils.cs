using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Packet;

/// <summary>
/// The lobby (TCP) client: one connection to the lobby at the setting "lobby_address"
/// ("host:port"). NetPackets go each way with a length prefix (a varint, as WriteDelimitedTo
/// writes it). The connect result and each packet received are handed to the frame loop.
/// </summary>
public class TCPClientUtils
{
    /// <summary>The last link error of any lobby connection; empty once one connects.</summary>
    public static string ErrorMessage = "";

    TcpClient m_client;
    NetworkStream m_stream;
    Action<bool> m_onInited;
    Action<Stream> m_onReceive;
    volatile bool m_bQuit;
    readonly object m_sendLock = new object();

    /// <summary>True while the connection is being made.</summary>
    public bool Connecting { get; private set; }

    /// <summary>
    /// Connects in the background. onInited gets whether it connected; onReceiveData gets one
    /// stream a packet, holding that NetPacket's bytes.
    /// </summary>
    public void InitSocket(Action<bool> onInited, Action<Stream> onReceiveData)
    {
        m_onInited = onInited;
        m_onReceive = onReceiveData;
        m_bQuit = false;
        Connecting = true;
        var thread = new Thread(Run) { IsBackground = true, Name = "TCPClientUtils" };
        thread.Start();
    }

    void Run()
    {
        bool connected = false;
        NetworkStream stream = null;
        try
        {
            string address = Settings.Get("lobby_address", "127.0.0.1:8101");
            int colon = address.LastIndexOf(':');
            var client = new TcpClient();
            client.NoDelay = true;
            m_client = client;
            client.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            if (m_bQuit)
            {
                // Quit while connecting: the connection is not kept.
                Connecting = false;
                client.Close();
                return;
            }
            stream = client.GetStream();
            m_stream = stream;
            connected = true;
            ErrorMessage = "";
        }
        catch (Exception e)
        {
            if (!m_bQuit)
            {
                ErrorMessage = e.Message;
                UnityTools.LogError("TCPClientUtils: " + e.Message);
            }
        }
        Connecting = false;
        bool ok = connected;
        Loom.QueueOnMainThread(() =>
        {
            if (!m_bQuit && m_onInited != null) m_onInited(ok);
        });
        if (!connected) return;

        try
        {
            while (!m_bQuit)
            {
                byte[] data = ReadFrame(stream);
                if (data == null) break;
                Loom.QueueOnMainThread(() =>
                {
                    if (!m_bQuit && m_onReceive != null) m_onReceive(new MemoryStream(data, 0, data.Length));
                });
            }
            if (!m_bQuit) ErrorMessage = "The lobby closed the connection.";
        }
        catch (Exception e)
        {
            if (!m_bQuit)
            {
                ErrorMessage = e.Message;
                UnityTools.LogError("TCPClientUtils: " + e.Message);
            }
        }
    }

    /// <summary>One frame's bytes, or null at the end of the stream.</summary>
    static byte[] ReadFrame(Stream stream)
    {
        int length = 0;
        for (int shift = 0; ; shift += 7)
        {
            int b = stream.ReadByte();
            if (b < 0) return null;
            if (shift > 28) throw new InvalidDataException("Frame length too long.");
            length |= (b & 0x7f) << shift;
            if ((b & 0x80) == 0) break;
        }
        byte[] data = new byte[length];
        int read = 0;
        while (read < length)
        {
            int n = stream.Read(data, read, length - read);
            if (n <= 0) throw new EndOfStreamException("The lobby closed the connection in a frame.");
            read += n;
        }
        return data;
    }

    /// <summary>Sends one packet; without a connection it is dropped and the error kept.</summary>
    public void SocketSend(NetPacket packet)
    {
        if (m_stream == null || m_bQuit)
        {
            ErrorMessage = "Not connected to the lobby.";
            UnityTools.LogError("TCPClientUtils: packet dropped, not connected");
            return;
        }
        try
        {
            lock (m_sendLock)
            {
                packet.WriteDelimitedTo(m_stream);
                m_stream.Flush();
            }
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            UnityTools.LogError("TCPClientUtils: " + e.Message);
        }
    }

    /// <summary>Closes the connection; nothing more is handed on from it.</summary>
    public void SocketQuit()
    {
        m_bQuit = true;
        try
        {
            if (m_client != null) m_client.Close();
        }
        catch (Exception)
        {
        }
        m_stream = null;
        m_client = null;
    }
}

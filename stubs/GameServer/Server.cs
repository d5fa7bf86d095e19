// Stand-in of the game's servers, all on 127.0.0.1. The remoting service takes each request as
// JSON ({"target": "<location>.<module>.<action>", "data": [{...}]}) and answers the command
// (the target's last two parts, such as "account.login") with the file answers/<command>.json:
// the whole answer, {"error": {"code": 0, "msg": ""}, "retval": ...}. A command with no file
// gets error code 1. The lobby (TCP, Lobby.cs) and the battle endpoint (UDP, Battle.cs) are the
// other parts of this class.
using System.Net;
using Google.Protobuf;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<JObject> requests = new List<JObject>();

        public Server(int port, string answers, int lobbyPort)
        {
            Port = port;
            Answers = answers;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            _ = Serve();
            StartLobby(lobbyPort);
            StartBattle();
        }

        public int Port { get; }

        /// <summary>The folder of answer files; a run may point it elsewhere.</summary>
        public string Answers { get; set; }

        /// <summary>Called with each command and its request, as it comes in.</summary>
        public Action<string, JObject> OnRequest = (command, request) => { };

        /// <summary>The requests taken so far, each {"command", "target", "data"}.</summary>
        public List<JObject> Requests
        {
            get
            {
                lock (requests) return requests.ToList();
            }
        }

        /// <summary>A free port on 127.0.0.1.</summary>
        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            string answer;
            try
            {
                var request = JObject.Parse(body);
                var parts = (request.Value<string>("target") ?? "").Split('.');
                var command = parts.Length >= 2 ? parts[^2] + "." + parts[^1] : "";
                request["command"] = command;
                lock (requests) requests.Add(request);
                OnRequest(command, request);
                var file = Path.Combine(Answers, command + ".json");
                answer = File.Exists(file)
                    ? File.ReadAllText(file)
                    : new JObject { ["error"] = new JObject { ["code"] = 1, ["msg"] = "no answer for " + command }, ["retval"] = null }.ToString();
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                context.Response.StatusCode = 400;
                answer = e.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        public void Dispose()
        {
            lobby.Stop();
            battle.Close();
            listener.Stop();
            listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>Arguments: the answers folder (default: answers beside the program), the port (default 8100) and the lobby's port (default 8101; the battle endpoint takes the same number on UDP).</summary>
        public static void Main(string[] args)
        {
            var answers = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "answers");
            var port = args.Length > 1 ? int.Parse(args[1]) : 8100;
            var lobbyPort = args.Length > 2 ? int.Parse(args[2]) : 8101;
            using var server = new Server(port, answers, lobbyPort);
            server.OnRequest = (command, request) => Console.WriteLine(command + " " + request["data"]?.ToString(Newtonsoft.Json.Formatting.None));
            Console.WriteLine("game server on 127.0.0.1:" + port + ", lobby on 127.0.0.1:" + lobbyPort + ", battle on udp 127.0.0.1:" + server.BattlePort + ", answers from " + answers);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

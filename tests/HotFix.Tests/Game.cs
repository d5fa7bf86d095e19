using PureMVC.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HotFix.Tests
{
    /// <summary>
    /// One run of the game on the engine stand-in, in a data folder of its own: booted from the
    /// launcher as the host does, played through the host's commands.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "hotfix-test-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Log = new List<string>();

        /// <summary>The game server stand-in, when the run has one: on a free port, answering from a folder of this run.</summary>
        public GameServer.Server Server;

        public Game(bool boot = true, bool server = true)
        {
            Directory.CreateDirectory(DataFolder);
            if (server)
            {
                var answers = Path.Combine(DataFolder, "answers");
                Directory.CreateDirectory(answers);
                foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "answers"))) File.Copy(file, Path.Combine(answers, Path.GetFileName(file)));
                Server = new GameServer.Server(GameServer.Server.FreePort(), answers, 0);
                Environment.SetEnvironmentVariable("GAME_LOGIN_URL", "http://127.0.0.1:" + Server.Port + "/");
                Environment.SetEnvironmentVariable("GAME_LOBBY_ADDRESS", "127.0.0.1:" + Server.LobbyPort);
                // The realm the login answer names is this server.
                Answer("account.login", Read("account.login").Replace("127.0.0.1:8100", "127.0.0.1:" + Server.Port));
                Answer("account.loginToRealm", Read("account.loginToRealm").Replace("127.0.0.1:8100", "127.0.0.1:" + Server.Port));
            }
            // What a new run starts without (the item table, rewards queued for the popup, a
            // battle left running, the server clock's offset) and with (the locale tables its
            // saved locale names); the game itself clears the item table on logging out.
            HotFix_Common.ItemManager.Instance.Clear();
            HotFix_Common.GetItemManager.Instance.Showlist = null;
            HotFix_Common.GameData.g_bBattleEnd = true;
            HotFix_Common.GameData.g_bPause = false;
            UDPManager.Instance.CloseUdpConnection();
            HotFix_Common.RemoteClient.Instance.bLocalOk = false;
            HotFix_Common.RemoteClient.Instance.LinkError = false;
            ConfigDataUtils.Instance().setData(new AMF.AMFObject { ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            Engine.DataFolder = DataFolder;
            Engine.Reset();
            LocaleManager.InitLocalJson();
            Registry.Clear();
            Debug.Sink = message => Log.Add(message);
            if (boot) Player.Boot();
        }

        public string Show() => Player.Show();

        public string Read(string command) => File.ReadAllText(Path.Combine(Server.Answers, command + ".json"));

        /// <summary>Sets the whole answer the server gives a command.</summary>
        public void Answer(string command, string json) => File.WriteAllText(Path.Combine(Server.Answers, command + ".json"), json);

        /// <summary>The data of each request the server took for the command, once those the game has sent are in.</summary>
        public List<Newtonsoft.Json.Linq.JObject> Sent(string command)
        {
            SpinWait.SpinUntil(() => Ucss.UCSS.InFlight == 0, 2000);
            return Server.Requests.Where(r => r.Value<string>("command") == command).Select(r => (Newtonsoft.Json.Linq.JObject)r["data"][0]).ToList();
        }

        /// <summary>Boots and waits for the login form.</summary>
        public void ToLogin()
        {
            Assert.True(RunUntil(() => Show().Contains("LoginScene/Canvas/frmLogin/loginBtn")), Show());
        }

        public void Type(string path, string text) => Player.Type(path + " " + text);

        /// <summary>Clicks the object at the path once it is active, as a player clicks what a screen has filled from an answer.</summary>
        public void Click(string path)
        {
            if (Player.Find(path) == null) RunUntil(() => Player.Find(path) != null);
            Player.Click(path);
        }

        /// <summary>Logs in from the form with the answers as they stand, to the realm screen.</summary>
        public void LogIn()
        {
            ToLogin();
            Type("LoginScene/Canvas/frmLogin/UserName", "alice");
            Type("LoginScene/Canvas/frmLogin/Password", "secret");
            Click("LoginScene/Canvas/frmLogin/loginBtn");
            Assert.True(RunUntil(() => Loaded("RealmScene")), Show());
        }

        /// <summary>Logs in and starts, to the main screen with its loading screen gone.</summary>
        public void ToMain()
        {
            LogIn();
            Click("RealmScene/Canvas/btnGo");
            Assert.True(RunUntil(() => Loaded("mainScene") && !Loaded("LoadingGame1Scene"), 20), Show());
        }

        public bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        public bool RunUntil(Func<bool> done, float seconds = 10) => Engine.RunUntil(done, seconds);

        public void Dispose()
        {
            Server?.Dispose();
            Engine.Reset();
            Registry.Clear();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

using PureMVC.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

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

        public Game(bool boot = true)
        {
            Directory.CreateDirectory(DataFolder);
            Engine.DataFolder = DataFolder;
            Engine.Reset();
            Registry.Clear();
            Debug.Sink = message => Log.Add(message);
            if (boot) Player.Boot();
        }

        public string Show() => Player.Show();

        public bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        public bool RunUntil(Func<bool> done, float seconds = 10) => Engine.RunUntil(done, seconds);

        public void Dispose()
        {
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

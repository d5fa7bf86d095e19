// Stand-in for UnityEngine.SceneManagement. Scenes are not written: a loaded scene holds one root
// object, "Canvas" (the card info scene also its preview battlefield, "Map"; the multiplayer
// scene its troop picker's races, the toggles SelectTroop/group/Toggle1 to Toggle3 in their
// group). Loads finish on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public partial class Scene
    {
        /// <summary>
        /// Scene is a class in this stub, so scenes compare by reference, unlike Unity, where Scene
        /// is a struct.
        /// </summary>
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool isLoaded { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.objects.Where(o => !o.destroyed && o.transform.parent == null && o.sceneOf == this).ToArray();
        }
    }

    public static partial class SceneManager
    {
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad") { isLoaded = true };
        static readonly Scene boot = new Scene("Boot") { isLoaded = true };
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(Scene scene, LoadSceneMode mode, AsyncOperation op, int frame)> pending = new List<(Scene, LoadSceneMode, AsyncOperation, int)>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static Scene ActiveForNewObjects => active ?? boot;

        public static int sceneCount => loaded.Count;

        /// <summary>The scenes loaded now, the newest last.</summary>
        public static IReadOnlyList<Scene> Loaded => loaded;

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            active = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        /// <summary>
        /// This always makes the scene active and returns true, even for a scene that is not
        /// loaded; Unity returns false for a scene that is not loaded yet.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            active = scene;
            return true;
        }

        public static Scene GetSceneAt(int index) => loaded[index];

        /// <summary>The loaded scene of that name; else an invalid scene without a name, as in the engine.</summary>
        public static Scene GetSceneByName(string name)
        {
            return loaded.LastOrDefault(s => s.name == name) ?? new Scene(null);
        }

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(name, mode);
        }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Progress reads 0.9 from the start, whereas in Unity it climbs from 0 as the scene
            // loads.
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((new Scene(name), mode, op, Time.frameCount));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            return UnloadSceneAsync(loaded.LastOrDefault(s => s.name == name));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene == null || !loaded.Contains(scene)) return null;
            Unload(scene);
            op.Finish();
            return op;
        }

        static void Unload(Scene scene)
        {
            loaded.Remove(scene);
            foreach (var go in scene.GetRootGameObjects()) go.DestroyTree();
            scene.isLoaded = false;
            if (active == scene) active = loaded.LastOrDefault();
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Finishes the loads asked for on an earlier frame.</summary>
        internal static void Tick()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount || !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                if (p.mode == LoadSceneMode.Single)
                {
                    foreach (var s in loaded.ToArray()) Unload(s);
                    foreach (var go in boot.GetRootGameObjects()) go.DestroyTree();
                }
                loaded.Add(p.scene);
                p.scene.isLoaded = true;
                if (p.mode == LoadSceneMode.Single || active == null) active = p.scene;
                var keep = active;
                active = p.scene;
                var canvas = GameObject.FromScene("Canvas", null);
                if (p.scene.name == "CardInfoScene") GameObject.FromScene("Map", null);
                if (p.scene.name == "MultiplayerScene")
                {
                    var group = canvas.transform.Find("SelectTroop/group").GetComponent<UI.ToggleGroup>();
                    for (int i = 1; i <= 3; i++) group.transform.Find("Toggle" + i).GetComponent<UI.Toggle>().group = group;
                }
                active = keep;
                p.op.Finish();
                sceneLoaded?.Invoke(p.scene, p.mode);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The boot: the behaviour the boot scene holds. It loads "StartAppScene" first (the setting
/// start_scene can name another, such as the debug launcher's "DebugScene"); when a scene
/// loads it creates that scene's facade with the scene's canvas ("XScene" → HotFix_View.XFacade),
/// calls the facade's OnUpdate each frame where it has one, and its OnRemove when the scene
/// unloads. The facades that live for the whole run are created at the start.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    /// <summary>Scenes whose facade is not named after them.</summary>
    static readonly Dictionary<string, string> FacadeOfScene = new Dictionary<string, string>
    {
        { "mainScene", "MainFacade" },
        { "registerGameScene", "RegisterGameFacade" },
        { "LoadingGame1Scene", "LoadingGameFacade" },
        { "AdventureScene", "AdventureMapFacade" },
        { "BattleScene", "BattleSceneStandIn" },
    };

    /// <summary>Prefab views whose facade is not named after them.</summary>
    static readonly Dictionary<string, string> FacadeOfView = new Dictionary<string, string>
    {
        { "LootRewardView", "InnFacade" },
        { "rankingPnl", "RankingFacade" },
    };

    /// <summary>The facades that live for the whole run: heartbeat, server link, SDK, purchases.</summary>
    static readonly string[] PersistentFacades = { "HeartBeatFacade", "ServerLinkFacade", "SDKManagerFacade", "InAppPurchasingManagerFacade" };

    /// <summary>A facade with its OnUpdate and OnRemove, where it has them, found once when it is made.</summary>
    class Hooks
    {
        public Action OnUpdate;
        public Action OnRemove;
    }

    readonly Dictionary<Scene, Hooks> sceneFacades = new Dictionary<Scene, Hooks>();
    readonly List<Hooks> persistentFacades = new List<Hooks>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Loom.Initialize();
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
        foreach (string name in PersistentFacades)
        {
            GameObject canvas = new GameObject(name.Replace("Facade", "Canvas"));
            DontDestroyOnLoad(canvas);
            Hooks facade = CreateFacade(name, canvas);
            if (facade != null)
            {
                persistentFacades.Add(facade);
            }
        }
    }

    void Start()
    {
        SimpleLoader.LoadScene(Settings.Get("start_scene", "StartAppScene"));
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GameObject canvas = Array.Find(scene.GetRootGameObjects(), go => go.name == "Canvas");
        string name;
        if (!FacadeOfScene.TryGetValue(scene.name, out name))
        {
            name = scene.name.EndsWith("Scene") ? scene.name.Substring(0, scene.name.Length - "Scene".Length) + "Facade" : scene.name + "Facade";
        }
        Hooks facade = CreateFacade(name, canvas);
        if (facade != null)
        {
            sceneFacades[scene] = facade;
        }
    }

    void OnSceneUnloaded(Scene scene)
    {
        if (sceneFacades.TryGetValue(scene, out Hooks facade))
        {
            sceneFacades.Remove(scene);
            Call(facade.OnRemove);
        }
    }

    void Update()
    {
        foreach (Hooks facade in persistentFacades)
        {
            Call(facade.OnUpdate);
        }
        foreach (Scene scene in new List<Scene>(sceneFacades.Keys))
        {
            // A facade whose scene was unloaded earlier in this pass is not called.
            if (sceneFacades.TryGetValue(scene, out Hooks facade))
            {
                Call(facade.OnUpdate);
            }
        }
    }

    /// <summary>
    /// A prefab or scene object "XView" with a facade HotFix_View.XFacade (the main screen's tabs)
    /// gets the behaviour its prefab carries: the facade is made with the object as its root when
    /// the object first runs, updated each frame, and removed when the object is destroyed. A copy
    /// of a prefab ("XView(Clone)") gets its prefab's.
    /// </summary>
    public static void JoinView(GameObject view)
    {
        string name = view.name.EndsWith("(Clone)") ? view.name.Substring(0, view.name.Length - "(Clone)".Length) : view.name;
        if (!FacadeOfView.TryGetValue(name, out string facadeName))
        {
            facadeName = name.EndsWith("View") ? name.Substring(0, name.Length - "View".Length) + "Facade" : null;
        }
        if (facadeName != null && typeof(GameLauncher).Assembly.GetType("HotFix_View." + facadeName) != null)
        {
            view.AddComponent<ViewFacade>().facadeName = facadeName;
        }
    }

    class ViewFacade : MonoBehaviour
    {
        public string facadeName;
        Hooks facade;

        void Start()
        {
            facade = CreateFacade(facadeName, gameObject);
        }

        void Update()
        {
            Call(facade?.OnUpdate);
        }

        void OnDestroy()
        {
            Call(facade?.OnRemove);
        }
    }

    /// <summary>The facade named (in HotFix_View, or a stand-in outside it), made with the canvas where its constructor takes one; null when there is no such facade.</summary>
    static Hooks CreateFacade(string name, GameObject canvas)
    {
        Type type = typeof(GameLauncher).Assembly.GetType("HotFix_View." + name) ?? typeof(GameLauncher).Assembly.GetType(name);
        if (type == null)
        {
            return null;
        }
        ConstructorInfo withCanvas = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(GameObject) }, null);
        object facade;
        try
        {
            facade = withCanvas != null ? withCanvas.Invoke(new object[] { canvas }) : Activator.CreateInstance(type, true);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
            return null;
        }
        return new Hooks { OnUpdate = Bind(facade, "OnUpdate"), OnRemove = Bind(facade, "OnRemove") };
    }

    static Action Bind(object facade, string method)
    {
        MethodInfo m = facade.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
        return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), facade, m);
    }

    /// <summary>One facade's failure is logged and the others still run.</summary>
    static void Call(Action hook)
    {
        try
        {
            hook?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}

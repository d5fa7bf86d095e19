using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles: their names, the preload of the start-up bundles, and the sprites and
/// prefabs loaded from them. No bundles are built here, so each asset is a blank one named as
/// asked.
/// </summary>
public class ABManager : SingletonAutoMono<ABManager>
{
    public const string ImagesCard = "images_card";
    public const string ImagesHead = "images_head";
    public const string ImagesItems = "images_items";
    public const string ImagesUi = "images_ui";
    public const string LocaleImages = "locale_images";
    public const string PrefabBattle = "prefab_battle";
    public const string PrefabCommon = "prefab_common";
    public const string UiFirst = "ui_first";
    public const string UiMainScenes = "ui_main_scenes";

    /// <summary>Bundles the start screen needs, in load order.</summary>
    public static readonly string[] StartAppBundles = { UiFirst, ImagesUi, LocaleImages, PrefabCommon, UiMainScenes };

    /// <summary>Bundles the battle needs.</summary>
    public static readonly string[] BattleBundles = { PrefabBattle, ImagesCard, ImagesHead, ImagesItems };

    readonly HashSet<string> loaded = new HashSet<string>();
    readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    string preloadName;
    float preloadProgress;

    void Awake()
    {
        StartCoroutine(Preload(StartAppBundles));
    }

    IEnumerator Preload(string[] bundles)
    {
        for (int i = 0; i < bundles.Length; i++)
        {
            preloadName = bundles[i];
            yield return new WaitForSeconds(0.1f);
            loaded.Add(bundles[i]);
            preloadProgress = (i + 1) / (float)bundles.Length;
        }
    }

    public string getPreloadABName()
    {
        return preloadName;
    }

    public float getPreloadProgress()
    {
        return preloadProgress;
    }

    public bool IsStartAppInited()
    {
        return Array.TrueForAll(StartAppBundles, loaded.Contains);
    }

    public bool isMainInitSuccessed()
    {
        return IsStartAppInited();
    }

    /// <summary>Runs callback once the battle bundles are in, loading them first when they are not.</summary>
    public void checkPreloadBattleSuccessed(Action callback)
    {
        StartCoroutine(PreloadThen(BattleBundles, callback));
    }

    IEnumerator PreloadThen(string[] bundles, Action callback)
    {
        if (!Array.TrueForAll(bundles, loaded.Contains))
        {
            yield return Preload(bundles);
        }
        callback();
    }

    public Sprite LoadSprite(string abName, string assetName)
    {
        return new Sprite { name = assetName };
    }

    public void LoadPrefabAsync(string abName, string prefabName, Action<GameObject> callback)
    {
        StartCoroutine(LoadPrefab(abName, prefabName, callback));
    }

    IEnumerator LoadPrefab(string abName, string prefabName, Action<GameObject> callback)
    {
        yield return null;
        string key = abName + "/" + prefabName;
        if (!prefabs.TryGetValue(key, out GameObject prefab) || prefab == null)
        {
            prefab = PrefabPlaceholder(prefabName);
            DontDestroyOnLoad(prefab);
            prefabs[key] = prefab;
        }
        callback(prefab);
    }

    /// <summary>Children a screen counts instead of looking them up (the inn's reward slots), made in the placeholder.</summary>
    static readonly Dictionary<string, string[]> CountedChildren = new Dictionary<string, string[]>
    {
        { "LootRewardView", new[] { "itemListPnl/item1", "itemListPnl/item2", "itemListPnl/item3", "itemListPnl/item4", "itemListPnl/item5", "itemListPnl/item6" } },
    };

    /// <summary>A blank prefab: an object whose children and components appear as they are looked up; the battle's chest carries its behaviour.</summary>
    static GameObject PrefabPlaceholder(string name)
    {
        GameObject source = new GameObject(name);
        GameObject go = Instantiate(source);
        Destroy(source);
        go.name = name;
        if (name == "ChestDropAndOpen")
        {
            go.AddComponent<CardJumpOut>();
        }
        if (CountedChildren.TryGetValue(name, out string[] children))
        {
            foreach (string child in children)
            {
                go.transform.Find(child);
            }
        }
        return go;
    }

    /// <summary>The bundle of sound clips.</summary>
    public const string Sounds = "sounds";

    public AudioClip LoadAudioClip(string abName, string assetName)
    {
        return new AudioClip { name = assetName };
    }
}

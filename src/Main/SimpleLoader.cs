using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes, text assets (from the Assets folder), sprites and prefabs (from the bundles named
/// in ABManager); the async loads answer on a later frame.
/// </summary>
public static class SimpleLoader
{
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        SceneManager.LoadScene(sceneName, mode);
    }

    /// <summary>
    /// Starts loading a scene; onLoaded gets true once it is in. showLoading is false where the
    /// caller keeps its own screen up meanwhile.
    /// </summary>
    public static void LoadSceneAsync(string sceneName, Action<bool> onLoaded = null, LoadSceneMode mode = LoadSceneMode.Additive, bool showLoading = true)
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(sceneName, mode);
        if (onLoaded != null)
        {
            op.completed += _ => onLoaded(true);
        }
    }

    /// <summary>The text of Assets/path, or null with an error logged when there is none.</summary>
    public static string LoadText(string path)
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Assets", path);
        if (!File.Exists(file))
        {
            Debug.LogError("SimpleLoader: no text asset " + path);
            return null;
        }
        return File.ReadAllText(file);
    }

    public static void LoadTextAsync(string path, Action<string> callback)
    {
        CoroutineManager.DoCoroutine(Later(() =>
        {
            string text = LoadText(path);
            if (text != null)
            {
                callback(text);
            }
        }));
    }

    /// <summary>Loads a sprite from a bundle for the owner; it is dropped when the owner is gone.</summary>
    public static void LoadSpriteAsync(string abName, string spriteName, object owner, Action<Sprite> callback, string ext = ".png")
    {
        CoroutineManager.DoCoroutine(Later(() =>
        {
            if (owner is UnityEngine.Object o && o == null)
            {
                return;
            }
            callback(SingletonAutoMono<ABManager>.getInstance().LoadSprite(abName, spriteName + ext));
        }));
    }

    public static void InstantiateGameObjectAsync(string abName, string prefabName, Action<GameObject> callback)
    {
        SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(abName, prefabName, prefab =>
        {
            callback(UnityEngine.Object.Instantiate(prefab));
        });
    }

    static IEnumerator Later(Action action)
    {
        yield return null;
        action();
    }

    /// <summary>
    /// Loads a sprite from a bundle as a sprite with the given border (a nine-sliced frame), for
    /// the owner; it is dropped when the owner is gone.
    /// </summary>
    public static void LoadSpriteAsync(string abName, string spriteName, object owner, Action<Sprite> callback, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, string ext = ".png")
    {
        CoroutineManager.DoCoroutine(Later(() =>
        {
            if (owner is UnityEngine.Object o && o == null)
            {
                return;
            }
            Sprite source = SingletonAutoMono<ABManager>.getInstance().LoadSprite(abName, spriteName + ext);
            Sprite sprite = Sprite.Create(source.texture, source.rect, new Vector2(0.5f, 0.5f), pixelsPerUnit, extrude, meshType, border);
            sprite.name = source.name;
            callback(sprite);
        }));
    }
}

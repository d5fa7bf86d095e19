/*
 * Extension helpers find a child by a slash-separated path under a GameObject or Transform,
 * optionally taking a component from it, and others start asynchronous scene unloads. GetChild
 * returns null when the path matches nothing, while GetChildComponent then throws, as it calls
 * GetComponent on that null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Child lookups by path under a view root, and scene unloading.</summary>
public static class GameUtility
{
    public static Transform GetChild(this GameObject root, string path)
    {
        return root.transform.Find(path);
    }

    public static Transform GetChild(this Transform root, string path)
    {
        return root.Find(path);
    }

    public static T GetChildComponent<T>(this GameObject root, string path) where T : Component
    {
        return root.transform.Find(path).GetComponent<T>();
    }

    public static T GetChildComponent<T>(this Transform root, string path) where T : Component
    {
        return root.Find(path).GetComponent<T>();
    }

    public static void UnloadScene(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }

    /// <summary>Unloads the scene only when it is loaded.</summary>
    public static void UnloadSceneByExist(string sceneName)
    {
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }

    /// <summary>Unloads every loaded scene but the named one.</summary>
    public static void UnloadOthersScene(string sceneName)
    {
        // Walks from the highest index down so that, should an unload drop a scene from the list,
        // the indices still to visit stay unchanged.
        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name != sceneName)
            {
                SceneManager.UnloadSceneAsync(scene);
            }
        }
    }
}

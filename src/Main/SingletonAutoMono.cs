using UnityEngine;

/// <summary>
/// A behaviour that exists once: made on first use on its own object, kept across scene loads.
/// </summary>
public class SingletonAutoMono<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T getInstance()
    {
        if (instance == null)
        {
            var go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);
            instance = go.AddComponent<T>();
        }
        return instance;
    }
}

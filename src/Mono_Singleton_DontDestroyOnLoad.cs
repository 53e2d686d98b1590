using UnityEngine;

/// <summary>
/// A behaviour made on first use on its own object, named after the type and kept across scenes.
/// </summary>
public class Mono_Singleton_DontDestroyOnLoad<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                instance = go.AddComponent<T>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }
}

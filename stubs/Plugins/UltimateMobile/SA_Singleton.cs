// Stand-in for the mobile plug-in's (Stan's Assets) SA_Singleton: a component made on first use on its own object
// kept across loads, and made again if it was destroyed.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (!_instance)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

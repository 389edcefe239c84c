using UnityEngine;

/// <summary>
/// The first instance found in the scene is the one everybody talks to; it is looked up again
/// after a scene load has destroyed it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}

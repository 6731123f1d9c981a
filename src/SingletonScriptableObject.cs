/*
 * Caches the first loaded T found by Resources.FindObjectsOfTypeAll; a null or destroyed cache
 * triggers a new search.
 */
using System.Linq;
using UnityEngine;

public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (!_instance || _instance == null)
                _instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
            return _instance;
        }
    }
}

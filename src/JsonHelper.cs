using UnityEngine;

/// <summary>
/// JsonUtility reads only objects, so a top-level JSON array is wrapped in one first.
/// </summary>
public static class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}");
        return wrapper.array;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}

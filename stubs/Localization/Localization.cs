// Stand-in for the localization plug-in: MonoSingleton, LocalizationService and UILocalization.
// A language's texts are Resources/Localization/<name>, one "key=text" a line.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// The live T, else a new GameObject with T, kept across scenes.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (!instance)
                instance = FindObjectOfType<T>();
            if (!instance)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}

public class LocalizationService : MonoSingleton<LocalizationService>
{
    private string localization;
    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>
    /// "English" or "Russian": setting it loads that language and refreshes every UILocalization.
    /// </summary>
    public string Localization
    {
        get { return localization; }
        set
        {
            localization = value;
            texts.Clear();
            foreach (string line in Resources.Load<TextAsset>("Localization/" + value).text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
            }
            foreach (SunCubeStudio.Localization.UILocalization ui in Resources.FindObjectsOfTypeAll<SunCubeStudio.Localization.UILocalization>())
                ui.Refresh();
        }
    }

    public string GetText(string key)
    {
        return texts.TryGetValue(key, out string text) ? text : key;
    }
}

namespace SunCubeStudio.Localization
{
    /// <summary>
    /// Shows its key's text in the Text on its GameObject, again on each language change.
    /// </summary>
    public class UILocalization : MonoBehaviour
    {
        [SerializeField] private string key;

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                Refresh();
            }
        }

        private void Start()
        {
            Refresh();
        }

        internal void Refresh()
        {
            GetComponent<Text>().text = MonoSingleton<LocalizationService>.Instance.GetText(key);
        }
    }
}

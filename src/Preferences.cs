/*
 * Holds the app settings as a singleton asset and persists language, sound and noAds in
 * PlayerPrefs. OnEnable restores them in three steps: a first-run default from the system
 * language, then values written by Save, then a version check that may delete the saved WaifuData
 * and HusbandoData files or reapply the system language.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Preferences")]
public class Preferences : SingletonScriptableObject<Preferences>
{
    public bool SOUND = true;
    public Language LANG;
    public Color colorTheme = new Color(0.38039f, 0.415686f, 0.713725f, 1f);
    public bool isWaifu = true;
    public bool isResetActivated = false;
    public int backToMenu = 0;

    bool noAds = false;
    public bool NO_ADS
    {
        get
        {
            return noAds;
        }
        set
        {
            noAds = value;
        }
    }

    public void Save()
    {
        // Language is stored as 1 for ru and 2 otherwise; OnEnable reads any value other than 1 as
        // en.
        PlayerPrefs.SetInt("LANG", LANG == Language.ru ? 1 : 2);
        PlayerPrefs.SetInt("SOUND", SOUND ? 1 : 0);
        PlayerPrefs.SetInt("noAds", noAds ? 1 : 0);
        PlayerPrefs.Save();
    }

    void OnEnable()
    {
        if (!PlayerPrefs.HasKey("veyFirstStart"))
        {
            // Russian, Ukrainian and Belarusian systems start in Russian; every other system
            // language starts in English.
            if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian)
            {
                LANG = Language.ru;
            }
            else
            {
                LANG = Language.en;
            }
            PlayerPrefs.SetInt("veyFirstStart", 1);
            PlayerPrefs.Save();
        }

        // The SOUND key is written by Save, so once it exists the stored values override the
        // first-run default.
        if (PlayerPrefs.HasKey("SOUND"))
        {
            LANG = PlayerPrefs.GetInt("LANG") ==  1 ?  Language.ru : Language.en;
            SOUND = PlayerPrefs.GetInt("SOUND") == 1;
            noAds = PlayerPrefs.GetInt("noAds") == 1;
        }

        if (PlayerPrefs.HasKey("CurrentVersion"))
        {
            if (PlayerPrefs.GetString("CurrentVersion") != Application.version)
            {
                // A stored version outside the listed ones loses its saved answers. A listed
                // version keeps them but has its language reset from the system language, which
                // stays in memory only until Save runs.
                if (PlayerPrefs.GetString("CurrentVersion") != "1.3" && PlayerPrefs.GetString("CurrentVersion") != "1.3a" && PlayerPrefs.GetString("CurrentVersion") != "1.3b" && PlayerPrefs.GetString("CurrentVersion") != "1.3c")
                {
                    /* Delete old saved data */
                    ResetSavedData("WaifuData");
                    ResetSavedData("HusbandoData");
                }
                else
                {
                    if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian)
                    {
                        LANG = Language.ru;
                    }
                    else
                    {
                        LANG = Language.en;
                    }
                }

                PlayerPrefs.SetString("CurrentVersion", Application.version);
                PlayerPrefs.Save();
            }
        }
        else
        {
            // When no version is recorded, both save files are deleted and the current version is
            // stored, so the next launch takes the branch above.
            ResetSavedData("WaifuData");
            ResetSavedData("HusbandoData");
            PlayerPrefs.SetString("CurrentVersion", Application.version);
            PlayerPrefs.Save();
        }
    }

    private void ResetSavedData(string dataName)
    {
        // Builds the same persistentDataPath/name.json path that SavedData writes; a missing file
        // is simply skipped.
        string saveFile = Application.persistentDataPath + "/" + dataName + ".json";
        if (System.IO.File.Exists(saveFile))
        {
            System.IO.File.Delete(saveFile);
        }
    }
}

/*
 * On Start, applies the stored preferences to the running services: it picks the localization and
 * sets SoundManager volumes from the serialized preferences reference.
 */
using UnityEngine; 

public class NecessaryShitLoader : MonoBehaviour
{
    public Preferences preferences;
    public LocalizationService localizationService;

    private void Start()
    {
        /* Set Localization */
        localizationService = MonoSingleton<LocalizationService>.Instance;
        // Only en selects English; any other language value falls back to Russian.
        if (preferences.LANG == Language.en)
        {
            localizationService.Localization = "English";
        }
        else 
        {
            localizationService.Localization = "Russian";
        }

        /* Set Sound */
        if (preferences.SOUND)
        {
            // With sound on, effects play at full volume and music at 0.7; with sound off, both
            // are muted.
            SoundManager.instance.efxSource.volume = 1;
            SoundManager.instance.musicSource.volume = 0.7f;
        }
        else 
        {
            SoundManager.instance.efxSource.volume = 0;
            SoundManager.instance.musicSource.volume = 0;
        }
    }
}

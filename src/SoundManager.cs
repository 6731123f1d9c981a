using UnityEngine;

/// <summary>
/// Plays the sound effects and the music. One instance lives across scenes; a scene's copy removes
/// itself.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource efxSource;
    public AudioSource musicSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Plays one of the clips, picked at random, on the effects source.
    /// </summary>
    public void RandomizeSfx(params AudioClip[] clips)
    {
        efxSource.clip = clips[Random.Range(0, clips.Length)];
        efxSource.Play();
    }
}

/*
 * Keeps one music player alive across scene loads and lets callers switch, pause and resume its
 * clip through the static Instance.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
    // Singleton pattern implementation
    private static MusicManager instance;
    public static MusicManager Instance { get { return instance; } }


    public AudioClip MenuMusic, GameMusic;

    public AudioSource audioSource;


    void Awake()
    {
        // The first instance to wake becomes the shared one, and any later copy destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // Clears the static reference once the kept player is gone; a duplicate leaves it alone.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Stopping first makes the new clip start from its beginning, even when it is the clip already
    /// playing.
    /// </summary>
    public void UpdateMusic(AudioClip music) {
        audioSource.Stop();
        audioSource.clip = music;
        audioSource.Play();
    }

    public void ContinueMusic()
    {
        audioSource.UnPause();
    }

    public void StopMusic() {
        // Pauses rather than stops, so ContinueMusic resumes from the same position.
        audioSource.Pause();
    }
}

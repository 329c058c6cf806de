/*
 * Starts the music once and keeps a single player across scene loads; any later copy destroys
 * itself instead of restarting the track.
 */
using UnityEngine;

// The music player, kept across scenes like SoundController.
public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        GetComponent<AudioSource>().Play();
    }
}

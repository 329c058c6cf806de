/*
 * Keeps one SoundController alive across scene loads and plays its assigned clips as one-shot
 * sounds through the AudioSource on the same GameObject, which each method looks up with
 * GetComponent.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{

    public static SoundController instance;
   public List<AudioClip> clicks;
    public AudioClip win;
    public AudioClip lost;
    public List<AudioClip> jokers;
    public AudioClip dontgiveup;
    public AudioClip clock_fast;
    void Awake()
    {

        // A second copy brought in by a later scene destroys its own GameObject, so the first
        // instance and its clips stay in use.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;

            DontDestroyOnLoad(this.gameObject);
        }
    }

    public void click_sound()
    {
     // Integer Random.Range excludes the upper bound and returns 0 to 3, so clicks needs at least
     // four clips.
     int t= Random.Range(0, 4);
     
        GetComponent<AudioSource>().PlayOneShot(clicks[t]);
    }

    public void win_sound()
    {
        GetComponent<AudioSource>().PlayOneShot(win);
    }

    public void lost_sound()
    {
        GetComponent<AudioSource>().PlayOneShot(lost);
    }


    /// <summary>
    /// The index i is used directly on jokers and must be within its count.
    /// </summary>
    public void joker_sound(int i)
    {
        GetComponent<AudioSource>().PlayOneShot(jokers[i]);
    }

    public void dont_give_up_sound()
    {
        GetComponent<AudioSource>().PlayOneShot(dontgiveup);
    }

    public void clock_sound()
    {
        GetComponent<AudioSource>().PlayOneShot(clock_fast);
    }
}

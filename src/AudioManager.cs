/*
 * Keeps one sound player alive across scene loads and plays the button-click and coin clips
 * through its AudioSource as one-shots.
 */
using UnityEngine;



public class AudioManager : MonoBehaviour
{

    public static AudioManager Instance;

    [HideInInspector]public AudioSource _audio;
    public AudioClip buttonClick, coinCollect;

    private void Awake()
    {
        MakeSingleton();
        _audio = GetComponent<AudioSource>();

    }

    private void MakeSingleton()
    {
        // A copy arriving with a newly loaded scene destroys itself, so the first instance stays.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void PlayButtonClickSound()
    {
        _audio.PlayOneShot(buttonClick);
    }

    public void PlayCoinCollectSound()
    {
        _audio.PlayOneShot(coinCollect);
    }
}

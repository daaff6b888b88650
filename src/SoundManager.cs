/*
 * Keeps one sound manager across scene loads: the first instance becomes Instance and persists,
 * and later copies destroy themselves. It loops the background source once gameplay starts and
 * layers button and shot clips on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour {

    public AudioSource _sound;
    public AudioClip buttonClick;
    public bool playSound = true;
    public AudioClip FireShot;
    public static SoundManager Instance = null;

    // Use this for initialization
    void Awake()
    {
        MakeSingleton();
    }

    void Start () {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (SceneManager.GetActiveScene().name == "GamePlay")
        {
            if(playSound)
            {
                // Cleared before Play so the music starts once rather than restarting every frame;
                // nothing in this class sets it back to true.
                playSound = false;
                _sound.Play();
                _sound.loop = true;

            }
        }
    }

    void MakeSingleton()
    {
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

    public void PlayButtonSound()
    {
        _sound.PlayOneShot(buttonClick);
    }

    public void PlayFireSound()
    {
        _sound.PlayOneShot(FireShot);
    }

    IEnumerator SoundDelay()
    {
        _sound.Play();
        yield return new WaitForSeconds(10);
    }
}

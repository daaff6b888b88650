/*
 * Waits a fixed 3 seconds after Awake, then starts loading the MainMenu scene asynchronously
 * without waiting on the returned operation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Preloader : MonoBehaviour {
    
    public Slider loadingSlider;

    // Use this for initialization
    void Awake()
    {
        StartCoroutine(LoadAsynchronously());
    }

    IEnumerator LoadAsynchronously()
    {
        yield return new WaitForSeconds(3);

        SceneManager.LoadSceneAsync("MainMenu");
    }

   
}

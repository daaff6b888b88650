/*
 * Runs the main menu. It switches panels, applies the saved music, sound and quality settings,
 * writes each settings change back through SaveManager, and opens the store and share links.
 * Starting play hides the preview model, requests interstitials, and loads the gameplay scene
 * asynchronously with a progress bar and the Android activity indicator; the gameplay manager
 * stops that indicator. The share/rate/more drawer slides in and out through an Animator bool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;


public class MainMenuManager : MonoBehaviour
{
    AudioSource _audio;

    Animator anim;

    bool isEnabled;
    /// <summary>
    /// Assigned without a duplicate check, so the menu manager that awoke last wins; LevelManager's
    /// back button calls through it.
    /// </summary>
    public static MainMenuManager Instance;

    
    public Slider qualitySlider, soundSlider, musicSlider, loadingSlider;
    public GameObject mainMenuPanel;
    public GameObject weaponSelectionPanel;
    public GameObject mapSelectionPanel;
    public GameObject exitPanel;
    public GameObject creditsPanel;
    public GameObject optionPanel;
    public GameObject shareRateMorePanel;
    public GameObject loadingPanel;
    public GameObject openShareRateMoreButtonObject;
    public GameObject playerModel;

    private void Awake()
    {
        Instance = this;
        EnablePanel(mainMenuPanel);
        _audio = GetComponent<AudioSource>();
        // The drawer's Animator is taken from shareRateMorePanel, which must carry one.
        anim = shareRateMorePanel.GetComponent<Animator>();
        anim.StopPlayback();

    }
    private void Start()
    {
        playerModel.SetActive(true);
        _audio.volume = SaveManager.Instance.state.musicLevel;
        SoundManager.Instance._sound.volume = SaveManager.Instance.state.soundLevel;
        //for initiliazing Graphics to low
        if(SaveManager.Instance.state.oneTime)
        {
           // On the first run quality drops to level 0. oneTime is cleared in memory only and is
           // stored by the next Save call.
           QualitySettings.SetQualityLevel(0);

            SaveManager.Instance.state.oneTime = false;
        }

    }

    private void Update()
    {
        
        

    }
    /// <summary>
    /// Hides only the main, exit and option panels, so others, such as credits, stay visible until
    /// hidden elsewhere.
    /// </summary>
    public void EnablePanel(GameObject activeMenu)
    {
        mainMenuPanel.SetActive(false);
        exitPanel.SetActive(false);
       optionPanel.SetActive(false);
        activeMenu.SetActive(true);
    }

    void SetSliderValues()
    {
        // Syncs the option sliders to the saved values before the panel shows; values that already
        // match are left alone.
        if (qualitySlider.value != SaveManager.Instance.state.quality)
        {
            qualitySlider.value = SaveManager.Instance.state.quality;

        }
        if (musicSlider.value != SaveManager.Instance.state.musicLevel)
        {
            musicSlider.value = SaveManager.Instance.state.musicLevel;

        }
        if (soundSlider.value != SaveManager.Instance.state.soundLevel)
        {
            soundSlider.value = SaveManager.Instance.state.soundLevel;

        }
    }



    public void ShowReadyAd()
    {
        if (GoogleMobileAdsManager.Instance.interstitial.IsLoaded())
            GoogleMobileAdsManager.Instance.ShowInterstitial();
        else
        {
            HeyzapAdsManager.Instance.ShowInterstitial();
        }
    }

    public void OnSetQuality(float qualityIndex)
    {
        SaveManager.Instance.state.quality = qualityIndex;
        SaveManager.Instance.Save();

        QualitySettings.SetQualityLevel((int)qualityIndex);
    }

    /// <summary>
    /// Flips the given object's active state.
    /// </summary>
    public void ToggleButton(GameObject musicOffButton)
    {
        if (!musicOffButton.activeSelf)
        {
            musicOffButton.SetActive(true);

        }
        else
        {
            musicOffButton.SetActive(false);

        }
    }

    public void OnMusicButton(float volume)
    {
        SaveManager.Instance.state.musicLevel = volume;
        SaveManager.Instance.Save();

        _audio.volume = volume;

    }
    public void OnSoundButton(float volume)
    {
        SaveManager.Instance.state.soundLevel = volume;
        SaveManager.Instance.Save();

        SoundManager.Instance._sound.volume = volume;
    }

    public void OnMouseSensitivitySlider(float val)
    {
        SaveManager.Instance.state.mouseSensitivity = val;
        SaveManager.Instance.Save();
    }

    public void OnPlayButton()
    {
        playerModel.SetActive(false);
        SoundManager.Instance.PlayFireSound();
        GoogleMobileAdsManager.Instance.ShowInterstitial();
        // The banner is hidden before loading. ShowReadyAd runs 0.3 s later and falls back to the
        // second ad manager when no Google interstitial is loaded.
        if (GoogleMobileAdsManager.Instance.isBannerShown)
        {
            GoogleMobileAdsManager.Instance.HideBanner();

        }
        Invoke("ShowReadyAd", 0.3f);

        StartCoroutine(LoadAsynchronously("GamePlay"));
    }


    public void OnRateButton()
    {
        // The store page address is built from the running app's identifier.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);


    }

    public void OnShareButton()
    {
        SocialNetworks.ShareURL(" Death Battle Of Ragnarok: Arena Fight ", "https://play.google.com/store/apps/details?id=" + Application.identifier);
     
    }

    public void OnMoreButton()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Pelnorix+Arts");
        
    }
    /// <summary>
    /// An active musicOffButton marks music as muted. The click sound plays only when unmuting,
    /// through the separate SoundManager source.
    /// </summary>
    public void OnMusicButton(GameObject musicOffButton)
    {

 
        if (!musicOffButton.activeSelf)
        {
            _audio.mute = true;
            musicOffButton.SetActive(true);
        }
        else
        {
     
            _audio.mute = false;
            musicOffButton.SetActive(false);
            SoundManager.Instance.PlayButtonSound();
        }
    }
    public void OnExitButton()
    {
        SoundManager.Instance.PlayButtonSound();
        Application.Quit();
    }


    public void OnCreditsButton()
    {
        EnablePanel(creditsPanel);
        SoundManager.Instance.PlayButtonSound();
    }


    public void unlockmission()
    {
        // Sets level bits 0 to 15 through SaveManager.
        SaveManager.Instance.UnlockAllLevels();
    }

    public void OnNoButton()
    {
        EnablePanel(mainMenuPanel);
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnYesButton()
    {
        Application.Quit();
    }

    public void OnOptionButton()
    {

        EnablePanel(optionPanel);
        SetSliderValues();


    }

  

    public void OnOpenShareRateMore()
    {
        // SlideTheMenu must exist as a bool parameter on the drawer's Animator; the open button is
        // hidden while the drawer is out.
        anim.SetBool("SlideTheMenu", true);
        openShareRateMoreButtonObject.SetActive(false);

    }
    public void OnCloseShareRateMore()
    {
        anim.SetBool("SlideTheMenu", false);
        openShareRateMoreButtonObject.SetActive(true);


    }

    IEnumerator LoadAsynchronously(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // Shows the Android spinner during the load; the gameplay scene's manager stops it in
        // Start.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.InversedLarge);
        Handheld.StartActivityIndicator();
        loadingPanel.SetActive(true);

        while (!operation.isDone)
        {
            //Output the current progress
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            loadingSlider.value = progress;
            yield return null;
        }
    }
}

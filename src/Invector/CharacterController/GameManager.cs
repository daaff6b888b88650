/*
 * Runs one gameplay match. Each frame, Update checks for defeat (health below 1), refreshes the
 * health bar, may offer a refill video, checks for victory (no object tagged Enemy is left), and
 * consumes reward-video results that the Google ads manager reports. Outcome checks latch on
 * private flags so each fires once; they then queue a panel, an interstitial and sometimes a
 * freeze through Invoke calls by method name. Progress and settings are read from and written to
 * SaveManager.Instance.state. EnablePanel switches the overlay panels, Time.timeScale is set to 0
 * for dialogs, and the buttons that leave them set it back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

namespace Invector.CharacterController
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Scene-local singleton that is not kept across loads. Unity's overloaded == treats a
        /// destroyed previous instance as null, so the manager of a reloaded scene takes over.
        /// </summary>
        public static GameManager Instance;

        [Header("Audio")]
        [Space(5)]
        public AudioSource _audio;

        [Header("Sliders")]
        [Space(5)]
        public Slider healthSlider;
        public Slider loadingSlider;

        [Header("Texts")]
        [Space(5)]
        public Text totalRewardText;
        public Text multipliedRewardText;

        [Header("Buttons")]
        [Space(5)]
        public Button multiplyRewardButton;

        [Header("GameObj & ScriptObj")]
        [Space(5)]
        public GameObject gamePlayPanel;
        public GameObject pausePanel;
        public GameObject gameOverPanel;
        public GameObject gameWinPanel;
        public GameObject loadingPanel;
        public GameObject tutorialPanel;
        public GameObject adDialogBox;
        public GameObject[] tutorialImages;
        public GameObject[] missions;

        [Header("Player")]
        [Space(5)]
        public vThirdPersonController player;

        [Header("Integers")]
        [Space(5)]

        public int currentReward;
        public int multipliedReward;

        [Header("Booleans")]
        
        [Space(5)]
        public bool isRefillVideo;
        public bool isMulitplyReward;
        public bool isGameEnded;
        public bool isGameFail;
        public bool isSuicided;
        /// <summary>
        /// Set when the player closes the refill dialog, which stops further refill offers in this
        /// match.
        /// </summary>
        public bool isVideoCancel;
        public bool isResumed;
        private bool isGameWin;
        private bool isRunOneTime = true;
        private bool isGameOver;
        public bool isHintButtonPressed = true;
        /// <summary>
        /// Counts NextTutorial calls and starts at 0 on each scene load.
        /// </summary>
        private int tutorialIndex;

        private void Awake()
        {

            MakeSingleton();
            // EnablePanel does not hide gamePlayPanel, so passing it closes all six overlay
            // panels.
            EnablePanel(gamePlayPanel);
            _audio = GetComponent<AudioSource>();
        }

        private void Start()
        {
            // Stops the loading spinner that the main menu starts before it loads this scene.
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
            Handheld.StopActivityIndicator();
            // Only the mission at the saved currentLevel stays active, so currentLevel must be a
            // valid index into missions.
            foreach(GameObject g in missions)
            {
                g.SetActive(false);
            }
            missions[SaveManager.Instance.state.currentLevel].SetActive(true);

            if (!SaveManager.Instance.state.isTutorialWatched)
            {
                EnablePanel(tutorialPanel);
            }
            if (SaveManager.Instance.state.isHealthPurchased)
            {
                player.maxHealth = SaveManager.Instance.state.addHealth;

            }
            if (SaveManager.Instance.state.isStaminaPurchased)
            {
                player.maxHealth = SaveManager.Instance.state.addStamina;
            }
            // The player starts at full health, after any purchased bonus has replaced maxHealth.
            player.currentHealth = player.maxHealth;
        }

        private void Update()
        {
            CheckGameOver();
            UpdatePlayerHealth();
            CheckGameWin();


            // isVideoWatched is cleared before acting, so one watched video grants one reward. The
            // refill branch runs first; when both flags are set, the multiply branch waits for
            // another watched video.
            if (GoogleMobileAdsManager.Instance.isVideoWatched && isRefillVideo)
            {
                GoogleMobileAdsManager.Instance.isVideoWatched = false;
                isRefillVideo = false;
                RefillHealth();
                Time.timeScale = 1;
            }

            if (GoogleMobileAdsManager.Instance.isVideoWatched && isMulitplyReward)
            {
                GoogleMobileAdsManager.Instance.isVideoWatched = false;
                isMulitplyReward = false;
                // Paid once: the button goes, so the doubled reward can't be banked again.
                multiplyRewardButton.gameObject.SetActive(false);
                MultiplyReward();
                Time.timeScale = 1;
            }

            // The multiply button can be clicked only while a rewarded video is loaded, and this
            // is checked again every frame.
            if (GoogleMobileAdsManager.Instance.isVideoReady)
            {
                multiplyRewardButton.interactable = true;
            }
            else
            {
                multiplyRewardButton.interactable = false;
            }
        }

        private void MakeSingleton()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }
        }

        private void ShowGoogleAd()
        {
            GoogleMobileAdsManager.Instance.ShowInterstitial();
        }

        private void ShowHeyZapAd()
        {
            HeyzapAdsManager.Instance.ShowInterstitial();

        }

        /// <summary>
        /// Shows a loaded Google interstitial, or otherwise asks the second ad manager to show one.
        /// It is reached only through Invoke by name, so renaming it breaks those calls.
        /// </summary>
        private void ShowReadyAd()
        {
            if (GoogleMobileAdsManager.Instance.interstitial.IsLoaded())
                GoogleMobileAdsManager.Instance.ShowInterstitial();
            else
            {
                HeyzapAdsManager.Instance.ShowInterstitial();
            }
        }
    

        /// <summary>
        /// Freezes the game. Invoke delays count in scaled time, so callers queue this last:
        /// anything still pending while the scale is 0 will not fire.
        /// </summary>
        private void TimeScale()
        {
            Time.timeScale = 0;
        }
        private void GameOver()
        {
            EnablePanel(gameOverPanel);
        }

        private void GameWin()
        {
            EnablePanel(gameWinPanel);
        }

        private void CheckGameOver()
        {
            // isGameOver latches, so the panel and the ad are queued once: the panel after 0.5 s
            // and the ad after 0.8 s of game time.
            if(player.currentHealth<1 && !isGameOver)
            {
                isGameOver = true;
                Invoke("GameOver", 0.5f);
                Invoke("ShowReadyAd", 0.8f);

            }
        }

        private void CheckGameWin()
        {
            // The tag search runs every frame until isGameWin latches.
            if (GameObject.FindGameObjectWithTag("Enemy") == null && !isGameWin)
            {
                isGameWin = true;
                // Finishing the first level grants weapon 0 and 50 extra health; the +50 is stored
                // by the Save call further down.
                if (SaveManager.Instance.state.currentLevel == 0)
                {
                    SaveManager.Instance.UnlockWeapon(0);
                    SaveManager.Instance.Save();
                    SaveManager.Instance.state.addHealth += 50;
                }
                // Unlocks the next level's bit; UnlockLevel saves on its own.
                int nextLevel = SaveManager.Instance.state.currentLevel + 1;
                if (!SaveManager.Instance.isLevelUnlocked(nextLevel))
                {
                    SaveManager.Instance.UnlockLevel(nextLevel);
                }

                // The base reward is banked at once, and the video offer can add it a second time
                // later.
                SaveManager.Instance.state.gold += currentReward;
                SaveManager.Instance.Save();
                CalculateReward();
                ShowMultiplyReward();
                // Queue order is win panel at 0.5 s, ad at 0.8 s, freeze at 1.0 s, so the freeze
                // comes last and cannot stall the others.
                Invoke("GameWin", 0.5f);
                Invoke("ShowReadyAd", 0.8f);
                Invoke("TimeScale", 1.0f);

            }
        }
  

        public void CalculateReward()
        {
            totalRewardText.text =" "+ currentReward.ToString();
        }

        private void UpdatePlayerHealth()
        {       

            // Offer a refill video when health is in 2..30 and a video is ready; once the player
            // cancels, isVideoCancel stops the offer for the rest of the match. It never covers the
            // win or pause panel.
            if (GoogleMobileAdsManager.Instance.isVideoReady && player.currentHealth <= 30 && player.currentHealth>1 && !isVideoCancel && !isGameWin && !pausePanel.activeSelf)
            {
                EnablePanel(adDialogBox);
                Time.timeScale = 0;
            }

            // Unity clamps Slider.value to the slider's range, so the range must cover maxHealth
            // for the bar to track health.
            healthSlider.value = player.currentHealth;

        }
        public void OnCloseButton()
        {
            Time.timeScale = 1;// controls Time
            // Nothing in this class clears this flag again.
            isVideoCancel = true;
            EnablePanel(gamePlayPanel);
            
        }
        public void RefillHealth()
        {
            // Called from Update once a refill video has been watched; it restores full health and
            // leaves the dialog.
            player.currentHealth = player.maxHealth;
            Time.timeScale = 1;// controls Time
            EnablePanel(gamePlayPanel);
        }

        public void MultiplyReward()
        {
            // The win has already banked currentReward, so gold gains it twice. With a reward of
            // 100, gold rises by 200 in total and currentReward becomes 200.
            SaveManager.Instance.state.gold += currentReward;
            SaveManager.Instance.Save();
            currentReward = currentReward * 2;

        }

        public void ShowMultiplyReward()
        {
            // Previews the doubled amount before the video is watched; for example, 100 shows as
            // 200.
            multipliedRewardText.text =" "+  (currentReward*2).ToString();


        }

        /// <summary>
        /// tutorialIndex counts shown images; once it equals the image count the tutorial closes and
        /// play resumes.
        /// </summary>
        public void NextTutorial()
        {
            // Example with 3 images: the first three calls show images 0, 1 and 2, and the fourth
            // call closes the tutorial and saves isTutorialWatched.
            if (tutorialIndex == tutorialImages.Length)
            {
                Time.timeScale = 1;
                EnablePanel(gamePlayPanel);
                SaveManager.Instance.state.isTutorialWatched = true;
                SaveManager.Instance.Save();
            }
            else
            {
                for (int i = 0; i < tutorialImages.Length; i++)
                {
                    tutorialImages[i].SetActive(false);
                    tutorialImages[tutorialIndex].SetActive(true);
                }
            }
            tutorialIndex++;
        }

        public void EnablePanel(GameObject activeMenu)
        {

            // Hides the six overlay panels before showing the requested one, so only one overlay
            // is visible unless other code enables one directly, as the loading coroutines do.
            pausePanel.SetActive(false);
            adDialogBox.SetActive(false);
            gameOverPanel.SetActive(false);
            gameWinPanel.SetActive(false);
            loadingPanel.SetActive(false);
            tutorialPanel.SetActive(false);
            activeMenu.SetActive(true);

        }

        public IEnumerator StartWaitTime(float time)
        {
            yield return new WaitForSeconds(time);
        }

        private IEnumerator LoadAsynchronously(string sceneName)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);

            loadingPanel.SetActive(true);
            while (!operation.isDone)
            {
                //Output the current progress
                float progress = Mathf.Clamp01(operation.progress / 0.9f);
                loadingSlider.value = progress;
                yield return null;
            }
        }

        private IEnumerator LoadAsynchronously()
        {
            // Reloads the active scene for a restart, with the same progress mapping.
            AsyncOperation operation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);

            loadingPanel.SetActive(true);
            while (!operation.isDone)
            {
                //Output the current progress
                float progress = Mathf.Clamp01(operation.progress / 0.9f);
                loadingSlider.value = progress;
                yield return null;
            }
        }

        public void OnPauseButton()
        {
            // The ad comes after 0.3 s and the freeze after 0.5 s, both in game time, so the ad
            // request is made before time stops.
            Invoke("ShowReadyAd", 0.3f);

            SoundManager.Instance.PlayButtonSound();
            isResumed = false;
            EnablePanel(pausePanel);
            Invoke("TimeScale", 0.5f);

        }

        public void OnPausePanel()
        {
            SoundManager.Instance.PlayButtonSound();
            EnablePanel(pausePanel);
        }

        public void OnSettingsPanel()
        {
            SoundManager.Instance.PlayButtonSound();

        }

        public void WatchHealthVideo()
        {
            // Time runs again while the video plays; the refill itself waits until Update sees
            // isVideoWatched with isRefillVideo set.
            Time.timeScale = 1;
            SoundManager.Instance.PlayButtonSound();
            GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
            isRefillVideo = true;
            EnablePanel(gamePlayPanel);
        }

        public void WatchGrenadeVideo()
        {
            Time.timeScale = 1;
            SoundManager.Instance.PlayButtonSound();
            GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
            // Clearing isRefillVideo keeps this video from being counted as a health refill.
            isRefillVideo = false;
            EnablePanel(gamePlayPanel);
        }

        public void OnResumeButton()
        {
            Time.timeScale = 1;
            // A resume before the pause's delayed freeze cancels it.
            CancelInvoke("TimeScale");
            isResumed = true;
            SoundManager.Instance.PlayButtonSound();

            // Hides only the pause panel. gamePlayPanel needs no change, since EnablePanel never
            // hid it.
            pausePanel.SetActive(false);


        }
        public void OnRestartButton()
        {
            Invoke("ShowReadyAd", 0f);

          

            SoundManager.Instance.PlayButtonSound();
            StartCoroutine(LoadAsynchronously());
  
            // Time.timeScale is global and survives scene loads, so it is reset here or the
            // reloaded match would start frozen.
            Time.timeScale = 1;


        }
        public void OnHomeButton()
        {
            Time.timeScale = 1;
            SoundManager.Instance.PlayButtonSound();
            StartCoroutine(LoadAsynchronously("MainMenu"));
        }


        public void OnRefillHealthButton()
        {
            SoundManager.Instance.PlayButtonSound();
            GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
            isRefillVideo = true;
            // Unlike WatchHealthVideo, this keeps the game frozen until Update grants the refill
            // and sets time back to 1.
            Time.timeScale = 0;
        }

        public void OnMultiplayRewardButton()
        {
            SoundManager.Instance.PlayButtonSound();
            GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
            isMulitplyReward = true;
            // The game stays frozen until Update sees the watched video, doubles the reward and
            // restores time.
            Time.timeScale = 0;
        }

        public void OnSetQuality(float qualityIndex)
        {
            SaveManager.Instance.state.quality = qualityIndex;
            SaveManager.Instance.Save();
            // The slider value is truncated to a quality index; for example, 2.7 becomes level 2.
            QualitySettings.SetQualityLevel((int)qualityIndex);
        }

        /// <summary>
        /// Each settings callback saves at once, so every slider step writes PlayerPrefs.
        /// </summary>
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

        public void OnCancelGrenadeVideo()
        {
            SoundManager.Instance.PlayButtonSound();
            Time.timeScale = 1;
            EnablePanel(gamePlayPanel);
        }

        public void OnSkipButton()
        {
            Time.timeScale = 1;
            EnablePanel(gamePlayPanel);
            // Shows the banner only when the ads manager reports it is not already shown.
            if (!GoogleMobileAdsManager.Instance.isBannerShown)
            {
                GoogleMobileAdsManager.Instance.ShowBanner();
            }
        }


    }

}

/*
 * Drives the level-selection list. It wires each child button of levelSelectionPanel to its child
 * index, shows lock icons from SaveManager's level bits, and enables the select button only after
 * an unlocked level is picked. The chosen index is kept in
 * SaveManager.Instance.state.currentLevel, and the persistent SaveManager carries it into the
 * gameplay scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;


public class LevelManager : MonoBehaviour
{
    public GameObject loadingPanel;
    public WeaponManager weaponManager;
    public Transform levelSelectionPanel;
    public GameObject[] description;
    public GameObject[] selectedMissionImage;
    public Slider loadingSlider;
    public Button selectButton;

    private void Start()
    {
        InitLevelButton();
        selectButton.interactable = false;
    }


    private void InitLevelButton()
    {
        int currentIndex = 0;
        foreach (Transform t in levelSelectionPanel)
        {

            // currentIndex is shared by all iterations, so without this copy every listener would
            // see the final count.
            int copyIndex = currentIndex;
            Button button = t.GetComponent<Button>();
            button.onClick.AddListener(() => OnLevelSelect(copyIndex));
            // Level 0 is always unlocked, so a fresh save has at least one playable entry.
            if (currentIndex == 0)
            {
                SaveManager.Instance.UnlockLevel(currentIndex);
            }
            if (SaveManager.Instance.isLevelUnlocked(currentIndex))
            {
                // Child order equals level index, and each child needs a child named LockImage or
                // Find returns null.
                levelSelectionPanel.GetChild(currentIndex).Find("LockImage").gameObject.SetActive(false);
            }
            else
            {
                levelSelectionPanel.GetChild(currentIndex).Find("LockImage").gameObject.SetActive(true);
            }
            currentIndex++;
        }

    }
    private void DisableAllDescriptions()
    {
        foreach (GameObject d in description)
        {
            d.SetActive(false);
        }

    }
    IEnumerator LoadAsynchronously(string sceneName)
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

    private void ShowAd()
    {
        GoogleMobileAdsManager.Instance.ShowInterstitial();
    }


    private void OnLevelSelect(int currentIndex)
    {
        weaponManager.HidePowerUpDescription();
        weaponManager.HideAllDescriptionPanel();

        SoundManager.Instance.PlayButtonSound();
        // Picking a locked level disables selecting but leaves the previous description and
        // currentLevel as they were.
        if (!SaveManager.Instance.isLevelUnlocked(currentIndex))
        {
            selectButton.interactable = false;

        }
        else
        {

            // Set in memory only. description needs an entry for every level button.
            SaveManager.Instance.state.currentLevel = currentIndex;
            DisableAllDescriptions();
            description[currentIndex].SetActive(true);
            selectButton.interactable = true;

        }
    }

    public void OnStartButton()
    {
        SoundManager.Instance.PlayFireSound();
        // The ad request comes after 0.3 s, while the scene is already loading.
        Invoke("ShowReadyAd", 0.3f);
        StartCoroutine(LoadAsynchronously("GamePlay"));
    }




    public void ShowReadyAd()
    {
        if (GoogleMobileAdsManager.Instance.interstitial.IsLoaded())
        {
            GoogleMobileAdsManager.Instance.ShowInterstitial();
        }
        else
        {
            HeyzapAdsManager.Instance.ShowInterstitial();
        }
    }


    public void OnBackButton()
    {
        MainMenuManager.Instance.OnNoButton();
    }
}

/*
 * Runs the shop screen. Start binds each weapon and power-up button to a handler by child position
 * and shows lock icons from saved ownership; Update refreshes gold, pays rewards for finished
 * video ads and enables ad buttons only while a video is ready. Selecting a weapon stores its
 * index in the shared save state, which OnPurchaseButton then buys, and each buy attempt shows a
 * status message for 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponManager : MonoBehaviour
{
    /// <summary>
    /// Prices by position under weaponContentPanel, e.g. index 2 costs 1000; only indices 0 to 3
    /// have a price.
    /// </summary>
    private int[] weaponCost = { 100, 500, 1000, 1500 };

    private bool isWeaponUnlocked;
    /// <summary>
    /// These say which reward the next finished video pays; the OnWatchAd methods set one and clear
    /// the other before showing the ad.
    /// </summary>
    private bool isHealthAdWatched;
    private bool isStaminaAdWatched;

    public Transform weaponContentPanel;
    public Transform powerUpContentPanel;

    public Text goldText;
    public Text costText;
    public Text statusText;

    public Button backButton;
    public Button plusButton;
    public Button plusHealth;
    public Button plusStamina;

    public GameObject[] weaponDescriptionPanel;
    public GameObject[] weaponImagePanel;
    public GameObject[] powerUpDescription;
    public GameObject[] purchaseButton;
    public GameObject[] lockImage;

    public GameObject mapSelectionPanel;
    public GameObject equippedImage;

    // Use this for initialization
    void Start()
    {
        InitWeapon();
        InitPowerUp();
    }

    void Update()
    {
        goldText.text = string.Empty + SaveManager.Instance.state.gold;

        // Each branch clears isVideoWatched, so one video pays one reward. With neither flag set
        // it pays 500 gold; after OnWatchAdHealth only the second branch matches (+100 health),
        // after OnWatchAdStamina only the third (+50 stamina).
        if(GoogleMobileAdsManager.Instance.isVideoWatched == true && isHealthAdWatched == false && isStaminaAdWatched == false)
        {
            GoogleMobileAdsManager.Instance.isVideoWatched = false;
            SaveManager.Instance.state.gold = SaveManager.Instance.state.gold + 500;
        }

        if (GoogleMobileAdsManager.Instance.isVideoWatched == true && isStaminaAdWatched == false)
        {
            GoogleMobileAdsManager.Instance.isVideoWatched = false;
            SaveManager.Instance.state.isHealthPurchased = true;
            SaveManager.Instance.state.addHealth += 100;
        }

        if (GoogleMobileAdsManager.Instance.isVideoWatched == true && isHealthAdWatched == false)
        {
            GoogleMobileAdsManager.Instance.isVideoWatched = false;
            SaveManager.Instance.state.isStaminaPurchased = true;
            SaveManager.Instance.state.addStamina += 50;
        }

        // Both ad buttons are clickable only while the ad manager reports a video ready.
        if(GoogleMobileAdsManager.Instance.isVideoReady == true)
        {
            plusHealth.interactable = true;
        }
        else
        {
            plusHealth.interactable = false;
        }

        if (GoogleMobileAdsManager.Instance.isVideoReady == true)
        {
            plusStamina.interactable = true;
        }
        else
        {
            plusStamina.interactable = false;
        }
    }

    void InitWeapon()
    {
        int index = 0;

        foreach (Transform child in weaponContentPanel)
        {
            // Copied per iteration because the lambda captures the variable; capturing index
            // itself would make every button report the final child count.
            var currentIndex = index;

            Button childBtn = child.GetComponent<Button>();

            childBtn.onClick.AddListener(() => { this.OnWeaponSelect(currentIndex); });

            // Ownership is checked by child order, so the children must be ordered like weaponCost
            // and the save manager's weapon indices.
            if (SaveManager.Instance.isWeaponOwned(index))
            {
                weaponContentPanel.GetChild(index).Find("LockImage").gameObject.SetActive(false);
            }
            else
            {
                weaponContentPanel.GetChild(index).Find("LockImage").gameObject.SetActive(true);
            }

            index++;
        }
    }

    void InitPowerUp()
    {
        int index = 0;

        foreach (Transform child in powerUpContentPanel)
        {
            var currentIndex = index;
            Button childBtn = child.GetComponent<Button>();

            childBtn.onClick.AddListener(() => { this.OnSelectPowerUp(currentIndex); });

            index++;
        }
    }

    public void HideAllDescriptionPanel()
    {
        foreach(GameObject desc in weaponDescriptionPanel)
        {
            desc.SetActive(false);
        }
    }

    public void HideAllWeaponImagePanel()
    {
        foreach(GameObject weaponImage in weaponImagePanel)
        {
            weaponImage.SetActive(false);
        }
    }

    public void HidePowerUpDescription()
    {
        foreach(GameObject desc in powerUpDescription)
        {
            desc.SetActive(false);
        }
    }

    void OnWeaponSelect(int currentIndex)
    {
        SoundManager.Instance.PlayButtonSound();
        // Stored before the ownership check, so selecting a locked weapon makes it what
        // OnPurchaseButton buys.
        SaveManager.Instance.state.currentWeapon = currentIndex;
        HidePowerUpDescription();
        // Toggle: tapping the weapon whose panel is open closes all; tapping another closes the
        // rest and opens its own. Power-up panels close either way.
        if (weaponDescriptionPanel[currentIndex].activeSelf)
        {
            HideAllDescriptionPanel();
        }
        else
        {
            HideAllDescriptionPanel();
            weaponDescriptionPanel[currentIndex].SetActive(true);
        }

        // Unowned weapons show their price, e.g. 500 for index 1, with the buy button and lock.
        if (SaveManager.Instance.isWeaponOwned(currentIndex))
        {
            costText.text = string.Empty;
            purchaseButton[currentIndex].gameObject.SetActive(false);
            lockImage[currentIndex].SetActive(false);
            equippedImage.SetActive(true);
            isWeaponUnlocked = true;
        }
        else
        {
            isWeaponUnlocked = false;
            costText.text = weaponCost[currentIndex].ToString();
            purchaseButton[currentIndex].gameObject.SetActive(true);
            lockImage[currentIndex].SetActive(true);
            equippedImage.SetActive(false);
        }
    }

    public void OnPurchaseButton(int currentIndex)
    {
        SoundManager.Instance.PlayButtonSound();
        // Buys state.currentWeapon from the last OnWeaponSelect; currentIndex only picks which
        // purchase button to hide. If that weapon is already owned nothing happens, not even a
        // message.
        if (!SaveManager.Instance.isWeaponOwned(SaveManager.Instance.state.currentWeapon))
        {
            if (SaveManager.Instance.BuyWeapon(SaveManager.Instance.state.currentWeapon, weaponCost[SaveManager.Instance.state.currentWeapon]))
            {
                costText.text = string.Empty;
                purchaseButton[currentIndex].gameObject.SetActive(false);
                // Stops an earlier ShowStatusText so its pending clear cannot blank the new
                // message; no other coroutines are started in this class.
                StopAllCoroutines();
                StartCoroutine(ShowStatusText("Successfully Purchased!"));
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(ShowStatusText("Insufficient Cash!"));
            }
        }
    }

    public void OnSelectPowerUp(int currentIndex)
    {
        SoundManager.Instance.PlayButtonSound();
        HideAllDescriptionPanel();
        
        if (powerUpDescription[currentIndex].activeSelf)
        {
            HidePowerUpDescription();
        }
        else
        {
            HidePowerUpDescription();
            powerUpDescription[currentIndex].SetActive(true);
        }  
    }

    public void OnHealthBuy()
    {
        // SaveManager.BuyHealth decides on the 1000 price; each success adds another 100 health
        // bonus, so two buys give 200.
        if(SaveManager.Instance.BuyHealth(1000))
        {
            SaveManager.Instance.state.isHealthPurchased = true;
            SaveManager.Instance.state.addHealth += 100;
            StopAllCoroutines();
            StartCoroutine(ShowStatusText("Successfully Purchased!"));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(ShowStatusText("Insufficient Cash!"));
        }
     
    }

    public void OnStaminaBuy()
    {
        // Same flow with price 500 and 50 stamina per buy.
        if (SaveManager.Instance.BuyStamina(500))
        {
            SaveManager.Instance.state.isStaminaPurchased = true;
            SaveManager.Instance.state.addStamina += 50;
            StopAllCoroutines();
            StartCoroutine(ShowStatusText("Successfully Purchased!"));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(ShowStatusText("Insufficient Cash!"));
        }

    }

    public void OnBackButton()
    {
        MainMenuManager.Instance.OnNoButton();
    }

    public void OnPlusButton()
    {
        UnityAdsManager.Instance.ShowUnityRewardedVideoAd();
    }

    public void OnWatchAdHealth()
    {
        isHealthAdWatched = true;
        isStaminaAdWatched = false;
        GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
    }

    public void OnWatchAdStamina()
    {
        isStaminaAdWatched = true;
        isHealthAdWatched = false;
        GoogleMobileAdsManager.Instance.ShowRewardBasedVideo();
    }

    IEnumerator ShowStatusText(string text)
    {
        statusText.text = text;
        // WaitForSeconds runs on scaled time, so the message stays up while Time.timeScale is 0.
        yield return new WaitForSeconds(1.5f);
        statusText.text = string.Empty;
    }
}

/*
 * Switches the menu between the weapon and mission tabs, swapping each tab button's sprite between
 * its tapped and untapped look. The plus button opens a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionPanelManager : MonoBehaviour
{
    public GameObject weaponSelectionPanel;
    public GameObject mapSelectionPanel;
    public GameObject mainMenuPanel;

    public Image inventoryButtonImage;
    public Image missionButtonImage;

    public Sprite tappedInventoryImage;
    public Sprite tappedMissionImage;

    public Sprite unTappedMission;
    public Sprite unTappedInventory;

    SpriteRenderer sr;
    public Button plusButton;

    // Use this for initialization
    void Start()
    {
        // The inventory tab starts highlighted; the mission tab keeps the sprite set in the scene.
        inventoryButtonImage.sprite = tappedInventoryImage;
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void OnWeaponSelection()
    {
        EnablePanel(weaponSelectionPanel);
        inventoryButtonImage.sprite = tappedInventoryImage;
        missionButtonImage.sprite = unTappedMission;
    }

    public void OnMissionSelection()
    {
        EnablePanel(mapSelectionPanel);
        missionButtonImage.sprite = tappedMissionImage;
        inventoryButtonImage.sprite = unTappedInventory;
    }

    /// <summary>
    /// Hides the two tab panels and the main menu panel before showing the target.
    /// </summary>
    public void EnablePanel(GameObject ActiveMenu)
    {
        weaponSelectionPanel.SetActive(false);
        mapSelectionPanel.SetActive(false);
        mainMenuPanel.SetActive(false);

        ActiveMenu.SetActive(true);
    }

    public void OnPlusButton()
    {
        UnityAdsManager.Instance.ShowUnityRewardedVideoAd();
    }

    public void OnBackButton()
    {
        EnablePanel(mapSelectionPanel);
        // Shows the map panel, then deactivates the object that holds this component.
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Serializable container of player progress and settings; the initializers on the settings fields
/// are the values a newly constructed instance starts with, e.g. music and sound at level 1.
/// </summary>
[System.Serializable]
public class SaveState {

    //Game MainMenu
    public int gold;
    public int levelUnlocked; //0,1,2,3,4,5
    public int weaponOwned;
    public int powerOwned;
    public int currentWeapon; //only one number
    public int currentMap;/// only one number
    public int currentLevel; ///only one number
    public bool isTutorialWatched;
    public bool isHealthPurchased;
    public bool isStaminaPurchased;

    public float quality;
    
    public int addHealth;
    public int addStamina;

    //Settings
    public float mouseSensitivity = 2; 
    public bool oneTime = true;
    public float musicLevel = 1;
    public float soundLevel = 1;

}

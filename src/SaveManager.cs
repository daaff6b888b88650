using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public SaveState state;

    public static SaveManager Instance { get; set; }

    private void Awake()
    {

        // Survives scene loads; unlike the other singletons each new copy overwrites Instance
        // rather than destroying itself.
        DontDestroyOnLoad(gameObject);
        Instance = this;
        Load();

    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.U))
        {
            UnlockAllLevels();
        }
        // Reapplies the saved sound level every frame, so any volume set elsewhere without saving
        // is overwritten.
        SoundManager.Instance._sound.volume = Instance.state.soundLevel;
    }


    public void Save()
    {
        // The whole state is stored as one serialized string under the key "save".
        PlayerPrefs.SetString("save", Helper.Serialize<SaveState>(state));
    }

    public void Load()
    {
        // A first run creates a fresh state and saves it immediately so the key exists afterwards.
        if (PlayerPrefs.HasKey("save"))   // if there is no file , load states will equal new instance
        {
            state = Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save"));
        }

        else
        {
            state = new SaveState();
            Save();

        }

    }

    // For levels
    public bool isLevelUnlocked(int index)
    {
        // Each level is one bit, e.g. levelUnlocked 5 (binary 101) means levels 0 and 2.
        return (state.levelUnlocked & (1 << index)) != 0; // by default its zero | | (1<<index) is a bitwise operation
    } // this function will return true or false 

    public void UnlockLevel(int index)
    {
        state.levelUnlocked |= (1 << index);
        Save();
    }

    public void UnlockAllLevels()
    {
        // Sets bits 0 to 15, saving after each one.
        for (int i = 0; i <= 15; i++)
        {
            state.levelUnlocked |= (1 << i);
            Save();
        }
    }

    // For controlling access to weapons

    public bool isWeaponOwned(int index)
    {
        return (state.weaponOwned & (1 << index)) != 0; // by default its zero | | (1<<index) is a bitwise operation
    }// this function will return true or false 

    public bool BuyHealth(int cost)
    {
        // Purchases succeed only with enough gold, and nothing changes when they fail.
        if (state.gold >= cost)
        {
            state.gold -= cost;
            state.isHealthPurchased = true;
            Save();
            return true;
        }
        return false;
    }

    public bool BuyStamina(int cost)
    {
        if (state.gold >= cost)
        {
            state.gold -= cost;
            state.isStaminaPurchased = true;
            Save();
            return true;
        }
        return false;
    }
    public bool BuyPowerUp(int index, int cost)
    {
        if (state.gold >= cost)
        {
            state.gold -= cost;

            UnlockWeapon(index);
            Save();
            return true;
        }
        else
         return false;
    }
    public bool BuyWeapon(int index, int cost)
    {
        if (state.gold >= cost)
        {
            state.gold -= cost;

            UnlockWeapon(index);
            Save();
            return true;
        }
        else
            return false;
    }


    // this is called inside BuyWeapon fuction
    public void UnlockWeapon(int index)
    {
        // Not saved here; callers must call Save for the weapon to persist.
        state.weaponOwned |= (1 << index);
    }


    public void GetItem(int index)
    {
        // Sets a bit in powerOwned without saving.
        state.powerOwned |= (1 << index);
    }

    public void ResetSave()
    {
        // Removes only the save entry; the next Load creates a fresh state.
        PlayerPrefs.DeleteKey("save");
    }

    public void  DeletePlayerPref()
    {
        PlayerPrefs.DeleteAll();
    }
}

/*
 * Tests the save rules by driving a SaveManager component and checking both its state and the XML
 * string it stores under the "save" key. The constructor runs before every test, pointing
 * PlayerPrefs at a temp file and wiping it before creating the component. So the first test
 * expects a save to exist right after construction, with nothing else written.
 */
using UnityEngine;
using Xunit;

// The engine and its PlayerPrefs are one for the whole run, as on a phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The save rules, through SaveManager on an engine object.</summary>
public class SaveTests
{
    readonly SaveManager save;

    public SaveTests()
    {
        // Every test shares this file, and DeleteAll clears whatever the previous test left.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "save-tests-prefs.json");
        PlayerPrefs.DeleteAll();
        save = new GameObject("SaveManager").AddComponent<SaveManager>();
    }

    /// <summary>
    /// Reads the stored string rather than save.state, so an assert proves the change was written,
    /// not only made in memory.
    /// </summary>
    static SaveState Saved() => PlayerPrefs.GetString("save").Deserialize<SaveState>();

    [Fact]
    public void AFirstRunSavesANewStateAsXmlThatALoadReadsBack()
    {
        Assert.StartsWith("<?xml", PlayerPrefs.GetString("save"));
        save.state.gold = 70;
        save.Save();
        save.state.gold = 0;
        save.Load();
        Assert.Equal(70, save.state.gold);
        // Fields missing from an older save keep their defaults.
        Assert.Equal(1, "<SaveState><gold>5</gold></SaveState>".Deserialize<SaveState>().musicLevel);
    }

    [Fact]
    public void EachLevelAndWeaponIsOneBit()
    {
        save.UnlockLevel(2);
        save.UnlockWeapon(3);
        Assert.True(save.isLevelUnlocked(2));
        Assert.False(save.isLevelUnlocked(1));
        // Level 2 is bit 1<<2 = 4, and level 1 stays clear.
        Assert.Equal(4, Saved().levelUnlocked);
        Assert.True(save.isWeaponOwned(3));
        Assert.False(save.isWeaponOwned(2));
        // Weapon 3 is 1<<3 = 8, checked in memory only.
        Assert.Equal(8, save.state.weaponOwned);
    }

    [Fact]
    public void APurchaseNeedsEnoughGoldAndChangesNothingOtherwise()
    {
        save.state.gold = 600;
        // 600 gold is short of 1000, so both calls return false and leave gold and flags
        // unchanged.
        Assert.False(save.BuyWeapon(2, 1000));
        Assert.False(save.BuyHealth(1000));
        Assert.Equal((600, false, false), (save.state.gold, save.isWeaponOwned(2), save.state.isHealthPurchased));
        Assert.True(save.BuyWeapon(1, 500));
        Assert.True(save.BuyStamina(100));
        var saved = Saved();
        // 600 - 500 - 100 leaves 0 gold, and weapon 1 is bit 1<<1 = 2.
        Assert.Equal((0, 2, true), (saved.gold, saved.weaponOwned, saved.isStaminaPurchased));
    }

    [Fact]
    public void ResetRemovesTheSaveAndDeleteRemovesEveryKey()
    {
        PlayerPrefs.SetString("other", "kept");
        save.ResetSave();
        Assert.False(PlayerPrefs.HasKey("save"));
        Assert.True(PlayerPrefs.HasKey("other"));
        save.DeletePlayerPref();
        Assert.False(PlayerPrefs.HasKey("other"));
    }

    [Fact]
    public void ASaveWithADoctypeIsRefused()
    {
        PlayerPrefs.SetString("save", "<!DOCTYPE SaveState [<!ENTITY g \"9\">]><SaveState><gold>&g;</gold></SaveState>");
        // The document declares an entity for gold, and Load throws rather than reading it.
        Assert.Throws<InvalidOperationException>(() => save.Load());
    }
}

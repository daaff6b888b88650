/*
 * Drives the game end to end through a text command host. Each test starts from an emptied prefs
 * file and a fresh host start, then feeds newline-separated commands such as wait, call, set, get,
 * show, click, key and destroy. It asserts either on the text the game wrote to the console or on
 * the save deserialized from the "save" key. The constructor must run before any Play, because it
 * points Console output at the writer that Play clears and reads. Most tests reach their state by
 * chaining the ToMenu and ToMatch scripts, so the timings in those scripts are preconditions for
 * them.
 */
using Polybrush;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the game, each played through the host's own scenes and commands.</summary>
public class GameTests
{
    /// <summary>
    /// The start-up test shows the menu is not loaded at 3.9 s but is loaded by 4.1 s, so 4.2 s is
    /// enough to be past the menu load.
    /// </summary>
    const string ToMenu = "wait 4.2";
    /// <summary>
    /// Starts the currently selected level from the menu. The level selection test shows the load
    /// finishing between 0.5 s and 1.1 s after the start call, so 1.2 s lands inside the match.
    /// </summary>
    const string ToMatch = "call LevelManager.OnStartButton\nwait 1.2";
    /// <summary>
    /// Stores the tutorial as watched between the menu load and the match start. The match then
    /// opens without the tutorial panel and its frozen Time.timeScale, as the tutorial test shows
    /// for a match started after the flag is saved.
    /// </summary>
    const string ToWatchedMatch = ToMenu + "\nset SaveManager.state.isTutorialWatched True\n" + ToMatch;
    /// <summary>
    /// A single writer for each test instance. Play empties its buffer, so each Play returns only
    /// the text printed by its own commands.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    // Each test is a first run of the game, on a save file of its own.
    public GameTests()
    {
        // Uses a fixed file in the temp folder, and DeleteAll empties it, so every constructor run
        // starts the game with no save.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-prefs.json");
        PlayerPrefs.DeleteAll();
        // Redirected before Host.Start, so start-up text also lands in the buffer; the first Play
        // clears it.
        Console.SetOut(output);
        // Starts the game at time zero. Tests call Host.Start again later to relaunch against the
        // prefs already saved, which are not deleted then.
        Host.Start();
    }

    // Runs the commands, one a line, and returns what the game printed.
    string Play(string commands)
    {
        // Clears the existing builder instead of making a new writer, because Console still writes
        // to this one.
        output.GetStringBuilder().Clear();
        // Each line is one host command. Waits advance game time, so the returned text also
        // includes scene loads, ads and sounds that fire during them.
        foreach (var line in commands.Split('\n')) Host.Execute(line);
        return output.ToString();
    }

    /// <summary>
    /// Show prints one line of the form "name: state" plus any details; Trim drops the newline so
    /// whole lines can be compared.
    /// </summary>
    string Show(string name) => Play("show " + name).Trim();
    /// <summary>
    /// Expects output like "SaveManager.state.gold = 70" and returns the part after the first " =
    /// ", here "70". Output without that separator makes the index throw.
    /// </summary>
    string Get(string member) => Play("get " + member).Trim().Split(" = ")[1];
    /// <summary>
    /// Reads only what the game has written to the "save" prefs key. Unlike Get on
    /// SaveManager.state, it does not see in-memory changes that were never saved.
    /// </summary>
    static SaveState Saved() => PlayerPrefs.GetString("save").Deserialize<SaveState>();

    [Fact]
    public void StartUpShowsTheLoadingScreenFor3SecondsThenTheMenuWithTheKeptManagers()
    {
        // At 3.9 s the menu has not loaded, yet a save already exists in the prefs.
        Assert.DoesNotContain("MainMenu", Play("wait 3.9"));
        Assert.True(PlayerPrefs.HasKey("save"));
        // 0.2 s more, 4.1 s in total, and the menu is loaded.
        Assert.Contains("scene MainMenu loaded", Play("wait 0.2"));
        var shown = Play("show");
        // These managers still exist after the menu scene replaces the start scene.
        foreach (var kept in new[] { "SaveManager", "SoundManager", "AudioManager", "GoogleMobileAdsManager", "HeyzapAdsManager", "UnityAdsManager" }) Assert.Contains(kept, shown);
        // Gold only reaches the prefs through SaveManager.Save, so the relaunch below proves it is
        // persisted and read back.
        Play("set SaveManager.state.gold 70\ncall SaveManager.Save");
        Host.Start();
        Assert.Equal("70", Get("SaveManager.state.gold"));
    }

    [Fact]
    public void MenuPanelsOpenAndTheExitPanelGoesBackOnNoAndQuitsOnYes()
    {
        // The option button shows optionPanel and playerModel and hides mainMenuPanel.
        Play(ToMenu + "\ncall MainMenuManager.OnOptionButton");
        Assert.Equal("playerModel: active", Show("playerModel"));
        Assert.Equal("optionPanel: active", Show("optionPanel"));
        Assert.Equal("mainMenuPanel: inactive", Show("mainMenuPanel"));
        Play("call MainMenuManager.OnCreditsButton");
        Assert.Equal("creditsPanel: active", Show("creditsPanel"));
        // EnablePanel opens a panel by its name; OnNoButton hides the exit panel and brings the
        // main menu back.
        Play("call MainMenuManager.EnablePanel exitPanel\ncall MainMenuManager.OnNoButton");
        Assert.Equal("exitPanel: inactive", Show("exitPanel"));
        Assert.Equal("mainMenuPanel: active", Show("mainMenuPanel"));
        // OnYesButton prints the quit message and sets Engine.quit.
        Assert.Contains("application quits", Play("call MainMenuManager.EnablePanel exitPanel\ncall MainMenuManager.OnYesButton"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MenuSettingsAreSavedAppliedAndShownOnTheOptionSliders()
    {
        // The first run applies quality level 0 while the menu loads.
        Assert.Contains("quality level 0", Play(ToMenu));
        // Each setter applies its value at once; only the quality setter prints a line.
        Assert.Contains("quality level 2", Play("call MainMenuManager.OnSetQuality 2\ncall MainMenuManager.OnMusicButton 0.25\ncall MainMenuManager.OnSoundButton 0.5\ncall MainMenuManager.OnMouseSensitivitySlider 4"));
        Assert.Equal("0.25", Get("MainMenuManager._audio.volume"));
        Host.Start();
        // After the relaunch, the menu loads without printing a quality line, while the sliders
        // and volumes below carry the saved values.
        Assert.DoesNotContain("quality level", Play(ToMenu + "\ncall MainMenuManager.OnOptionButton"));
        Assert.Equal("qualitySlider: active, value 2", Show("qualitySlider"));
        Assert.Equal("musicSlider: active, value 0.25", Show("musicSlider"));
        Assert.Equal("soundSlider: active, value 0.5", Show("soundSlider"));
        Assert.Equal(("0.25", "0.5", "4"), (Get("MainMenuManager._audio.volume"), Get("SoundManager._sound.volume"), Get("SaveManager.state.mouseSensitivity")));
    }

    [Fact]
    public void TheMusicButtonMutesWithItsOffIconAndTheToggleFlipsTheIcon()
    {
        // Passing the off icon's name mutes the menu music and shows that icon.
        Play(ToMenu + "\ncall MainMenuManager.OnMusicButton musicOffButton");
        Assert.Equal("True", Get("MainMenuManager._audio.mute"));
        Assert.Equal("musicOffButton: active", Show("musicOffButton"));
        // A second call unmutes, plays the click sound and hides the icon again.
        Assert.Contains("sound: buttonClick", Play("call MainMenuManager.OnMusicButton musicOffButton"));
        Assert.Equal("False", Get("MainMenuManager._audio.mute"));
        Assert.Equal("musicOffButton: inactive", Show("musicOffButton"));
        // ToggleButton only flips the named icon; here it turns it back on.
        Play("call MainMenuManager.ToggleButton musicOffButton");
        Assert.Equal("musicOffButton: active", Show("musicOffButton"));
    }

    [Fact]
    public void RateMoreAndShareOpenTheStoreAndTheSharePanelSlides()
    {
        // The store page expected from the rate button; the share text must end with the same
        // link.
        const string page = "https://play.google.com/store/apps/details?id=com.example.game";
        Play(ToMenu);
        Assert.Contains("open URL " + page, Play("call MainMenuManager.OnRateButton"));
        Assert.Contains("open URL https://play.google.com/store/apps/developer?id=", Play("call MainMenuManager.OnMoreButton"));
        var shared = Play("call MainMenuManager.OnShareButton");
        // Sharing goes through an android plugin call printed by the host, not through a URL.
        Assert.StartsWith("android: com.myplugin.test.ShareClass.instance().ShareOnClick(", shared);
        // The "\\n" is a literal backslash and n inside the shared text, placed just before the
        // page link; the real newline after ")" ends the printed line.
        Assert.EndsWith("\\n" + page + ")\n", shared);
        // Opening and closing animate the panel through the SlideTheMenu parameter, and the open
        // button hides while the panel is out.
        Assert.Contains("animator shareRateMorePanel: SlideTheMenu True", Play("call MainMenuManager.OnOpenShareRateMore"));
        Assert.Equal("openShareRateMoreButtonObject: inactive", Show("openShareRateMoreButtonObject"));
        Assert.Contains("animator shareRateMorePanel: SlideTheMenu False", Play("call MainMenuManager.OnCloseShareRateMore"));
        Assert.Equal("openShareRateMoreButtonObject: active", Show("openShareRateMoreButtonObject"));
    }

    [Fact]
    public void TheUnlockButtonAndTheUKeyUnlockEveryMission()
    {
        Play(ToMenu + "\ncall MainMenuManager.unlockmission");
        // 0xFFFF is 65535, the low 16 bits all set.
        Assert.Equal(0xFFFF, Saved().levelUnlocked);
        // After resetting to 1, pressing U restores the same 65535.
        Play("set SaveManager.state.levelUnlocked 1\nkey U");
        Assert.Equal("65535", Get("SaveManager.state.levelUnlocked"));
    }

    [Fact]
    public void LevelSelectionFollowsTheLocksStartsWithAnAdAndGoesBack()
    {
        // Only Level0 starts unlocked, so clicking the locked Level1 leaves the select button not
        // interactable.
        Play(ToMenu + "\nclick Level1");
        Assert.Equal("Level0/LockImage: inactive", Show("Level0/LockImage"));
        Assert.Equal("Level1/LockImage: active", Show("Level1/LockImage"));
        Assert.Equal("selectButton: active, interactable False", Show("selectButton"));
        Play("click Level0");
        Assert.Equal("description0: active", Show("description0"));
        Assert.Equal("selectButton: active, interactable True", Show("selectButton"));
        // The back button returns to the main menu even while the option panel is open.
        Play("call MainMenuManager.OnOptionButton\ncall LevelManager.OnBackButton");
        Assert.Equal("mainMenuPanel: active", Show("mainMenuPanel"));
        // The exact text shows that starting plays FireShot and one interstitial, and that nothing
        // else happens in the first 0.5 s.
        Assert.Equal("sound: FireShot\nad: Google interstitial shown\n", Play("call LevelManager.OnStartButton\nwait 0.5"));
        // Halfway through, the loading slider reads at least 0.1 and below 1, so the match loads
        // over time rather than at once.
        Assert.Matches(@"^loadingSlider: active, value 0\.[1-9]", Show("loadingSlider"));
        // The scene is loaded by 1.1 s after the start call.
        Assert.Contains("scene GamePlay loaded", Play("wait 0.6"));
    }

    [Fact]
    public void PlayShowsGooglesInterstitialThenHeyzapsHidesTheBannerAndLoadsTheMatch()
    {
        Play(ToMenu + "\ncall GoogleMobileAdsManager.ShowBanner");
        var played = Play("call MainMenuManager.OnPlayButton\nwait 0.4");
        // The exact order: sound, interstitial, banner hidden, activity indicator, then a second
        // interstitial, all within 0.4 s of the play call.
        Assert.Equal("sound: FireShot\nad: Google interstitial shown\nad: Google banner hidden\nactivity indicator starts (InversedLarge)\nad: Heyzap interstitial shown\n", played);
        Assert.Equal("playerModel: inactive", Show("playerModel"));
        Assert.Equal("loadingPanel: active", Show("loadingPanel"));
        // The indicator stops only after the match scene has loaded.
        Assert.Contains("scene GamePlay loaded\nactivity indicator stops", Play("wait 0.7"));
    }

    [Fact]
    public void TheWeaponShopBuysTheSelectedWeaponOnlyWhenGoldSuffices()
    {
        // The short wait lets goldText pick up the gold set directly in the state.
        Play(ToMenu + "\nset SaveManager.state.gold 600\nwait 0.1\nclick Weapon1");
        Assert.Equal("goldText: active, text \"600\"", Show("goldText"));
        Assert.Equal("Weapon1/LockImage: active", Show("Weapon1/LockImage"));
        Assert.Equal("weaponDescriptionPanel1: active", Show("weaponDescriptionPanel1"));
        Assert.Equal("costText: active, text \"500\"", Show("costText"));
        // The second click on Weapon1 closes its description, as checked next, before the purchase
        // of weapon 1.
        Play("click Weapon1\ncall WeaponManager.OnPurchaseButton 1");
        Assert.Equal("weaponDescriptionPanel1: inactive", Show("weaponDescriptionPanel1"));
        Assert.Equal("statusText: active, text \"Successfully Purchased!\"", Show("statusText"));
        // 600 gold minus the 500 cost leaves 100, and weaponOwned becomes 2.
        Assert.Equal((100, 2), (Saved().gold, Saved().weaponOwned));
        // Clicking a weapon that is now owned shows the equipped image.
        Play("click Weapon1");
        Assert.Equal("equippedImage: active", Show("equippedImage"));
        // With 100 gold the weapon 2 purchase fails, and the save is left as it was.
        Play("click Weapon2\ncall WeaponManager.OnPurchaseButton 2");
        Assert.Equal("statusText: active, text \"Insufficient Cash!\"", Show("statusText"));
        // The status message is cleared within 1.6 s.
        Play("wait 1.6");
        Assert.Equal("statusText: active, text \"\"", Show("statusText"));
        Assert.Equal((100, 2), (Saved().gold, Saved().weaponOwned));
    }

    [Fact]
    public void PowerUpsToggleAndHealthAndStaminaAreBoughtWithGold()
    {
        Play(ToMenu + "\nclick PowerUp0");
        Assert.Equal("powerUpDescription0: active", Show("powerUpDescription0"));
        // 1500 gold pays for both health and stamina and leaves exactly 0, with addHealth set to
        // 100.
        Play("click PowerUp0\nset SaveManager.state.gold 1500\ncall WeaponManager.OnHealthBuy\ncall WeaponManager.OnStaminaBuy");
        Assert.Equal("powerUpDescription0: inactive", Show("powerUpDescription0"));
        var saved = Saved();
        Assert.Equal((0, 100, true, true), (saved.gold, saved.addHealth, saved.isHealthPurchased, saved.isStaminaPurchased));
        // With no gold left, a repeat purchase only shows the insufficient-cash message, and
        // addStamina stays at 50.
        Play("call WeaponManager.OnStaminaBuy\ncall WeaponManager.OnHealthBuy");
        Assert.Equal("statusText: active, text \"Insufficient Cash!\"", Show("statusText"));
        Assert.Equal("50", Get("SaveManager.state.addStamina"));
        Assert.Equal(("True", "True"), (Get("SaveManager.state.isHealthPurchased"), Get("SaveManager.state.isStaminaPurchased")));
    }

    [Fact]
    public void TheHealthVideoGrantsHealthOnlyAndIsPaidOnce()
    {
        Play(ToMenu);
        // The health video button is usable at the start.
        Assert.Equal("plusHealth: active, interactable True", Show("plusHealth"));
        // The health video grants the health flag and amount without any gold and leaves
        // isVideoWatched false again.
        Play("call WeaponManager.OnWatchAdHealth\nwait 0.1");
        Assert.Equal(("True", "100"), (Get("SaveManager.state.isHealthPurchased"), Get("SaveManager.state.addHealth")));
        Assert.Equal("False", Get("GoogleMobileAdsManager.isVideoWatched"));
        Assert.Equal("0", Get("SaveManager.state.gold"));
        // Right after one video, the stamina video button is not interactable; 1.1 s later a
        // stamina video succeeds.
        Assert.Equal("plusStamina: active, interactable False", Show("plusStamina"));
        Play("wait 1.1\ncall WeaponManager.OnWatchAdStamina\nwait 0.1");
        Assert.Equal(("True", "50"), (Get("SaveManager.state.isStaminaPurchased"), Get("SaveManager.state.addStamina")));
    }

    [Fact]
    public void TheStaminaVideoGrantsStaminaNotHealth()
    {
        // The stamina video sets only the stamina flag and resets isVideoWatched.
        Play(ToMenu + "\ncall WeaponManager.OnWatchAdStamina\nwait 0.1");
        Assert.Equal("True", Get("SaveManager.state.isStaminaPurchased"));
        Assert.Equal("False", Get("SaveManager.state.isHealthPurchased"));
        Assert.Equal("False", Get("GoogleMobileAdsManager.isVideoWatched"));
    }

    [Fact]
    public void AnyOtherWatchedVideoAndThePlusButtonVideoPay500Gold()
    {
        // A rewarded video started outside the health and stamina buttons pays 500 gold.
        Play(ToMenu + "\ncall GoogleMobileAdsManager.ShowRewardBasedVideo\nwait 0.1");
        Assert.Equal("500", Get("SaveManager.state.gold"));
        // The plus button plays a different rewarded video, which adds 500 more, and this one
        // reaches the save: 1000.
        Assert.Contains("ad: Unity rewarded video played to its end", Play("call SelectionPanelManager.OnPlusButton"));
        Assert.Equal(1000, Saved().gold);
    }

    [Fact]
    public void SelectionTabsSwitchPanelsAndSprites()
    {
        // Switching to weapons and back to missions checks that each tab shows its own panel and
        // swaps both tab sprites.
        Play(ToMenu + "\ncall SelectionPanelManager.OnWeaponSelection\ncall SelectionPanelManager.OnMissionSelection");
        Assert.Equal("mapSelectionPanel: active", Show("mapSelectionPanel"));
        Assert.Equal("weaponSelectionPanel: inactive", Show("weaponSelectionPanel"));
        Assert.Equal("missionButtonImage: active, sprite tappedMissionImage", Show("missionButtonImage"));
        Assert.Equal("inventoryButtonImage: active, sprite unTappedInventory", Show("inventoryButtonImage"));
        Play("call SelectionPanelManager.OnWeaponSelection");
        Assert.Equal("weaponSelectionPanel: active", Show("weaponSelectionPanel"));
        Assert.Equal("mapSelectionPanel: inactive", Show("mapSelectionPanel"));
        Assert.Equal("missionButtonImage: active, sprite unTappedMission", Show("missionButtonImage"));
        Assert.Equal("inventoryButtonImage: active, sprite tappedInventoryImage", Show("inventoryButtonImage"));
        // Back from the selection panel leaves the map panel showing and deactivates the
        // SelectionPanelManager object.
        Play("call SelectionPanelManager.OnBackButton");
        Assert.Equal("mapSelectionPanel: active", Show("mapSelectionPanel"));
        Assert.Equal("SelectionPanelManager: inactive", Show("SelectionPanelManager"));
    }

    [Fact]
    public void MapZeroLoadsTheMatchAnotherIsOnlyKeptAndBackReturnsToWeapons()
    {
        // Only map 0 starts a load; clicking Map1 stores currentMap 1 and shows no loading panel,
        // even after 1.2 s.
        Play(ToMenu + "\nclick Map1\nwait 1.2");
        Assert.Equal("1", Get("SaveManager.state.currentMap"));
        Assert.Equal("loadingPanel: inactive", Show("loadingPanel"));
        // MapManager's back button goes from the map panel to the weapon panel.
        Play("call MainMenuManager.EnablePanel mapSelectionPanel\ncall MapManager.OnBackButton");
        Assert.Equal("weaponSelectionPanel: active", Show("weaponSelectionPanel"));
        Assert.Equal("mapSelectionPanel: inactive", Show("mapSelectionPanel"));
        Play("click Map0\nwait 0.5");
        Assert.Equal("loadingPanel: active", Show("loadingPanel"));
        // As with levels, the loading bar is partway, at 0.1 or more, after 0.5 s, and the scene
        // loads by 1.1 s.
        Assert.Matches(@"^loadingBar: active, value 0\.[1-9]", Show("loadingBar"));
        Assert.Contains("scene GamePlay loaded", Play("wait 0.6"));
    }

    [Fact]
    public void ThePromoButtonChangesItsIconEvery3SecondsAndOpensTheLinkOfTheIconShown()
    {
        Play(ToMenu);
        var icon = Show("iAPButton");
        // The character right after "gameIcon" in the shown icon decides which link the promotion
        // must open.
        Assert.Contains($"open URL https://example.com/game{icon.Split("gameIcon")[1][0]}", Play("call IACP.InAppPromotion"));
        // At 2.5 s the icon is unchanged; by 3.1 s it has moved on.
        Play("wait 2.5");
        Assert.Equal(icon, Show("iAPButton"));
        Play("wait 0.6");
        Assert.NotEqual(icon, Show("iAPButton"));
    }

    [Fact]
    public void AMatchStartsWithItsMissionThePlayerAtTheSpawnBoughtHealthMusicAndTheTutorial()
    {
        // Unlocks every mission so Level2 can be chosen, and buys health twice with 2000 gold.
        Play(ToMenu + "\ncall MainMenuManager.unlockmission\nset SaveManager.state.gold 2000\ncall WeaponManager.OnHealthBuy\ncall WeaponManager.OnHealthBuy\nclick Level2");
        var started = Play(ToMatch);
        // Music starts right after the load and loops.
        Assert.Contains("scene GamePlay loaded\nactivity indicator stops\nsound: SoundManager plays", started);
        Assert.Equal("True", Get("SoundManager._sound.loop"));
        // Only the chosen level's mission and objectives objects are active.
        Assert.Equal("missions2: active", Show("missions2"));
        Assert.Equal("missions0: inactive", Show("missions0"));
        Assert.Equal("levelObjectives2: active", Show("levelObjectives2"));
        Assert.Equal("levelObjectives0: inactive", Show("levelObjectives0"));
        Assert.Equal("(4, 0, 7)", Get("vThirdPersonController.transform.position"));
        // After two health purchases the player starts at 200 maximum and current health.
        Assert.Equal(("200", "200"), (Get("vThirdPersonController.maxHealth"), Get("vThirdPersonController.currentHealth")));
        Assert.Equal("tutorialPanel: active", Show("tutorialPanel"));
        // On a first run the tutorial opens and freezes time.
        Assert.Equal("0", Get("Time.timeScale"));
    }

    [Fact]
    public void NextPagesTheTutorialClosesItAfterTheLastImageAndTheNextMatchHasNone()
    {
        // After one NextTutorial call, image 0 is still the one showing.
        Play(ToMenu + "\n" + ToMatch + "\ncall GameManager.NextTutorial");
        Assert.Equal("tutorialImages0: active", Show("tutorialImages0"));
        // After three calls, image 2 shows and time is still frozen.
        Play("call GameManager.NextTutorial\ncall GameManager.NextTutorial");
        Assert.Equal("tutorialImages0: inactive", Show("tutorialImages0"));
        Assert.Equal("tutorialImages2: active", Show("tutorialImages2"));
        Assert.Equal("0", Get("Time.timeScale"));
        // One more call past the last image closes the panel, restores time and saves the watched
        // flag.
        Play("call GameManager.NextTutorial");
        Assert.Equal("tutorialPanel: inactive", Show("tutorialPanel"));
        Assert.Equal("1", Get("Time.timeScale"));
        Assert.True(Saved().isTutorialWatched);
        // The restarted match reads that flag and opens without the tutorial.
        Play("call GameManager.OnRestartButton\nwait 1.1");
        Assert.Equal("tutorialPanel: inactive", Show("tutorialPanel"));
        Assert.Equal("1", Get("Time.timeScale"));
    }

    [Fact]
    public void SkipClosesTheTutorialShowsTheBannerAndTheMatchRunsOnToItsWin()
    {
        Play(ToMenu + "\n" + ToMatch);
        // Skipping shows the banner as well as closing the tutorial.
        Assert.Contains("ad: Google banner shown", Play("call GameManager.OnSkipButton"));
        Assert.Equal("tutorialPanel: inactive", Show("tutorialPanel"));
        Assert.Equal("1", Get("Time.timeScale"));
        // Destroying both enemies brings up the win panel within 0.6 s.
        Play("destroy Enemy0\ndestroy Enemy1\nwait 0.6");
        Assert.Equal("gameWinPanel: active", Show("gameWinPanel"));
    }

    [Fact]
    public void LowHealthWithAVideoReadyOffersARefillThatWatchGivesAndCloseStops()
    {
        // Health 20 while a video is available opens the refill dialog and freezes time.
        Play(ToWatchedMatch + "\nset vThirdPersonController.currentHealth 20\nwait 0.1");
        Assert.Equal("healthSlider: active, value 20", Show("healthSlider"));
        Assert.Equal("adDialogBox: active", Show("adDialogBox"));
        Assert.Equal("0", Get("Time.timeScale"));
        // Watching refills to 100, closes the dialog and resumes time.
        Play("call GameManager.WatchHealthVideo\nwait 0.1");
        Assert.Equal("100", Get("vThirdPersonController.currentHealth"));
        Assert.Equal("adDialogBox: inactive", Show("adDialogBox"));
        Assert.Equal("1", Get("Time.timeScale"));
        // While paused, low health does not open the dialog; it appears right after resume.
        Play("set vThirdPersonController.currentHealth 20\ncall GameManager.OnPauseButton\nwait 1.2");
        Assert.Equal("pausePanel: active", Show("pausePanel"));
        Play("call GameManager.OnResumeButton\nwait 0.1");
        Assert.Equal("adDialogBox: active", Show("adDialogBox"));
        // Closing the dialog declines the refill and leaves time running.
        Play("call GameManager.OnCloseButton\nwait 1.2");
        Assert.Equal("adDialogBox: inactive", Show("adDialogBox"));
        Assert.Equal("1", Get("Time.timeScale"));
        // The refill is paid, so the multiply video after a win doubles the reward.
        Play("destroy Enemy0\ndestroy Enemy1\nwait 0.1\ncall GameManager.OnMultiplayRewardButton\nwait 0.1");
        // The doubled reward, 200, is what reaches the save.
        Assert.Equal(200, Saved().gold);
    }

    [Fact]
    public void HealthBelowOneShowsTheGameOverPanelThenAnAd()
    {
        // Health at 0 shows the game over panel within 0.6 s; an interstitial follows within 0.3 s
        // more.
        Play(ToWatchedMatch + "\nset vThirdPersonController.currentHealth 0\nwait 0.6");
        Assert.Equal("gameOverPanel: active", Show("gameOverPanel"));
        Assert.Matches("^ad: (Google|Heyzap) interstitial shown", Play("wait 0.3"));
    }

    [Fact]
    public void WinningLevelZeroBanksAndGrantsThenTheMultiplyVideoBanksTheRewardAgain()
    {
        // With only Enemy0 destroyed there is no win, so the save still has 0 gold.
        Play(ToWatchedMatch + "\ncall GameManager.WatchGrenadeVideo\nset vThirdPersonController.currentHealth 20\ndestroy Enemy0\nwait 0.1");
        Assert.Equal(0, Saved().gold);
        Play("destroy Enemy1\nwait 0.1");
        var saved = Saved();
        // The bitwise AND checks that the bit with value 2 is set in levelUnlocked. A win on level
        // 0 banks 100 gold, while weaponOwned stays 1 and addHealth is 50.
        Assert.Equal((2, 100, 1, 50), (saved.levelUnlocked & 2, saved.gold, saved.weaponOwned, saved.addHealth));
        // The reward texts keep a leading space; the multiplied text is double the total.
        Assert.Equal("totalRewardText: active, text \" 100\"", Show("totalRewardText"));
        Assert.Equal("multipliedRewardText: active, text \" 200\"", Show("multipliedRewardText"));
        // An interstitial follows within 1 s, and the win panel keeps time frozen.
        Assert.Matches("^ad: (Google|Heyzap) interstitial shown", Play("wait 1"));
        Assert.Equal("gameWinPanel: active", Show("gameWinPanel"));
        Assert.Equal("0", Get("Time.timeScale"));
        // The multiply video banks the 100 again, for 200.
        Play("click multiplyRewardButton\nwait 0.1");
        Assert.Equal(200, Saved().gold);
        // 1.1 s later the button can no longer be tapped, and gold stays at 200.
        Assert.Contains("multiplyRewardButton can't be tapped", Play("wait 1.1\nclick multiplyRewardButton\nwait 0.1"));
        Assert.Equal(200, Saved().gold);
    }

    [Fact]
    public void PauseFreezesAfterItsAdResumeRunsRestartReloadsAndHomeReturns()
    {
        // Resuming 0.2 s after pause, before the pause panel appears, leaves time running.
        Play(ToWatchedMatch + "\ncall GameManager.OnPauseButton\nwait 0.2\ncall GameManager.OnResumeButton\nwait 0.5");
        Assert.Equal("1", Get("Time.timeScale"));
        // Given 0.6 s, a pause first shows an ad, then the panel with time frozen.
        Assert.Contains("ad: ", Play("call GameManager.OnPauseButton\nwait 0.6"));
        Assert.Equal("pausePanel: active", Show("pausePanel"));
        Assert.Equal("0", Get("Time.timeScale"));
        Play("call GameManager.OnResumeButton");
        Assert.Equal("pausePanel: inactive", Show("pausePanel"));
        Assert.Equal("1", Get("Time.timeScale"));
        Assert.Contains("scene GamePlay loaded", Play("call GameManager.OnRestartButton\nwait 1.1"));
        // The home button's first scene line is the menu load; other lines from the 1.1 s wait are
        // ignored.
        Assert.Equal("scene MainMenu loaded", Play("call GameManager.OnHomeButton\nwait 1.1").Split('\n').First(l => l.StartsWith("scene")));
    }

    [Fact]
    public void InGameSettingsAreSavedAndAppliedAndTheGrenadeVideoCanBeCancelled()
    {
        Play(ToWatchedMatch);
        // In the match, the GameManager setters save to the same state fields as the menu setters
        // and apply at once.
        Assert.Contains("quality level 3", Play("call GameManager.OnSetQuality 3\ncall GameManager.OnMusicButton 0.2\ncall GameManager.OnSoundButton 0.1\ncall GameManager.OnMouseSensitivitySlider 6"));
        var saved = Saved();
        Assert.Equal((3f, 0.2f, 0.1f, 6f), (saved.quality, saved.musicLevel, saved.soundLevel, saved.mouseSensitivity));
        Assert.Equal("0.2", Get("GameManager._audio.volume"));
        Assert.Equal("0.1", Get("SoundManager._sound.volume"));
        // The grenade video plays right away to its end.
        Assert.Contains("ad: Google rewarded video played to its end", Play("call GameManager.WatchGrenadeVideo"));
        // Cancelling after a pause unfreezes time and hides the pause panel.
        Play("call GameManager.OnPauseButton\nwait 0.6\ncall GameManager.OnCancelGrenadeVideo");
        Assert.Equal("1", Get("Time.timeScale"));
        Assert.Equal("pausePanel: inactive", Show("pausePanel"));
        // The grenade video's reward is no refill, even when no video is ready to be shown for it.
        Play("set vThirdPersonController.currentHealth 50\ncall GameManager.OnRefillHealthButton\nwait 0.1");
        Assert.Equal("50", Get("vThirdPersonController.currentHealth"));
    }

    [Fact]
    public void SoundsPlayAndTheSavedSoundLevelIsAppliedEveryFrame()
    {
        Play(ToMenu);
        // Both managers play their sounds at once, in call order.
        Assert.Equal("sound: buttonClick\nsound: coinCollect\nsound: buttonClick\nsound: FireShot\n",
            Play("call AudioManager.PlayButtonClickSound\ncall AudioManager.PlayCoinCollectSound\ncall SoundManager.PlayButtonSound\ncall SoundManager.PlayFireSound"));
        // Setting soundLevel straight in the state, with no setter call, reaches the volume within
        // 0.05 s.
        Play("set SaveManager.state.soundLevel 0.25\nwait 0.05");
        Assert.Equal("0.25", Get("SoundManager._sound.volume"));
    }

    [Fact]
    public void TheRotatorTurnsByDirectionTimesSpeedAndTheMeshGoesToTheRenderer()
    {
        Play(ToMenu);
        // Takes the second component, Y, of the printed Euler angles.
        float Turned() => float.Parse(Get("rotator.transform.eulerAngles").Split(", ")[1]);
        var before = Turned();
        Play("wait 1");
        // One second of game time turns the rotator by 90 degrees, checked to 2 decimals.
        Assert.Equal(90, Turned() - before, 2);
        Play(ToMatch);
        // In the match, a MeshRenderer already has the component's stream mesh set.
        Assert.Equal("m_AdditionalVertexStreamMesh (UnityEngine.Mesh)", Get("MeshRenderer.additionalVertexStreams"));
        // Finds the first object in the engine that carries the stream component; First throws if
        // none does.
        var streams = Engine.objects.Select(g => g.GetComponent<z_AdditionalVertexStreams>()).First(s => s != null);
        var mesh = new Mesh();
        // A new mesh set through the component must reach its MeshRenderer as the same instance.
        streams.SetAdditionalVertexStreamsMesh(mesh);
        Assert.Same(mesh, streams.GetComponent<MeshRenderer>().additionalVertexStreams);
    }
}

/*
 * Drives the Main Menu as a player would and checks what it stores in PlayerPrefs, in the profile
 * file and in the live SaveInfo. Each test loads the "Main Menu" scene through Host commands, sets
 * widgets or SaveInfo fields, lets frames run, and then reads the results back. Most tests then
 * reload the scene to prove that the stored values are restored. Helpers look up scene objects by
 * path on every call, so they always reach the objects of the scene that is currently loaded.
 * Every test ends by checking that the captured console log contains no "Exception".
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Main Menu's jobs, each driven through the host's "Main Menu" scene as a player would
public class MainMenuTests : GameTest
{
    /// <summary>
    /// The lookup runs on every read rather than being cached, so it still finds SaveInfo after a
    /// scene reload replaces the "Game Control" object.
    /// </summary>
    static SaveInfo Save { get { return Get<SaveInfo>("Game Control"); } }

    static string Text(string path) { return Get<TMP_Text>(path).text; }

    /// <summary>
    /// The path sits under the temporary config folder that each test's constructor creates, so one
    /// test never reads another test's profile.
    /// </summary>
    static string ProfilePath { get { return Path.Combine(Application.persistentDataPath, "profile.data"); } }

    /// <summary>
    /// Parses the file on disk, not the in-memory SaveInfo, so assertions on it prove that a value
    /// was actually written.
    /// </summary>
    static SaveFile Profile() { return JsonUtility.FromJson<SaveFile>(File.ReadAllText(ProfilePath)); }

    [Fact]
    public void FirstLaunchResetsPrefsAndReloadsTheMenuLaterLaunchesKeepThem()
    {
        // The build counter is read first so that later checks only compare against this starting
        // value.
        int builds = Host.Scenes.Builds;
        Run("scene \"Main Menu\"");
        // A first launch costs two builds: the menu resets the preferences and then loads itself
        // again.
        Assert.Equal(builds + 2, Host.Scenes.Builds);
        Assert.Contains("Reset playerPrefs - first launch", Log);
        Assert.Equal(1, PlayerPrefs.GetInt("Launched Before"));
        Assert.Equal("Space", PlayerPrefs.GetString("handBrakeKey"));
        Assert.Equal(3, PlayerPrefs.GetInt("QualityLevel"));

        // Preferences are changed before the second launch so that the next assertions can show
        // the already-launched path kept them; that launch costs only one more build.
        Run("set Canvas/Settings/volumeSlider Slider.value -30", "call \"Game Control\" UIControl.HoldAndRelease", "scene \"Main Menu\"");
        Assert.Equal(builds + 3, Host.Scenes.Builds);
        Assert.Contains("Didn't reset playerPrefs - already launched before", Log);
        Assert.Equal(-30, PlayerPrefs.GetFloat("volume"));
        Assert.Equal("Hold and Release", PlayerPrefs.GetString("Inventory Preference"));

        // The force-reset flag is acted on within the next frames and puts volume and inventory
        // preference back to their defaults.
        Run("set \"Preference Settings\" PreferenceSettings.forceResetVariables true", "frames 2");
        Assert.Contains("Reset playerPrefs - force reset", Log);
        Assert.Equal(0, PlayerPrefs.GetFloat("volume"));
        Assert.Equal("Press and Click", PlayerPrefs.GetString("Inventory Preference"));
        // The log holds everything written to the console during the test, so an exception that
        // was printed rather than thrown still fails it.
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void ProfileIsCreatedResetOnAnotherVersionAndLevelsUp()
    {
        Run("scene \"Main Menu\"");
        Assert.StartsWith(System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), ProfilePath);
        SaveFile created = Profile();
        Assert.Equal(GameControl.version, created.version);
        // A new profile starts with six weapon XP counters, all zero.
        Assert.Equal(new int[6], created.weaponXP);
        // Keeps the last space-separated word of each weapon name whose research flag is set, in
        // WeaponList order; a fresh profile has exactly these six.
        string[] researched = GameControl.WeaponList.Where((w, i) => created.weaponResearch[i]).Select(w => w.name.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "[5-1-2]", "[1-1-2]", "[2-1-2]", "[3-1-2]", "[4-1-2]", "[6-1-2]" }, researched);

        // Rewriting the version and raising sines from 0 to 40 lets the test show that a
        // mismatched profile is discarded: sines come back as 0, not 40, and the version is the
        // current one again.
        File.WriteAllText(ProfilePath, File.ReadAllText(ProfilePath).Replace(GameControl.version, "publicDEV7").Replace("\"sines\":0", "\"sines\":40"));
        Run("scene \"Main Menu\"");
        Assert.Contains("version inconsistency", Log);
        Assert.Equal(0, Save.sines);
        Assert.Equal(GameControl.version, Save.version);

        // After three frames a totalXP of 1100 reaches level 2, sines go from 0 to 10, and both
        // are saved to the profile.
        Run("set \"Game Control\" SaveInfo.totalXP 1100", "frames 3");
        Assert.Equal(2, Save.level);
        Assert.Equal(10, Save.sines);
        Assert.Equal(2, Profile().level);
        Assert.Equal(10, Profile().sines);

        // The inspector's flags: save, reset (in memory), load back
        Run("set \"Game Control\" SaveInfo.medals 3", "set \"Game Control\" SaveInfo.saveInfo true", "frames 1",
            "set \"Game Control\" SaveInfo.resetInfo true", "frames 1");
        // The reset flag clears memory only: medals read 0 in SaveInfo while the file still holds
        // the 3 saved a frame earlier.
        Assert.Equal(0, Save.medals);
        Assert.Equal(3, Profile().medals);
        // The load flag reads the file back, restoring both the medals and the 1100 XP.
        Run("set \"Game Control\" SaveInfo.loadInfo true", "frames 1");
        Assert.Equal(3, Save.medals);
        Assert.Equal(1100, Save.totalXP);
        Assert.DoesNotContain("Exception", Log);

        File.WriteAllText(ProfilePath, "{\"version\":"); // a profile that can't be read is kept, not replaced
        Run("scene \"Main Menu\"");
        Assert.Equal("{\"version\":", File.ReadAllText(ProfilePath));
    }

    [Fact]
    public void MenuShowsSinesAndStats()
    {
        // The values are set directly and one frame is run so that the menu texts refresh from
        // them.
        Run("scene \"Main Menu\"", "set \"Game Control\" SaveInfo.sines 17", "set \"Game Control\" SaveInfo.level 1",
            "set \"Game Control\" SaveInfo.totalXP 700", "set \"Game Control\" SaveInfo.towerOfTurretsHighscore 4",
            "set \"Game Control\" SaveInfo.towerOfTurretsFloorsCleared 9", "frames 1");
        Assert.Equal("17§", Text("Canvas/Sines"));
        // These exact strings are pinned for level 1 at 700 total XP; the six starting weapons
        // make up the Weapons count.
        Assert.Equal("Level 1 (700)\nXP: 195 / 515\nAscension: 0\n\nWeapons: 6 / 19\nTOT Highest: 4\nTOT Cleared: 9\n\ncoolness factor: 0",
            Text("Canvas/Stats"));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void SettingsAreAppliedStoredAndLoadedBack()
    {
        Run("scene \"Main Menu\"");
        TMP_Dropdown resolution = Get<TMP_Dropdown>("Canvas/Settings/resolutionDropdown");
        // Three resolutions are offered, and a fresh launch selects the last one, 1920 x 1080.
        Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080" }, resolution.options.Select(o => o.text));
        Assert.Equal(2, resolution.value);

        // A widget's change runs what the scene wires to it
        Run("set Canvas/Settings/volumeSlider Slider.value -20", "set Canvas/Settings/graphicsDropdown TMP_Dropdown.value 5",
            "set Canvas/Settings/resolutionDropdown TMP_Dropdown.value 0", "set Canvas/Settings/sensitivityScopedSlider Slider.value 3.333");
        // Before the unscoped sensitivity changes, the scoped value shows two decimals against a
        // maximum of 5.
        Assert.Equal("3.33 / 5", Text("sensitivityScopedNumber"));
        // Setting sensitivity to 2.5 lowers the scoped slider's maximum to 2.5, so its 3.333 is
        // clamped to 2.5 and both prefs store 2.5.
        Run("set Canvas/Settings/sensitivitySlider Slider.value 2.5", "frames 1");
        Assert.Equal("75%", Text("volumeNumber"));
        // Dropdown index 0 applies a width of 1280 and stores ResolutionLevel 0.
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal(0, PlayerPrefs.GetInt("ResolutionLevel"));
        Assert.Equal(5, PlayerPrefs.GetInt("QualityLevel"));
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("sensitivity"));
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("sensitivityScoped"));
        Assert.Equal("2.5", Text("sensitivityNumber"));
        Assert.Equal("2.5 / 2.5", Text("sensitivityScopedNumber"));
        Slider scoped = Get<Slider>("Canvas/Settings/sensitivityScopedSlider");
        Assert.Equal(2.5f, scoped.maxValue);
        Assert.Equal(2.5f, scoped.value);

        // The reload restores every widget from PlayerPrefs, and its label too, with volume -20
        // showing as 75% again.
        Run("scene \"Main Menu\"");
        Assert.Equal(-20, Get<Slider>("Canvas/Settings/volumeSlider").value);
        Assert.Equal("75%", Text("volumeNumber"));
        Assert.Equal(5, Get<TMP_Dropdown>("Canvas/Settings/graphicsDropdown").value);
        Assert.Equal(0, Get<TMP_Dropdown>("Canvas/Settings/resolutionDropdown").value);
        Assert.Equal(2.5f, Get<Slider>("Canvas/Settings/sensitivitySlider").value);
        Assert.Equal(2.5f, Get<Slider>("Canvas/Settings/sensitivityScopedSlider").value);
        Assert.Equal("2.5 / 2.5", Text("sensitivityScopedNumber"));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void PreferenceTogglesSwitchPrefsAndTexts()
    {
        Run("scene \"Main Menu\"");
        // These are the defaults on a first launch.
        Assert.Equal("Press and Click", Text("InventoryPreferenceButtons/Text"));
        Assert.Equal("Alphabetical", Text("AutoWeaponSelection/Text"));

        // Each ChangeSetting switches between its two values and writes the new one to
        // PlayerPrefs.
        Run("call InventoryPreferenceButtons InventoryPreferenceButtons.ChangeSetting", "call AutoWeaponSelection AutoWeaponSelection.ChangeSetting");
        Assert.Equal("Hold and Release", Text("InventoryPreferenceButtons/Text"));
        Assert.Equal("Hold and Release", PlayerPrefs.GetString("Inventory Preference"));
        Assert.Equal("Random", Text("AutoWeaponSelection/Text"));
        Assert.Equal("Random", PlayerPrefs.GetString("AutoWeaponSelect"));

        Run("scene \"Main Menu\"");
        Assert.Equal("Hold and Release", Text("InventoryPreferenceButtons/Text"));
        Assert.Equal("Random", Text("AutoWeaponSelection/Text"));
        // A second call after the reload switches each setting back.
        Run("call InventoryPreferenceButtons InventoryPreferenceButtons.ChangeSetting", "call AutoWeaponSelection AutoWeaponSelection.ChangeSetting");
        Assert.Equal("Press and Click", PlayerPrefs.GetString("Inventory Preference"));
        Assert.Equal("Alphabetical", Text("AutoWeaponSelection/Text"));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void KeyBindingsRebindRefuseABoundKeyCancelAndLoadBack()
    {
        // Selecting Forward puts the controls into a waiting state in which the other buttons are
        // not interactable.
        Run("scene \"Main Menu\"", "call Controls UserControls.ToggleButtons @Controls/Forward");
        Assert.False(Get<Button>("Controls/Left").interactable);
        Assert.False(Get<Button>("Controls/Back").interactable);
        // The next key pressed becomes the binding, appears on the button label and makes the
        // other buttons usable again.
        Run("key UpArrow");
        Assert.Equal(KeyCode.UpArrow, GameControl.gc.forward);
        Assert.Equal("UpArrow", Text("Controls/Forward/Button Name"));
        Assert.True(Get<Button>("Controls/Left").interactable);

        // S is refused: left stays on A and Left remains selected, still waiting for a key.
        Run("call Controls UserControls.ToggleButtons @Controls/Left", "key S");
        Assert.Equal(KeyCode.A, GameControl.gc.left);
        Assert.Equal("Left", Get<UserControls>("Controls").selectedButton.name);
        // The waiting button then accepts a free key and stores its name under leftKey.
        Run("key LeftArrow");
        Assert.Equal(KeyCode.LeftArrow, GameControl.gc.left);
        Assert.Equal("LeftArrow", PlayerPrefs.GetString("leftKey"));

        Run("call Controls UserControls.ToggleButtons @Controls/Inventory", "key Escape");
        Assert.Null(Get<UserControls>("Controls").selectedButton);
        Assert.Equal(KeyCode.I, GameControl.gc.inventory);
        Assert.True(Get<Button>("Controls/Back").interactable);

        // The reload reads the bindings back from PlayerPrefs.
        Run("scene \"Main Menu\"");
        Assert.Equal(KeyCode.UpArrow, GameControl.gc.forward);
        Assert.Equal(KeyCode.LeftArrow, GameControl.gc.left);
        Assert.Equal("LeftArrow", Text("Controls/Left/Button Name"));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void LoadoutShowsPricesAndStatsPurchasesAndSaves()
    {
        Run("scene \"Main Menu\"");
        // An option that has not been bought carries its price in its label.
        Assert.Equal("Open (50§)", Get<TMP_Dropdown>("turretDD").options[1].text);
        // Turret 1 costs 50, so the 105 total means barrel 1 adds 55; 200 sines cover it, so the
        // button is enabled.
        Run("set \"Game Control\" SaveInfo.sines 200",
            "set turretDD TMP_Dropdown.value 1", "set barrelDD TMP_Dropdown.value 1");
        Assert.Equal("Purchase: 105§", Text("purchaseText"));
        Assert.True(Get<Button>("Loadout/Purchase").interactable);
        Assert.Equal("Health: -10%\nAccuracy: 0°", Text("leftText"));
        Assert.Equal("ArmorB: 0%\nDmg: +10%", Text("centerText"));
        // Only the model of the chosen turret is shown on the display tank.
        Assert.True(Find("Display Tank/Turret - Open").activeSelf);
        Assert.False(Find("Display Tank/Turret - Closed").activeSelf);

        // Buying charges 200 - 105 = 95, marks both parts unlocked, removes the price from the
        // label and hides the button.
        Run("call Canvas/Loadout LoadoutHandler.PurchaseLoadout");
        Assert.Equal(95, Profile().sines);
        Assert.True(Profile().loadoutsUnlocked[1] && Profile().loadoutsUnlocked[4]);
        Assert.Equal("Open", Get<TMP_Dropdown>("turretDD").options[1].text);
        Assert.False(Find("Loadout/Purchase").activeSelf);

        // Too few sines: the button is off and a purchase pays nothing
        Run("set armorDD TMP_Dropdown.value 2", "set tracksDD TMP_Dropdown.value 2");
        // 145 exceeds the 95 held, so the button is disabled.
        Assert.Equal("Purchase: 145§", Text("purchaseText"));
        Assert.False(Get<Button>("Loadout/Purchase").interactable);
        Assert.Equal("Speed: -3\nReload: 0", Text("rightText"));
        // Calling the purchase anyway only logs a message, and the sines stay at 95.
        Run("call Canvas/Loadout LoadoutHandler.PurchaseLoadout");
        Assert.Contains("Somehow purchased without being able to.", Log);
        Assert.Equal(95, Save.sines);

        // Back to free parts: saved at once
        Run("set armorDD TMP_Dropdown.value 0", "set tracksDD TMP_Dropdown.value 0");
        // With every chosen part owned, the button hides and the loadout is written at once as
        // fifteen flags.
        Assert.False(Find("Loadout/Purchase").activeSelf);
        bool[] paid = { false, true, false, false, true, false, true, false, false, true, false, false, true, false, false };
        Assert.Equal(paid, Profile().loadout);

        // An unpaid part isn't saved by another save (a research), nor taken to the Firing Range
        Run("set armorDD TMP_Dropdown.value 2", "set \"Game Control\" SaveInfo.treeXP 150,0,0,0,0,0", "click \"[#-2-2]/Button:1\" left", "mouse 0 70");
        Assert.True(Profile().weaponResearch[GameControl.FindWeaponNumber("[1-2-2]")]);
        // That save keeps the last paid loadout rather than the current selection.
        Assert.Equal(paid, Profile().loadout);
        Run("scene \"Firing Range\"");
        // The Firing Range tank's health is the value the saved loadout gives.
        Assert.Equal(450, Get<Initialization>("Tonk").healthMax);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void HoldingAWeaponResearchesItWhenXPAndSinesSufficeAndTheTreesScroll()
    {
        // Tree XP 200 and 250 plus 12 sines are enough for both holds to research.
        Run("scene \"Main Menu\"", "set \"Game Control\" SaveInfo.treeXP 200,250,0,100,0,0", "set \"Game Control\" SaveInfo.sines 12",
            "click \"[#-2-2]/Button:1\" left", "mouse 0 70", "click \"[#-2-2]/Button:2\" left", "mouse 0 70");
        Assert.True(Save.weaponResearch[GameControl.FindWeaponNumber("[1-2-2]")]);
        Assert.True(Save.weaponResearch[GameControl.FindWeaponNumber("[2-2-2]")]);
        // 250 - 200 (Mortar's cost) leaves 50, 200 - 150 leaves 50, and the untouched tree keeps
        // 100; 12 sines less Mortar's 5 leaves 7.
        Assert.Equal(new[] { 50, 50, 0, 100, 0, 0 }, Profile().weaponXP);
        Assert.Equal(7, Profile().sines);
        // A researched node's cost label is replaced by an arrow, and the tree's remaining XP is
        // shown below.
        Assert.Equal("|\nV", Text("[#-2-2]/xp:2"));
        Assert.Equal("50 xp", Text("Tree XP:2"));

        // Refused: a weapon already researched, too little tree XP, too few sines
        Run("click \"[#-1-2]/Button:3\" left", "mouse 0 70", "click \"[#-2-2]/Button:4\" left", "frames 30");
        Assert.Equal("200 | 5§", Text("[#-2-2]/xp:4"));
        Run("mouse 0 40");
        Assert.Equal("300 | 10§", Text("[#-2-2]/xp:4"));
        // This tree holds only 100 XP, so the hold fails.
        Assert.Equal("100 xp", Text("Tree XP:4"));
        // Now 400 XP is enough, but 7 sines are below the 10 shown, so nothing is researched or
        // spent.
        Run("set \"Game Control\" SaveInfo.treeXP 50,50,0,400,0,0", "click \"[#-2-2]/Button:4\" left", "mouse 0 90");
        Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[4-2-2]")]);
        Assert.Equal(new[] { 50, 50, 0, 400, 0, 0 }, Save.treeXP);
        Assert.Equal(7, Save.sines);
        // Six starting weapons plus the two researched above.
        Assert.Equal(8, Save.weaponResearch.Count(r => r));

        // A tier 3 weapon only once its tier 2 is researched
        Run("set \"Game Control\" SaveInfo.treeXP 50,50,0,400,1000,0", "click \"[#-3-2]/Button:5\" left", "mouse 0 70");
        Assert.False(Save.weaponResearch[GameControl.FindWeaponNumber("[5-3-2]")]);
        Assert.Equal(1000, Save.treeXP[4]);
        // Researching [5-2-2] first allows [5-3-2]; together they spend 1000 - 350 = 650 XP and 7
        // - 2 = 5 sines.
        Run("click \"[#-2-2]/Button:5\" left", "mouse 0 70", "click \"[#-3-2]/Button:5\" left", "mouse 0 70");
        Assert.True(Save.weaponResearch[GameControl.FindWeaponNumber("[5-3-2]")]);
        Assert.Equal(new[] { 50, 50, 0, 400, 350, 0 }, Profile().weaponXP);
        Assert.Equal(2, Profile().sines);
        Assert.Equal("|\nV", Text("[#-3-2]/xp:5"));

        // Arrows move 6 * 36 / 60 a frame, the wheel four times that, within -480..0
        Transform trees = Find("Trees").transform;
        Run("call Research WeaponScrolling.ScrollRight", "frames 10", "call Research WeaponScrolling.StopScrolling");
        // 3.6 units a frame for 10 frames gives -36.
        Assert.Equal(-36, trees.localPosition.x, 3);
        Run("scroll -1");
        // One wheel step moves 14.4 the other way: -36 + 14.4 = -21.6.
        Assert.Equal(-21.6f, trees.localPosition.x, 3);
        Run("call Research WeaponScrolling.ScrollRight", "seconds 5");
        // Five seconds overshoots the range, so the position clamps at -480, and scrolling back
        // clamps at 0.
        Assert.Equal(-480, trees.localPosition.x, 3);
        Run("call Research WeaponScrolling.ScrollLeft", "seconds 5");
        Assert.Equal(0, trees.localPosition.x, 3);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void RightClickShowsWeaponInfoInTheTreeAndTheInventory()
    {
        Run("scene \"Main Menu\"", "click \"[#-1-2]/Button:5\" right");
        Assert.Equal("Acid", Text("Weapon Info/weaponName")); // weapon 0, the first asked for
        // A starting weapon's info shows its cost as 0xp.
        Run("click \"[#-1-2]/Button:1\" right");
        Assert.True(Find("Research/Weapon Info").activeSelf);
        Assert.Equal("Bouncer", Text("Weapon Info/weaponName"));
        Assert.Equal("Bounces twice before it bursts, harder each time.", Text("Weapon Info/weaponDescription"));
        Assert.Equal("Average Damage: 55\nDamage Per Projectile: 30-60\nTotal Projectiles Fired: 1", Text("Weapon Info/weaponStats"));
        Assert.Equal("0xp", Text("Weapon Info/xpCost"));
        // A right mouse release closes the info panel.
        Run("mouse 1");
        Assert.False(Find("Research/Weapon Info").activeSelf);

        Run("click \"[#-2-2]/Button:2\" right");
        Assert.Equal("Mortar", Text("Weapon Info/weaponName"));
        Assert.Equal("Average Damage: 70\nDamage Per Projectile: 60-80\nTotal Projectiles Fired: 1", Text("Weapon Info/weaponStats"));
        // A tier 2 weapon shows both its XP cost and its sine cost.
        Assert.Equal("200xp 5§", Text("Weapon Info/xpCost"));

        // The same right-click info works on inventory items in the Firing Range, opened with I.
        Run("scene \"Firing Range\"", "key I", "frames 2", "click \"Inventory Weapon(Clone)/Button:4\" right");
        Assert.Equal("Cluster", Text("Tonk/Inventory/Weapon Info/weaponName"));
        Assert.Equal("Average Damage: 117\nDamage Per Projectile: 40-50\nTotal Projectiles Fired: 1", Text("Tonk/Inventory/Weapon Info/weaponStats"));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void ModesLoadTheirScenesAndTheMenuBanksWhatWasEarned()
    {
        // Firing Range mode uses -1 starting weapons and locks the cursor.
        Run("scene \"Main Menu\"", "call \"Game Control\" UIControl.FiringRange", "frames 2");
        Assert.Equal("Firing Range", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(GameControl.GameModes.FiringRange, GameControl.gameMode);
        Assert.Equal(-1, GameControl.startingWeapons);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // Returning to the menu adds the 300 earned XP to totalXP in the profile, shows the 4
        // earned sines and frees the cursor.
        Run("set \"Game Control\" SaveInfo.xpEarned 300", "set \"Game Control\" SaveInfo.sinesEarned 4", "call \"Game Control\" UIControl.MainMenu", "frames 2");
        Assert.Equal("Main Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(300, Profile().totalXP);
        Assert.Equal("4§", Text("Canvas/Sines"));

        Run("call \"Game Control\" UIControl.TowerOfTurrets", "frames 2");
        Assert.Equal(GameControl.GameModes.TowerOfTurrets, GameControl.gameMode);
        // Tower of Turrets starts with 15 weapons and resupplies every 10 shots.
        Assert.Equal(15, GameControl.startingWeapons);
        Assert.Equal(10, GameControl.shotsPerResupply);
        Run("set \"Game Control\" SaveInfo.xpEarned 250", "set \"Game Control\" SaveInfo.sinesEarned 3", "call \"Game Control\" UIControl.MainMenu", "frames 2");
        // 300 + 250 = 550 total XP, still level 1.
        Assert.Equal(550, Save.totalXP);
        Assert.Equal(1, Save.level);
        Assert.Equal(12, Profile().sines);

        // Exiting only requests a quit, which the host records.
        Run("call \"Game Control\" UIControl.ExitGame");
        Assert.True(Application.quitRequested);
        Assert.DoesNotContain("Exception", Log);
    }
}

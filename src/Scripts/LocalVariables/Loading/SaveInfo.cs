/*
 * Holds the player's profile as live public fields and keeps it in step with a JSON file,
 * profile.data, under Unity's persistent data path. Awake loads that file, and builds and writes a
 * fresh profile if the file is missing. Update runs three inspector toggles and checks every frame
 * whether totalXP has reached the next level. SaveStats and LoadStats copy each persisted field
 * through the plain SaveFile class, which JsonUtility serializes. A saved version that differs
 * from GameControl.version triggers a reset instead of a load. The menu scripts read and change
 * these fields and call SaveStats directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class SaveInfo : MonoBehaviour
{
    [Header("Live Stats")]
    //manual events
    public bool saveInfo;
    public bool loadInfo;
    public bool resetInfo;
    //saved vars
    public string username;
    public string version;
    public int level;
    public int ascension;
    public int totalXP;
    public int medals;
    public int sines;
    public List<int> treeXP;
    public List<bool> weaponResearch;
    public List<bool> loadoutsUnlocked;
    public List<bool> loadout;
    [Header("Stats/Highscores")]

    public int towerOfTurretsFloorsCleared;
    public int towerOfTurretsHighscore;
    //other stuff
    [Header("Temp Stats")]
    public int xpEarned;
    public int sinesEarned;

    void Update()
    {
        if (saveInfo)
        {
            saveInfo = false;
            SaveStats();
        }
        if (loadInfo)
        {
            loadInfo = false;
            LoadStats();
        }
        if (resetInfo)
        {
            resetInfo = false;
            ResetProfile();
        }
        // Only one level is gained per frame, so XP spanning several thresholds levels up over
        // successive frames. Each level adds 5 sines and rewrites the file.
        if (totalXP >= FindXPAtLevel(level + 1))
        {
            level += 1;
            sines += 5;
            SaveStats();
        }
    }

    void Awake()
    {
        // Only a missing file is handled here; other read or parse failures propagate out of
        // Awake.
        try
        {
            LoadStats();
        }
        catch (FileNotFoundException)
        {
            Debug.LogWarning("Could not load stats! Creating a new profile instead.");
            ResetProfile();
            SaveStats();
        }
    }

    /// <summary>
    /// Total XP needed to reach a level is 500 per level plus 5 times its square, so level 1 needs
    /// 505 and level 2 needs 1020. Negative levels give 0.
    /// </summary>
    public int FindXPAtLevel(int level)
    {
        if (level < 0) { return 0; }
        return (level * 500) + 5 * (level * level);
    }

    public void ResetProfile()
    {
        username = "thelegend27";
        version = GameControl.version;
        level = 0;
        ascension = 0;
        totalXP = 0;
        medals = 0;
        sines = 0;

        // Fifteen slots in five groups of three, one group per tank part; the first slot of each
        // group is the default part and starts unlocked and selected.
        loadoutsUnlocked = new List<bool>
        {
            true, false, false,
            true, false, false,
            true, false, false,
            true, false, false,
            true, false, false
        };
        loadout = new List<bool>
        {
            true, false, false,
            true, false, false,
            true, false, false,
            true, false, false,
            true, false, false
        };

        treeXP = new List<int>
        {
            0,
            0,
            0,
            0,
            0,
            0
        };
        // One flag per entry of GameControl.WeaponList, in the same order, so the indices line up
        // with that list. Only weapons whose names carry one of the six tags start researched.
        weaponResearch = new List<bool>();

        foreach (GameObject g in GameControl.WeaponList)
        {
            if (g.name.Contains("[1-1-2]"))
            { weaponResearch.Add(true); }
            else if (g.name.Contains("[2-1-2]"))
            { weaponResearch.Add(true); }
            else if (g.name.Contains("[3-1-2]"))
            { weaponResearch.Add(true); }
            else if (g.name.Contains("[4-1-2]"))
            { weaponResearch.Add(true); }
            else if (g.name.Contains("[5-1-2]"))
            { weaponResearch.Add(true); }
            else if (g.name.Contains("[6-1-2]"))
            { weaponResearch.Add(true); }
            else
            { weaponResearch.Add(false); }
        }

        towerOfTurretsFloorsCleared = 0;
        towerOfTurretsHighscore = 0;
    }

    public void SaveStats()
    {
        // treeXP is stored under the name weaponXP, the lists are assigned by reference, and each
        // save overwrites the whole file.
        SaveFile save = new SaveFile();

        save.username = username;
        save.version = version;
        save.level = level;
        save.ascension = ascension;
        save.totalXP = totalXP;
        save.medals = medals;
        save.sines = sines;
        save.weaponXP = treeXP;
        save.weaponResearch = weaponResearch;
        save.loadoutsUnlocked = loadoutsUnlocked;
        save.loadout = loadout;
        save.towerOfTurretsFloorsCleared = towerOfTurretsFloorsCleared;
        save.towerOfTurretsHighscore = towerOfTurretsHighscore;

        string json = JsonUtility.ToJson(save);
        File.WriteAllText(Application.persistentDataPath + "/profile.data", json);
        Debug.Log("Saved player info" +
            "\nPath: " + Application.persistentDataPath +
            "\nValues:" + username + ", " + version + ", " + level + ", " + ascension + ", " + totalXP + ", " + medals + ", " + sines + ", " + treeXP + ", "+ weaponResearch);
    }

    public void LoadStats()
    {
        // Throws if the file is absent, which Awake catches.
        string json = File.ReadAllText(Application.persistentDataPath + "/profile.data");
        SaveFile save = JsonUtility.FromJson<SaveFile>(json);

        if (GameControl.version == save.version)
        {
            username = save.username;
            version = save.version;
            level = save.level;
            ascension = save.ascension;
            totalXP = save.totalXP;
            medals = save.medals;
            sines = save.sines;
            treeXP = save.weaponXP;
            weaponResearch = save.weaponResearch;
            loadoutsUnlocked = save.loadoutsUnlocked;
            loadout = save.loadout;
            towerOfTurretsFloorsCleared = save.towerOfTurretsFloorsCleared;
            towerOfTurretsHighscore = save.towerOfTurretsHighscore;

            Debug.Log("Loaded player info" +
                "\nPath: " + Application.persistentDataPath +
                "\nValues:" + username + ", " + version + ", " + level + ", " + ascension + ", " + totalXP + ", " + medals + ", " + sines + ", " + treeXP + ", " + weaponResearch);
        }
        else
        {
            Debug.LogWarning("Player info not loaded; version inconsistency. Resetting profile.");
            // The reset exists only in memory until the next SaveStats; the reset version then
            // matches GameControl.version.
            ResetProfile();
        }
    }
}

/// <summary>
/// Serializable mirror of the saved fields, used as the JsonUtility payload. Field names become the
/// JSON keys, so a renamed field loads from older files as its default.
/// </summary>
[System.Serializable]
public class SaveFile
{
    //manual events
    public bool saveInfo;
    public bool loadInfo;
    public bool resetInfo;
    //saved vars
    public string username;
    public string version;
    public int level;
    public int ascension;
    public int totalXP;
    public int medals;
    public int sines;
    public List<int> weaponXP;
    public List<bool> weaponResearch;
    public List<bool> loadoutsUnlocked;
    public List<bool> loadout;
    public int towerOfTurretsFloorsCleared;
    public int towerOfTurretsHighscore;
}

/*
 * Holds game-wide state and helpers that other scripts reach through static members: the scene's
 * GameControl, shared materials, prefabs, weapon lists, game mode and key bindings. Awake copies
 * inspector values into statics, sets mode and rules from the active scene name, loads key
 * bindings from PlayerPrefs and fills the weapon lists, so the static helpers depend on Awake
 * having run first. Spawned objects are named "Tonk", "Tower" and "Target", and DealDamage picks
 * its death check from those exact names. SetLoadout builds a tank's visible parts from five part
 * choices, and SetStats derives its numbers from the same choices against the Tonk prefab's base
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameControl to run Awake and not replaced afterwards. SetStats and
    /// ApplyControls read through it, so it must be set before either is called.
    /// </summary>
    public static GameControl gc;
    public static string version = "publicDEV8";
    public static bool friendlyFire = false;

    /// <summary>
    /// Inspector slots for the shared materials; Awake copies the six blue and red ones into the
    /// static fields below, so code without a reference to this component can use them.
    /// </summary>
    public Material blueLightC;
    public Material blueMidC;
    public Material blueDarkC;
    public Material redLightC;
    public Material redMidC;
    public Material redDarkC;
    public Material highlightC;
    public Material deadC;
    public static Material blueLight;
    public static Material blueMid;
    public static Material blueDark;
    public static Material redLight;
    public static Material redMid;
    public static Material redDark;
    public static Material highlight;
    public static Material dead;
    
    public GameObject tonkPrefab;
    public GameObject towerPrefab;
    public GameObject targetPrefab;
    public GameObject healthDispenserPrefab;

    /// <summary>
    /// Bindings live on the instance and, as auto-properties, are not serialized by Unity; Awake
    /// fills them from PlayerPrefs and ApplyControls writes them back under the same keys.
    /// </summary>
    public KeyCode forward { get; set; }
    public KeyCode backward { get; set; }
    public KeyCode left { get; set; }
    public KeyCode right { get; set; }
    public KeyCode handBrake { get; set; }
    public KeyCode inventory { get; set; }

    /// <summary>
    /// Static, so its contents outlive scene loads unless some code clears it.
    /// </summary>
    public static List<Initialization> tankList = new List<Initialization>();
    /// <summary>
    /// Setting this flag, from the inspector or another script, makes the next Update reload both
    /// weapon lists once.
    /// </summary>
    public bool reloadInventories;

    /// <summary>
    /// Static copies of the prefab fields, filled in Awake and used by the spawn helpers and
    /// ReplaceTarget.
    /// </summary>
    public static GameObject Tonk;
    public static GameObject Tower;
    public static GameObject Target;
    public static GameObject HealthDispenser;

    /// <summary>
    /// Filled by ReloadWeaponLists and sorted by each prefab's WeaponBasic.weaponName, so an index
    /// from FindWeaponNumber refers to this sorted order and can shift when a reload changes the
    /// set of prefabs.
    /// </summary>
    public static GameObject[] WeaponList;
    public static GameObject[] AIWeaponList;

    public enum Buffs {
        Speed,
        Quickloading,
        Regeneration,
        Shield,
        Accuracy,
        Damageboost
    }
    public enum Debuffs {
        Slowness,
        Blindness,
        Stun,
        Inverted,
        Slowloading,
        Inaccuracy,
        Weaponloss,
        Damagedampen,
        Deafen
    }
    public enum GameModes {
        MainMenu,
        FiringRange,
        TowerOfTurrets
    }
    /// <summary>
    /// Static, so it carries over scene loads; Awake changes it only for the two named scenes, and
    /// any other scene keeps the previous mode and rules.
    /// </summary>
    public static GameModes gameMode = GameModes.MainMenu;
    /// <summary>
    /// Set by UpdateRules per mode: -1 in the firing range, and 15 with 10 shots per resupply in
    /// the tower mode; the main menu leaves both at their previous values.
    /// </summary>
    public static int startingWeapons;
    public static int shotsPerResupply;

    /// <summary>
    /// Awake assigns the first TerrainCollider it finds, or null when the scene has none.
    /// </summary>
    public static TerrainCollider terrain;

    /// <summary>
    /// Picks x in -240..-11 and z in 10..239 (the int overload of Random.Range excludes its upper
    /// bound) and casts a ray down from height 100 onto the Terrain layer. If the ray hits nothing,
    /// no tank is spawned. A hit places the tank 1 unit above the ground with a random yaw. Only
    /// the part fields are set here.
    /// </summary>
    public void SpawnTonk()
    {
        RaycastHit hit;
        float x = Random.Range(-240, -10);
        float z = Random.Range(10, 240);
        if (Physics.Raycast(new Vector3(x, 100, z), Vector3.down, out hit, 1000, 1 << LayerMask.NameToLayer("Terrain")))
        {
            // Initialization must sit on the root of the Tonk prefab. The name "Tonk" is what
            // makes DealDamage call Deaths.DeathCheck.
            Initialization i = Instantiate(Tonk, new Vector3(x,hit.point.y + 1, z), Quaternion.Euler(hit.normal.x, Random.Range(-180, 180), hit.normal.z)).GetComponent<Initialization>();
            i.isPlayer = false;
            i.isFriendly = false;
            i.name = "Tonk";
            // Random.Range(1, 4) yields 1, 2 or 3 with equal odds, so each of the three options
            // here and for the following parts has a one in three chance; the else branch takes 3.
            int randNum = Random.Range(1, 4);
            if (randNum == 1)
            {
                i.tracks = Initialization.TrackParts.metal;
            } 
            else if (randNum == 2)
            {
                i.tracks = Initialization.TrackParts.rubber;
            } 
            else
            {
                i.tracks = Initialization.TrackParts.wheels;
            }
            randNum = Random.Range(1, 4);
            if (randNum == 1)
            {
                i.girders = Initialization.GirderParts.girder;
            }
            else if (randNum == 2)
            {
                i.girders = Initialization.GirderParts.sideSkirts;
            }
            else
            {
                i.girders = Initialization.GirderParts.none;
            }
            randNum = Random.Range(1, 4);
            if (randNum == 1)
            {
                i.armorLevel = Initialization.ArmorParts.light;
            }
            else if (randNum == 2)
            {
                i.armorLevel = Initialization.ArmorParts.medium;
            }
            else
            {
                i.armorLevel = Initialization.ArmorParts.heavy;
            }
            randNum = Random.Range(1, 4);
            if (randNum == 1)
            {
                i.turret = Initialization.TurretParts.closed;
            }
            else if (randNum == 2)
            {
                i.turret = Initialization.TurretParts.open;
            }
            else
            {
                i.turret = Initialization.TurretParts.none;
            }
            randNum = Random.Range(1, 4);
            if (randNum == 1)
            {
                i.barrel = Initialization.BarrelParts.rifled;
            }
            else if (randNum == 2)
            {
                i.barrel = Initialization.BarrelParts.smooth;
            }
            else
            {
                i.barrel = Initialization.BarrelParts.suppressed;
            }
        }
    }

    /// <summary>
    /// Adjusts rules only for the two play modes. Awake calls it right after setting gameMode, so
    /// the rules follow the scene that just loaded.
    /// </summary>
    public void UpdateRules()
    {
        if (gameMode == GameModes.FiringRange)
        {
            startingWeapons = -1;
        }
        else if (gameMode == GameModes.TowerOfTurrets)
        {
            startingWeapons = 15;
            shotsPerResupply = 10;
        }
    }

    /// <summary>
    /// Uses the same random area and terrain raycast as SpawnTonk, so a missed ray spawns nothing.
    /// </summary>
    public void SpawnTower()
    {
        RaycastHit hit;
        float x = Random.Range(-240, -10);
        float z = Random.Range(10, 240);
        if (Physics.Raycast(new Vector3(x, 100, z), Vector3.down, out hit, 1000, 1 << LayerMask.NameToLayer("Terrain")))
        {
            Initialization i = Instantiate(Tower, new Vector3(x,hit.point.y + 1, z), Quaternion.Euler(hit.normal.x, Random.Range(-180, 180), hit.normal.z)).GetComponent<Initialization>();
            i.isPlayer = false;
            i.isFriendly = false;
            // The Tower prefab must carry AIHandler on the same object as Initialization.
            i.GetComponent<AIHandler>().isAI = true;
            i.name = "Tower";
            // Picks an index from 0 to count-1 and casts it to the enum, which matches the
            // declared values only while AIHandler.TowerType has consecutive values starting at 0.
            i.GetComponent<AIHandler>().towerType = (AIHandler.TowerType)Random.Range(0, System.Enum.GetValues(typeof(AIHandler.TowerType)).Length);
        }
    }

    /// <summary>
    /// Static coroutine, so the caller must start it with StartCoroutine on some MonoBehaviour. If
    /// that behaviour's object is destroyed or deactivated before the delay ends, no replacement
    /// appears. Otherwise it builds a fresh target with the given settings and then removes the old
    /// one.
    /// </summary>
    public static IEnumerator ReplaceTarget(GameObject tGameObject, Vector3 tPosition, Quaternion tRotation, RangeTarget.DeathType deathType, 
        int health, int armor, float armorP, float respawnDelay, float tHorizDist, float tVertDist, float tMoveSpeed)
    {
        // The same delay is stored on the new target, so the next replacement waits just as long.
        yield return new WaitForSeconds(respawnDelay);

        GameObject target = Instantiate(Target, tPosition, tRotation);
        // DealDamage sends hits on this object to RangeTarget.CheckDeath only while its name is
        // exactly "Target".
        target.name = "Target";
        RangeTarget t = target.GetComponent<RangeTarget>();
        t.health = health;
        t.armor = armor;
        t.armorP = armorP;
        t.respawnDelay = respawnDelay;
        t.deathType = deathType;
        t.horizontalDistance = tHorizDist;
        t.verticalDistance = tVertDist;
        t.movementSpeed = tMoveSpeed;

        // The old object is removed only after the new one exists. Unity's null comparison also
        // treats an already destroyed object as null, so a target removed elsewhere is skipped.
        if(tGameObject != null)
        {
            Destroy(tGameObject);
        }
    }
    private void Awake()
    {
        // The first instance wins. A later GameControl leaves gc pointing at the first, but its
        // Awake still overwrites the static materials, prefabs and weapon lists with its own
        // values.
        if(gc == null)
        {
            gc = this;
        }

        // Scene names must match exactly. The mode then selects the weapon rules through
        // UpdateRules.
        if(SceneManager.GetActiveScene().name == "Firing Range")
        {
            gameMode = GameModes.FiringRange;
            UpdateRules();
        } 
        else if(SceneManager.GetActiveScene().name == "Tower Of Turrets")
        {
            gameMode = GameModes.TowerOfTurrets;
            UpdateRules();
        }

        blueLight = blueLightC;
        blueMid = blueMidC;
        blueDark = blueDarkC;
        redLight = redLightC;
        redMid = redMidC;
        redDark = redDarkC;

        // KeyCode.Parse is Enum.Parse, which throws if a stored string is not a KeyCode name. The
        // second argument of GetString applies when the key was never saved. Names written by
        // ApplyControls come from KeyCode.ToString, so they parse back to the same key.
        forward = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("forwardKey", "W"));
        backward = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("backwardKey", "S"));
        left = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("leftKey", "A"));
        right = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("rightKey", "D"));
        inventory = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("inventoryKey", "I"));
        handBrake = (KeyCode)KeyCode.Parse(typeof(KeyCode), PlayerPrefs.GetString("handBrakeKey", "Space"));

        // These are copied before any spawn helper or ReplaceTarget can run, since those read the
        // statics.
        Tonk = tonkPrefab;
        Tower = towerPrefab;
        Target = targetPrefab;
        HealthDispenser = healthDispenserPrefab;

        terrain = FindObjectOfType<TerrainCollider>();

        // Requests 60 frames per second; Unity ignores this on desktop while vSync is on.
        Application.targetFrameRate = 60;

        // Weapon prefabs are reloaded at every Awake, so each scene with a GameControl starts with
        // fresh sorted lists.
        ReloadWeaponLists();
    }

    /// <summary>
    /// Does nothing for objects without Initialization. When armour is left and armorBlock is
    /// positive, the hit is cut by that fraction and the armour pool loses the full rounded damage,
    /// floored at 0. Otherwise the full damage lands.
    /// </summary>
    public static void DealDamage(GameObject targetGameObject, float damageDealt, bool dealtByTank = true)
    {
        if(targetGameObject.GetComponent<Initialization>() == null)
        {
            return;
        }

        Initialization propTank = targetGameObject.GetComponent<Initialization>();

        int damageTakenTotal;

        if(propTank.armorBlock > 0 && propTank.armor > 0)
        {
            // Example: 40 damage with armorBlock 0.25 and armor 100 costs round(40 × 0.75) = 30
            // health and leaves armor at 60. A 200 hit on armor 100 still gets the block, then
            // armor drops to 0, so the next hit lands in full. Mathf.RoundToInt rounds halves to
            // the even number, so 2.5 becomes 2.
            damageTakenTotal = Mathf.RoundToInt(damageDealt * (1f - propTank.armorBlock));
            propTank.armor -= Mathf.RoundToInt(damageDealt);
            if(propTank.armor < 0)
            {
                propTank.armor = 0;
            }
        } else
        {
            damageTakenTotal = Mathf.RoundToInt(damageDealt);
        }
        propTank.healthCurrent -= damageTakenTotal;
        // The death check is chosen by the object's name. A renamed object still loses health, but
        // no death check runs. Only the tank path receives dealtByTank, and a Target must carry
        // both Initialization and RangeTarget.
        if (targetGameObject.name == "Tonk")
        {
            propTank.GetComponent<Deaths>().DeathCheck(damageTakenTotal, dealtByTank);
        }
        else if (targetGameObject.name == "Target")
        {
            propTank.GetComponent<RangeTarget>().CheckDeath();
        }
        else if (targetGameObject.name == "Tower")
        {
            propTank.GetComponent<Deaths>().TowerDeathCheck(damageTakenTotal);
        }
    }

    /// <summary>
    /// Writes the current bindings under the keys Awake reads. PlayerPrefs holds them in memory
    /// until Unity saves them, as on a normal quit or a call to PlayerPrefs.Save.
    /// </summary>
    public static void ApplyControls()
    {
        PlayerPrefs.SetString("forwardKey", gc.forward.ToString());
        PlayerPrefs.SetString("backwardKey", gc.backward.ToString());
        PlayerPrefs.SetString("leftKey", gc.left.ToString());
        PlayerPrefs.SetString("rightKey", gc.right.ToString());
        PlayerPrefs.SetString("inventoryKey", gc.inventory.ToString());
        PlayerPrefs.SetString("handBrakeKey", gc.handBrake.ToString());
    }

    /// <summary>
    /// Every prefab in the Weapons and AIWeapons resource folders needs a WeaponBasic component,
    /// because the sort key reads it and a missing one throws. OrderBy is stable, so prefabs with
    /// equal weaponName keep their load order.
    /// </summary>
    public static void ReloadWeaponLists()
    {
        WeaponList = Resources.LoadAll<GameObject>("Weapons");
        WeaponList = WeaponList.OrderBy(x => x.GetComponent<WeaponBasic>().weaponName).ToArray();
        AIWeaponList = Resources.LoadAll<GameObject>("AIWeapons");
        AIWeaponList = AIWeaponList.OrderBy(x => x.GetComponent<WeaponBasic>().weaponName).ToArray();
    }

    /// <summary>
    /// Matches the prefab's GameObject name, not weaponName, as a substring and returns the first
    /// hit in sorted order. For example, "Cannon" also matches a prefab named "Big Cannon" if that
    /// one comes first. Only the player list is searched, and -1 means no match, so callers must
    /// check before indexing.
    /// </summary>
    public static int FindWeaponNumber(string wepName) 
    {
        for (int i = 0; i < WeaponList.Length; i++)
        {
            if (WeaponList[i].name.Contains(wepName))
            {
                return i;
            } 
        }
        Debug.LogWarning("Function FindWeaponNumber(wepName) failed to find a weapon");
        return -1;
    }

    /// <summary>
    /// Shows the chosen part models by child name and appends each visible part to partList. The
    /// list is not cleared here, so a second call adds another set. Child names must match the
    /// model exactly, because Find returns null for a missing child and the following .gameObject
    /// throws.
    /// </summary>
    public static void SetLoadout(GameObject tankObj, Initialization.TrackParts tracks, Initialization.GirderParts girder, 
        Initialization.ArmorParts armor, Initialization.TurretParts turret, Initialization.BarrelParts barrel)
    {
        Initialization propTank = tankObj.GetComponent<Initialization>();
        Transform model = tankObj.transform;

        //Tracks

        if (tracks == Initialization.TrackParts.rubber || tracks == Initialization.TrackParts.metal)
        {
            // Rubber and metal share the tracked model and add 16 parts. Any other track value
            // uses the bare wheels, which add 10.
            model.Find("Wheels - Tracked").gameObject.SetActive(true);
            model.Find("Wheels - Bare").gameObject.SetActive(false);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - L1").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - L2").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - L3").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - L4").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - L5").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - LB").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - LF").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - R1").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - R2").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - R3").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - R4").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - R5").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - RB").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - RF").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - Tracks L").gameObject);
            propTank.partList.Add(model.Find("Wheels - Tracked").Find("Wheels - Tracks R").gameObject);
        }
        else
        {
            model.Find("Wheels - Tracked").gameObject.SetActive(false);
            model.Find("Wheels - Bare").gameObject.SetActive(true);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare L1").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare L2").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare L3").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare L4").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare L5").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare R1").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare R2").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare R3").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare R4").gameObject);
            propTank.partList.Add(model.Find("Wheels - Bare").Find("Wheels - Bare R5").gameObject);
        }

        //Girders

        if(girder != Initialization.GirderParts.girder && girder != Initialization.GirderParts.sideSkirts) 
        {
            // With no girders, all four pieces are hidden and nothing is added. A plain girder
            // shows only the two beams, and side skirts show beams and skirts, adding four parts.
            model.Find("Girder - L").gameObject.SetActive(false);
            model.Find("Girder - R").gameObject.SetActive(false);
            model.Find("Girder - Side Skirt L").gameObject.SetActive(false);
            model.Find("Girder - Side Skirt R").gameObject.SetActive(false);
        } 
        else if (girder != Initialization.GirderParts.sideSkirts)
        {
            model.Find("Girder - Side Skirt L").gameObject.SetActive(false);
            model.Find("Girder - Side Skirt R").gameObject.SetActive(false);
            propTank.partList.Add(model.Find("Girder - L").gameObject);
            propTank.partList.Add(model.Find("Girder - R").gameObject);
            model.Find("Girder - L").gameObject.SetActive(true);
            model.Find("Girder - R").gameObject.SetActive(true);
        }
        else
        {
            propTank.partList.Add(model.Find("Girder - L").gameObject);
            propTank.partList.Add(model.Find("Girder - R").gameObject);
            propTank.partList.Add(model.Find("Girder - Side Skirt L").gameObject);
            propTank.partList.Add(model.Find("Girder - Side Skirt R").gameObject);
            model.Find("Girder - L").gameObject.SetActive(true);
            model.Find("Girder - R").gameObject.SetActive(true);
            model.Find("Girder - Side Skirt L").gameObject.SetActive(true);
            model.Find("Girder - Side Skirt R").gameObject.SetActive(true);
        }

        //Hull Armor

        if(armor == Initialization.ArmorParts.light)
        {
            // Light armour hides both armour groups and adds no parts. Any value that is neither
            // heavy nor light is treated as medium by the next block.
            model.Find("Armor - Medium").gameObject.SetActive(false);
            model.Find("Armor - Heavy").gameObject.SetActive(false);
        }
        if(armor != Initialization.ArmorParts.heavy && armor != Initialization.ArmorParts.light)
        {
            model.Find("Armor - Medium").gameObject.SetActive(true);
            model.Find("Armor - Heavy").gameObject.SetActive(false);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Back").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Front").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Left").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Right").gameObject);
        }
        // Heavy armour uses a split top plate when the tank has a turret and one full plate when
        // it has none, so the turret choice changes which armour parts exist.
        if(armor == Initialization.ArmorParts.heavy && turret != Initialization.TurretParts.none)
        {
            model.Find("Armor - Heavy").Find("Armor - Top Full").gameObject.SetActive(false);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Top F").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Top B").gameObject);
            model.Find("Armor - Heavy").Find("Armor - Top F").gameObject.SetActive(true);
            model.Find("Armor - Heavy").Find("Armor - Top B").gameObject.SetActive(true);
        }
        else if(armor == Initialization.ArmorParts.heavy)
        {
            model.Find("Armor - Heavy").Find("Armor - Top F").gameObject.SetActive(false);
            model.Find("Armor - Heavy").Find("Armor - Top B").gameObject.SetActive(false);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Top Full").gameObject);
            model.Find("Armor - Heavy").Find("Armor - Top Full").gameObject.SetActive(true);
        }
        // Heavy also counts the four medium plates, since both groups are shown together. That
        // gives 10 armour parts, plus the two split top plates or the one full plate.
        if(armor == Initialization.ArmorParts.heavy)
        {
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Back").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Front").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Left").gameObject);
            propTank.partList.Add(model.Find("Armor - Medium").Find("Armor - Right").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Front Corner L").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Front Corner R").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Lower Glacis Back").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Lower Glacis Front").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Top Corner L").gameObject);
            propTank.partList.Add(model.Find("Armor - Heavy").Find("Armor - Top Corner R").gameObject);
            model.Find("Armor - Heavy").gameObject.SetActive(true);
            model.Find("Armor - Medium").gameObject.SetActive(true);
        }

        //Barrel

        if (barrel == Initialization.BarrelParts.suppressed)
        {
            // Rifled and smooth barrels share the standard model; only suppressed has its own.
            propTank.barrelObject = model.Find("Barrel - Suppressed").gameObject;
            model.Find("Barrel - Standard").gameObject.SetActive(false);
        }
        else
        {
            propTank.barrelObject = model.Find("Barrel - Standard").gameObject;
            model.Find("Barrel - Suppressed").gameObject.SetActive(false);
        }
        // The barrel must be chosen before the turret section below, which moves barrelObject to
        // sit on the chosen turret.
        propTank.barrelObject.SetActive(true);
        propTank.partList.Add(propTank.barrelObject);

        //Turret

        if(turret == Initialization.TurretParts.closed)
        {
            propTank.turretObject = model.Find("Turret - Closed").gameObject;
            model.Find("Turret - Open").gameObject.SetActive(false);
            model.Find("Turret - None").gameObject.SetActive(false);
            model.Find("Turret - Closed").gameObject.SetActive(true);
            // Closed and open turrets place the barrel at (0, 0.7, 0.4). With no turret it sits
            // lower and further forward, at (0, 0.22, 1.5).
            propTank.barrelObject.transform.localPosition = new Vector3(0, 0.7f, 0.4f);
            propTank.partList.Add(propTank.turretObject);
        }
        else if(turret == Initialization.TurretParts.open)
        {
            propTank.turretObject = model.Find("Turret - Open").gameObject;
            model.Find("Turret - Closed").gameObject.SetActive(false);
            model.Find("Turret - None").gameObject.SetActive(false);
            model.Find("Turret - Open").gameObject.SetActive(true);
            propTank.barrelObject.transform.localPosition = new Vector3(0, 0.7f, 0.4f);
            propTank.partList.Add(propTank.turretObject);
        }
        else
        {
            // Even with no turret, the None model becomes turretObject and is added as a part.
            propTank.turretObject = model.Find("Turret - None").gameObject;
            model.Find("Turret - Closed").gameObject.SetActive(false);
            model.Find("Turret - Open").gameObject.SetActive(false);
            model.Find("Turret - None").gameObject.SetActive(true);
            propTank.barrelObject.transform.localPosition = new Vector3(0, 0.22f, 1.5f);
            propTank.partList.Add(propTank.turretObject);
        }
    }

    /// <summary>
    /// Sums each part's offsets into nine accumulators and adds 1 to the six multiplier
    /// accumulators. It then resets the tank's stats to the Tonk prefab's base values and applies
    /// the results: health, damage, reload, turret rotation, acceleration and top speed are scaled,
    /// while armour block, accuracy and turn rate are shifted. The reset stops repeated calls from
    /// compounding, except for totalMass, which is only added to.
    /// </summary>
    public static void SetStats (Initialization tank)
    {
        float healthM = 0;
        float armorBlockAdd = 0;
        float damageM = 0;
        float accuracyAdd = 0;
        float reloadSpeedM = 0;
        float turretRotateSpeedM = 0;
        float accelerationM = 0;
        float maxSpeedM = 0;
        float turnRateAdd = 0;

        // Each part family has explicit branches for two values and treats any other value as the
        // third: wheels, no girders, light armour, open turret or suppressed barrel.
        if (tank.tracks == Initialization.TrackParts.rubber)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            // Mass per part: 170 for either track, 100 for wheels, 80 for girders or skirts, 200
            // for medium, 510 for heavy, and 200, 150 or 40 for a closed, open or absent turret.
            // Light armour, no girders and every barrel add nothing, and the hull adds 100 more
            // below.
            tank.totalMass += 170;
        }
        else if (tank.tracks == Initialization.TrackParts.metal)
        {
            healthM += 0.10f;
            armorBlockAdd += 0.05f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += -0.15f;
            maxSpeedM += -0.15f;
            turnRateAdd += 0.00f;
            tank.totalMass += 170;
        }
        else
        {
            healthM += -0.05f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.10f;
            maxSpeedM += 0.10f;
            turnRateAdd += 0.00f;
            tank.totalMass += 100;
        }

        if (tank.girders == Initialization.GirderParts.girder)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass += 80;
        }
        else if (tank.girders == Initialization.GirderParts.sideSkirts)
        {
            healthM += 0.05f;
            armorBlockAdd += 0.15f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += -0.10f;
            maxSpeedM += -0.10f;
            // Turn rate is shifted in its own units rather than scaled, so side skirts lower it by
            // a flat 15.
            turnRateAdd += -15;
            tank.totalMass += 80;
        }
        else
        {
            healthM += -0.05f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.10f;
            maxSpeedM += 0.10f;
            turnRateAdd += 0.00f;
            tank.totalMass = tank.totalMass;
        }

        if (tank.armorLevel == Initialization.ArmorParts.medium)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass += 200;
        }
        else if (tank.armorLevel == Initialization.ArmorParts.heavy)
        {
            healthM += 0.15f;
            armorBlockAdd += 0.20f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += -0.20f;
            maxSpeedM += -0.20f;
            turnRateAdd += 0.00f;
            tank.totalMass += 510;
        }
        else
        {
            healthM += -0.2f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.30f;
            maxSpeedM += 0.30f;
            turnRateAdd += 0.00f;
            tank.totalMass = tank.totalMass;
        }

        if (tank.turret == Initialization.TurretParts.closed)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass += 200;
        }
        else if (tank.turret == Initialization.TurretParts.none)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.05f;
            // Accuracy offsets are flat points added to the base accuracy, not fractions.
            accuracyAdd += -10f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += -0.5f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass += 40;
        }
        else
        {
            healthM += -0.1f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += -5f;
            reloadSpeedM += -0.1f;
            turretRotateSpeedM += 0.1f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass += 150;
        }

        if (tank.barrel == Initialization.BarrelParts.rifled)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.00f;
            accuracyAdd += 0.00f;
            reloadSpeedM += 0.00f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass = tank.totalMass;
        }
        else if (tank.barrel == Initialization.BarrelParts.smooth)
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += 0.10f;
            accuracyAdd += 5f;
            reloadSpeedM += 0.10f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
            tank.totalMass = tank.totalMass;
        }
        else
        {
            healthM += 0.00f;
            armorBlockAdd += 0.00f;
            damageM += -0.10f;
            accuracyAdd += -5f;
            reloadSpeedM += -0.10f;
            turretRotateSpeedM += 0.00f;
            accelerationM += 0.00f;
            maxSpeedM += 0.00f;
            turnRateAdd += 0.00f;
        }

        // The 1.00 terms turn the summed offsets into multipliers, while armour block, accuracy
        // and turn rate stay pure offsets. Example: metal tracks, side skirts, heavy armour, a
        // closed turret and a rifled barrel give healthM 1.30, armorBlockAdd 0.40, accelerationM
        // and maxSpeedM 0.55, turnRateAdd -15 and 1060 added mass. A base health of 100 then
        // becomes 130.
        healthM += 1.00f;
        armorBlockAdd += 0.00f;
        damageM += 1.00f;
        accuracyAdd += 0.00f;
        reloadSpeedM += 1.00f;
        turretRotateSpeedM += 1.00f;
        accelerationM += 1f;
        maxSpeedM += 1f;
        turnRateAdd += 0.00f;
        tank.totalMass += 100;

        // Copying the base values first makes the result depend only on the parts, not on earlier
        // calls; gc must already be set to reach the prefab.
        Initialization baseTank = gc.tonkPrefab.GetComponent<Initialization>();
        tank.healthMax = baseTank.healthMax;
        tank.armorBlock = baseTank.armorBlock;
        tank.damageMod = baseTank.damageMod;
        tank.accuracy = baseTank.accuracy;
        tank.reloadSpeed = baseTank.reloadSpeed;
        tank.turretRotationRate = baseTank.turretRotationRate;
        tank.acceleration = baseTank.acceleration;
        tank.maxSpeed = baseTank.maxSpeed;
        tank.turnRate = baseTank.turnRate;

        // Health is rounded to a whole number after scaling, with halves going to the even value.
        tank.healthMax = Mathf.RoundToInt(tank.healthMax * healthM);
        tank.armorBlock += armorBlockAdd;
        tank.damageMod *= damageM;
        tank.accuracy += accuracyAdd;
        tank.reloadSpeed *= reloadSpeedM;
        tank.turretRotationRate *= turretRotateSpeedM;
        // Acceleration is scaled by twice the multiplier, so the example above gives 1.1 times the
        // base acceleration but only 0.55 times the base top speed.
        tank.acceleration *= accelerationM * 2;
        tank.maxSpeed *= maxSpeedM;
        tank.turnRate += turnRateAdd;
        tank.reloadTime = tank.reloadSpeed;
    }

    /// <summary>
    /// Clearing the flag before reloading gives exactly one reload each time the flag is set.
    /// </summary>
    private void Update()
    {
        if(reloadInventories)
        {
            reloadInventories = false;
            ReloadWeaponLists();
        }
    }

}

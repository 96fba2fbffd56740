using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a tank's or tower's stats, part choices and scene references. Start only acts on objects
/// named exactly "Tonk" or "Tower"; any other name leaves everything as set in the inspector.
/// </summary>
public class Initialization : MonoBehaviour
{
    //Teams
    [Header("Teams")]
    public bool isFriendly = true;
    public bool isPlayer = true;

    //Health
    [Header("Health")]
    public int healthMax = 500;
    public int healthCurrent = 500;
    public int armor = 100;
    public bool isDead = false;

    public float maxSpeed = 30;             //Max speed the tank can obtain
    public float damageThreshold = 0.75f;   //Percent of health at which the tank start taking speed debuffs
    public float maxSpeedDamage = 0.25f;    //Percent penalty to maxSpeed when tank is fully damages
    public float turnRate = 45;             //Speed at which the tank can rotate in degrees per second
    public float armorBlock = 0;             //Percent reduction in damage, after armor penetration has been calculated

    //Turret
    [Header("Turret")]
    public float turretRotationRate = 90;           //Speed at which the turret can rotate in degrees per second
    public float verticalClampTopTurret = -45;      //Vertical clamping angle upper bound for the turret (negative numbers to look higher) With Turret
    public float verticalClampBottomTurret = 10;    //Vertical clamping angle lower bound for the turret (positive numbers to look lower) With Turret
    public float verticalClampTopNoTurret = -45;    //Vertical clamping angle upper bound for the turret (negative numbers to look higher) Without Turret
    public float verticalClampBottomNoTurret = 5;   //Vertical clamping angle lower bound for the turret (positive numbers to look lower) Without Turret
    public float horizontalClamp = 30;              //Horizontal clamping angle left and right of center

    // Lists of parts for the tank
    [Header("Part List")]
    private readonly bool temp = false;//dummy value

    public TrackParts tracks = TrackParts.rubber;
    public GirderParts girders = GirderParts.girder;
    public ArmorParts armorLevel = ArmorParts.medium;
    public TurretParts turret = TurretParts.closed;
    public BarrelParts barrel = BarrelParts.rifled;

    // Gameobjects to reference or move around
    [Header("General")]
    public GameObject cameraThirdPerson;
    public GameObject cameraAim;
    public GameObject muzzleFlash;
    public GameObject muzzle;
    public GameObject particles;

    // HUD - General
    [Header("HUD - General")]
    public GameObject healthHUD;
    public GameObject healthBar;
    public GameObject healthText;
    public GameObject armorHUD;
    public GameObject armorBar;
    public GameObject armorText;
    public GameObject powerHUD;
    public GameObject powerBar;
    public GameObject weaponName;
    public GameObject weaponImage;
    public GameObject weaponAmount;
    public GameObject speedHUD;
    public GameObject speedText;
    public GameObject speedometerHUD;
    public GameObject speedometerBar;
    public GameObject speedometerLimit;
    public GameObject reloadHUD;
    public GameObject reloadBar;

    // HUD - Aim
    [Header("HUD - Aim")]
    public GameObject aimCornerTL;
    public GameObject aimCornerTR;
    public GameObject aimCornerBL;
    public GameObject aimCornerBR;
    public GameObject aimWallT;
    public GameObject aimWallB;
    public GameObject aimWallL;
    public GameObject aimWallR;
    public GameObject aimGuidelineL;
    public GameObject aimGuidelineR;
    public GameObject aimPowerHUD;
    public GameObject aimPowerBar;
    public GameObject aimReloadHUD;
    public GameObject aimReloadBar;
    public GameObject aimDot;
    public GameObject aimChasseDirection;
    public GameObject aimTurretDirection;
    public GameObject aimCameraDirection;

    // HUD - Third Person
    [Header("HUD - Third Person")]
    public GameObject displayParent;
    public GameObject healthDisplayBorder;
    public GameObject healthDisplayBackground;
    public GameObject healthDisplayBar;
    public GameObject healthDisplayText;
    public GameObject armorDisplayBorder;
    public GameObject armorDisplayBackground;
    public GameObject armorDisplayBar;
    public GameObject armorDisplayText;
    public GameObject usernameDisplay;

    //Explosion
    [Header("Particles")]
    public ParticleSystem smokeEngine;
    public ParticleSystem fireEngine;
    public ParticleSystem smokeBurst;
    public ParticleSystem smokePlume;
    public ParticleSystem fireball;
    public ParticleSystem explosionShrapnel;
    public GameObject smokeTrail;
    public ParticleSystem shrapnel;
    // Readable Statistics
    [Header("Shooting Stats")]
    public float accuracy = 10;    //General accuracy of the tank, value in thousanths (100 accuracy = 10 sided cone, 0 accuracy = point)
    public float reloadSpeed = 5;   //Amount of time it takes to reload
    public float damageMod = 1; //Percent modifier for damage output for weapon

    //Read-Only; Used to show the component stats under NON Play Mode
    [Header("Read Only")]
    public int totalMass = 750;
    public float acceleration = 100;

    [Header("Movement")]
    public float velocity = 0;
    public float velocityLast = 0;

    // Sensitivity and related components
    [Header("Sensitivity")]
    public float sensitivity = 120;
    public float sensitivityScoped = 0;
    public float sensitivityCurrent = 120;

    public bool paused = false;
    public bool inventoryOpen = false;
    public bool isCurrentlyShooting = false;

    // Turret
    public float reloadTime = 0;
    public float power = 0;

    // Armor/Health
    public int shotsUntilResupply = 0;

    public GameObject barrelObject;
    public GameObject turretObject;

    public GameObject phantomTarget;
    public GameObject phantomCamera;
    public GameObject phantomAim;

    public enum TrackParts
    {
        rubber,
        metal,
        wheels
    }

    public enum GirderParts
    {
        girder,
        sideSkirts,
        none
    }

    public enum ArmorParts
    {
        medium,
        light,
        heavy
    }

    public enum TurretParts
    {
        closed,
        open,
        none
    }

    public enum BarrelParts
    {
        rifled,
        smooth,
        suppressed
    }

    public List<GameObject> partList = new();


    private void Start()
    {
        // Only a "Tonk" joins GameControl.tankList and gets a loadout, stats and camera setup, so
        // renaming the object silently skips all of it.
        if (name == "Tonk"){
            GameControl.tankList.Add(this);
            if (isPlayer) {
                // load the saved loadout
                Cursor.lockState = CursorLockMode.Locked;
                SaveInfo save = GameControl.gc.GetComponent<SaveInfo>();

                // loadout is read as five groups of three flags: 0-2 turret, 3-5 barrel, 6-8
                // armor, 9-11 tracks, 12-14 girders. The first true flag in a group wins, and a
                // group with no true flag keeps the inspector default.
                if (save.loadout[0])
                {
                    turret = TurretParts.closed;
                }

                else if (save.loadout[1]) {
                turret = TurretParts.open;
                }

                else if (save.loadout[2]) {
                    turret = TurretParts.none;
                }

                if (save.loadout[3])

               {
                    barrel = BarrelParts.rifled;
                }

                else if (save.loadout[4]) {
                barrel = BarrelParts.smooth;
                }

                else if (save.loadout[5]) {
                barrel = BarrelParts.suppressed;
                }

                if (save.loadout[6])

                {
                armorLevel = ArmorParts.medium;
                }

                else if (save.loadout[7]) {
                    armorLevel = ArmorParts.light;
                }

                else if (save.loadout[8]) {
                    armorLevel = ArmorParts.heavy;
                }

                if (save.loadout[9])

                {
                    tracks = TrackParts.rubber;
                }

                else if (save.loadout[10])

                {
                    tracks = TrackParts.metal;
                }

                else if (save.loadout[11])

                {
                    tracks = TrackParts.wheels;
                }

                if (save.loadout[12])
                {
                    girders = GirderParts.girder;
                }

                else if (save.loadout[13])

                {
                    girders = GirderParts.sideSkirts;
                }

                else if (save.loadout[14])

                {
                    girders = GirderParts.none;
                }
            }
            else{
                // disable things not needed for AI tanks
                GetComponent<CameraControl>().SetGeneralHUD(false);
                GetComponent<CameraControl>().SetAimHUD(false);
                cameraThirdPerson.SetActive(false);
                cameraAim.SetActive(false);
            }

            // Both sensitivities are stored negated. PlayerPrefs.GetFloat returns 0 for a missing
            // key, so sensitivity is 0 until the setting has been saved.
            sensitivity = -PlayerPrefs.GetFloat("sensitivity");
            sensitivityScoped = -PlayerPrefs.GetFloat("sensitivityScoped");
            sensitivityCurrent = sensitivity;

            // Runs after the saved loadout is read so the player's choices, not the inspector
            // defaults, are passed on.
            GameControl.SetLoadout(gameObject, tracks, girders, armorLevel, turret, barrel);

            // Barrel goes under the turret so it follows turret yaw. The aim camera, flash and
            // muzzle go under the barrel so they follow its pitch. Muzzle and camera sit 1.9 along
            // the barrel's local z, and the flash sits just behind at 1.85.
            barrelObject.transform.parent = turretObject.transform;
            cameraAim.transform.parent = barrelObject.transform;
            cameraAim.transform.localPosition = new Vector3(0, 0, 1.9f);

            muzzleFlash.transform.parent = barrelObject.transform;
            muzzleFlash.transform.localPosition = new Vector3(0, 0, 1.85f);

            muzzle.transform.parent = barrelObject.transform;
            muzzle.transform.localPosition = new Vector3(0, 0, 1.9f);

            // Phantom objects start at the turret so aiming begins from the tank's own position.
            phantomTarget.transform.position = turretObject.transform.position;
            phantomAim.transform.position = turretObject.transform.position;

            // apply stats to the tank
            GameControl.SetStats(this);
            // The flash mesh starts hidden; the third-person camera is the starting view for every
            // tank.
            muzzleFlash.GetComponent<MeshRenderer>().enabled = false;
            
            cameraAim.SetActive(false);

            // Change color based off team, also allows for two team games (only relevant to the player)
            GetComponent<TankColorSwap>().ChangeColor(isFriendly);

            // Only the player gets the starting weapon coroutine.
            if (isPlayer)
                StartCoroutine(GetComponent<Shooting>().NewWeapon());

            // Set last so health starts full at whatever healthMax is after the calls above.
            healthCurrent = healthMax;
        } else if (name == "Tower") {
            // Expects a child named "Tower Barrel"; Find returns null without it and .gameObject
            // then throws. Towers skip tankList, loadout and stats.
            barrelObject = transform.Find("Tower Barrel").gameObject;
            muzzleFlash.GetComponent<MeshRenderer>().enabled = false;

            // Change color based off team, also allows for two team games (only relevant to the player)
            GetComponent<TankColorSwap>().ChangeColor(isFriendly);
        }
    }
}

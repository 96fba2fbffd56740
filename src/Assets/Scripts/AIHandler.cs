/*
 * Sets up and drives a computer-controlled tower's stats and combat. Start fills range, reload
 * time, firing power, barrel turn speed, and the Initialization component's health and armor from
 * towerType, then scales them all once by difficultyModifier. Each frame, Update picks the nearest
 * living tank of the other side within range from GameControl.tankList, turns the barrel toward
 * it, and sets the Shooting component's fireNow flag once it is aimed. The Reloading coroutine and
 * the canShoot and reloading flags pace the shots, so at most one reload runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHandler : MonoBehaviour
{
    [Header("AI")]
    public bool isAI;
    /// <summary>
    /// Update resets this to Idle every frame and sets Attacking only while a target is in range;
    /// the other states are never assigned here.
    /// </summary>
    public AIState currentState;
    public TowerType towerType;

    public GameObject targetRotation, targetTank;
    public float range = 50;
    public float reloadSpeed = 5;
    public float power = 1;
    public float barrelRotation = 15;
    public float difficultyModifier = 1;

    /// <summary>
    /// Cached in Awake because Start writes health and armor into it, so it must be set before
    /// Start runs.
    /// </summary>
    private Initialization tank;
    /// <summary>
    /// Starts false, so the first shot waits one full reload after the first Update.
    /// </summary>
    private bool canShoot;
    /// <summary>
    /// Stops Update from starting a second Reloading coroutine while one is still waiting.
    /// </summary>
    private bool reloading;

    void Awake()
    {
        tank = GetComponent<Initialization>();
    }

    void Start()
    {
        // Each branch replaces the Inspector values. reloadSpeed is the number of seconds between
        // shots, and barrelRotation is degrees per second, as Reloading and Update use them.
        if (towerType == TowerType.Basic)
        {
            range = 100;
            reloadSpeed = 5;
            power = 1;
            tank.damageMod = 1;
            tank.healthMax = 250;
            tank.healthCurrent = 250;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 15;
        }
        else if (towerType == TowerType.Sniper)
        {
            range = 200;
            reloadSpeed = 10;
            power = 2;
            tank.damageMod = 1.5f;
            tank.healthMax = 100;
            tank.healthCurrent = 100;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 15;
        }
        else if (towerType == TowerType.Heavy)
        {
            range = 75;
            reloadSpeed = 6;
            power = 0.5f;
            tank.damageMod = 1;
            tank.healthMax = 400;
            tank.healthCurrent = 400;
            tank.armor = 100;
            tank.armorBlock = 0.25f;
            barrelRotation = 20;
        }
        else if (towerType == TowerType.Close)
        {
            range = 50;
            reloadSpeed = 0.25f;
            power = 1;
            tank.damageMod = 0.25f;
            tank.healthMax = 200;
            tank.healthCurrent = 200;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 30;
        }
        else if (towerType == TowerType.Support)
        {
            range = 125;
            reloadSpeed = 4;
            power = 1;
            tank.damageMod = 0.5f;
            tank.healthMax = 300;
            tank.healthCurrent = 300;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 20;
        }
        else if (towerType == TowerType.Spotter)
        {
            range = 150;
            reloadSpeed = 5;
            power = 1;
            tank.damageMod = 0.75f;
            tank.healthMax = 150;
            tank.healthCurrent = 150;
            tank.armor = 0;
            tank.armorBlock = 0;
            barrelRotation = 45;
        }

        // Runs after the per-type stats, so the modifier scales those values instead of being
        // overwritten by them.
        DifficultyModifier(difficultyModifier);
    }

    /// <summary>
    /// Multiplies range, power, damage, health, armor, block and turn speed by the modifier and
    /// divides the reload time by it, so a value above 1 makes a tower stronger and faster firing.
    /// Example: Basic with 1.5 gives range 150, reloadSpeed about 3.33 and health (int)(250 * 1.5)
    /// = 375, with the int casts truncating. Each call compounds on the current values, and a
    /// modifier of 0 makes reloadSpeed infinite.
    /// </summary>
    public void DifficultyModifier(float percentModifier)
    {
        range *= percentModifier;
        reloadSpeed /= percentModifier;
        power *= percentModifier;
        tank.damageMod *= percentModifier;
        tank.healthMax = (int) (tank.healthMax * percentModifier);
        tank.healthCurrent = (int) (tank.healthCurrent * percentModifier);
        tank.armor = (int) (tank.armor * percentModifier);
        tank.armorBlock = tank.armorBlock * percentModifier;
        barrelRotation *= percentModifier;
    }

    void Update()
    {
        // Player-controlled tanks skip all targeting and firing here.
        if (tank.isPlayer == false)
        {
            // Pushed every frame so that Shooting fires with this tower's scaled power.
            GetComponent<Shooting>().power = power;

            //Targeting
            //Try to find closest tank
            targetTank = null;
            currentState = AIState.Idle;
            foreach(Initialization t in GameControl.tankList)
            {
                if (t.isDead == false)
                {
                    // Friendly towers target non-friendly tanks and the reverse. Both branches
                    // otherwise do the same thing: they keep the closest in-range candidate found
                    // so far.
                    if (tank.isFriendly == true && t.isFriendly == false && Vector3.Distance(transform.position, t.transform.position) <= range)
                    {
                        if (targetTank != null)
                        {
                            // Strict less-than keeps the earlier tank in the list when two are at
                            // the same distance.
                            if (Vector3.Distance(transform.position, t.transform.position) < Vector3.Distance(transform.position, targetTank.transform.position))
                            {
                                targetTank = t.gameObject;
                            }
                        }
                        else
                        {
                            targetTank = t.gameObject;
                        }

                        currentState = AIState.Attacking;
                    }
                    else if (tank.isFriendly == false && t.isFriendly == true && Vector3.Distance(transform.position, t.transform.position) <= range)
                    {
                        if (targetTank != null)
                        {
                            if (Vector3.Distance(transform.position, t.transform.position) < Vector3.Distance(transform.position, targetTank.transform.position))
                            {
                                targetTank = t.gameObject;
                            }
                        }
                        else
                        {
                            targetTank = t.gameObject;
                        }

                        currentState = AIState.Attacking;
                    }
                }
            }

            //If it finds a target, rotate barrel towards it and try shoot
            if (targetTank != null)
            {
                // targetRotation serves as a helper whose LookAt gives the wanted angles; the
                // barrel then turns toward them gradually.
                targetRotation.transform.LookAt(targetTank.transform);

                // Turns at most barrelRotation * deltaTime degrees this frame, e.g. 15 degrees per
                // second at 60 fps is 0.25 degrees; roll is forced to 0.
                tank.barrelObject.transform.rotation = Quaternion.RotateTowards(tank.barrelObject.transform.rotation, Quaternion.Euler(targetRotation.transform.eulerAngles.x, targetRotation.transform.eulerAngles.y, 0), (barrelRotation * Time.deltaTime));

                // Only yaw is compared, with a tolerance of 1 degree, so the pitch may still be
                // turning when the shot fires.
                if (canShoot == true && Mathf.Abs(Mathf.DeltaAngle(tank.barrelObject.transform.eulerAngles.y, targetRotation.transform.eulerAngles.y)) <= 1)
                {
                    GetComponent<Shooting>().fireNow = true;
                    canShoot = false;
                }
            }

            //Reloading
            if(canShoot == false && reloading == false)
            {
                // Reloading runs whether or not a target exists, so an idle tower becomes ready
                // and fires as soon as it lines up with a new target.
                StartCoroutine(Reloading());
                reloading = true;
            }
        }
    }

    /// <summary>
    /// Waits the reloadSpeed in effect when the coroutine starts, then re-arms firing and clears
    /// the guard so Update can start the next reload after the next shot.
    /// </summary>
    IEnumerator Reloading()
    {
        yield return new WaitForSeconds(reloadSpeed);

        canShoot = true;
        reloading = false;
    }

    public enum AIState
    {
        Idle,
        Wandering,
        Attacking,
        Retreating,
        Dead
    }

    public enum TowerType
    {
        Basic,
        Sniper,
        Heavy,
        Close,
        Support,
        Spotter
    }
}

/*
 * Fires the selected weapon for a tank. The player charges power by holding the left mouse button
 * and fires on release, while setting fireNow with a preset power fires from the AI weapon list.
 * Both paths load the volley, per-volley projectile and spread figures, start ShootProjectiles,
 * spend one unit of inventory, and call NewWeapon once the count reaches zero. ShootProjectiles
 * sets tank.reloadTime and clears canShoot when it ends; the player's Update then runs Reloading,
 * which counts that time down before the next shot. tank.isCurrentlyShooting is shared state, and
 * NewWeapon waits on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shooting : MonoBehaviour
{
    /// <summary>
    /// Index into GameControl.WeaponList (AIWeaponList for AI) and into Inventory.WeaponCount.
    /// </summary>
    public int weapon;
    /// <summary>
    /// Captured when a volley starts, so the custom-weapon checks use the same index for the whole
    /// volley.
    /// </summary>
    int volleyWeapon;
    GameObject projectile;
    GameObject projectilePhysical;
    int volleyCount;
    int staggerCount;
    Initialization tank;
    /// <summary>
    /// Starts false, so the player's first Update runs Reloading before the first shot is allowed.
    /// </summary>
    bool canShoot;
    bool reloading;
    /// <summary>
    /// Charge from 0 to 1 that scales recoil and launch speed.
    /// </summary>
    public float power;
    float extraSpread;
    public bool fireNow;
    List<int> applicableWeapons;
    /// <summary>
    /// Waits until the current volley ends, then picks a weapon with a nonzero count, where
    /// negative counts also qualify. The "Random" preference picks uniformly among them; otherwise
    /// the lowest index wins.
    /// </summary>
    public IEnumerator NewWeapon()
    {
        applicableWeapons = new List<int>();
        yield return new WaitUntil(() => tank.isCurrentlyShooting == false);
        bool breaking = true;
        if (PlayerPrefs.GetString("AutoWeaponSelect") == "Random")
        {
            for (int i = 0; i < GameControl.WeaponList.GetLength(0); i++)
            {
                if (GetComponent<Inventory>().WeaponCount[i] != 0)
                {
                    applicableWeapons.Add(i);
                }
            }
            if (breaking)
            {
                //we can select random from here
                int randomIndex = UnityEngine.Random.Range(0,applicableWeapons.Count);
                weapon = applicableWeapons[randomIndex];
                breaking = false;
            }
        }
        else
        {
            if (breaking)
            {
                // The breaking flag stops the loop at the first match.
                for (int i = 0; i < GameControl.WeaponList.GetLength(0) && breaking; i++)
                {
                    if (GetComponent<Inventory>().WeaponCount[i] != 0)
                    {
                        weapon = i;
                        breaking = false;
                    }
                }
            }
        }
    }
    void Start()
    {
        tank = GetComponent<Initialization>();
    }

    // Update is called once per frame
    void Update()
    {
        // External trigger that fires at the preset power, without charging or checking reload.
        if (fireNow)
        {
            tank.power = power;
            fireNow = false;
            tank.isCurrentlyShooting = true;
            if (GetComponent<AIHandler>().isAI)
            {
                projectile = GameControl.AIWeaponList[weapon];
                volleyCount = GameControl.AIWeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                staggerCount = GameControl.AIWeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                extraSpread = GameControl.AIWeaponList[weapon].GetComponent<WeaponBasic>().spread;
            }
            else
            {
                projectile = GameControl.WeaponList[weapon];
                volleyCount = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                staggerCount = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                extraSpread = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().spread;
            }
            StartCoroutine(ShootProjectiles());
            tank.shotsUntilResupply--;
            // Counts of -1 or lower are never decremented, so they never reach zero.
            if (GetComponent<Inventory>().WeaponCount[weapon] > -1)
            {
                GetComponent<Inventory>().WeaponCount[weapon] -= 1;
            }
            if (GetComponent<Inventory>().WeaponCount[weapon] == 0)
            {
                StartCoroutine(NewWeapon());
            }
        }
        if (tank.isPlayer)
        {
            // The player path reloads projectile from the player list on every frame.
            projectile = GameControl.WeaponList[weapon];
            // Holding the button charges at 1 per second, so a full charge takes 1 s; the check
            // below clamps it at 1.
            if (Input.GetMouseButton(0) && canShoot == true && reloading == false && tank.isPlayer == true && power < 1 && tank.paused == false && tank.inventoryOpen == false && GetComponent<Inventory>().WeaponCount[weapon] != 0)
            {
                power += Time.deltaTime;
            }
            if (power > 1)
            {
                power = 1;
            }
            // A charge under 0.1 is discarded once the button is up, so taps shorter than 0.1 s
            // never fire.
            if (!Input.GetMouseButton(0) && power < 0.1f)
            {
                power = 0;
            }
            tank.power = power;
            // GetMouseButtonUp is true only on the frame the button is released.
            if (Input.GetMouseButtonUp(0) && canShoot == true && reloading == false && tank.isPlayer == true && power >= 0.1f && tank.paused == false && tank.inventoryOpen == false && tank.isCurrentlyShooting == false)
            {
                tank.isCurrentlyShooting = true;
                // A weapon named "Custom Weapon" takes its stats from this tank's
                // CustomWeaponCreation, with volleys and projectiles truncated to int.
                if (GameControl.WeaponList[weapon].name == "Custom Weapon")
                {
                    volleyCount = (int)GetComponent<CustomWeaponCreation>().volleys;
                    staggerCount = (int)GetComponent<CustomWeaponCreation>().projectiles;
                    extraSpread = GetComponent<CustomWeaponCreation>().spread;
                }
                else
                {
                    volleyCount = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().volleyCount;
                    staggerCount = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().projectileCount;
                    extraSpread = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>().spread;
                }
                StartCoroutine(ShootProjectiles());
                tank.shotsUntilResupply--;
                if (GetComponent<Inventory>().WeaponCount[weapon] > -1)
                {
                    GetComponent<Inventory>().WeaponCount[weapon] -= 1;
                }
                if (GetComponent<Inventory>().WeaponCount[weapon] == 0)
                {
                    StartCoroutine(NewWeapon());
                }
            }
            // The reloading flag is set at once inside Reloading, so only one countdown starts.
            if (canShoot == false && reloading == false)
            {
                StartCoroutine(Reloading());
            }
        }
    }
    /// <summary>
    /// Suppressed barrels skip the flash; otherwise a random roll of 15–344 degrees varies each
    /// flash, which shows for 0.05 s.
    /// </summary>
    IEnumerator MuzzleFlashDelay()
    {
        if (tank.barrel != Initialization.BarrelParts.suppressed)
        {
            tank.muzzleFlash.transform.Rotate(0, 0, Random.Range(15, 345));
            tank.muzzleFlash.GetComponent<MeshRenderer>().enabled = true;
        }
        yield return new WaitForSeconds(0.05f);
        if (tank.barrel != Initialization.BarrelParts.suppressed)
        {
            tank.muzzleFlash.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    IEnumerator Reloading()
    {
        reloading = true;
        // Takes one frame per pass until the time drops below zero; e.g. a reloadSpeed of 2 waits
        // about 2 s.
        while (tank.reloadTime >= 0)
        {
            tank.reloadTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        canShoot = true;
        reloading = false;
    }
    IEnumerator ShootProjectiles()
    {
        volleyWeapon = weapon;
        // Set when the volley starts, but the countdown only begins after the volley ends and
        // canShoot is false.
        tank.reloadTime = tank.reloadSpeed;
        tank.isCurrentlyShooting = true;
        for (int g = 0; g < volleyCount; g++)
        {
            // Each volley emits smoke and one recoil push opposite the barrel, scaled by power.
            tank.smokeBurst.Emit(20);
            if (GameControl.WeaponList[volleyWeapon].name == "Custom Weapon")
            {
                GetComponent<Rigidbody>().AddForce(-tank.barrelObject.transform.forward * GetComponent<CustomWeaponCreation>().recoil * tank.power, ForceMode.VelocityChange);
            }
            else
            {
                GetComponent<Rigidbody>().AddForce(-tank.barrelObject.transform.forward * projectile.GetComponent<WeaponBasic>().recoil * tank.power, ForceMode.VelocityChange);
            }

            for (int x = 0; x < staggerCount; x++)
            {
                StartCoroutine(MuzzleFlashDelay());
                // The spread half-angle is accuracy×(speed/maxSpeed)×0.25, capped at accuracy/2,
                // plus extraSpread/2. E.g. accuracy 8, speed 10, maxSpeed 20 and spread 4 give 1+2
                // = 3, so each axis gets a random ±3 degrees.
                float randomRangeA = tank.accuracy * ((tank.velocity / tank.maxSpeed) * 0.5f) / 2;
                if (randomRangeA > tank.accuracy / 2)
                {
                    randomRangeA = tank.accuracy / 2; //clamps it so it can't get more scattery than you want
                }
                randomRangeA += extraSpread / 2;
                float randomRangeB = UnityEngine.Random.Range(-randomRangeA, randomRangeA);
                float randomRangeC = UnityEngine.Random.Range(-randomRangeA, randomRangeA);
                projectilePhysical = Instantiate(projectile);
                projectilePhysical.transform.position = tank.muzzle.transform.position;
                projectilePhysical.transform.rotation = tank.muzzle.transform.rotation;
                projectilePhysical.transform.Rotate(randomRangeB, randomRangeC, 0);
                // The projectile inherits the tank's velocity, then gets a forward impulse of
                // speed×power.
                projectilePhysical.GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
                projectilePhysical.GetComponent<WeaponBasic>().parentTank = this.gameObject;
                projectilePhysical.GetComponent<WeaponBasic>().parentInit = tank;
                if (GameControl.WeaponList[volleyWeapon].name == "Custom Weapon")
                {
                    projectilePhysical.GetComponent<WeaponBasic>().damage = Mathf.RoundToInt(GetComponent<CustomWeaponCreation>().damage * tank.damageMod);
                    projectilePhysical.GetComponent<Rigidbody>().AddForce(projectilePhysical.transform.forward * GetComponent<CustomWeaponCreation>().speed * tank.power, ForceMode.VelocityChange);
                    projectilePhysical.GetComponent<WeaponBasic>().speed = GetComponent<CustomWeaponCreation>().speed * power;
                }
                else
                {
                    // Reads damage from the spawned copy, scales it by damageMod and rounds it,
                    // leaving the prefab's value unchanged.
                    projectilePhysical.GetComponent<WeaponBasic>().damage = Mathf.RoundToInt(projectilePhysical.GetComponent<WeaponBasic>().damage * tank.damageMod);
                    projectilePhysical.GetComponent<Rigidbody>().AddForce(projectilePhysical.transform.forward * projectile.GetComponent<WeaponBasic>().speed * tank.power, ForceMode.VelocityChange);
                    projectilePhysical.GetComponent<WeaponBasic>().speed *= power;
                }
            }
            // Waits between volleys but not after the last one; non-custom weapons read
            // volleyDelay from the last projectile spawned.
            if (g < volleyCount - 1 && GameControl.WeaponList[volleyWeapon].name == "Custom Weapon")
            {
                yield return new WaitForSeconds(GetComponent<CustomWeaponCreation>().volleyDelay);
            }
            else if(g < volleyCount - 1)
            {
                yield return new WaitForSeconds(projectilePhysical.GetComponent<WeaponBasic>().volleyDelay);

            }
        }
        // Resets the charge, releases the shooting lock for NewWeapon, and clears canShoot so the
        // player's Update starts reloading.
        power = 0;
        tank.isCurrentlyShooting = false;
        canShoot = false;
        tank.smokePlume.Play();
    }
}

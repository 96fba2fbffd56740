/*
 * Applies damage to whatever this object is (a tank, tower, range target or health dispenser) and
 * plays its damage and death effects. DamageTank is the entry point. It picks a branch by whether
 * an Initialization or a DispenserHandler component is present, lowers health, spawns floating
 * damage numbers, then hands off to a death check chosen by the object's name. DeathCheck and
 * TowerDeathCheck go on to DeathKill or DeathExtreme, which detach parts as physics bodies. All of
 * them share the Initialization reference cached in Start, so Start must run before any damage
 * arrives. Update drives the low-health smoke and fire emitters and an inspector debug trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Deaths : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned for every floating number. It must carry TextMeshPro, DamageNumber and
    /// Rigidbody components, because each spawn path reads all three.
    /// </summary>
    public GameObject damageNumber;
    [Header("Debug Damage")]
    public bool dealDamage;
    /// <summary>
    /// Only used by the inspector debug trigger, as the dealtByTank argument.
    /// </summary>
    public bool isTankDamage;
    public float damageToDeal;

    /// <summary>
    /// Cached once in Start; the death and effect methods read it without a null check.
    /// </summary>
    private Initialization tank;
    /// <summary>
    /// Holds only the most recently spawned number; each spawn overwrites it.
    /// </summary>
    private GameObject dmgNum;
    /// <summary>
    /// The two flags record whether each emitter is playing, so Play and Stop run only when health
    /// crosses a threshold, not every frame.
    /// </summary>
    private bool smokeEngineB;
    private bool fireEngineB;
    /// <summary>
    /// Fraction of healthMax that the killing hit must reach to trigger DeathExtreme. With
    /// healthMax 200 and 0.25, a final hit of 50 or more qualifies.
    /// </summary>
    public float deathExtremeThreshold = .25f;

    private void Start()
    {
        tank = GetComponent<Initialization>();
    }

    private void Update()
    {
        // Range targets and dispensers skip the emitter logic.
        if (name == "Tonk" || name == "Tower")
        {
            // Resetting the rotation every frame keeps both emitters at the same world orientation
            // however the hull turns.
            tank.smokeEngine.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            tank.fireEngine.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

            // With healthMax 200, smoke starts at 50 health or less. Healing above 50 stops it.
            if (tank.healthCurrent <= tank.healthMax * .25f && !smokeEngineB)
            {
                tank.smokeEngine.Play();
                smokeEngineB = true;
            }
            else if (smokeEngineB && tank.healthCurrent > tank.healthMax * .25f)
            {
                tank.smokeEngine.Stop();
                smokeEngineB = false;
            }

            // With healthMax 200, fire starts at 20 health or less. Smoke keeps running as well,
            // since its own threshold is also met.
            if (tank.healthCurrent <= tank.healthMax * .1f && !fireEngineB)
            {
                tank.fireEngine.Play();
                fireEngineB = true;
            }
            else if (fireEngineB && tank.healthCurrent > tank.healthMax * .1f)
            {
                tank.fireEngine.Stop();
                fireEngineB = false;
            }
        }

        if (dealDamage)
        {
            // The flag is cleared first so one tick in the inspector deals damage exactly once.
            dealDamage = false;
            DamageTank(damageToDeal, isTankDamage);
        }
    }

    /// <summary>
    /// Negative damageDealt heals, with health capped at healthMax, and shows a green number.
    /// ignoreArmor and non-positive damage both skip the armor path.
    /// </summary>
    public void DamageTank(float damageDealt, bool dealtByTank = true, bool ignoreArmor = false)
    {
        // The presence check uses GetComponent, but the code below uses the field cached in Start.
        if (GetComponent<Initialization>() != null)
        {
            // Once dead, a tank or tower ignores further hits and spawns no numbers.
            if (!tank.isDead)
            {
                int dmgToDeal;

                // Armor only works while armorBlock and armor are both positive. Once armor
                // reaches 0, full damage passes through.
                if (tank.armorBlock > 0 && tank.armor > 0 && !ignoreArmor && damageDealt > 0)
                {
                    // Example: damageDealt 40 with armorBlock 0.25 gives health damage round(40 ×
                    // 0.75) = 30. Armor then loses the full 40, clamped at 0.
                    dmgToDeal = Mathf.RoundToInt(damageDealt * (1f - tank.armorBlock));
                    tank.armor -= Mathf.RoundToInt(damageDealt);
                    if (tank.armor < 0) { tank.armor = 0; }

                    // The blue number shows the raw hit taken by armor, not the reduced health
                    // damage. A second number follows below.
                    dmgNum = Instantiate(damageNumber);
                    dmgNum.GetComponent<TextMeshPro>().color = Color.blue;
                    dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                    dmgNum.SetActive(true);

                    dmgNum.GetComponent<DamageNumber>().tank = tank;

                    dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(damageDealt);
                    // Random.Range with ints excludes the upper bound, so the x and z offsets are
                    // -4 to 3 and the upward push is 2 or 3.
                    dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(Random.Range(-6, 2) + 2, Random.Range(2, 4), Random.Range(-6, 2) + 2), ForceMode.Impulse);
                }
                else
                {
                    dmgToDeal = Mathf.RoundToInt(damageDealt);
                }

                // Subtracting a negative value heals. The clamp on the next line stops healing
                // past healthMax.
                tank.healthCurrent -= dmgToDeal;
                if (tank.healthCurrent > tank.healthMax) { tank.healthCurrent = tank.healthMax; }

                // The death handling is picked by exact GameObject name. Any other name just loses
                // health.
                if (transform.name == "Tonk")
                {
                    DeathCheck(dmgToDeal, dealtByTank);
                }
                else if (transform.name == "Target")
                {
                    GetComponent<RangeTarget>().CheckDeath();
                }
                else if (transform.name == "Tower")
                {
                    TowerDeathCheck(dmgToDeal);
                }

                // This number is spawned for every hit on a live tank, tower or target, including
                // armored hits that already spawned a blue one.
                dmgNum = Instantiate(damageNumber);
                dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                dmgNum.SetActive(true);

                dmgNum.GetComponent<DamageNumber>().tank = tank;

                if (dmgToDeal >= 0)
                {
                    dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(dmgToDeal);
                }
                else
                {
                    // Healing is shown as a positive number in green. Example: dmgToDeal -15
                    // displays 15.
                    dmgNum.GetComponent<DamageNumber>().damage = -Mathf.RoundToInt(dmgToDeal);
                    dmgNum.GetComponent<TextMeshPro>().color = Color.green;
                }

                dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(Random.Range(-6, 2) + 2, Random.Range(2, 4), Random.Range(-6, 2) + 2), ForceMode.Impulse);
            }
        }
        else if (GetComponent<DispenserHandler>() != null)
        {
            // Dispensers have no armor. They also have no isDead guard here, so hits after death
            // still lower health and spawn numbers, while HealthDispenserDeathCheck runs its
            // effects only once.
            DispenserHandler dispenser = GetComponent<DispenserHandler>();

            dispenser.healthCurrent -= Mathf.RoundToInt(damageDealt);
            if (dispenser.healthCurrent > dispenser.healthMax) { dispenser.healthCurrent = dispenser.healthMax; }

            dmgNum = Instantiate(damageNumber);
            dmgNum.transform.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
            dmgNum.SetActive(true);

            dmgNum.GetComponent<DamageNumber>().disp = dispenser;

            if (Mathf.RoundToInt(damageDealt) >= 0)
            {
                dmgNum.GetComponent<DamageNumber>().damage = Mathf.RoundToInt(damageDealt);
            }
            else
            {
                dmgNum.GetComponent<DamageNumber>().damage = -Mathf.RoundToInt(damageDealt);
                dmgNum.GetComponent<TextMeshPro>().color = Color.green;
            }

            dmgNum.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(Random.Range(-6, 2) + 2, Random.Range(2, 4), Random.Range(-6, 2) + 2), ForceMode.Impulse);

            // Runs after the number is spawned, so the killing hit still shows its value.
            HealthDispenserDeathCheck(Mathf.RoundToInt(damageDealt));
        }
    }

    public void DeathCheck(int damageDealt, bool dealtByTank = true)
    {
        // The isDead guard keeps the death effects, list removal and UI teardown to a single run.
        if (tank.healthCurrent <= 0 && !tank.isDead)
        {
            // Taking the tank out of the shared GameControl list happens before any effect plays.
            GameControl.tankList.Remove(GetComponent<Initialization>());

            tank.fireball.Emit(50);
            tank.explosionShrapnel.Emit(10);
            tank.shrapnel.Emit(5);
            SetDeadMaterial();

            // The part break-up only happens when another tank dealt the hit. Otherwise the tank
            // turns dark and immobile but keeps its parts attached.
            if (damageDealt >= tank.healthMax * deathExtremeThreshold & dealtByTank)
            {
                DeathExtreme();
            }
            else if (dealtByTank)
            {
                DeathKill();
            }

            // The hull is made much heavier, and isDead is set only after the effect methods have
            // run.
            tank.GetComponent<Rigidbody>().mass = 750;
            tank.isDead = true;

            tank.GetComponent<Movement>().DestroyWheels();

            transform.GetComponent<Movement>().enabled = false;
            transform.GetComponent<Shooting>().enabled = false;

            // The player keeps the camera but leaves scope view. AI tanks lose their floating
            // health and armor bars, and the name label moves down to 1.75 to fill the gap.
            if (tank.isPlayer)
            {
                tank.GetComponent<CameraControl>().ScopeOut();
            }
            else
            {
                Destroy(tank.healthDisplayBorder);
                Destroy(tank.healthDisplayBackground);
                Destroy(tank.healthDisplayBar);
                Destroy(tank.healthDisplayText);
                Destroy(tank.armorDisplayBorder);
                Destroy(tank.armorDisplayBackground);
                Destroy(tank.armorDisplayBar);
                Destroy(tank.armorDisplayText);
                tank.usernameDisplay.transform.localPosition = new Vector3(0, 1.75f, 0);
            }
        }
    }

    /// <summary>
    /// Unlike DeathCheck, the tower breaks apart whoever dealt the hit. It is not removed from
    /// GameControl.tankList, and only its Shooting component is disabled.
    /// </summary>
    public void TowerDeathCheck(int damageDealt)
    {
        if (tank.healthCurrent <= 0 && !tank.isDead)
        {
            tank.fireball.Emit(50);
            tank.explosionShrapnel.Emit(10);
            tank.shrapnel.Emit(5);
            SetDeadMaterial();

            if (damageDealt >= tank.healthMax * deathExtremeThreshold)
            {
                DeathExtreme();
            }
            else
            {
                DeathKill();
            }

            tank.isDead = true;

            transform.GetComponent<Shooting>().enabled = false;

            Destroy(tank.healthDisplayBorder);
            Destroy(tank.healthDisplayBackground);
            Destroy(tank.healthDisplayBar);
            Destroy(tank.healthDisplayText);
            Destroy(tank.armorDisplayBorder);
            Destroy(tank.armorDisplayBackground);
            Destroy(tank.armorDisplayBar);
            Destroy(tank.armorDisplayText);
        }
    }

    /// <summary>
    /// Uses the dispenser's own fields instead of the cached tank. It emits more shrapnel than the
    /// tank paths, 10 instead of 5.
    /// </summary>
    public void HealthDispenserDeathCheck(int damageDealt)
    {
        DispenserHandler hd = GetComponent<DispenserHandler>();

        if (hd.healthCurrent <= 0 && !hd.isDead)
        {
            hd.fireball.Emit(50);
            hd.explosionShrapnel.Emit(10);
            hd.shrapnel.Emit(10);

            hd.isDead = true;

            hd.SetColorDead();

            Destroy(hd.healthDisplayBorder);
            Destroy(hd.healthDisplayBackground);
            Destroy(hd.healthDisplayBar);
            Destroy(hd.healthDisplayText);
            Destroy(hd.liquidDisplayBorder);
            Destroy(hd.liquidDisplayBackground);
            Destroy(hd.liquidDisplayBar);
            Destroy(hd.liquidDisplayText);

            // Requires a child named "Range Circle". Find returns null if none exists, and reading
            // gameObject would then throw.
            Destroy(hd.transform.Find("Range Circle").gameObject);
        }
    }

    /// <summary>
    /// Milder death: only the turret, or the barrel on turretless tanks and towers, is launched,
    /// and the hull stays whole.
    /// </summary>
    public void DeathKill()
    {
        SetDeadMaterial();
        tank.shrapnel.Emit(5);

        if (name == "Tonk")
        {
            // A turretless tank has no turret to throw, so it launches the barrel and returns
            // early.
            if (tank.turret == Initialization.TurretParts.none)
            {
                tank.barrelObject.AddComponent<Rigidbody>();
                // AddRelativeForce expects local coordinates, so the tank's forward vector is
                // first converted into the barrel's space. The impulse then points along the
                // hull's forward at 15 to 24 units.
                tank.barrelObject.GetComponent<Rigidbody>().AddRelativeForce(tank.barrelObject.transform.worldToLocalMatrix.MultiplyVector(transform.forward) * Random.Range(15, 25), ForceMode.Impulse);
                tank.barrelObject.GetComponent<Rigidbody>().mass = 100;

                GameObject tempSmokeTrail = Instantiate(tank.smokeTrail, tank.barrelObject.transform);
                tempSmokeTrail.gameObject.GetComponent<ParticleSystem>().Play();

                return;
            }

            GameObject turretSmokeTrail = Instantiate(tank.smokeTrail, tank.turretObject.transform);
            turretSmokeTrail.gameObject.GetComponent<ParticleSystem>().Play();
            tank.turretObject.AddComponent<Rigidbody>();
            // Adds a small random tilt of -5 to 4 degrees per axis before the turret is pushed up
            // by 10 to 19 and spun by -15 to 14 around two axes.
            tank.turretObject.transform.localEulerAngles = new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5));
            tank.turretObject.GetComponent<Rigidbody>().AddRelativeForce(tank.turretObject.transform.up * Random.Range(10, 20), ForceMode.Impulse);
            tank.turretObject.GetComponent<Rigidbody>().AddRelativeTorque(tank.turretObject.transform.up * Random.Range(-15, 15), ForceMode.Impulse);
            tank.turretObject.GetComponent<Rigidbody>().AddRelativeTorque(tank.turretObject.transform.right * Random.Range(-15, 15), ForceMode.Impulse);

            // Open turrets end up with mass 300 and closed ones with 250. The return keeps the 250
            // line from overwriting 300.
            if (tank.turret == Initialization.TurretParts.open)
            {
                tank.turretObject.GetComponent<Rigidbody>().mass = 300;
                return;
            }

            tank.turretObject.GetComponent<Rigidbody>().mass = 250;
        }
        else if (name == "Tower")
        {
            tank.barrelObject.AddComponent<Rigidbody>();
            tank.barrelObject.GetComponent<Rigidbody>().AddRelativeForce(tank.barrelObject.transform.worldToLocalMatrix.MultiplyVector(transform.forward) * Random.Range(15, 25), ForceMode.Impulse);
            tank.barrelObject.GetComponent<Rigidbody>().mass = 100;

            GameObject tempSmokeTrail = Instantiate(tank.smokeTrail, tank.barrelObject.transform);
            tempSmokeTrail.gameObject.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Breaks the whole model apart: every surviving entry in partList becomes its own physics
    /// body.
    /// </summary>
    public void DeathExtreme()
    {
        SetDeadMaterial();
        tank.shrapnel.Emit(10);

        if (name == "Tonk")
        {
            foreach (GameObject go in tank.partList)
            {
                if (go != null)
                {
                    // Each part is placed directly under the root and given the "Projectile" tag
                    // before it gets its own collider and Rigidbody.
                    go.transform.parent = transform;
                    go.tag = "Projectile";

                    GameObject tempSmokeTrail = Instantiate(tank.smokeTrail, go.transform);
                    tempSmokeTrail.gameObject.GetComponent<ParticleSystem>().Play();

                    go.GetComponent<MeshCollider>().enabled = true;
                    go.AddComponent<Rigidbody>();

                    // The mass comes from the exact part name. A name not listed keeps the default
                    // Rigidbody mass of 1, so it flies much farther.
                    if (go.name == "Armor - Back")
                    {
                        go.GetComponent<Rigidbody>().mass = 75;
                    }
                    else if (go.name == "Armor - Front")
                    {
                        go.GetComponent<Rigidbody>().mass = 75;
                    }
                    else if (go.name == "Armor - Left")
                    {
                        go.GetComponent<Rigidbody>().mass = 25;
                    }
                    else if (go.name == "Armor - Right")
                    {
                        go.GetComponent<Rigidbody>().mass = 25;
                    }
                    else if (go.name == "Armor - Front Corner L")
                    {
                        go.GetComponent<Rigidbody>().mass = 20;
                    }
                    else if (go.name == "Armor - Front Corner R")
                    {
                        go.GetComponent<Rigidbody>().mass = 20;
                    }
                    else if (go.name == "Armor - Lower Glacis Back")
                    {
                        go.GetComponent<Rigidbody>().mass = 75;
                    }
                    else if (go.name == "Armor - Lower Glacis Front")
                    {
                        go.GetComponent<Rigidbody>().mass = 75;
                    }
                    else if (go.name == "Armor - Top B")
                    {
                        go.GetComponent<Rigidbody>().mass = 80;
                    }
                    else if (go.name == "Armor - Top F")
                    {
                        go.GetComponent<Rigidbody>().mass = 30;
                    }
                    else if (go.name == "Armor - Top Corner L")
                    {
                        go.GetComponent<Rigidbody>().mass = 25;
                    }
                    else if (go.name == "Armor - Top Corner R")
                    {
                        go.GetComponent<Rigidbody>().mass = 25;
                    }
                    else if (go.name == "Armor - Top Full")
                    {
                        go.GetComponent<Rigidbody>().mass = 150;
                    }
                    else if (go.name == "Barrel - Standard")
                    {
                        go.GetComponent<Rigidbody>().mass = 100;
                    }
                    else if (go.name == "Barrel - Suppressed")
                    {
                        go.GetComponent<Rigidbody>().mass = 100;
                    }
                    else if (go.name == "Girder - L" || go.name == "Girder - R" || go.name == "Girder - Side Skirt L" || go.name == "Girder - Side Skirt R")
                    {
                        go.GetComponent<Rigidbody>().mass = 40;
                    }
                    else if (go.name == "Turret - Closed")
                    {
                        go.GetComponent<Rigidbody>().mass = 200;
                    }
                    else if (go.name == "Turret - None")
                    {
                        go.GetComponent<Rigidbody>().mass = 40;
                    }
                    else if (go.name == "Turret - Open")
                    {
                        go.GetComponent<Rigidbody>().mass = 150;
                    }
                    else if (go.name == "Wheels - Bare L1" || go.name == "Wheels - Bare L2" || go.name == "Wheels - Bare L3" || go.name == "Wheels - Bare L4" || go.name == "Wheels - Bare L5" || go.name == "Wheels - Bare R1" || go.name == "Wheels - Bare R2" || go.name == "Wheels - Bare R3" || go.name == "Wheels - Bare R4" || go.name == "Wheels - Bare R5")
                    {
                        go.GetComponent<Rigidbody>().mass = 10;
                    }
                    else if (go.name == "Wheels - L1" || go.name == "Wheels - L2" || go.name == "Wheels - L3" || go.name == "Wheels - L4" || go.name == "Wheels - L5" || go.name == "Wheels - LB" || go.name == "Wheels - LF" || go.name == "Wheels - R1" || go.name == "Wheels - R2" || go.name == "Wheels - R3" || go.name == "Wheels - R4" || go.name == "Wheels - R5" || go.name == "Wheels - RB" || go.name == "Wheels - RF")
                    {
                        go.GetComponent<Rigidbody>().mass = 5;
                    }

                    // The impulse is 10 to 24, from the tank's centre with radius 3 and no upward
                    // modifier. Parts farther than 3 units from the centre get no push.
                    go.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(10, 25), tank.transform.position, 3, 0f, ForceMode.Impulse);
                }
            }
        }
        else if (name == "Tower")
        {
            foreach (GameObject go in tank.partList)
            {
                if (go != null)
                {
                    go.transform.parent = transform;
                    go.tag = "Projectile";

                    GameObject tempSmokeTrail = Instantiate(tank.smokeTrail, go.transform);
                    // The tower's trails are moved to each part's origin, while the tank path
                    // leaves them at the prefab's own offset.
                    tempSmokeTrail.transform.localPosition = Vector3.zero;
                    tempSmokeTrail.gameObject.GetComponent<ParticleSystem>().Play();

                    go.GetComponent<MeshCollider>().enabled = true;
                    go.AddComponent<Rigidbody>();

                    if (go.name == "Tower Cap")
                    {
                        go.GetComponent<Rigidbody>().mass = 250;
                    }
                    else
                    if (go.name == "Tower Barrel")
                    {
                        go.GetComponent<Rigidbody>().mass = 100;
                    }

                    // Tower parts are thrown harder than tank parts, with an impulse of 25 to 49.
                    go.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(25, 50), tank.transform.position, 3, 0f, ForceMode.Impulse);
                }
            }
        }
    }

    /// <summary>
    /// Both the root renderer and every part must have a Renderer. Null parts are skipped, but
    /// missing renderers are not.
    /// </summary>
    public void SetDeadMaterial()
    {
        GetComponent<Renderer>().material = GameControl.gc.deadC;
        foreach (GameObject go in tank.partList)
        {
            if (go != null)
            {
                go.GetComponent<Renderer>().material = GameControl.gc.deadC;
            }
        }

        if (name == "Tower")
        {
            // The tower's second material slot is dark too. Renderer.materials returns a copy, so
            // the edited array must be assigned back, and the renderer needs at least two
            // materials.
            Material[] mat = GetComponent<Renderer>().materials;
            mat[1] = GameControl.gc.deadC;
            GetComponent<Renderer>().materials = mat;
        }
    }
}

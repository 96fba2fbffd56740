/*
 * Drives a single fired shell from spawn to destruction. Start works out the shell's weapon tree
 * from its name, copies the firing tank's custom settings when that tank has the Custom Weapon
 * selected, rolls the random extra damage and blast size, shrinks the shell and may start its
 * lifetime timer. FixedUpdate grows, steers and accelerates the shell each physics step, and fires
 * apex, proximity and vertical-strike effects. A collision or timer calls Explode. Explode either
 * spends a bounce or spawns the blast sphere and damages eligible targets through ExplosionDamage,
 * then ExplosionDelay splits and destroys the shell. bounceNumber, damage, waitSplit, hitList and
 * nearbyLimit are shared between these steps and change as the shell lives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System;

public class WeaponBasic : MonoBehaviour
{
    [Header("General")]
    public Sprite image;
    public string description;
    public string weaponName;
    public int xpRequired = 0;
    public int sinesRequired = 0;
    public int damage = 0;
    public Material explosionColor;
    public float explosionSize = 0f;
    public float explosionSizeVariance = 0f;
    public float explosionPower = 2;
    /// <summary>
    /// Any shell below this height is destroyed on the next physics step.
    /// </summary>
    public int cleanupHeight = -100;
    public bool obtainable = true;
    /// <summary>
    /// Besides its own launch, Split uses this shell's speed as the impulse for every child it
    /// spawns.
    /// </summary>
    public float speed = 100;
    public float volleyDelay = 0;
    /// <summary>
    /// Split reads each child's own spread to tilt it between -spread and +spread degrees on each
    /// axis.
    /// </summary>
    public float spread = 0;
    public float recoil = 2;

    [Header("Multishot/Volleys")]
    public int volleyCount = 1;
    public int projectileCount = 1;
    public List<GameObject> splitObjects = new List<GameObject>();
    public List<GameObject> apexShootSplitObjects = new List<GameObject>();

    [Space(5)]
    public float lifeTime = -1;
    /// <summary>
    /// When the timer ends, true explodes the shell and false only destroys it.
    /// </summary>
    public bool explodeOnExpire = true;

    [Space(5)]
    public float gravityModifier = 1;
    [Space(5)]
    public float accelerates = -1;

    [Space(10), Header("Special")]
    public bool onHitInstantiate;
    public bool onExplodeInstantiate;
    public GameObject instantiateObject;
    [Space(5)]
    public bool onHitSplit;
    public bool onExplodeSplit;
    public int splitNumber;
    [Space(5)]
    public bool onHitBounce;
    public bool explodeOnBounce;
    /// <summary>
    /// Spent one at a time by Explode or ExplosionDelay. The shell is destroyed only once
    /// ExplosionDelay finds it at 0.
    /// </summary>
    public int bounceNumber;
    public int bounceDamageBoost;
    [Space(5)]
    public bool onApex;
    public bool apexStop;
    public bool apexExplode;
    public bool apexShoot;
    public bool apexSplit;
    public int apexShootSplitCount;
    public bool startLifeTimeOnHit;
    public bool startLifeTimeOnStick;
    [Space(5)]
    public bool onHitStick;
    public bool onlyStickTonk;
    [Space(5)]
    public int damageRange;

    [Space(5), Tooltip("Whether the shot follows the camera")]
    public bool guided;
    public float guidedRotateSpeed;
    [Space(5)]
    public bool tracking;
    public float trackingRange;
    public float trackingRotateSpeed;
    [Space(5)]
    public bool ignoresGround;
    [Space(5)]
    public bool ignoresArmor;
    [Space(5)]
    public bool proximityExplode;
    [Space(5)]
    public bool teleportHit;
    public float teleportDistance;
    public bool teleportSpecific;
    public float teleportYMinimum;
    public float teleportYMaximum;
    [Space(5)]
    public bool hitsNearby;
    public float nearbyDistance;
    /// <summary>
    /// -1 means no limit: it is counted down only while above 0, and shocks stop only at exactly 0.
    /// </summary>
    public int nearbyLimit = -1;
    [Space(5)]
    public bool inflictDebuff;
    public GameControl.Debuffs debuff;
    public float debuffStrength;
    public float debuffDuration;
    [Space(5)]
    public bool damageOverTime;
    public int DOTHits;
    public int DOTDamage;
    public int DOTRange;
    public float DOTDelay;
    [Space(5)]
    public bool teleportSelfToHit;
    [Space(5)]
    public bool hitWithoutYAxis;
    public float hitWithoutYSpeed;



    [Header("Read Only")]
    [Space(10)]
    public GameObject parentTank;
    public Initialization parentInit;
    public Vector3 finalScale;
    /// <summary>
    /// Instance IDs of target roots this shell has already damaged. A tank with several colliders
    /// inside one blast, or met again by a later explosion, takes the direct damage only once.
    /// </summary>
    public List<int> hitList;
    public bool exploded;
    /// <summary>
    /// Holds ExplosionDelay before the destroy until Split has run. Start sets it only when
    /// onExplodeSplit is on.
    /// </summary>
    public bool waitSplit;
    /// <summary>
    /// The height at the end of the last physics step; apex detection compares against it.
    /// </summary>
    public float previousApexY;
    public bool apexActivated;
    /// <summary>
    /// The empty object the shell hangs from after sticking. FixedUpdate copies its position and
    /// rotation to the shell.
    /// </summary>
    GameObject stickObj;
    /// <summary>
    /// Index into SaveInfo.treeXP that damage XP goes to, found from the bracket in the object's
    /// name.
    /// </summary>
    int tree;
    public float trackingMinDistance = 999999f;
    public Transform trackingTarget;
    /// <summary>
    /// Cleared after the first vertical strike, so the shell redirects only once.
    /// </summary>
    public bool canHitWithoutY = true;
    public RaycastHit hitWithoutYHit;
    public float randomExplosionSize;
    public int randomDamage;

    /// <summary>
    /// Activates the projectile's explosion
    /// </summary>
    void Explode()
    {
        // Spends a bounce while any are left, unless explodeOnBounce makes every hit explode.
        // Damage grows by bounceDamageBoost per bounce, and onHitSplit can still fire shards on
        // each bounce.
        if (onHitBounce && bounceNumber > 0 && !explodeOnBounce)
        {
            bounceNumber -= 1;

            damage += bounceDamageBoost;

            if (bounceNumber == 0)
            {
                onHitBounce = false;
            }

            if (onHitSplit)
            {
                Split(splitObjects, splitNumber);
            }
        }

        else
        if (!onHitBounce || explodeOnBounce)
        {
            // Explodes when bounces are off or explodeOnBounce is set. Once bounces run out,
            // onHitBounce is false, so the next hit takes this path.
            if (onHitInstantiate)
            {
                GameObject go = Instantiate(instantiateObject, transform);
                go.transform.parent = null;
            }
            if (teleportSelfToHit)
            {
                parentTank.transform.position = transform.position;
            }

            // A visual sphere only. Its SphereCollider is destroyed, and Explosion gets the same
            // radius used for the damage check below.
            GameObject explosion = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            explosion.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            explosion.AddComponent<Explosion>();
            explosion.GetComponent<Explosion>().size = explosionSize + randomExplosionSize;
            Destroy(explosion.GetComponent<SphereCollider>());
            explosion.transform.parent = null;
            // Begins almost invisibly small at the shell's position; the Explosion component
            // receives the size to reach.
            explosion.transform.localScale = new Vector3(.01f, .01f, .01f);
            explosion.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            explosion.transform.position = transform.position;
            explosion.GetComponent<Renderer>().material = explosionColor;

            // Colliders within the rolled blast radius, nearest first. One target can show up
            // several times through its colliders, and hitList stops repeats.
            foreach (Collider hit in (Physics.OverlapSphere(transform.position, explosionSize + randomExplosionSize).OrderBy(hit => Vector3.Distance(transform.position, hit.transform.position))).ToArray())
            {
                if (hit.transform.root.name == "Tonk" || hit.transform.root.name == "Target" || hit.transform.root.name == "Tower")
                {
                    // Friendly shells hit unfriendly targets; friendly targets are hit by
                    // unfriendly shells, or by anyone when friendlyFire is on. A collider on the
                    // firing tank's own object is also hit.
                    if (hit.transform.root.GetComponent<Initialization>().isFriendly == false && parentInit.isFriendly == true)
                    {
                        ExplosionDamage(hit);
                    }
                    else if (hit.transform.root.GetComponent<Initialization>().isFriendly == true && GameControl.friendlyFire == true)
                    {
                        ExplosionDamage(hit);
                    }
                    else if (hit.transform.root.GetComponent<Initialization>().isFriendly == true && parentInit.isFriendly == false)
                    {
                        ExplosionDamage(hit);
                    }
                    else if (hit.gameObject == parentTank)
                    {
                        ExplosionDamage(hit);
                    }

                    // For each collider in the blast on a tank, target or tower, the shell looks
                    // for tanks of the other side, or the firing tank, within nearbyDistance. Only
                    // tanks not already in hitList take damage, and each of those uses up one of
                    // nearbyLimit.
                    if (hitsNearby && nearbyLimit != 0)
                    {
                        foreach (Collider _hit in (Physics.OverlapSphere(transform.position, nearbyDistance).OrderBy(x => Vector3.Distance(transform.position, x.transform.position))).ToArray())
                        {
                            if (_hit.transform.root.name == "Tonk" && nearbyLimit != 0)
                            {
                                Initialization init = _hit.transform.root.GetComponent<Initialization>();
                                if ((init.isFriendly == false && parentInit.isFriendly == true) || init.gameObject == parentTank)
                                {
                                    ExplosionDamage(_hit, true);
                                }
                                else if (init.isFriendly == true && parentInit.isFriendly == false)
                                {
                                    ExplosionDamage(_hit, true);
                                }
                            }
                        }
                    }
                }

                else if (hit.transform.root.name == "Health Dispenser")
                {
                    // Dispensers are compared by their DispenserHandler's friendly flag. The
                    // friendlyFire and own-tank cases are not checked here.
                    if (hit.transform.root.GetComponent<DispenserHandler>().friendly == false && parentInit.isFriendly == true)
                    {
                        ExplosionDamage(hit);
                    }
                    else if (hit.transform.root.GetComponent<DispenserHandler>().friendly == true && parentInit.isFriendly == false)
                    {
                        ExplosionDamage(hit);
                    }
                }
            }

            // Runs after the blast is set up; it handles split, instantiate and destruction.
            StartCoroutine(ExplosionDelay());
        }
    }

    /// <summary>
    /// Only a player's shots outside the Firing Range add XP, one point per damage point, to this
    /// shell's tree.
    /// </summary>
    void gainXP(int damageDealt)
    {
        if (parentInit.isPlayer && GameControl.gameMode != GameControl.GameModes.FiringRange)
        {
            GameControl.gc.GetComponent<SaveInfo>().treeXP[tree] += damageDealt;
        }
    }

    /// <summary>
    /// shock marks a hit from the nearby search, so it counts down nearbyLimit.
    /// </summary>
    void ExplosionDamage(Collider hit, bool shock = false)
    {
        if (hit.transform.root.name == "Tonk" || hit.transform.root.name == "Target" || hit.transform.root.name == "Tower")
        {
            if (!hitList.Contains(hit.transform.root.GetInstanceID()))
            {
                hitList.Add(hit.transform.root.GetInstanceID());
                Initialization hitInit = hit.transform.root.GetComponent<Initialization>();
                // Pushes the target root away from the shell with an impulse of explosionPower,
                // over the rolled blast radius.
                hit.transform.root.GetComponent<Rigidbody>().AddExplosionForce(explosionPower, transform.position, explosionSize + randomExplosionSize, -1, ForceMode.Impulse);

                // The tracker goes on a new empty child of the target root, so it follows the
                // target.
                if (damageOverTime)
                {
                    GameObject holder = new GameObject();
                    holder.transform.parent = hit.transform.root;
                    DamageOverTimeTracker dot = holder.AddComponent<DamageOverTimeTracker>();
                    dot.delayHits = DOTHits;
                    dot.damageRate = DOTDamage;
                    dot.damageDelay = DOTDelay;
                    dot.ignoreArmor = ignoresArmor;
                    dot.damageRange = DOTRange;
                }

                if (ignoresArmor)
                {
                    // The two branches differ only in the third argument, which carries
                    // ignoresArmor. XP is the same amount either way.
                    hitInit.GetComponent<Deaths>().DamageTank(damage + randomDamage, true, true);
                    gainXP(damage + randomDamage);
                }
                else
                {
                    hitInit.GetComponent<Deaths>().DamageTank(damage + randomDamage, true, false);
                    gainXP(damage + randomDamage);
                }

                if (teleportHit)
                {
                    if (teleportSpecific)
                    {
                        // teleportSpecific moves the target only upward or downward, by a random
                        // amount between the Y minimum and maximum.
                        hit.transform.root.position += new Vector3(0, UnityEngine.Random.Range(teleportYMinimum, teleportYMaximum), 0);
                    }
                    else
                    {
                        hit.transform.root.position += new Vector3(UnityEngine.Random.Range(-teleportDistance, teleportDistance), UnityEngine.Random.Range(-teleportDistance, teleportDistance), UnityEngine.Random.Range(-teleportDistance, teleportDistance));
                    }
                }

                if (inflictDebuff)
                {
                    hit.transform.root.GetComponent<ModifierHandler>().ApplyDebuff(debuff, debuffStrength, debuffDuration);
                }

                // Counted down only for a target not already in hitList, so the limit counts
                // distinct shocked tanks.
                if (shock && nearbyLimit > 0)
                {
                    nearbyLimit -= 1;
                }
            }
        }

        else if (hit.transform.root.name == "Health Dispenser")
        {
            // The dispenser path has no hitList check and no push, teleport or debuff. It looks up
            // DispenserHandler on the collider itself, not on the root.
            if (damageOverTime)
            {
                GameObject holder = new GameObject();
                holder.transform.parent = hit.transform.root;
                DamageOverTimeTracker dot = holder.AddComponent<DamageOverTimeTracker>();
                dot.delayHits = DOTHits;
                dot.damageRate = DOTDamage;
                dot.damageDelay = DOTDelay;
                dot.ignoreArmor = ignoresArmor;
                dot.damageRange = DOTRange;
            }

            hit.GetComponent<DispenserHandler>().GetComponent<Deaths>().DamageTank(damage + randomDamage, true, false);
            gainXP(damage + randomDamage);
        }
    }
    /// <summary>
    /// Spawns numberOfProjectiles children, each picked at random from the list, which must not be
    /// empty. Each starts at this shell's position, points its own way, and is launched with this
    /// shell's speed.
    /// </summary>
    void Split(List<GameObject> gameObjects, int numberOfProjectiles)
    {
        for (int i = 0; i < numberOfProjectiles; i++)
        {
            GameObject splitProjectile = Instantiate(gameObjects[UnityEngine.Random.Range(0, gameObjects.Count)], transform);
            splitProjectile.GetComponent<WeaponBasic>().parentTank = parentTank;
            splitProjectile.GetComponent<WeaponBasic>().parentInit = parentInit;
            // Scales the child's damage by the firing tank's damageMod: a shard of 10 with a
            // damageMod of 1.5 gets 15.
            splitProjectile.GetComponent<WeaponBasic>().damage = Mathf.RoundToInt(splitProjectile.GetComponent<WeaponBasic>().damage * parentTank.GetComponent<Initialization>().damageMod);
            // The child is spawned under this shell, so this tilt is relative to the shell's
            // facing. It is detached afterwards and keeps the world rotation.
            splitProjectile.transform.localRotation = Quaternion.Euler(UnityEngine.Random.Range(-splitProjectile.GetComponent<WeaponBasic>().spread, splitProjectile.GetComponent<WeaponBasic>().spread), UnityEngine.Random.Range(-splitProjectile.GetComponent<WeaponBasic>().spread, splitProjectile.GetComponent<WeaponBasic>().spread), UnityEngine.Random.Range(-splitProjectile.GetComponent<WeaponBasic>().spread, splitProjectile.GetComponent<WeaponBasic>().spread));
            splitProjectile.transform.SetParent(null);

            // Clears any velocity, then launches the child along its tilted forward axis.
            splitProjectile.transform.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
            splitProjectile.transform.GetComponent<Rigidbody>().AddForce(splitProjectile.transform.forward * speed, ForceMode.Impulse);
        }
        // Lets a waiting ExplosionDelay go on to destroy the shell.
        waitSplit = false;
    }

    private void FixedUpdate()
    {
        // Adds a tenth of finalScale each step. From the 0.03 set by Start for a 0.3 shell, it
        // reaches full size in about nine steps, and the else then sets it exactly.
        if (transform.localScale.x < finalScale.x)
        {
            transform.localScale += finalScale * .1f;
        }
        else
        {
            transform.localScale = finalScale;
        }

        if (stickObj != null)
        {
            transform.position = stickObj.transform.position;
            transform.rotation = stickObj.transform.rotation;
        }

        if (transform.position.y < cleanupHeight)
        {
            Destroy(this.gameObject);
        }

        // Sticking destroys the Rigidbody, so a stuck shell skips the movement, steering and
        // acceleration below.
        if (GetComponent<Rigidbody>())
        {
            transform.GetComponent<Rigidbody>().AddForce(Vector3.up * ((1 - gravityModifier) * 9.81f), ForceMode.Acceleration);

            // Faces the shell along its velocity. The turn is skipped when the look rotation comes
            // out as no rotation.
            if (Quaternion.LookRotation(GetComponent<Rigidbody>().velocity) != Quaternion.Euler(Vector3.zero))
            {
                transform.rotation = Quaternion.LookRotation(GetComponent<Rigidbody>().velocity);
            }

            if (guided)
            {
                // If the mouse ray from the aim camera hits nothing, the shell keeps its heading.
                if (Physics.Raycast(parentTank.GetComponent<Initialization>().cameraAim.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
                {
                    transform.LookAt(hit.point);
                }
            }

            if (tracking)
            {
                // The target is chosen again every step, so the shell can switch when another tank
                // comes nearer.
                trackingMinDistance = 999999f;
                trackingTarget = null;
                foreach (Initialization init in GameControl.tankList)
                {
                    if (init != null)
                    {
                        // Only living tanks of the other side are candidates; the firing tank's
                        // own side is never tracked.
                        if (init.isFriendly == false && init.isDead == false && parentInit.isFriendly == true)
                        {
                            float distance = Vector3.Distance(init.transform.position, transform.position);
                            if (distance <= trackingMinDistance && distance <= trackingRange)
                            {
                                trackingTarget = init.transform;
                                trackingMinDistance = Vector3.Distance(init.transform.position, transform.position);
                            }
                        }

                        else if (init.isFriendly == true && init.isDead == false && parentInit.isFriendly == false)
                        {
                            float distance = Vector3.Distance(init.transform.position, transform.position);
                            if (distance <= trackingMinDistance && distance <= trackingRange)
                            {
                                trackingTarget = init.transform;
                                trackingMinDistance = Vector3.Distance(init.transform.position, transform.position);
                            }
                        }
                    }
                }

                transform.LookAt(trackingTarget);
            }

            if (accelerates > 0)
            {
                transform.GetComponent<Rigidbody>().AddForce(transform.forward * accelerates, ForceMode.Impulse);
            }
        }

        // The shell is past its peak once it is lower than on the last step. apexActivated makes
        // the effects fire once per fall, and climbing again, as after a bounce, sets them up to
        // fire again.
        if (!apexActivated && previousApexY > transform.position.y)
        {
            apexActivated = true;

            if (apexStop)
            {
                if (transform.GetComponent<Rigidbody>() != null)
                {
                    transform.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
                }
            }

            if (apexExplode)
            {
                Explode();
            }

            // Destroys the shell after firing its shards; apexSplit fires the same shards but
            // keeps the shell flying.
            if (apexShoot)
            {
                Split(apexShootSplitObjects, apexShootSplitCount);
                Destroy(this.gameObject);
            }

            if (apexSplit)
            {
                Split(apexShootSplitObjects, apexShootSplitCount);
            }
        }

        else if (apexActivated && previousApexY < transform.position.y)
        {
            apexActivated = false;
        }

        if (proximityExplode)
        {
            // Compares the collider's own object name, not its root's. Any named collider outside
            // the firing tank's hierarchy sets off Explode.
            foreach (Collider hit in Physics.OverlapSphere(transform.position, explosionSize + randomExplosionSize))
            {
                if (hit.transform.root != parentTank.transform)
                {
                    if (hit.transform.name == "Tonk" || hit.transform.name == "Target" || hit.transform.name == "Tower" || hit.transform.name == "Health Dispenser")
                    {
                        Explode();
                    }
                }
            }
        }

        if (hitWithoutYAxis && canHitWithoutY)
        {
            // Casts down first and casts up only if the downward ray misses. The mask leaves out
            // the Tonk layer.
            if (Physics.Raycast(transform.position, new Vector3(0f, -1), out hitWithoutYHit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("Tonk")))
           || Physics.Raycast(transform.position, new Vector3(0f, 1), out hitWithoutYHit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("Tonk"))))
            {
                if (hitWithoutYHit.transform.root.name == "Tonk" || hitWithoutYHit.transform.root.name == "Target" || hitWithoutYHit.transform.root.name == "Tower" || hitWithoutYHit.transform.root.name == "Health Dispenser")
                {
                    // Reads friendliness from Initialization when the root has one, otherwise from
                    // its DispenserHandler.
                    bool hitFriendly = hitWithoutYHit.transform.root.GetComponent<Initialization>() ? hitWithoutYHit.transform.root.GetComponent<Initialization>().isFriendly : hitWithoutYHit.transform.root.GetComponent<DispenserHandler>().friendly;
                    if (hitFriendly == false && parentInit.isFriendly == true)
                    {
                        // A positive speed clears the velocity and fires the shell along its
                        // negative up axis. Zero or less moves it straight onto the target
                        // instead.
                        if (hitWithoutYSpeed > 0 && GetComponent<Rigidbody>() != null)
                        {
                            GetComponent<Rigidbody>().velocity = Vector3.zero;
                            GetComponent<Rigidbody>().AddForce(-transform.up * hitWithoutYSpeed, ForceMode.Impulse);
                        }
                        else if (hitWithoutYSpeed <= 0)
                        {
                            transform.position = hitWithoutYHit.transform.position;
                        }
                        canHitWithoutY = false;
                    }
                    else if (hitFriendly == true && parentInit.isFriendly == false)
                    {
                        if (hitWithoutYSpeed > 0 && GetComponent<Rigidbody>() != null)
                        {
                            GetComponent<Rigidbody>().velocity = Vector3.zero;
                            GetComponent<Rigidbody>().AddForce(-transform.up * hitWithoutYSpeed, ForceMode.Impulse);
                        }
                        else if (hitWithoutYSpeed <= 0)
                        {
                            transform.position = hitWithoutYHit.transform.position;
                        }
                        canHitWithoutY = false;
                    }
                }
            }
        }

        // Must come last, so the next step's apex test compares against this step's final height.
        previousApexY = transform.position.y;
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Explode runs first on every collision, so a bounce is spent or the blast goes off before
        // sticking or the timer is considered.
        Explode();

        // Starts a new timer on each collision while lifeTime is above 0.
        if (startLifeTimeOnHit)
        {
            if (lifeTime > 0)
            {
                StartCoroutine(ExplosionTimer(lifeTime));
            }
        }

        if (onHitStick || onlyStickTonk)
        {
            if (collision.transform.root.name == "Tonk" || collision.transform.root.name == "Tower")
            {
                // The shell hangs from a new empty object under whatever it hit. Removing the
                // Rigidbody stops physics from moving it, and FixedUpdate keeps it on that object.
                stickObj = new GameObject("Shot Stick Parent");
                stickObj.transform.position = transform.position;
                stickObj.transform.rotation = transform.rotation;
                stickObj.transform.parent = collision.transform;
                transform.parent = stickObj.transform;
                Destroy(GetComponent<Rigidbody>());

                if (startLifeTimeOnStick)
                {
                    if (lifeTime > 0)
                    {
                        StartCoroutine(ExplosionTimer(lifeTime));
                    }
                }
            }

            else
            {
                // onlyStickTonk limits sticking to tanks and towers; any other surface is ignored.
                if (!onlyStickTonk)
                {
                    stickObj = new GameObject("Shot Stick Parent");
                    stickObj.transform.position = transform.position;
                    stickObj.transform.rotation = transform.rotation;
                    stickObj.transform.parent = collision.transform;
                    transform.parent = stickObj.transform;
                    Destroy(GetComponent<Rigidbody>());

                    if (startLifeTimeOnStick)
                    {
                        if (lifeTime > 0)
                        {
                            StartCoroutine(ExplosionTimer(lifeTime));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Activates a timer before a projectile destroys upon an explosion
    /// </summary>
    IEnumerator ExplosionDelay()
    {
        // Instantiate and split happen at explosion time, whether the explosion comes from a hit,
        // the timer or the apex.
        if (onExplodeInstantiate)
        {
            GameObject go = Instantiate(instantiateObject, transform);
            go.transform.parent = null;
        }
        if (onExplodeSplit)
        {
            Split(splitObjects, splitNumber);
        }

        // Waits for Split to clear waitSplit, so the shards leave before the shell is destroyed.
        yield return new WaitUntil(() => waitSplit == false);

        // The shell is destroyed only with no bounces left. Otherwise, the explodeOnBounce case,
        // it spends one and gains the damage boost.
        if (bounceNumber == 0)
        {
            if (stickObj != null)
            {
                Destroy(stickObj);
            }

            Destroy(this.gameObject);
        }
        if (bounceNumber > 0)
        {
            bounceNumber -= 1;
            damage += bounceDamageBoost;
        }
    }

    /// <summary>
    /// Activates a timer before a projectile explodes
    /// </summary>
    IEnumerator ExplosionTimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // Clearing every bounce setting makes Explode take the exploding path and lets
        // ExplosionDelay destroy the shell.
        bounceNumber = 0;
        onHitBounce = false;
        explodeOnBounce = false;

        if (explodeOnExpire)
        {
            Explode();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        // Takes the last tree index whose "[" + number appears in the name. "Bouncer [1-1-2]"
        // contains "[1", giving tree 0. A name with no bracket, such as Shrapnel, keeps 0.
        for (int i = 0; i < GameControl.gc.GetComponent<SaveInfo>().treeXP.Count; i++)
        {
            if (this.name.Contains("[" + (i + 1)))
            {
                tree = i;
            }
        }

        // Decided by the firing tank's selected weapon, not this shell's own name. Children split
        // from a Custom Weapon shell copy the same settings.
        if (GameControl.WeaponList[parentTank.GetComponent<Shooting>().weapon].name == "Custom Weapon")
        {
            CustomWeaponCreation cwc = parentTank.GetComponent<CustomWeaponCreation>();
            damage = (int)cwc.damage;
            damageRange = (int)cwc.damageRange;
            speed = cwc.speed;
            explosionSize = cwc.explosionSize;
            explosionSizeVariance = cwc.explosionSizeVariance;
            explosionPower = cwc.explosionPower;
            recoil = cwc.recoil;
            volleyCount = (int)cwc.volleys;
            volleyDelay = cwc.volleyDelay;
            projectileCount = (int)cwc.projectiles;
            spread = cwc.spread;
            onHitInstantiate = cwc.onHitInstantiate;
            onExplodeInstantiate = cwc.onExplodeInstantiate;
            onHitSplit = cwc.onHitSplit;
            onExplodeSplit = cwc.onExplodeSplit;
            splitNumber = (int)cwc.splitNumber;
            onHitBounce = cwc.onHitBounce;
            explodeOnBounce = cwc.explodeOnBounce;
            bounceNumber = (int)cwc.bounceNumber;
            bounceDamageBoost = (int)cwc.bounceDamageBoost;
            onApex = cwc.onApex;
            apexStop = cwc.onApexStop;
            apexExplode = cwc.onApexExplode;
            apexShoot = cwc.onApexShoot;
            apexSplit = cwc.onApexSplit;
            guided = cwc.guided;
            tracking = cwc.tracking;
            trackingRange = cwc.trackingRange;
            gravityModifier = cwc.gravityMod;
            accelerates = cwc.acceleration;
            ignoresGround = cwc.ignoresGround;
            ignoresArmor = cwc.ignoresArmor;
            proximityExplode = cwc.proximityExplode;
            teleportDistance = cwc.teleportDistance;
            teleportYMinimum = cwc.teleportMin;
            teleportYMaximum = cwc.teleportMax;
            nearbyDistance = cwc.nearbyDistance;
            nearbyLimit = (int)cwc.nearbyLimit;
            inflictDebuff = cwc.inflictDebuff;
            // The stored value is cast to int and then to the Debuffs enum.
            debuff = (GameControl.Debuffs)(int)cwc.debuff;
            debuffStrength = cwc.debuffStrength;
            debuffDuration = cwc.debuffDuration;
            damageOverTime = cwc.damageOverTime;
            DOTHits = (int)cwc.DOTHits;
            DOTDamage = (int)cwc.DOTDamage;
            DOTDelay = cwc.DOTDelay;
            teleportSelfToHit = cwc.teleportSelfToHit;
            hitWithoutYAxis = cwc.hitWithoutY;
            hitWithoutYSpeed = cwc.hitWithoutYSpeed;
            onHitStick = cwc.hitStick;
            onlyStickTonk = cwc.hitStickTonk;
            lifeTime = cwc.lifeTime;
            startLifeTimeOnHit = cwc.startLifeTimeOnHit;
            startLifeTimeOnStick = cwc.startLifeTimeOnStick;
            explodeOnExpire = cwc.explodeOnExpire;

            // Some flags have no copy of their own; they are switched on when their numbers make
            // them meaningful.
            if (cwc.DOTHits > 0 && cwc.DOTDamage > 0)
            {
                damageOverTime = true;
            }

            if (nearbyDistance > 0 && nearbyLimit != 0)
            {
                hitsNearby = true;
            }

            // Any non-zero teleport distance turns on random teleporting. A positive Y maximum
            // switches to the vertical-only kind.
            if (teleportDistance != 0)
            {
                teleportHit = true;
            }

            if (teleportYMaximum > 0)
            {
                teleportHit = true;
                teleportSpecific = true;
            }
        }

        // Stops this shell's collider from colliding with the terrain collider.
        if (ignoresGround)
        {
            Physics.IgnoreCollision(GameControl.terrain, GetComponent<MeshCollider>());
        }

        // The float Random.Range can return the variance itself; the integer one never returns
        // damageRange.
        randomExplosionSize = UnityEngine.Random.Range(0, explosionSizeVariance);
        randomDamage = UnityEngine.Random.Range(0, damageRange);

        // Shrinks the shell to a tenth of its prefab scale; FixedUpdate grows it back to
        // finalScale.
        finalScale = transform.localScale;
        transform.localScale *= .1f;

        if (onExplodeSplit)
        {
            waitSplit = true;
        }
        else
        {
            waitSplit = false;
        }

        // A lifeTime of 0 or more starts the timer now, unless the hit or stick flags leave it to
        // OnCollisionEnter.
        if (lifeTime >= 0)
        {
            if (startLifeTimeOnHit || startLifeTimeOnStick)
            {
                //nothing
            }
            else
            {
                StartCoroutine(ExplosionTimer(lifeTime));
            }
        }
    }
}

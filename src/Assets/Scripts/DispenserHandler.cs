/*
 * Runs a turret that heals the nearest tank on its own side. Each frame, Update shows smoke and
 * fire effects at low health, picks the closest same-side tank within rangeLimit and turns toward
 * it. While it is alive, it sets dispensing and starts a one-second HealCooldown coroutine that
 * draws from healthPool, refills the pool on frames when it is not dispensing, and updates the
 * floating health and liquid bars. Once its health reaches zero it switches to dead materials one
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DispenserHandler : MonoBehaviour
{
    /// <summary>
    /// Picks the side: it heals only tanks whose isFriendly matches, and ColorSwap uses it to
    /// choose blue or red materials.
    /// </summary>
    public bool friendly = true;
    public float healthCurrent = 50;
    public float healthMax = 50;
    public float rangeLimit = 10;
    /// <summary>
    /// The heal reserve. HealCooldown spends it, and Update refills it at maxHealthPool /
    /// refillTime per second, so 500 / 600 gives about 0.83 per second.
    /// </summary>
    public float healthPool = 500;
    public float maxHealthPool = 500;
    public float refillTime = 600;
    /// <summary>
    /// Fraction of the target's healthMax given per heal, before caps; 0.2 of a healthMax of 100
    /// gives 20.
    /// </summary>
    public float dispenseRate = 0.2f;
    public bool dispensing = false;
    [Header("Objects")]
    public GameObject healthLiquid;
    public GameObject targetRotatation;
    [Header("3D UI")]
    public GameObject displayParent;
    public GameObject healthDisplayBorder, healthDisplayBackground, healthDisplayBar, healthDisplayText, liquidDisplayBorder, liquidDisplayBackground, liquidDisplayBar, liquidDisplayText;
    [Header("Particle Effects")]
    public ParticleSystem healSpray;
    public ParticleSystem smokeEngine, fireEngine, fireball, explosionShrapnel;
    public GameObject smokeTrail;
    public ParticleSystem shrapnel;
    [Header("Read Only")]
    public GameObject targetTank;
    public bool isDead = false;
    public bool swapColor = false;

    /// <summary>
    /// Track whether each engine effect is playing, so Play and Stop run once per threshold
    /// crossing and not every frame.
    /// </summary>
    bool smokeEngineB, fireEngineB;
    /// <summary>
    /// Cleared while a HealCooldown is pending, so at most one heal runs per second.
    /// </summary>
    bool canHeal = true;

    void Start()
    {
        ColorSwap();
    }

    void Update()
    {
        #region Asset Swapping
        // Setting swapColor at runtime reapplies materials after friendly changes; it is cleared
        // first so the swap happens once.
        if (swapColor)
        {
            swapColor = false;
            ColorSwap();
        }
        #endregion

        #region Effects
        // Reset to world orientation every frame so the effects stay upright however the body
        // turns.
        smokeEngine.transform.rotation = Quaternion.Euler(0, 0, 0);
        fireEngine.transform.rotation = Quaternion.Euler(0, 0, 0);
        // Smoke starts at or below 25% health and fire at or below 10%; with healthMax 50 that is
        // 12.5 and 5.
        if (healthCurrent <= healthMax * 0.25f && smokeEngineB == false)
        {
            smokeEngine.Play();
            smokeEngineB = true;
        }
        else if (smokeEngineB && healthCurrent > healthMax * 0.25f)
        {
            smokeEngine.Stop();
            smokeEngineB = false;
        }
        if (healthCurrent <= healthMax * 0.1f && fireEngineB == false)
        {
            fireEngine.Play();
            fireEngineB = true;
        }
        else if (fireEngineB && healthCurrent > healthMax * 0.1f)
        {
            fireEngine.Stop();
            fireEngineB = false;
        }
        #endregion

        #region Target Acquisition
        // Both side branches use the same logic, one for each value of friendly.
        foreach (Initialization tank in GameControl.tankList)
        {
            #region Ally Turret Logic
            if (friendly && tank.isFriendly)
            {
                if (targetTank == null)
                {
                    if (Vector3.Distance(tank.transform.position, transform.position) < rangeLimit)
                    {
                        targetTank = tank.gameObject;
                    }
                }
                else
                {
                    // A tank at the same or smaller distance that is also in range replaces the
                    // target, so on a tie the later tank in the list wins.
                    if ((Vector3.Distance(tank.transform.position, transform.position) <= Vector3.Distance(targetTank.transform.position, transform.position)) && (Vector3.Distance(tank.transform.position, transform.position) < rangeLimit))
                    {
                        targetTank = tank.gameObject;
                    }
                    // Drops a target that has left range; the next tank in the loop can then pick
                    // a new one.
                    if (Vector3.Distance(targetTank.transform.position, transform.position) >= rangeLimit)
                    {
                        targetTank = null;
                    }
                }
            }
            #endregion

            #region Enemy Turret Logic
            if (!friendly && !tank.isFriendly)
            {
                if (targetTank == null)
                {
                    if (Vector3.Distance(tank.transform.position, transform.position) < rangeLimit)
                    {
                        targetTank = tank.gameObject;
                    }
                }
                else
                {
                    if ((Vector3.Distance(tank.transform.position, transform.position) <= Vector3.Distance(targetTank.transform.position, transform.position)) && (Vector3.Distance(tank.transform.position, transform.position) < rangeLimit))
                    {
                        targetTank = tank.gameObject;
                    }
                    if (Vector3.Distance(targetTank.transform.position, transform.position) >= rangeLimit)
                    {
                        targetTank = null;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Aiming
        if (targetTank != null)
        {
            targetRotatation.transform.LookAt(targetTank.transform);
            // Turns at most 180 degrees per second toward the aim helper's rotation.
            Quaternion rotationBody = Quaternion.RotateTowards(transform.rotation, targetRotatation.transform.rotation, 180 * Time.deltaTime);
            // Only the yaw goes to the body; the pitch goes to the spray nozzle on the next line.
            transform.rotation = Quaternion.Euler(0, rotationBody.eulerAngles.y, 0);
            healSpray.transform.localRotation = Quaternion.Euler(rotationBody.eulerAngles.x, 0, 0);
        }
        #endregion

        if (healthCurrent > 0)
        {
            // Raises the liquid with the pool fraction: a half pool gives -0.852 + 0.4375 =
            // -0.4145.
            healthLiquid.transform.localPosition = new Vector3(0, -0.852f + 0.875f * (healthPool / maxHealthPool), 0);

            #region Dispensing
            // Dispensing needs a target within range and the body's yaw within 5 degrees of the
            // aim direction.
            if (targetTank != null && Vector3.Distance(targetTank.transform.position, transform.position) <= rangeLimit && Mathf.Abs(Mathf.DeltaAngle(targetRotatation.transform.eulerAngles.y, transform.eulerAngles.y)) <= 5)
            {
                if (targetTank.GetComponent<Initialization>().healthCurrent < targetTank.GetComponent<Initialization>().healthMax && healthPool >= 1)
                {
                    dispensing = true;
                }
                else
                {
                    dispensing = false;
                }
            }
            else
            {
                dispensing = false;
            }
            
            if (dispensing && targetTank != null)
            {
                if (targetTank.GetComponent<Initialization>().healthCurrent < targetTank.GetComponent<Initialization>().healthMax && healthPool >= 1)
                {
                    healSpray.Emit(1);
                }

                // Healing itself happens in HealCooldown one second later; the spray here is only
                // visual.
                if (targetTank != null && canHeal)
                {
                    canHeal = false;
                    StartCoroutine(HealCooldown());
                }
            }
            #endregion

            #region Refilling
            else if (refillTime > 0f)
            {
                // Refills only on frames when it is not dispensing. The refillTime > 0 guard keeps
                // the rate division from dividing by zero.
                if (healthPool < maxHealthPool)
                {
                    healthPool += (maxHealthPool / refillTime) * Time.deltaTime;
                }
                else
                {
                    // Clamps the overshoot from the last refill step.
                    healthPool = maxHealthPool;
                }
            }
            #endregion

            #region UI
            // Resets, then faces the camera, so the bars always read toward the view.
            displayParent.transform.rotation = Quaternion.Euler(0, 0, 0);
            displayParent.transform.LookAt(Camera.main.transform);
            healthDisplayText.GetComponent<TextMeshPro>().text = healthCurrent + "/" + healthMax;
            // Offsets the bar by the missing fraction over a width of 5: at 30/50 health, 5 × 0.6
            // = 3, so x = 2.
            healthDisplayBar.transform.localPosition = new Vector3((5) - Mathf.Clamp(5 * (healthCurrent / healthMax), 0, 5), 0, 0);
            liquidDisplayText.GetComponent<TextMeshPro>().text = (int)(healthPool) + "/" + maxHealthPool;
            liquidDisplayBar.transform.localPosition = new Vector3((5) - Mathf.Clamp(5 * (healthPool / maxHealthPool), 0, 5), 0, 0);
            #endregion
        }
        else if (!isDead)
        {
            // isDead makes the dead material swap run only once, after health first drops to zero.
            isDead = true;
            SetColorDead();
        }
    }

    #region Health Dispensing
    IEnumerator HealCooldown()
    {
        yield return new WaitForSeconds(1);
        if (targetTank != null)
        {
            // Reads the target only after the wait, so a target that changed or was lost in that
            // second is the one used.
            Initialization tankStats = targetTank.GetComponent<Initialization>();
            // Caps the heal by the target's missing health and then by the remaining pool. With
            // healthMax 100, healthCurrent 90 and a pool of 5, the heal goes 20 → 10 → 5.
            int healAmt = (int)(tankStats.healthMax * dispenseRate);
            if (healAmt >= tankStats.healthMax - tankStats.healthCurrent)
            {
                healAmt = tankStats.healthMax - tankStats.healthCurrent;
            }
            if (healAmt >= healthPool)
            {
                healAmt = (int)healthPool;
            }
            if (tankStats.healthCurrent < tankStats.healthMax && healthPool > 0)
            {
                // Passes a negative amount to DamageTank to add health.
                targetTank.GetComponent<Deaths>().DamageTank(-healAmt, true, true);
                healthPool -= healAmt;
            }
            else if (healthPool < 0)
            {
                healthPool = 0;
            }
        }
        // Reset on every path so a lost target does not block later heals.
        canHeal = true;
    }
    #endregion

    #region Asset Swapping
    void ColorSwap()
    {
        if (friendly)
        {
            // Edits a copy of the materials array and then assigns it back, so the renderer takes
            // the new slots 0 and 1.
            Material[] tankMats = GetComponent<Renderer>().materials;
            tankMats[0] = GameControl.blueDark;
            tankMats[1] = GameControl.blueLight;
            GetComponent<Renderer>().materials = tankMats;
            // The range circle is shown only for friendly dispensers.
            transform.Find("Range Circle").gameObject.SetActive(true);
        }
        else
        {
            Material[] tankMats = GetComponent<Renderer>().materials;
            tankMats[0] = GameControl.redDark;
            tankMats[1] = GameControl.redLight;
            GetComponent<Renderer>().materials = tankMats;
            transform.Find("Range Circle").gameObject.SetActive(false);
        }
    }

    public void SetColorDead()
    {
        // Sets six material slots and the liquid to the dead colour.
        Material[] tankMats = GetComponent<Renderer>().materials;
        tankMats[0] = GameControl.gc.deadC;
        tankMats[1] = GameControl.gc.deadC;
        tankMats[2] = GameControl.gc.deadC;
        tankMats[3] = GameControl.gc.deadC;
        tankMats[4] = GameControl.gc.deadC;
        tankMats[5] = GameControl.gc.deadC;
        GetComponent<Renderer>().materials = tankMats;
        healthLiquid.GetComponent<Renderer>().material = GameControl.gc.deadC;
    }
    #endregion
}

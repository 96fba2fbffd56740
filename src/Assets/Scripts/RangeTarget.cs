/*
 * Practice target that copies its inspector stats into an Initialization component, moves back and
 * forth within a box around its spawn point, and keeps floating health, armor and distance labels
 * facing the camera. The public CheckDeath does nothing while health is above zero. Otherwise it
 * asks GameControl to rebuild the target after respawnDelay, removes the bars, and then removes,
 * recolours or frees the body according to deathType.
 */
using UnityEngine;
using TMPro;

public class RangeTarget : MonoBehaviour
{
    /// <summary>
    /// Setting this true pushes the inspector values into Initialization once on the next Update,
    /// and it then clears itself; the rotation is captured again but the start position is not.
    /// </summary>
    public bool updateStats;
    public int health;
    public int armor;
    public float armorP;
    public float respawnDelay;
    bool respawning;
    public DeathType deathType;
    public float horizontalDistance;
    public float verticalDistance;
    public float movementSpeed;
    public Vector3 startingPosition;
    public Quaternion startingRotation;
    /// <summary>
    /// True while moving toward the negative corner (start minus distances), false while moving
    /// toward the positive corner.
    /// </summary>
    private bool moveStagger;
    Initialization target;
    void Start()
    {
        target = GetComponent<Initialization>();
        target.healthCurrent = health;
        target.healthMax = health;
        target.armor = armor;
        target.armorBlock = armorP;
        startingPosition = transform.position;
        startingRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (updateStats)
        {
            updateStats = false;
            target.healthCurrent = health;
            target.healthMax = health;
            target.armor = armor;
            target.armorBlock = armorP;
            startingRotation = transform.rotation;
        }
        // Resetting the rotation before LookAt makes the labels face the camera on every frame.
        target.displayParent.transform.rotation = Quaternion.Euler(0,0,0);
        target.displayParent.transform.LookAt(Camera.main.transform);
        if (!target.isDead)
        {
            // Each axis moves distance×deltaTime×movementSpeed per frame, clamped to
            // start±distance, and the direction flips only once both x and y reach their limits.
            // E.g. horizontalDistance 4 with speed 0.5 moves 2 units/s and crosses the 8-unit span
            // in 4 s. With a distance of 0, that axis stays still and its limit test holds at
            // once.
            if (moveStagger)
            {
                if (transform.position.x <= startingPosition.x - horizontalDistance && transform.position.y <= startingPosition.y - verticalDistance)
                {
                    moveStagger = false;
                }
                else
                {
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x - (horizontalDistance * Time.deltaTime) * movementSpeed, startingPosition.x - horizontalDistance, startingPosition.x + horizontalDistance),
                                                          Mathf.Clamp(transform.position.y - (verticalDistance * Time.deltaTime) * movementSpeed, startingPosition.y - verticalDistance, startingPosition.y + verticalDistance),
                                                          transform.position.z);                                       
                }
            }
            else
            {
                if (transform.position.x >= startingPosition.x + horizontalDistance && transform.position.y >= startingPosition.y + verticalDistance)
                {
                    moveStagger = true;
                }
                else
                {
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x + (horizontalDistance * Time.deltaTime) * movementSpeed, startingPosition.x - horizontalDistance, startingPosition.x + horizontalDistance),
                                                          Mathf.Clamp(transform.position.y + (verticalDistance * Time.deltaTime) * movementSpeed, startingPosition.y - verticalDistance, startingPosition.y + verticalDistance),
                                                          transform.position.z);
                }
            }
            target.healthDisplayText.GetComponent<TextMeshPro>().text = target.healthCurrent + "/" + target.healthMax;
            // Shifts the bar left by the missing share of 5 units: 30/100 health gives 5-1.5 =
            // 3.5. The float cast avoids integer division.
            target.healthDisplayBar.transform.localPosition = new Vector3(5 - Mathf.Clamp(5 * (target.healthCurrent / (float)target.healthMax), 0, 5), 0, 0);
            // armorBlock is a fraction shown as a percent; the armor bar is hidden when either
            // armor value is zero.
            target.armorDisplayText.GetComponent<TextMeshPro>().text = target.armor + " ~ " + (target.armorBlock * 100) + "%";
            if (target.armor == 0 || target.armorBlock == 0)
            {
                target.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                target.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = true;
            }
        }
        // Rounds the distance to one decimal place: 12.34 becomes 123 and then 12.3, followed by
        // "tm". This still runs after death.
        target.usernameDisplay.GetComponent<TextMeshPro>().text = Mathf.RoundToInt(Vector3.Distance(transform.position, Camera.main.transform.root.position) * 10) / 10f + "tm";
    }
    public void CheckDeath()
    {
        if (target.healthCurrent <= 0)
        {
            if(respawnDelay > 0)
            {
                // Runs on GameControl.gc, so the respawn coroutine keeps running even when Delete
                // destroys this object; it receives the original stats and starting pose.
                GameControl.gc.StartCoroutine(GameControl.ReplaceTarget(gameObject, startingPosition, startingRotation, deathType, health, armor, armorP, respawnDelay,horizontalDistance,verticalDistance,movementSpeed));
            }
            target.isDead = true;
            Destroy(target.healthDisplayBorder);
            Destroy(target.armorDisplayBorder);
            // Moves the name label to 1.75 once the bar borders are destroyed.
            target.usernameDisplay.transform.localPosition = new Vector3(0,1.75f,0);
            // ActivatePhysics frees the body and gives it a spin about its local x axis; TurnDead
            // swaps the three ring materials; any other type (ZeroG) frees the body with gravity
            // off.
            if (deathType == DeathType.ActivatePhysics)
            {
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                GetComponent<Rigidbody>().AddRelativeTorque(Vector3.right,ForceMode.VelocityChange);
            }
            else if (deathType == DeathType.Delete)
            {
                Destroy(gameObject);
            }
            else if (deathType == DeathType.TurnDead)
            {
                transform.Find("Target Outer").GetComponent<Renderer>().material = GameControl.gc.deadC;
                transform.Find("Target Mid").GetComponent<Renderer>().material = GameControl.gc.deadC;
                transform.Find("Target Inner").GetComponent<Renderer>().material = GameControl.gc.deadC;
            }
            else
            {
                GetComponent<Rigidbody>().useGravity = false;
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            }
        }
    }
    public enum DeathType {
        TurnDead,
        ActivatePhysics,
        ZeroG,
        Delete
    }
}

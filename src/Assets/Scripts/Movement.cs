/*
 * Drives a tank's WheelColliders from keyboard input, rights the tank after it tips over, and
 * applies damage from sudden speed changes during contact. FixedUpdate stores the previous and
 * current speed in the shared Initialization component on each physics step, and OnCollisionStay
 * compares the two to detect a crash. Update reads the body's tilt and starts a delayed check; if
 * the tank is still flipped and nearly stopped after three seconds, a righting mode takes over
 * Update until the tank is level. Tracked vehicles drive trackInfos with separate left and right
 * torque. Wheeled vehicles drive wheelInfos and steer the flagged axles. Non-player, dead or
 * paused vehicles coast with light braking.
 */
using UnityEngine;
using System.Collections;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// When y falls below -resetHeight, FixedUpdate teleports the tank to (0,1,0); with 100, that
    /// happens once y &lt; -100.
    /// </summary>
    public int resetHeight = 100;
    /// <summary>
    /// Update recomputes this from the tilt angles on each frame, and FlipWaitTime reads it again
    /// after its delay.
    /// </summary>
    public bool isFlipped;
    /// <summary>
    /// Limits collision damage to one hit per physics step: a hit clears it and the end of
    /// FixedUpdate sets it again.
    /// </summary>
    bool canCollide = true;
    /// <summary>
    /// While true, Update runs only the righting routine and returns early.
    /// </summary>
    [SerializeField] private bool flippingOver;
    [Header("Wheel stuff")]
    public System.Collections.Generic.List<WheelInfos> wheelInfos;
    public System.Collections.Generic.List<WheelInfos> trackInfos;
    public float maxSteeringAngle;
    /// <summary>
    /// Set to twice tank.acceleration; e.g. 500 gives 1000 for the handbrake, 250 for idle tracks,
    /// 500 for idle wheels and 100 when coasting.
    /// </summary>
    float brakeStrength;
    Initialization tank;
    float acceleration;
    /// <summary>
    /// Copied from tank on each FixedUpdate, so edits to Initialization take effect on the next
    /// physics step.
    /// </summary>
    float maxSpeed;
    // Start is called before the first frame update
    void Start()
    {
        tank = GetComponent<Initialization>();
        // Computed once here, so later changes to tank.acceleration do not change brake torque.
        brakeStrength = tank.acceleration * 2;
    }

    // Update is called once per frame
    void Update()
    {
        // Righting mode turns gravity off, clears spin and lifts at 2 units/s, turning at most 5
        // degrees per frame toward level while keeping the heading; RotateTowards lands exactly on
        // the target once within one step, so the equality test ends the mode.
        if (flippingOver)
        {
            GetComponent<Rigidbody>().useGravity = false;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            GetComponent<Rigidbody>().velocity = new Vector3(0,2,0);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y, 0), 5);
            if (transform.rotation == Quaternion.Euler(0,transform.eulerAngles.y,0))
            {
                GetComponent<Rigidbody>().useGravity = true;
                isFlipped = false;
                flippingOver = false;
            }
            // Skips tilt detection so the flip state is not recomputed while righting.
            return;
        }
        // eulerAngles lie in 0..360, so pitch or roll strictly between 90 and 270 means past
        // vertical; e.g. a roll of 100 counts as flipped, 80 or 300 does not.
        if (transform.eulerAngles.x > 90 && transform.eulerAngles.x < 270) //if tank is notably flipped over
        {
            isFlipped = true;
        }
        else if (transform.eulerAngles.z > 90 && transform.eulerAngles.z < 270) //if tank is notably flipped over
        {
            isFlipped = true;
        }
        else
        {
            isFlipped = false;
        }
        if (isFlipped)
        {
            // Starts a new delayed check on each frame the tank stays flipped; each check acts on
            // its own after 3 s.
            StartCoroutine(FlipWaitTime());
        }
    }
    /// <summary>
    /// A contact counts as a crash when speed changed by at least 10% of maxSpeed since the last
    /// step and the previous speed was at least damageThreshold×maxSpeed. Damage is
    /// (velocityLast/maxSpeed - damageThreshold)×healthMax; e.g. maxSpeed 20, threshold 0.5,
    /// healthMax 100 and velocityLast 16 give (0.8-0.5)×100 = 30.
    /// </summary>
    void OnCollisionStay(Collision other)
    {
        if (Mathf.Abs(tank.velocityLast - tank.velocity) >= tank.maxSpeed * 0.1f && tank.velocityLast >= tank.maxSpeed * tank.damageThreshold && canCollide == true)
        {
            canCollide = false;
            GetComponent<Deaths>().DamageTank((((tank.velocityLast / tank.maxSpeed) - tank.damageThreshold) * tank.healthMax), false, false);
            // Another tank is recognised by its root object's name; it takes damage worked out
            // from this tank's speeds.
            if (other.transform.root.name == "Tonk")
            {
                other.transform.root.GetComponent<Movement>().DealCollisionDamage(tank);
            }
        }
    }
    /// <summary>
    /// Uses the same formula as OnCollisionStay, but with the striking tank's Initialization values
    /// instead of this tank's.
    /// </summary>
    public void DealCollisionDamage(Initialization other)
    {
        GetComponent<Deaths>().DamageTank((((other.velocityLast / other.maxSpeed) - other.damageThreshold) * other.healthMax), false, false);
    }
    IEnumerator FlipWaitTime()
    {
        yield return new WaitForSeconds(3);
        // tank.velocity is a sum of absolute components, so a value under 2 means nearly at rest.
        if (isFlipped && tank.velocity < 2)
        {
            flippingOver = true;
        }
    }
    public void FixedUpdate()
    {
        // The old value must be saved before overwriting, so OnCollisionStay can see the change
        // over one step.
        tank.velocityLast = tank.velocity;
        // Speed is |x|+|y|+|z|, not the vector length; e.g. (3,0,4) gives 7, not 5. maxSpeed caps
        // and damage thresholds are all compared against this figure.
        tank.velocity = Mathf.Abs(gameObject.GetComponent<Rigidbody>().velocity.x) + Mathf.Abs(gameObject.GetComponent<Rigidbody>().velocity.y) + Mathf.Abs(gameObject.GetComponent<Rigidbody>().velocity.z);
        acceleration = tank.acceleration;
        maxSpeed = tank.maxSpeed;
        maxSteeringAngle = tank.turnRate;
        if (tank.isPlayer && tank.healthCurrent > 0 && !tank.paused && tank.tracks != Initialization.TrackParts.wheels)
        {
            // Skid steering: motor drives the left collider and motor2 the right in each track
            // pair.
            foreach (WheelInfos wheelInfo in trackInfos)
            {
                float motor = 0;
                float motor2 = 0;
                // Turning drives the sides in opposite directions and forward adds to both; e.g.
                // with acceleration 500, left plus forward gives left 0 and right 1000, which is
                // clamped below to 500. Reverse uses 75% torque.
                if (Input.GetKey(GameControl.gc.left))
                {
                    motor -= acceleration;
                    motor2 += acceleration;
                }
                else if (Input.GetKey(GameControl.gc.right))
                {
                    motor += acceleration;
                    motor2 -= acceleration;
                }
                if (Input.GetKey(GameControl.gc.forward))
                {
                    motor += acceleration;
                    motor2 += acceleration;
                }
                else if (Input.GetKey(GameControl.gc.backward))
                {
                    motor -= acceleration * 0.75f;
                    motor2 -= acceleration * 0.75f;
                }
                // With no movement key held, quarter-strength brakes hold the tank.
                if (!Input.GetKey(GameControl.gc.forward) && !Input.GetKey(GameControl.gc.backward) && !Input.GetKey(GameControl.gc.left) && !Input.GetKey(GameControl.gc.right))
                {
                    motor = 0;
                    motor2 = 0;
                    wheelInfo.leftWheel.brakeTorque = brakeStrength / 4;
                    wheelInfo.rightWheel.brakeTorque = brakeStrength / 4;
                }
                // The handbrake applies full brakeStrength; otherwise any movement key releases
                // the brakes.
                if (Input.GetKey(GameControl.gc.handBrake))
                {
                    wheelInfo.leftWheel.motorTorque = 0;
                    wheelInfo.rightWheel.motorTorque = 0;
                    wheelInfo.leftWheel.brakeTorque = brakeStrength;
                    wheelInfo.rightWheel.brakeTorque = brakeStrength;
                }
                else if (Input.GetKey(GameControl.gc.forward) || Input.GetKey(GameControl.gc.backward) || Input.GetKey(GameControl.gc.left) || Input.GetKey(GameControl.gc.right))
                {
                    wheelInfo.leftWheel.brakeTorque = 0;
                    wheelInfo.rightWheel.brakeTorque = 0;
                }
                // Clamps each side to ±acceleration, so combined keys never exceed single-key
                // torque.
                if (motor > acceleration)
                {
                    motor = acceleration;
                }
                else if (motor < -acceleration)
                {
                    motor = -acceleration;
                }
                if (motor2 > acceleration)
                {
                    motor2 = acceleration;
                }
                else if (motor2 < -acceleration)
                {
                    motor2 = -acceleration;
                }
                // At or above maxSpeed, torque is cut rather than braked, so the tank coasts back
                // under the cap.
                if (tank.velocity < maxSpeed)
                {
                    wheelInfo.leftWheel.motorTorque = motor;
                    wheelInfo.rightWheel.motorTorque = motor2;
                }
                else
                {
                    wheelInfo.leftWheel.motorTorque = 0;
                    wheelInfo.rightWheel.motorTorque = 0;
                }
                // Copies each collider's simulated pose onto its visual transform, so the meshes
                // follow suspension and spin; every branch repeats this.
                Vector3 pos;
                Quaternion quat;
                wheelInfo.leftWheel.GetWorldPose(out pos, out quat);
                Vector3 pos2;
                Quaternion quat2;
                wheelInfo.rightWheel.GetWorldPose(out pos2, out quat2);

                wheelInfo.leftCollider.position = pos;
                wheelInfo.leftCollider.rotation = quat;
                wheelInfo.rightCollider.position = pos2;
                wheelInfo.rightCollider.rotation = quat2;
            }
        }
        else if (tank.isPlayer && tank.healthCurrent > 0 && !tank.paused && tank.tracks == Initialization.TrackParts.wheels)
        {
            // All wheels get the same torque; only axles flagged as steering turn.
            foreach (WheelInfos wheelInfo in wheelInfos)
            {

                if (Input.GetKey(GameControl.gc.forward))
                {
                    if (tank.velocity < maxSpeed)
                    {
                        wheelInfo.leftWheel.motorTorque = acceleration;
                        wheelInfo.rightWheel.motorTorque = acceleration;
                    }
                    else
                    {
                        wheelInfo.leftWheel.motorTorque = 0;
                        wheelInfo.rightWheel.motorTorque = 0;
                    }
                }
                else if (Input.GetKey(GameControl.gc.backward))
                {
                    if (tank.velocity < maxSpeed)
                    {
                        wheelInfo.leftWheel.motorTorque = -acceleration;
                        wheelInfo.rightWheel.motorTorque = -acceleration;
                    }
                    else
                    {
                        wheelInfo.leftWheel.motorTorque = 0;
                        wheelInfo.rightWheel.motorTorque = 0;
                    }
                }
                else
                {
                    // With no throttle key held, half-strength brakes apply. Unlike tracks,
                    // reverse here uses full acceleration.
                    wheelInfo.leftWheel.motorTorque = 0;
                    wheelInfo.rightWheel.motorTorque = 0;
                    wheelInfo.leftWheel.brakeTorque = brakeStrength / 2;
                    wheelInfo.rightWheel.brakeTorque = brakeStrength / 2;
                }
                // Both wheels of a steering axle get the same angle, taken from tank.turnRate.
                if (wheelInfo.steering)
                {
                    if (Input.GetKey(GameControl.gc.left))
                    {
                        wheelInfo.leftWheel.steerAngle = -maxSteeringAngle;
                        wheelInfo.rightWheel.steerAngle = -maxSteeringAngle;
                    }
                    else if (Input.GetKey(GameControl.gc.right))
                    {
                        wheelInfo.leftWheel.steerAngle = maxSteeringAngle;
                        wheelInfo.rightWheel.steerAngle = maxSteeringAngle;
                    }
                    else
                    {
                        wheelInfo.leftWheel.steerAngle = 0;
                        wheelInfo.rightWheel.steerAngle = 0;
                    }
                }
                // Runs after the throttle code, so the handbrake overrides its torque; left or
                // right alone does not release wheel brakes.
                if (Input.GetKey(GameControl.gc.handBrake))
                {
                    wheelInfo.leftWheel.motorTorque = 0;
                    wheelInfo.rightWheel.motorTorque = 0;
                    wheelInfo.leftWheel.brakeTorque = brakeStrength;
                    wheelInfo.rightWheel.brakeTorque = brakeStrength;
                }
                else if (Input.GetKey(GameControl.gc.forward) || Input.GetKey(GameControl.gc.backward))
                {
                    wheelInfo.leftWheel.brakeTorque = 0;
                    wheelInfo.rightWheel.brakeTorque = 0;
                }
                Vector3 pos;
                Quaternion quat;
                wheelInfo.leftWheel.GetWorldPose(out pos, out quat);
                Vector3 pos2;
                Quaternion quat2;
                wheelInfo.rightWheel.GetWorldPose(out pos2, out quat2);

                wheelInfo.leftCollider.position = pos;
                wheelInfo.leftCollider.rotation = quat;
                wheelInfo.rightCollider.position = pos2;
                wheelInfo.rightCollider.rotation = quat2;
            }
        }
        else if (tank.tracks != Initialization.TrackParts.wheels)
        {
            foreach (WheelInfos wheelInfo in trackInfos)
            {
                wheelInfo.leftWheel.motorTorque = 0;
                wheelInfo.rightWheel.motorTorque = 0;
                wheelInfo.leftWheel.brakeTorque = brakeStrength / 10;
                wheelInfo.rightWheel.brakeTorque = brakeStrength / 10;

                Vector3 pos;
                Quaternion quat;
                wheelInfo.leftWheel.GetWorldPose(out pos, out quat);
                Vector3 pos2;
                Quaternion quat2;
                wheelInfo.rightWheel.GetWorldPose(out pos2, out quat2);

                wheelInfo.leftCollider.position = pos;
                wheelInfo.leftCollider.rotation = quat;
                wheelInfo.rightCollider.position = pos2;
                wheelInfo.rightCollider.rotation = quat2;
            }
        }
        else if (tank.tracks == Initialization.TrackParts.wheels)
        {
            foreach (WheelInfos wheelInfo in wheelInfos)
            {
                wheelInfo.leftWheel.motorTorque = 0;
                wheelInfo.rightWheel.motorTorque = 0;
                wheelInfo.leftWheel.brakeTorque = brakeStrength / 10;
                wheelInfo.rightWheel.brakeTorque = brakeStrength / 10;

                Vector3 pos;
                Quaternion quat;
                wheelInfo.leftWheel.GetWorldPose(out pos, out quat);
                Vector3 pos2;
                Quaternion quat2;
                wheelInfo.rightWheel.GetWorldPose(out pos2, out quat2);

                wheelInfo.leftCollider.position = pos;
                wheelInfo.leftCollider.rotation = quat;
                wheelInfo.rightCollider.position = pos2;
                wheelInfo.rightCollider.rotation = quat2;
            }
        }
        // Stops, levels and re-spawns the tank at (0,1,0); angular velocity is left as it is.
        if (transform.position.y < -resetHeight)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.position = new Vector3(0, 1, 0);
        }
        // Re-arms collision damage for the next physics step.
        canCollide = true;
    }
    /// <summary>
    /// Destroys the WheelCollider objects of whichever set matches tank.tracks; the visual
    /// transforms are left in place.
    /// </summary>
    public void DestroyWheels()
    {
        if (tank.tracks != Initialization.TrackParts.wheels)
        {
            foreach (WheelInfos wheelInfo in trackInfos)
            {
                Destroy(wheelInfo.leftWheel.gameObject);
                Destroy(wheelInfo.rightWheel.gameObject);
            }
        }
        else
        {
            foreach (WheelInfos wheelInfo in wheelInfos)
            {
                Destroy(wheelInfo.leftWheel.gameObject);
                Destroy(wheelInfo.rightWheel.gameObject);
            }
        }
    }
}

/// <summary>
/// One axle or track segment: a pair of colliders, their visual transforms, and a steering flag
/// that only the wheeled mode reads.
/// </summary>
[System.Serializable]
public class WheelInfos
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public Transform leftCollider;
    public Transform rightCollider;
    public bool steering;
}

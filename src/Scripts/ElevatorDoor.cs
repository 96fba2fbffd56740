/*
 * Slides a door along moveAxis each frame, toward travelDistance while open is true and back
 * toward zero while it is false. distanceTraveled holds the current offset so the door stops at
 * either end. TowerOfTurretsControl opens and closes doors by setting open.
 */
using UnityEngine;

public class ElevatorDoor : MonoBehaviour
{
    public bool open; //Whether the door is open
    public Vector3 moveAxis = new Vector3(1, 0, 0); //Direction door will move
    public float travelDistance = 10; //How far the door will move
    public float timeModifier = 1; //Multiplies open/close time
    private float distanceTraveled;

    void Update()
    {
        if (open && distanceTraveled < travelDistance)
        {
            // Speed is travelDistance * timeModifier per second, so a full open or close takes
            // 1/timeModifier seconds.
            transform.position += travelDistance * Time.deltaTime * timeModifier * moveAxis;
            distanceTraveled += travelDistance * Time.deltaTime * timeModifier;
        }
        else if (!open && distanceTraveled > 0)
        {
            transform.position -= travelDistance * Time.deltaTime * timeModifier * moveAxis;
            distanceTraveled -= travelDistance * Time.deltaTime * timeModifier;
        }

        // A frame's step can pass an end; with travelDistance 10 and distanceTraveled 10.4, the
        // door moves back 0.4.
        if (distanceTraveled > travelDistance)
        {
            transform.position -= (distanceTraveled - travelDistance) * moveAxis;
            distanceTraveled = travelDistance;
        }
        if (distanceTraveled < 0)
        {
            transform.position -= distanceTraveled * moveAxis;
            distanceTraveled = 0;
        }
    }
}

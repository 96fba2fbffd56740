/*
 * Runs the floor-by-floor loop of the tower mode. StartFloor spawns towers and a health dispenser,
 * then opens the entrance after five seconds. Update watches tower health and the player's z
 * position: a cleared floor opens the exit, nearing the elevator opens its doors, and passing z
 * 145 starts NextFloor. NextFloor grants rewards, closes the doors, waits three seconds, destroys
 * the floor's towers and dispensers, moves the player back to the start and runs StartFloor again.
 * isFighting and inElevator keep these steps from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TowerOfTurretsControl : MonoBehaviour
{
    public int floor = 1; //Current floor (used for difficulty scaling)
    public bool isFighting = true; //Whether or not the floor can be cleared
    public bool inElevator; //Used to block player from returning while new floor is getting prepared
    public GameObject playerTank;
    public float difficultyModifier = 1f; //Enemy difficulty scaling

    public ElevatorDoor entranceDoorL; //Entrance to the current floor, the sequence enters this way and the next floor is generated behind it
    public ElevatorDoor entranceDoorR;
    public ElevatorDoor exitDoorL; //The exit from the current floor, it opens after combat is completed
    public ElevatorDoor exitDoorR;
    public ElevatorDoor exitElevatorDoorL; //Elevator doors, which go to the next floor after closing
    public ElevatorDoor exitElevatorDoorR;
    public List<GameObject> towers; //List of active towers on the floor
    public List<GameObject> healthDispensers; //List of health dispensers on the floor
    public List<GameObject> weaponCaches;

    void Start()
    {
        StartCoroutine(StartFloor());
    }

    void Update()
    {
        // NextFloor sets inElevator before its first yield, so crossing z 145 starts it only once.
        if (!isFighting && !inElevator)
        {
            exitDoorL.open = true;
            exitDoorR.open = true;

            if (playerTank.transform.position.z >= 100 && playerTank.transform.position.z <= 140)
            {
                exitElevatorDoorL.open = true;
                exitElevatorDoorR.open = true;
            }

            if (playerTank.transform.position.z > 145 && !inElevator)
            {
                StartCoroutine(NextFloor());
            }
        }

        // The entrance closes once the player has driven past z -95 into the arena.
        if (playerTank.transform.position.z >= -95)
        {
            entranceDoorL.open = false;
            entranceDoorR.open = false;
        }

        // A tower counts as alive while its health is above zero. An empty list counts as
        // complete, so a floor where no tower spawned ends at once.
        bool isComplete = true;
        foreach (GameObject tower in towers)
        {
            if (tower.GetComponent<Initialization>().healthCurrent > 0)
            {
                isComplete = false;
            }
        }

        if (isComplete)
        {
            isFighting = false;
        }
    }

    IEnumerator NextFloor()
    {
        GameControl.gc.GetComponent<SaveInfo>().sinesEarned++;
        // The int overload of Random.Range excludes the upper bound, so 25 to 49 XP is granted.
        GameControl.gc.GetComponent<SaveInfo>().xpEarned += Mathf.RoundToInt(Random.Range(25, 50));
        GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsFloorsCleared += 1;
        // The high score is compared with the floor just cleared, before floor is incremented.
        if (floor > GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsHighscore)
        {
            GameControl.gc.GetComponent<SaveInfo>().towerOfTurretsHighscore = floor;
        }
        floor += 1;

        inElevator = true;
        exitDoorL.open = false;
        exitDoorR.open = false;
        exitElevatorDoorL.open = false;
        exitElevatorDoorR.open = false;

        yield return new WaitForSeconds(3);

        // ToArray iterates over a snapshot. Clear then drops the destroyed references, so the
        // completion check in Update sees an empty list.
        foreach (GameObject tower in towers.ToArray())
        {
            Destroy(tower);
        }
        towers.Clear();

        foreach (GameObject hd in healthDispensers.ToArray())
        {
            Destroy(hd);
        }
        healthDispensers.Clear();

        // Together with the next line, x becomes -x and z becomes 40 - z, a half turn about (0,
        // 20). For example, z 146 becomes -106, which is behind the -95 entrance line. Yaw and
        // camera rotation also turn by 180 degrees to match.
        playerTank.transform.position -= new Vector3(0, 0, 260);
        playerTank.transform.position = new Vector3(playerTank.transform.position.x * -1, playerTank.transform.position.y, playerTank.transform.position.z - (playerTank.transform.position.z + 110) * 2);
        playerTank.transform.rotation = Quaternion.Euler(playerTank.transform.eulerAngles.x, playerTank.transform.eulerAngles.y + 180, playerTank.transform.eulerAngles.z);
        playerTank.GetComponent<CameraControl>().mouseRotation.x += 180;

        StartCoroutine(StartFloor());
    }

    IEnumerator StartFloor()
    {
        isFighting = true;

        exitDoorL.open = false;
        exitDoorR.open = false;
        exitElevatorDoorL.open = false;
        exitElevatorDoorR.open = false;

        if (floor > 1)
        {
            // Floor 1 keeps the starting modifier. Each later floor adds 0.005 to 0.025, and that
            // value is passed to every tower spawned afterwards.
            difficultyModifier += Random.Range(0.005f, 0.025f);
        }

        // The tower count is round(2.5 * log10(floor + 1)): floor 1 gives 1, floor 3 gives 2 and
        // floor 15 gives 3.
        for (int t = 0; t < Mathf.RoundToInt(2.5f * Mathf.Log(floor + 1, 10)); t++)
        {
            SpawnTower();
        }

        SpawnHealthDispenser();

        yield return new WaitForSeconds(5);

        inElevator = false;
        entranceDoorL.open = true;
        entranceDoorR.open = true;
    }

    public void SpawnTower()
    {
        // Integer arguments select the int overload, so the coordinates are whole numbers: x from
        // -65 to 64 and z from -80 to 79.
        float xCoord = Random.Range(-65, 65);
        float zCoord = Random.Range(-80, 80);

        RaycastHit hitData; //Data of where the ray hit
        // The ray starts at height 100 and hits only the Terrain layer. On a miss nothing spawns,
        // so a floor can have fewer towers than planned.
        if (Physics.Raycast(new Vector3(xCoord, 100, zCoord), Vector3.down, out hitData, 1000, 1 << LayerMask.NameToLayer("Terrain"))) //If the ray hits the ground...
        {
            GameObject newTower = Instantiate(GameControl.Tower, new Vector3(xCoord, hitData.point.y + 1.0f, zCoord), Quaternion.Euler(hitData.normal.x, Random.Range(-180, 180), hitData.normal.z)); //Spawn a tower on the ground

            Initialization ti = newTower.GetComponent<Initialization>();
            ti.isPlayer = false;
            ti.isFriendly = false;
            ti.GetComponent<AIHandler>().isAI = true;

            ti.name = "Tower";

            // The random index spans the enum's value count with an exclusive upper bound, so each
            // TowerType is chosen only if the values run 0 to n-1.
            ti.GetComponent<AIHandler>().towerType = (AIHandler.TowerType)Random.Range(0, System.Enum.GetValues(typeof(AIHandler.TowerType)).Length);
            ti.GetComponent<AIHandler>().difficultyModifier = difficultyModifier;

            towers.Add(newTower);
        }
    }

    public void SpawnHealthDispenser()
    {
        GameObject newDispenser = Instantiate(GameControl.HealthDispenser, new Vector3(-10, 0.8f, 120), Quaternion.Euler(0, 90, 0));
        newDispenser.name = "Health Dispenser";
        DispenserHandler dh = newDispenser.GetComponent<DispenserHandler>();
        // The pool is 50 to 149, and the maximum is set to match, so the dispenser starts full.
        dh.healthPool = Random.Range(50, 150);
        dh.maxHealthPool = dh.healthPool;
        dh.refillTime = 0;
        dh.dispenseRate = 0.1f;
        healthDispensers.Add(newDispenser);
    }
}

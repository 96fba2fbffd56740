using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TowerOfTurretsTests : GameTest
{
    TowerOfTurretsControl Tot { get { return Get<TowerOfTurretsControl>("Game Control"); } }

    SaveInfo Save { get { return Get<SaveInfo>("Game Control"); } }

    Initialization Tank { get { return Get<Initialization>("Tonk"); } }

    // Puts an object at a place, at rest (the player "placed", not driven)
    static void Place(Component c, Vector3 position)
    {
        c.transform.position = position;
        c.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // Deaths' debug damage, as the inspector deals it
    static void Hurt(string path, int damage)
    {
        Run("set \"" + path + "\" Deaths.damageToDeal " + damage, "set \"" + path + "\" Deaths.dealDamage true", "frames 1");
    }

    [Fact]
    public void ClearedFloorOpensTheElevatorAndLeadsToAHarderFloor()
    {
        Run("scene \"Tower Of Turrets\"");
        Assert.Single(Tot.towers);
        Assert.Single(Tot.healthDispensers);
        Run("seconds 4.9");
        Assert.False(Tot.entranceDoorL.open);
        Run("seconds 1.2");
        Assert.True(Tot.entranceDoorL.open);
        Assert.Equal(-15, Tot.entranceDoorL.transform.position.x, 0.01);

        // Past the exit while the tower stands: nothing opens, no next floor
        Place(Tank, new Vector3(4, 1.5f, 146));
        Run("frames 5");
        Assert.False(Tot.exitDoorL.open || Tot.exitElevatorDoorL.open);
        Assert.Equal(1, Tot.floor);
        Assert.False(Tot.entranceDoorL.open);

        // The tower dies: the exit opens, the elevator opens when the tank is in its zone, past z 145 the next floor
        Hurt("Tower", 1000);
        Place(Tank, new Vector3(4, 1.5f, 120));
        Run("frames 2");
        Assert.True(Tot.exitDoorR.open && Tot.exitElevatorDoorR.open);
        Place(Tank, new Vector3(4, 1.5f, 146));
        Run("frames 1");
        Assert.Equal(2, Tot.floor);
        Assert.Equal(1, Save.sinesEarned);
        Assert.InRange(Save.xpEarned, 25, 49);
        Assert.Equal(1, Save.towerOfTurretsFloorsCleared);
        Assert.Equal(1, Save.towerOfTurretsHighscore);
        Assert.False(Tot.exitElevatorDoorL.open);

        // Three seconds later: the old floor gone, a harder one, the tank back behind the entrance, turned round
        Run("seconds 3.1");
        Assert.InRange(Tot.difficultyModifier, 1.005f, 1.025f);
        GameObject tower = Assert.Single(Tot.towers);
        Assert.Equal(Tot.difficultyModifier, tower.GetComponent<AIHandler>().difficultyModifier);
        Assert.Single(Tot.healthDispensers);
        Assert.InRange(Vector3.Distance(new Vector3(-4, 1.5f, -106), Tank.transform.position), 0, 0.01);
        Assert.Equal(180, Tank.transform.eulerAngles.y, 0.01);
        Assert.Equal(180, Tank.GetComponent<CameraControl>().mouseRotation.x);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void AITowerTakesItsTypeStatsTimesTheDifficultyAndFiresAtTheTankAfterEachReload()
    {
        Run("scene \"Tower Of Turrets\"");
        Hurt("Tower", 1000); // the floor's own tower out of the way
        Tot.difficultyModifier = 1.5f;
        Tot.SpawnTower();
        GameObject tower = Tot.towers[1];
        AIHandler ai = tower.GetComponent<AIHandler>();
        ai.towerType = AIHandler.TowerType.Sniper;
        Place(Tank, tower.transform.position + new Vector3(0, 0.5f, 15));
        Run("frames 1");
        Assert.Equal(300, ai.range);
        Assert.Equal(150, tower.GetComponent<Initialization>().healthMax);
        Assert.Equal(2.25f, tower.GetComponent<Initialization>().damageMod);

        // It turns its barrel to the tank in range and fires its AI weapon (25 damage, +0..9) once reloaded (10 / 1.5 s)
        Run("seconds 6.5");
        Assert.Equal(AIHandler.AIState.Attacking, ai.currentState);
        Assert.Same(Tank.gameObject, ai.targetTank);
        Assert.Equal(500, Tank.healthCurrent);
        Run("seconds 2");
        Assert.InRange(Mathf.Repeat(tower.GetComponent<Initialization>().barrelObject.transform.eulerAngles.y + 1, 360), 0, 2);
        int lost = 500 - Tank.healthCurrent;
        Assert.InRange(lost, 56, 65);
        Run("seconds 6.7");
        Assert.InRange(500 - Tank.healthCurrent - lost, 56, 65);
        Assert.DoesNotContain("Exception", Log);
    }
}

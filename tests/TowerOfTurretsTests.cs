using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share static state such as GameControl.gc and GameControl.tankList, which is why the
/// assembly runs them one at a time.
/// </summary>
public class TowerOfTurretsTests : GameTest
{
    TowerOfTurretsControl Tot { get { return Get<TowerOfTurretsControl>("Game Control"); } }

    SaveInfo Save { get { return Get<SaveInfo>("Game Control"); } }

    Initialization Tank { get { return Get<Initialization>("Tonk"); } }

    // Puts an object at a place, at rest (the player "placed", not driven)
    static void Place(Component c, Vector3 position)
    {
        c.transform.position = position;
        // Zeroed so physics does not carry the object off the spot.
        c.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // Deaths' debug damage, as the inspector deals it
    static void Hurt(string path, int damage)
    {
        // The damage amount must be set before the trigger flag. Two frames let the hit apply.
        Run("set \"" + path + "\" Deaths.damageToDeal " + damage, "set \"" + path + "\" Deaths.dealDamage true", "frames 2");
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
        // z 120 is inside the elevator zone, short of the z 145 line that starts the next floor.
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
        // Once the tank is through, the elevator closes behind it.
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
        // 15 m ahead, well inside the Sniper's 300 range.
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
        // 25 × 2.25 truncates to 56, and the 0..9 random part makes 56..65.
        Assert.InRange(lost, 56, 65);
        Run("seconds 6.7");
        Assert.InRange(500 - Tank.healthCurrent - lost, 56, 65);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void DispenserHealsTheTankFromItsPoolShowsItAndDiesInDeadColours()
    {
        Run("scene \"Tower Of Turrets\"");
        DispenserHandler dispenser = Get<DispenserHandler>("Health Dispenser");
        Assert.Equal(new[] { GameControl.blueDark, GameControl.blueLight }, dispenser.GetComponent<Renderer>().materials.Take(2));
        float pool = dispenser.healthPool;
        Hurt("Tonk", 200);

        // 7 m off, turned to the tank: 10% of its 500 health each second, the second time what the pool still holds
        Place(Tank, new Vector3(-3, 1.5f, 120));
        Run("seconds 1.1");
        // 500 - 200 + 50 (a tenth of 500).
        Assert.Equal(350, Tank.healthCurrent);
        Assert.Equal(pool - 50, dispenser.healthPool);
        Run("seconds 1.1");
        // The second tick gives at most what the pool still holds after the first 50.
        int second = (int)Mathf.Min(50, pool - 50);
        Assert.Equal(350 + second, Tank.healthCurrent);
        Assert.Equal(pool - 50 - second, dispenser.healthPool);
        Assert.Equal((int)(pool - 50 - second) + "/" + pool, Get<TextMeshPro>("Health Dispenser/displayParent/liquidDisplayText").text);
        Assert.Equal("50/50", Get<TextMeshPro>("Health Dispenser/displayParent/healthDisplayText").text);

        // With a refill time (the prefab's own; this mode's dispensers have none) the pool refills when not dispensing
        dispenser.refillTime = 10;
        Place(Tank, new Vector3(30, 1.5f, 120));
        Run("seconds 1");
        // A refill time of 10 s adds a tenth of the full pool each second.
        Assert.Equal(pool - 50 - second + pool / 10, dispenser.healthPool, 0.01);

        // Hurt: smoke at 25%, fire at 10%, dead colours at 0
        Hurt("Health Dispenser", 38);
        Assert.True(dispenser.smokeEngine.isPlaying && !dispenser.fireEngine.isPlaying);
        Hurt("Health Dispenser", 8);
        Assert.True(dispenser.fireEngine.isPlaying);

        // A tower's shell bursting at it, between the tower and the tank, finishes it
        GameObject tower = Tot.towers[0];
        tower.GetComponent<AIHandler>().towerType = AIHandler.TowerType.Sniper;
        tower.transform.position = new Vector3(-10, 1, 95);
        Place(Tank, new Vector3(-10, 1.5f, 140));
        Run("seconds 12");
        // The dead dispenser keeps its object and name; it is not swapped for another.
        Assert.Equal("Health Dispenser", dispenser.name);
        Assert.True(dispenser.isDead);
        Assert.All(dispenser.GetComponent<Renderer>().materials, m => Assert.Same(GameControl.gc.deadC, m));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void TenShotsResupplyHitsGiveTreeXPAndTheMainMenuBanksTheEarnings()
    {
        Run("scene \"Tower Of Turrets\"");
        Inventory inventory = Get<Inventory>("Tonk");
        Assert.Equal(15, inventory.WeaponCount.Sum());
        Assert.All(Enumerable.Range(0, 19).Where(i => inventory.WeaponCount[i] > 0), i => Assert.True(Save.weaponResearch[i]));

        // The first shot, at the tower 36 m ahead, gives its damage to its weapon's tree
        Place(Tank, Tot.towers[0].transform.position + new Vector3(0, 0.5f, -36));
        Run("seconds 5");
        string weapon = GameControl.WeaponList[Get<Shooting>("Tonk").weapon].name;
        // Weapon names carry their tree as "[n-" with n from 1 to 6. Single throws unless exactly
        // one tree matches.
        int tree = Enumerable.Range(0, 6).Single(t => weapon.Contains("[" + (t + 1) + "-"));
        Run("mouse 0 60", "frames 1");
        WeaponBasic shot = Get<WeaponBasic>(weapon + "(Clone)");
        int damage = shot.damage + shot.randomDamage;
        Run("seconds 3");
        Assert.Equal(Enumerable.Range(0, 6).Select(t => t == tree ? damage : 0), Save.treeXP);

        // Nine more: ten more researched weapons
        Hurt("Tower", 1000);
        for (int i = 0; i < 9; i++)
        {
            // 5.1 s between clicks lets each reload finish. After the tenth shot the counter is
            // back at 10, and the inventory has been refilled to 15 researched weapons.
            Run("seconds 5.1", "mouse 0 60");
        }
        Run("frames 2");
        Assert.Equal(10, Tank.shotsUntilResupply);
        Assert.Equal(15, inventory.WeaponCount.Sum());
        Assert.All(Enumerable.Range(0, 19).Where(i => inventory.WeaponCount[i] > 0), i => Assert.True(Save.weaponResearch[i]));

        // A floor cleared; the pause menu shows floor, XP and sines; the main menu banks them in the profile
        Place(Tank, new Vector3(0, 1.5f, 146));
        // 3.1 s lets the floor switch finish before Escape opens the pause menu.
        Run("seconds 3.1", "key Escape");
        int xp = Save.xpEarned;
        int[] treeXP = Save.treeXP.ToArray();
        Assert.Equal("Floor: 2\nXP: +" + xp + "\nSines: +1§", Get<TextMeshProUGUI>("Tonk/Escape Menu/Pause Menu (Tower Of Turrets)/Stats").text);
        Run("call \"Game Control\" UIControl.MainMenu", "frames 3");
        // The main menu writes the banked earnings to the profile as JSON.
        SaveFile profile = JsonUtility.FromJson<SaveFile>(File.ReadAllText(Application.persistentDataPath + "/profile.data"));
        Assert.Equal(xp, profile.totalXP);
        Assert.Equal(1, profile.sines);
        Assert.Equal(treeXP, profile.weaponXP);
        Assert.Equal(1, profile.towerOfTurretsFloorsCleared);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void EachFloorHasRoundOfTwoAndAHalfLog10OfFloorPlusOneTowers()
    {
        Run("scene \"Tower Of Turrets\"");
        // Expected counts follow round(2.5 × log10(floor + 1)): floor 2 gives 1.19 → 1, floor 3
        // gives 1.51 → 2, floor 10 gives 2.60 → 3, floor 99 gives exactly 5. Floor 9 gives exactly
        // 2.5, which Mathf.Round takes to the even 2.
        foreach ((int floor, int towers) in new[] { (2, 1), (3, 2), (9, 2), (10, 3), (99, 5) })
        {
            // Cleared so the count holds only the towers StartFloor spawns for this floor.
            Tot.towers.Clear();
            Tot.floor = floor;
            Run("call \"Game Control\" TowerOfTurretsControl.StartFloor");
            Assert.Equal(towers, Tot.towers.Count);
        }
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void TowerTargetsTheNearestTankOfTheOtherTeamInItsRange()
    {
        Run("scene \"Tower Of Turrets\"");
        GameObject tower = Tot.towers[0];
        AIHandler ai = tower.GetComponent<AIHandler>();
        Vector3 at = tower.transform.position;

        // The player, out of range, then in range, of the enemy tower
        Place(Tank, at + new Vector3(0, 0.5f, ai.range + 2));
        Run("frames 2");
        Assert.Equal(AIHandler.AIState.Idle, ai.currentState);
        Assert.Null(ai.targetTank);
        Place(Tank, at + new Vector3(0, 0.5f, ai.range - 2));
        Run("frames 2");
        Assert.Equal(AIHandler.AIState.Attacking, ai.currentState);
        Assert.Same(Tank.gameObject, ai.targetTank);

        // A friendly tower leaves the player be and takes an enemy tank in range
        tower.GetComponent<Initialization>().isFriendly = true;
        Run("frames 2");
        Assert.Equal(AIHandler.AIState.Idle, ai.currentState);
        Run("call \"Game Control\" GameControl.SpawnTonk", "frames 2");
        Initialization enemy = GameControl.tankList[1];
        Place(enemy, at + new Vector3(5, 0.5f, 0));
        Run("frames 2");
        Assert.Equal(AIHandler.AIState.Attacking, ai.currentState);
        Assert.Same(enemy.gameObject, ai.targetTank);
        Run("call \"Game Control\" GameControl.SpawnTonk", "frames 2");
        // 8 m off, farther than the enemy at 5 m, so the target stays. At 3 m it becomes the
        // nearest and takes over.
        Place(GameControl.tankList[2], at + new Vector3(-8, 0.5f, 0));
        Run("frames 2");
        Assert.Same(enemy.gameObject, ai.targetTank);
        Place(GameControl.tankList[2], at + new Vector3(-3, 0.5f, 0));
        Run("frames 2");
        Assert.Same(GameControl.tankList[2].gameObject, ai.targetTank);

        // Back on the enemy side, the player in range stays its target with enemy tanks after it in the list
        tower.GetComponent<Initialization>().isFriendly = false;
        Place(Tank, at + new Vector3(0, 0.5f, 10));
        Run("frames 2");
        Assert.Same(Tank.gameObject, ai.targetTank);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void HealIsTenthOfMaxHealthCappedByMissingHealthAndPool()
    {
        Run("scene \"Tower Of Turrets\"");
        DispenserHandler dispenser = Get<DispenserHandler>("Health Dispenser");
        Place(Tank, new Vector3(-3, 1.5f, 120));
        // Heal is min(50, missing health, pool). (300, 100) is capped by the 50 tenth, (480, 100)
        // by the 20 missing, (300, 30) by the pool, and (500, 100) heals nothing.
        foreach ((int health, int pool, int healed) in new[] { (300, 100, 50), (480, 100, 20), (300, 30, 30), (500, 100, 0) })
        {
            Tank.healthCurrent = health;
            dispenser.healthPool = pool;
            Run("seconds 1.1");
            Assert.Equal(health + healed, Tank.healthCurrent);
            Assert.Equal(pool - healed, dispenser.healthPool);
        }
        Assert.DoesNotContain("Exception", Log);
    }
}

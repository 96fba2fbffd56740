using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TowerOfTurretsTests
{
    [Fact]
    public void AITowerTakesItsTypeStatsTimesTheDifficulty()
    {
        GameObject tower = new GameObject("Tower");
        Initialization tank = tower.AddComponent<Initialization>();
        AIHandler ai = tower.AddComponent<AIHandler>();
        ai.towerType = AIHandler.TowerType.Sniper;
        ai.difficultyModifier = 1.5f;

        Engine.Step();

        Assert.Equal(300, ai.range);
        Assert.Equal(150, tank.healthMax);
        Assert.Equal(2.25f, tank.damageMod);
        Object.Destroy(tower);
        Engine.Step();
    }
}

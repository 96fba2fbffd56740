using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TowerOfTurretsTests : GameTest
{
    [Fact]
    public void AITowerTakesItsTypeStatsTimesTheDifficulty()
    {
        Run("scene \"Tower Of Turrets\"");
        GameObject tower = Object.Instantiate(GameControl.Tower);
        AIHandler ai = tower.GetComponent<AIHandler>();
        ai.towerType = AIHandler.TowerType.Sniper;
        ai.difficultyModifier = 1.5f;

        Run("frames 1");

        Assert.Equal(300, ai.range);
        Assert.Equal(150, tower.GetComponent<Initialization>().healthMax);
        Assert.Equal(2.25f, tower.GetComponent<Initialization>().damageMod);
        Assert.DoesNotContain("Exception", Log);
    }
}

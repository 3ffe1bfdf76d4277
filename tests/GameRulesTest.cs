/*
 * Checks level progression, SecureInt and the local save without loading any scene, by calling the
 * game classes directly. Each test gets a reset Engine, its own empty temp folder as
 * persistentDataPath and a GameController on an inactive object, so Awake never runs and nothing
 * signs in or starts a level. Tests share static state such as Engine, GameController.controller
 * and GAME_DATA_VERSION, which is why parallel runs are turned off for the assembly.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's own rules, run without a scene.</summary>
public class GameRulesTest
{
    public GameRulesTest()
    {
        Engine.Reset();
        // A random folder per test keeps a save written by one test from being loaded by the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-rules-test-" + Path.GetRandomFileName());
        GameController.controller = NewController();
    }

    // a controller on an inactive object: no Awake, so nothing signs in or starts a level
    static GameController NewController()
    {
        GameObject holder = new GameObject("GameController");
        holder.SetActive(false);
        return holder.AddComponent<GameController>();
    }

    [Fact]
    public void DifficultyClimbsThenANewColourStartsEasierAndBringsANewBall()
    {
        Level one = LevelManager.calculateLevel(1);
        Assert.Equal("1,1,2,5,30,0,0,5,300,1,0,,,0,0,Skybox2,0", one.debugStr());
        Level two = LevelManager.calculateNextLevel(one);
        Assert.Equal(7, two.LayersAllow);
        Assert.Equal(15, two.MaxBallsInCluster);
        Level four = LevelManager.calculateLevel(4);
        Assert.Equal(5, four.MaxBallsInCluster);
        Assert.Same(BallColour.SpecialBubble, four.specialBall);
        Level five = LevelManager.calculateNextLevel(four);
        // At level five a new colour arrives (three in all) and difficulty drops back: fewer
        // layers, a smaller cluster limit, three layers shown at first, and the special ball of
        // level four joins the allowed list.
        Assert.Equal(3, five.ColoursAllow);
        Assert.Equal(5, five.LayersAllow);
        Assert.Equal(12, five.MaxBallsInCluster);
        Assert.Equal(3, five.initialLayersToDisplay);
        Assert.Contains(BallColour.SpecialBubble, five.specialAllowList);
        // Reference identity, not just equal values: the level built by calculateNextLevel is the
        // very object calculateLevel(5) returns later.
        Assert.Same(five, LevelManager.calculateLevel(5));
    }

    [Fact]
    public void SecureIntResetsATamperedValueAndShortensLargeNumbers()
    {
        SecureInt coins = new SecureInt(500);
        // The private field is overwritten by reflection, bypassing the class's own setter;
        // getValue must then give 0, not the planted 99999.
        typeof(SecureInt).GetField("value", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coins, 99999L);
        Assert.Equal(0, coins.getValue());
        // Numbers above 99999 are shortened: 123456 gives 123K and 2500000 gives 2M, while 99999
        // stays whole.
        Assert.Equal("123K", new SecureInt(123456).ToString());
        Assert.Equal("2M", new SecureInt(2500000).ToString());
        Assert.Equal("99999", new SecureInt(99999).ToString());
    }

    [Fact]
    public void LocalSaveRoundTripsAndAnotherVersionIsNotLoaded()
    {
        GameController.controller.load(null, false);
        GameController.controller.transact(true, new SecureInt(40));
        GameController.controller.addPowerup(BallColour.PowerupBomb, new SecureInt(2));

        // A new controller holds no state in memory, so the 40 coins and 2 bombs read next can
        // only have come from the save written above.
        GameController.controller = NewController();
        GameController.controller.load(null, false);
        Assert.Equal(40, GameController.controller.coins.getValue());
        Assert.Equal(2, GameController.controller.getPowerupCount(BallColour.PowerupBomb).getValue());

        // With the version raised, the file written under version 1 no longer matches, and load
        // leaves the coins at 0.
        GameDataV1x0.GAME_DATA_VERSION = 2;
        try
        {
            GameController.controller = NewController();
            GameController.controller.load(null, false);
            Assert.Equal(0, GameController.controller.coins.getValue());
        }
        finally
        {
            // Restored in finally because the field is static and would otherwise leak into later
            // tests when an assertion fails.
            GameDataV1x0.GAME_DATA_VERSION = 1;
        }
    }
}

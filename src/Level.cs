/*
 * Holds fixed settings for one game level: limits on steps, colours, layers and cluster size,
 * bonus and bottom-wall timing, special-ball odds, the featured and allowed powerup and special
 * balls, a skybox name and bgm. All properties have private setters, so only the constructors set
 * them. The short constructor builds a level with no featured balls, empty allow lists and itself
 * as lastLevel. The long one links to a given previous level so that callers can compare the two.
 * debugStr flattens the settings into one comma-separated line.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Level
{

    /// <summary>
    /// The short constructor points this at the level itself, so comparisons against it find no
    /// change; the long constructor stores whatever it is passed.
    /// </summary>
    public Level lastLevel { get; private set; }
    public int LevelNumber { get; private set; }
    public int StepsAllow { get; private set; }
    public int ColoursAllow { get; private set; }
    public int LayersAllow { get; private set; }
    public int MaxBallsInCluster { get; private set; }
    public int bonusStepPercentage { get; private set; }
    public int bonusLineTimer { get; private set; }
    public int initialLayersToDisplay { get; private set; }
    public int bottomWallActivationDelay { get; private set; }
    public float bottomWallSpeedMultiplier { get; private set; }
    public int percentageChanceOfSpecialBall { get; private set; }
    /// <summary>
    /// Null when the level has no featured powerup ball; LevelMenuItem reads this to choose the
    /// lock colour.
    /// </summary>
    public BallColour powerupBall { get; private set; }
    public BallColour specialBall { get; private set; }
    public List<BallColour> powerupAllowList { get; private set; }
    public List<BallColour> specialAllowList { get; private set; }

    public String skyboxName { get; private set; }
    public int bgm { get; private set; }


    public Level(int LevelNumber, int StepsAllow, int ColoursAllow, int LayersAllow, int MaxBallsInCluster, int bonusStepPercentage, int bonusLineTimer, int initialLayersToDisplay, int bottomWallActivationDelay, float bottomWallSpeedMultiplier, int percentageChanceOfSpecialBall, String skyboxName, int bgm)
    {
        // Setting a self-reference means a level built this way never has a null lastLevel when
        // LevelMenuItem compares colour counts.
        this.lastLevel = this;
        this.LevelNumber = LevelNumber;
        this.StepsAllow = StepsAllow;
        this.ColoursAllow = ColoursAllow;
        this.LayersAllow = LayersAllow;
        this.MaxBallsInCluster = MaxBallsInCluster;
        this.bonusStepPercentage = bonusStepPercentage;
        this.bonusLineTimer = bonusLineTimer;
        this.initialLayersToDisplay = initialLayersToDisplay;
        this.bottomWallActivationDelay = bottomWallActivationDelay;
        this.bottomWallSpeedMultiplier = bottomWallSpeedMultiplier;
        this.percentageChanceOfSpecialBall = percentageChanceOfSpecialBall;
        this.powerupBall = null;
        this.specialBall = null;
        // Empty lists rather than null, so that debugStr can read their Count.
        this.powerupAllowList = new List<BallColour>();
        this.specialAllowList = new List<BallColour>();
        this.skyboxName = skyboxName;
        this.bgm = bgm;
    }
    public Level(int LevelNumber, Level lastLevel, int StepsAllow, int ColoursAllow, int LayersAllow, int MaxBallsInCluster, int bonusStepPercentage, int bonusLineTimer, int initialLayersToDisplay, int bottomWallActivationDelay, float bottomWallSpeedMultiplier, int percentageChanceOfSpecialBall, BallColour powerupBall, BallColour specialBall, List<BallColour> powerupAllowList, List<BallColour> specialAllowList, String skyboxName, int bgm)
    {
        this.LevelNumber = LevelNumber;
        this.lastLevel = lastLevel;
        this.StepsAllow = StepsAllow;
        this.ColoursAllow = ColoursAllow;
        this.LayersAllow = LayersAllow;
        this.MaxBallsInCluster = MaxBallsInCluster;
        this.bonusStepPercentage = bonusStepPercentage;
        this.bonusLineTimer = bonusLineTimer;
        this.initialLayersToDisplay = initialLayersToDisplay;
        this.bottomWallActivationDelay = bottomWallActivationDelay;
        this.bottomWallSpeedMultiplier = bottomWallSpeedMultiplier;
        this.percentageChanceOfSpecialBall = percentageChanceOfSpecialBall;
        this.powerupBall = powerupBall;
        this.specialBall = specialBall;
        this.powerupAllowList = powerupAllowList;
        this.specialAllowList = specialAllowList;
        this.skyboxName = skyboxName;
        this.bgm = bgm;
    }

    /// <summary>
    /// Joins seventeen fields in declaration order, leaving out lastLevel. Null balls print as
    /// empty fields and the allow lists print only their counts. A level with no featured balls and
    /// empty lists has ",,,0,0," between its special-ball odds and its skybox name.
    /// </summary>
    public String debugStr()
    {
        return LevelNumber + ","
            + StepsAllow + ","
            + ColoursAllow + ","
            + LayersAllow + ","
            + MaxBallsInCluster + ","
            + bonusStepPercentage + ","
            + bonusLineTimer + ","
            + initialLayersToDisplay + ","
            + bottomWallActivationDelay + ","
            + bottomWallSpeedMultiplier + ","
            + percentageChanceOfSpecialBall + ","
            + (powerupBall == null? string.Empty : powerupBall.name) + ","
            + (specialBall == null? string.Empty : specialBall.name) + ","
            + powerupAllowList.Count + ","
            + specialAllowList.Count + ","
            + skyboxName + ","
            + bgm;
    }

}

/*
 * Plays levels through the example host and checks aiming, shooting, chains, special balls and
 * powerups, scoring, stars and coins, the end-of-level screens, game over, the back wall, the
 * shop, saves and camera tilt. Reflection reads or writes private state of ShooterManager,
 * ScoreManager, BallManager and LevelManager to reach the upcoming balls, the chain counters, ball
 * generation and the chain search directly. Helpers place balls at z 8 and add them to play, kill
 * balls through BallsManager, and end a level by scoring three balls as a chain and then killing
 * every ball. Input goes through Run scripts, with waits in game time before widgets, physics and
 * the captured Output are read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level in play, run from the example host.</summary>
public class PlayTest : SceneTestBase
{
    static ShooterManager Shooter { get { return Component<ShooterManager>(); } }
    /// <summary>
    /// Read through reflection on every access, because a shot or a swap replaces the ball objects
    /// these fields hold.
    /// </summary>
    static GameObject CurrentBall { get { return (GameObject)typeof(ShooterManager).GetField("currentBall", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shooter); } }
    static GameObject NextBall { get { return (GameObject)typeof(ShooterManager).GetField("nextBall", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shooter); } }

    void TapAt(Vector3 world, int button = 0)
    {
        // The world point is turned into screen pixels so the tap lands where the point is drawn;
        // button 0 is left, 1 right and 2 middle, as in Unity.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1} {2}", (int)p.x, (int)p.y, button));
    }

    /// <summary>Clears the board as chains do: the first three score as a chain, then all go.</summary>
    static void ClearBoard()
    {
        // The three balls score as a chain, 300 points by the scoring test below, so the level
        // ends with a nonzero score before the kill empties the board.
        Component<ScoreManager>().Score(BoardBalls().Take(3).Select(b => new ConnectedBall(1, b.gameObject)).ToList());
        Kill(BoardBalls());
    }

    static void Kill(IEnumerable<BallManager> balls)
    {
        BallsManager manager = Component<BallsManager>();
        foreach (BallManager ball in balls.ToList()) manager.kill(ball.gameObject);
    }

    /// <summary>A ball put in play at (x, y, 8), as the level's own balls are.</summary>
    static BallManager Place(BallColour colour, float x, float y, bool charged)
    {
        BallsManager manager = Component<BallsManager>();
        GameObject ball = manager.create(new Vector3(x, y, 8), colour, null, null, charged, false);
        manager.addBallInPlay(ball);
        return ball.GetComponent<BallManager>();
    }

    // a front ball of the current colour with two same-colour neighbours: a shot at it clears 3 or more
    BallManager FindClearableTarget()
    {
        // Up to 20 tries, since the current colour may have no clearable front ball: each try
        // reloads the level for a new board and shooter and closes level 1's tutorial page if it
        // shows again. After 20 failures it gives null, which the caller's NotNull rejects.
        for (int attempt = 0; attempt < 20; attempt++)
        {
            BallColour colour = CurrentBall.GetComponent<BallManager>().getBallColour();
            List<BallManager> balls = BoardBalls();
            // The front row is the balls within 0.1 of the lowest z.
            float front = balls.Min(b => b.transform.position.z);
            BallManager target = balls.FirstOrDefault(b => b.transform.position.z < front + 0.1f
                && b.getBallColour() == colour && b.getNumberOfConnectedBall() >= 2);
            if (target != null) return target;
            GameController.controller.reloadLevel();
            Run("wait 0.1");
            if (Shown("TutorialCanvas")) Run("click TutorialClose");
        }
        return null;
    }

    [Fact]
    public void TheDemoShootsAndClearsWithoutScore()
    {
        StartGame();
        int before = BoardBalls().Count;
        Run("wait 12");
        Assert.True(BoardBalls().Count < before);
        Assert.Equal("0", Component<ScoreManager>().LevelScoreText.text);
        // a ball left behind the shooter, where no ray of the demo's sweep reaches
        StartGame();
        List<BallManager> left = BoardBalls();
        Kill(left.Skip(1));
        left[0].transform.position = new Vector3(0, 0, -15);
        // With no ball in reach, the demo must run for three seconds without an error.
        Run("wait 3");
        AssertNoException();
    }

    [Fact]
    public void ArrowKeysTurnTheShooterButNeverBackwardsAndSpaceShoots()
    {
        StartGame();
        PlayLevel(1);
        // After 0.1 s of right arrow the yaw lies between 20 and 89.9 degrees; 2 s more still
        // keeps it under 90, so the shooter never turns side-on or beyond.
        Run("hold RightArrow 0.1");
        float yaw = Shooter.transform.localEulerAngles.y;
        Assert.InRange(yaw, 20f, 89.9f);
        Run("hold RightArrow 2", "hold LeftArrow 0.05");
        Assert.True(Shooter.transform.localEulerAngles.y < 90f);
        GameObject shot = CurrentBall;
        Run("key Space");
        // A fired ball is no longer upcoming and moves faster than 10 units per second.
        Assert.False(shot.GetComponent<BallManager>().isUpcomingBall);
        Assert.True(shot.GetComponent<Rigidbody>().velocity.magnitude > 10f);
        AssertNoException();
    }

    [Fact]
    public void NoNewShotUntilTheLastBallHasHitSomething()
    {
        StartGame();
        PlayLevel(1);
        GameObject first = CurrentBall;
        Run("key Space");
        GameObject second = CurrentBall;
        // This Space comes while the first ball is still in flight and is ignored, so the second
        // ball stays upcoming until the first has hit a ball or left play.
        Run("key Space");
        Assert.True(second.GetComponent<BallManager>().isUpcomingBall);
        Run("wait 1.5");
        Assert.True(first.GetComponent<BallManager>().hasCollidedWithOtherBall || !first.activeInHierarchy);
        Run("key Space");
        Assert.False(second.GetComponent<BallManager>().isUpcomingBall);
    }

    [Fact]
    public void ATapAimsAboveTheBoardAndAChargedChainOfThreeClearsAndScores()
    {
        StartGame();
        PlayLevel(1);
        BallManager target = FindClearableTarget();
        Assert.NotNull(target);
        int before = BoardBalls().Count;
        // The shot ball joins the board before a chain of three or more goes, so the count drops
        // by at least 3 - 1 = 2.
        TapAt(target.transform.position);
        Run("wait 2");
        Assert.False(target.gameObject.activeInHierarchy);
        Assert.True(BoardBalls().Count <= before - 2);
        Assert.NotEqual("0", Component<ScoreManager>().LevelScoreText.text);
        Assert.Contains("[audio] destroy once", Output);
        AssertNoException();
    }

    [Fact]
    public void AChainMustStayForATickOfAThirdOfASecondThreeTimesBeforeItClears()
    {
        StartGame();
        PlayLevel(1);
        // Three charged reds 0.6 apart in a row. At 0.5 s they still stand, and by 1.5 s all are
        // gone: three checks a third of a second apart take about one second.
        List<BallManager> chain = new[] { -3f, -2.4f, -1.8f }.Select(x => Place(BallColour.Red, x, 8, true)).ToList();
        Run("wait 0.5");
        Assert.All(chain, b => Assert.True(b.gameObject.activeInHierarchy));
        Run("wait 1");
        Assert.All(chain, b => Assert.False(b.gameObject.activeInHierarchy));
        AssertNoException();
    }

    [Fact]
    public void ARightClickSwapsAndAMiddleClickTogglesChargeOnFourColours()
    {
        WriteSave(9, 0);
        StartGame();
        PlayLevel(10);
        GameObject current = CurrentBall, next = NextBall;
        // A right click anywhere swaps current and next, and a tap on the next ball swaps them
        // back.
        Run("tap 1 1 1");
        Assert.Same(next, CurrentBall);
        Assert.Same(current, NextBall);
        TapAt(NextBall.transform.position);
        Assert.Same(current, CurrentBall);
        // A middle click toggles charge off, so the ball fired after it cannot trigger score.
        Run("tap 1 1 2", "key Space");
        Assert.False(current.GetComponent<BallManager>().canTriggerScore);
        AssertNoException();
    }

    [Fact]
    public void PowerupKeysSelectSwitchCancelAndOpenTheShopWithoutStock()
    {
        WriteSave(7, 0);
        StartGame();
        PlayLevel(8);
        GameObject standard = CurrentBall;
        // T turns the current ball into a Twin and T again restores the standard ball; firing a
        // Twin lowers the stock from 3 to 2, shown in TwinCount.
        Run("key T");
        Assert.Equal(BallColour.PowerupTwin, CurrentBall.GetComponent<BallManager>().getBallColour());
        Run("key T");
        Assert.Same(standard, CurrentBall);
        Run("key T", "key Space");
        Assert.Equal(2, GameController.controller.getPowerupCount(BallColour.PowerupTwin).getValue());
        Assert.Equal("2", TextOf("TwinCount"));
        // Two more uses empty the stock; 1.5 s later T opens the shop instead and stops time.
        GameController.controller.usePowerup(BallColour.PowerupTwin);
        GameController.controller.usePowerup(BallColour.PowerupTwin);
        Run("wait 1.5", "key T");
        Assert.True(Shown("PowerupShop"));
        Assert.Equal(0f, Time.timeScale);
        AssertNoException();
    }

    [Fact]
    public void ManyUnchargedShotsOfThreeColoursBringTheChargeTip()
    {
        WriteSave(9, 0);
        StartGame();
        PlayLevel(10);
        // A middle click first makes the shots uncharged; each shot is then removed after half a
        // second, until the tip shows or 60 shots have gone.
        Run("tap 1 1 2");
        TutorialManager tutorial = Component<TutorialManager>();
        for (int shot = 0; shot < 60 && !tutorial.tipCanvas.enabled; shot++)
        {
            GameObject ball = CurrentBall;
            Run("key Space", "wait 0.5");
            Component<BallsManager>().kill(ball, false);
        }
        Assert.True(tutorial.tipCanvas.enabled);
        Assert.False(GameController.controller.isPlaying());
        // The never-again option is hidden on the tip's first showing and appears when showTip
        // brings it back; choosing it stores -1 as the prompt count.
        Assert.False(tutorial.tipNeverTogglePanel.activeSelf);
        Run("click TipOK");
        Assert.True(GameController.controller.isPlaying());
        tutorial.showTip();
        Run("wait 0.5");
        Assert.True(tutorial.tipNeverTogglePanel.activeSelf);
        Run("click TipNeverShowAgain", "click TipOK");
        Assert.Equal(-1, PlayerPrefs.GetInt(PlayerPrefKeys.PLAYER_PREFS_UNCHARGE_WARNING_PROMPT_COUNT_KEY));
        AssertNoException();
    }

    [Fact]
    public void UpcomingBallsOfAColourThatLeftTheBoardAreReplaced()
    {
        StartGame();
        PlayLevel(1);
        BallColour colour = CurrentBall.GetComponent<BallManager>().getBallColour();
        // Removing every board ball of the current colour must recolour both the current and the
        // next ball.
        Kill(BoardBalls().Where(b => b.getBallColour() == colour));
        Assert.NotEqual(colour, CurrentBall.GetComponent<BallManager>().getBallColour());
        Assert.NotEqual(colour, NextBall.GetComponent<BallManager>().getBallColour());
        AssertNoException();
    }

    [Fact]
    public void SpecialBallsAnswerAChargedBallAndBlastsClearOrFlingTheirNeighbours()
    {
        WriteSave(15, 0);
        StartGame();
        PlayLevel(16);
        BallsManager manager = Component<BallsManager>();
        // The bubble at x -3 and the cloud at x 0 are each touched by a charged red 0.6 to their
        // right; the bubble pops, and the cloud goes, leaving a plain ball at (0, 8, 8).
        BallManager bubble = Place(BallColour.SpecialBubble, -3, 8, false);
        BallManager cloud = Place(BallColour.SpecialClouded, 0, 8, false);
        Run("wait 0.1");
        Place(BallColour.Red, -2.4f, 8, true);
        Place(BallColour.Red, 0.6f, 8, true);
        Run("wait 0.2");
        Assert.False(bubble.gameObject.activeInHierarchy);
        Assert.Contains("[audio] bubble-pop", Output);
        Assert.False(cloud.gameObject.activeInHierarchy);
        BallManager revealed = BoardBalls().Single(b => Vector3.Distance(b.transform.position, new Vector3(0, 8, 8)) < 0.01f);
        Assert.False(revealed.getBallColour().special);

        // A bomb and a mine, each with a blue 0.6 beside it, are killed as part of a chain: the
        // bomb's neighbour is cleared, and the mine's is thrown upward at 2 units per second or
        // more.
        BallManager bomb = Place(BallColour.PowerupBomb, -3, 6, false);
        BallManager near = Place(BallColour.Blue, -2.4f, 6, false);
        BallManager mine = Place(BallColour.SpecialMine, 1, 6, false);
        BallManager flung = Place(BallColour.Blue, 1.6f, 6, false);
        Run("wait 0.1");
        manager.kill(new ConnectedBall(1, bomb.gameObject), 3);
        manager.kill(new ConnectedBall(1, mine.gameObject), 3);
        Run("wait 0.2");
        Assert.False(near.gameObject.activeInHierarchy);
        Assert.True(flung.gameObject.activeInHierarchy);
        Assert.True(flung.GetComponent<Rigidbody>().velocity.y >= 2f);
        Assert.Contains("[audio] bomb-small", Output);

        // the revealed ball is in play: the level goes on while it stays, and it leaves cleanly
        Kill(BoardBalls().Where(b => b != revealed));
        Run("wait 3");
        Assert.True(GameController.controller.isPlaying());
        // Clearing the board while the revealed ball is still present must not log the "Strange
        // thing" message.
        ClearBoard();
        Run("wait 0.1");
        Assert.DoesNotContain("Strange thing", Output);
        AssertNoException();
    }

    [Fact]
    public void ANewBallJoiningTwoClustersCountsEachBallOnce()
    {
        StartGame();
        PlayLevel(1);
        LevelManager level = Component<LevelManager>();
        // generateBalls is private and returns layers of rows of cells. Over 20 calls, balls are
        // grouped by their cluster's true count instance, and each counter must equal its group
        // size, so a ball joining two clusters is counted once.
        MethodInfo generate = typeof(LevelManager).GetMethod("generateBalls", BindingFlags.NonPublic | BindingFlags.Instance);
        for (int i = 0; i < 20; i++)
        {
            IEnumerable<LevelManager.GeneratedBall> balls = ((LevelManager.Cell[][][])generate.Invoke(level, null))
                .SelectMany(layer => layer.SelectMany(row => row)).Select(cell => cell.generatedBall);
            foreach (var cluster in balls.GroupBy(ball => ball.Cluster.getTrueClusterCountInstance()))
                Assert.Equal(cluster.Count(), cluster.Key.getCount());
        }
    }

    [Fact]
    public void ChainSearchPrunesStrayWildcardColoursAndLoneBlasts()
    {
        StartGame();
        PlayLevel(1);
        BallsManager manager = Component<BallsManager>();
        int x = 0;
        // Balls are created one unit apart starting at x -4 and are not added to play.
        System.Func<BallColour, BallManager> ball = colour =>
            manager.create(new Vector3(-4 + x++, 8, 8), colour, BallColour.Red, BallColour.Blue, false, false).GetComponent<BallManager>();
        FieldInfo contacts = typeof(BallManager).GetField("BallsInContact", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo find = typeof(BallManager).GetMethod("FindConnectedBalls", BindingFlags.NonPublic | BindingFlags.Instance);
        // Sets the start ball's private contact list to the given balls and returns how many balls
        // FindConnectedBalls reports.
        System.Func<BallManager, BallManager[], int> chain = (start, touching) =>
        {
            contacts.SetValue(start, touching.Select(b => b.gameObject).ToList());
            return ((List<ConnectedBall>)find.Invoke(start, null)).Count;
        };
        BallManager red = ball(BallColour.Red), red2 = ball(BallColour.Red), red3 = ball(BallColour.Red), bomb = ball(BallColour.PowerupBomb);
        // A red touching red2 and a bomb gives 2, with the bomb pruned; adding red3 gives 4, with
        // the bomb kept.
        Assert.Equal(2, chain(red, new[] { red2, bomb }));
        Assert.Equal(4, chain(red, new[] { red2, red3, bomb }));
        BallManager twin = ball(BallColour.PowerupTwin), blue = ball(BallColour.Blue), blue2 = ball(BallColour.Blue);
        // A twin touching red2, blue and blue2 gives 3: the twin and the two blues, with the
        // single red pruned.
        Assert.Equal(3, chain(twin, new[] { red2, blue, blue2 }));
        contacts.SetValue(blue, new List<GameObject> { red.gameObject });
        contacts.SetValue(red, new List<GameObject> { blue.gameObject });
        // With blue and red touching only each other, a twin touching blue counts just itself.
        Assert.Equal(1, chain(twin, new[] { blue }));
    }

    [Fact]
    public void BallScoresGrowWithTheChainAndQuickChainsAreCombos()
    {
        StartGame();
        PlayLevel(1);
        ScoreManager score = Component<ScoreManager>();
        // Three balls score 300. The five-ball chain right after adds 1600 (1900 in all) and shows
        // Combo x2. After 3.5 s, three balls add a plain 300 again, for 2200.
        List<ConnectedBall> chain = BoardBalls().Take(5).Select(b => new ConnectedBall(1, b.gameObject)).ToList();
        score.Score(chain.Take(3).ToList());
        Assert.Equal("300", score.LevelScoreText.text);
        score.Score(chain);
        Assert.Equal("1900", score.LevelScoreText.text);
        Assert.Contains(Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Text>()), t => t.text.EndsWith("Combo x2"));
        Run("wait 3.5");
        score.Score(chain.Take(3).ToList());
        Assert.Equal("2200", score.LevelScoreText.text);
    }

    [Fact]
    public void ClearingTheBoardWinsStarsCoinsAndSavesLocallyAndToTheCloud()
    {
        WriteSave(4, 0);
        StartGame();
        PlayLevel(5);
        ClearBoard();
        // After 3.5 s the winning screen shows one star and Best, the win reaches analytics and
        // the level leaderboard, and a cloud save file exists; the 300 score shows 3 s later.
        Run("wait 3.5");
        Assert.True(Shown("Winning"));
        Assert.Equal("Level 5", TextOf("WinningLevel"));
        Assert.True(Program.Find("Best", 1).GetComponent<Text>().enabled);
        Assert.True(Program.Find("Star1", 1).activeSelf);
        Assert.Throws<System.ArgumentException>(() => Program.Find("Star2", 1));
        Assert.Equal(5, GameController.controller.maxPlayedLevel.getValue());
        Assert.Contains("[analytics] level.win level=5", Output);
        Assert.Equal(5, PlayGamesPlatform.Instance.leaderboards["LEADERBOARD_CURRENT_LEVEL_ID"]);
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(dataFolder, "gpg-saved-games"), "*.dat"));
        Run("wait 3");
        Assert.Equal("300", TextOf("WinningScore"));
        StartGame();
        // After a restart, the highest level and the level's one star come back from the save.
        Assert.Equal(5, GameController.controller.maxPlayedLevel.getValue());
        Assert.Equal(1, GameController.controller.getLevelStars(5).getValue());
        AssertNoException();
    }

    [Fact]
    public void ALevelClearedWithoutAChainShowsATotalOfZero()
    {
        StartGame();
        PlayLevel(1);
        Kill(BoardBalls());
        Run("wait 3.5");
        Assert.True(Shown("Winning"));
        Assert.Equal("0", TextOf("WinningScore"));
        AssertNoException();
    }

    [Fact]
    public void StarsAndCoinsComeFromChainTiersPerMinute()
    {
        StartGame();
        PlayLevel(1);
        MenuManager menu = Component<MenuManager>();
        // Called directly with fixed values, this gives 5 coins and shows three stars.
        menu.completedLevel(new SecureInt(5000), 3, new SecureInt(2), new SecureInt(1), new SecureInt(12), 1.5f, 1);
        Assert.Equal(5, GameController.controller.coins.getValue());
        Assert.True(Program.Find("Star3", 1).activeSelf);
        ScoreManager score = Component<ScoreManager>();
        typeof(ScoreManager).GetField("secondTierChainCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(score, new SecureInt(0));
        typeof(ScoreManager).GetField("firstTierChainCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(score, new SecureInt(1));
        GameController.controller.reloadLevel();
        Run("wait 0.1");
        // The reload brings a new ScoreManager, so the component is fetched again and its tier
        // count set on it.
        score = Component<ScoreManager>();
        typeof(ScoreManager).GetField("firstTierChainCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(score, new SecureInt(1));
        ClearBoard();
        Run("wait 4");
        Assert.True(Program.Find("Star2", 1).activeSelf);
        Assert.Throws<System.ArgumentException>(() => Program.Find("Star3", 1));
        // Two stars, and the coins go from 5 to 6.
        Assert.Equal(6, GameController.controller.coins.getValue());
    }

    [Fact]
    public void AnInterstitialShowsAfterTenLevelsPlayed()
    {
        StartGame();
        PlayLevel(1);
        // Nine game overs and a new start bring the count to ten levels played; the ad is not
        // shown at that start, only once that level is won.
        for (int i = 0; i < 9; i++) GameController.controller.gameover();
        GameController.controller.startGame();
        Assert.DoesNotContain("interstitial unexpected_platform shown", Output);
        ClearBoard();
        Run("wait 3.5");
        Assert.Contains("[ads] interstitial unexpected_platform shown", Output);
        Assert.Contains("[analytics] ad.interstitial", Output);
    }

    [Fact]
    public void ABallStayingInTheWarningAreaEndsTheGameAndLeavingResetsTheCountdown()
    {
        StartGame();
        PlayLevel(1);
        GameOverDetectionManager zone = Component<GameOverDetectionManager>();
        BallManager ball = BoardBalls()[0];
        Vector3 home = ball.transform.position;
        // A ball moved into the zone brings the warning and a countdown within a second, and
        // moving it back for a second hides them. Put back into the zone, it must stay until 6.5
        // s: no game over at 4 s but game over by 6.5 s, so leaving reset the countdown.
        ball.transform.position = zone.transform.position;
        Run("wait 1");
        Assert.True(zone.warningArea.activeSelf);
        Assert.NotNull(Program.Find("Countdown", 1));
        ball.transform.position = home;
        Run("wait 1");
        Assert.False(zone.warningArea.activeSelf);
        ball.transform.position = zone.transform.position;
        Run("wait 4");
        Assert.False(Shown("GameOver"));
        Run("wait 2.5");
        Assert.True(Shown("GameOver"));
        Assert.Equal("Level 1", TextOf("GameOverLevel"));
        Assert.Contains("[audio] play gameover", Output);
        Assert.Contains("[analytics] level.gameover level=1", Output);
        Run("wait 0.5");
        // Half a second after game over, at least one board ball is moving upward.
        Assert.Contains(BoardBalls(), b => b.GetComponent<Rigidbody>().velocity.y > 0);
        AssertNoException();
    }

    [Fact]
    public void TheBackWallCountsDownMovesWhenNothingIsInFrontAndRushesForTheLastColour()
    {
        WriteSave(6, 0);
        StartGame();
        PlayLevel(7);
        // After 3 s the time slider is below 1 but the wall holds while balls lie within 2 of it.
        // Once those are gone the wall moves to lower z, and with a single colour left it moves
        // more than 0.5 further in 3 s.
        Slider slider = Program.Find("TimeSlider", 1).GetComponent<Slider>();
        Transform wall = Component<SmartWallManager>().smartWall.transform;
        float start = wall.position.z;
        Run("wait 3");
        Assert.True(slider.value < 1f);
        Assert.Equal(start, wall.position.z);
        Kill(BoardBalls().Where(b => b.transform.position.z > start - 2f));
        Run("wait 3");
        Assert.True(wall.position.z < start);
        float moved = wall.position.z;
        BallColour last = BoardBalls()[0].getBallColour();
        Kill(BoardBalls().Where(b => b.getBallColour() != last));
        Run("wait 3");
        Assert.True(wall.position.z < moved - 0.5f);
        AssertNoException();
    }

    [Fact]
    public void ANewLevelPlacingOfTheWallStopsTheMoveBeforeTheNextStarts()
    {
        StartGame();
        PlayLevel(1);
        SmartWallManager manager = Component<SmartWallManager>();
        Transform wall = manager.smartWall.transform;
        // One second of a move gives the distance "once". After the wall is placed with the
        // Vector3 overload and a new move starts, one second must cover within 20% of that; a
        // leftover first move running alongside would roughly double it.
        manager.moveWall(0.3f, true);
        Run("wait 0.5");
        float z = wall.localPosition.z;
        Run("wait 1");
        float once = z - wall.localPosition.z;
        manager.moveWall(new Vector3(0, wall.position.y + 0.27f, wall.position.z - 0.505f));
        manager.moveWall(0.3f, true);
        z = wall.localPosition.z;
        Run("wait 1");
        Assert.InRange(z - wall.localPosition.z, once * 0.8f, once * 1.2f);
    }

    [Fact]
    public void AfterALevelNextReplayAndMainMenu()
    {
        StartGame();
        PlayLevel(1);
        ClearBoard();
        // NextLevel opens level 2, Replay stays on 2, and MainMenu returns to the demo and the
        // main menu.
        Run("wait 3.5", "click NextLevel", "wait 0.1");
        Assert.Equal("2", TextOf("LevelNumber"));
        ClearBoard();
        Run("wait 3.5", "click Replay", "wait 0.1");
        Assert.Equal("2", TextOf("LevelNumber"));
        ClearBoard();
        Run("wait 3.5", "click MainMenu", "wait 0.1");
        Assert.True(GameController.controller.demoMode);
        Assert.True(Shown("MainMenu"));
        AssertNoException();
    }

    [Fact]
    public void TheShopAddsOnlyWhatIsAffordableAndOkPaysAndSaves()
    {
        // With 70 coins a Twin costs 10 (two cost 20). Remove at 0 stays 0, and Cancel empties the
        // cart; nine adds stop at 70, all the coins allow, so OK buys 7, spends every coin,
        // resumes time and saves.
        WriteSave(9, 70);
        StartGame();
        PlayLevel(10);
        Run("key T", "click TwinRemove");
        Assert.Equal("0", TextOf("TwinCount"));
        Run("click TwinAdd", "click TwinAdd");
        Assert.Equal("20", TextOf("TotalCost"));
        Run("click Cancel", "key T");
        Assert.Equal("0", TextOf("TotalCost"));
        for (int i = 0; i < 9; i++) Run("click TwinAdd");
        Assert.Equal("70", TextOf("TotalCost"));
        Run("click OK");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, GameController.controller.coins.getValue());
        Assert.Equal(7, GameController.controller.getPowerupCount(BallColour.PowerupTwin).getValue());
        StartGame();
        Assert.Equal(7, GameController.controller.getPowerupCount(BallColour.PowerupTwin).getValue());
        AssertNoException();
    }

    [Fact]
    public void EscapeLeavesTheWinningScreenAndCancelsTheShop()
    {
        WriteSave(9, 0);
        StartGame();
        PlayLevel(10);
        Run("key T");
        Assert.True(Shown("PowerupShop"));
        // Escape in the shop cancels it and time runs again; on the winning screen it returns to
        // the demo.
        Run("key Escape");
        Assert.False(Shown("PowerupShop"));
        Assert.Equal(1f, Time.timeScale);
        ClearBoard();
        Run("wait 3.5", "key Escape", "wait 0.1");
        Assert.True(GameController.controller.demoMode);
        AssertNoException();
    }

    [Fact]
    public void TheSaveWithMorePlayedTimeWinsAtStartUp()
    {
        StartGame();
        PlayLevel(1);
        ClearBoard();
        Run("wait 3.5");
        // The third argument is the played time. A save for level 3 with 40 coins and time 0 loses
        // to the current save after level 1 was won, while time 10 wins; one more level won raises
        // the loaded duration from 10 to 11.
        WriteSave(3, 40, 0);
        StartGame();
        Assert.Equal(1, GameController.controller.maxPlayedLevel.getValue());
        WriteSave(3, 40, 10);
        StartGame();
        Assert.Equal(3, GameController.controller.maxPlayedLevel.getValue());
        Assert.Equal(40, GameController.controller.coins.getValue());
        PlayLevel(4);
        ClearBoard();
        Run("wait 3.5");
        StartGame();
        // The last load line in Output belongs to the restart just done.
        string lastLoad = Output.Substring(Output.LastIndexOf("GameController.load loading"));
        Assert.EndsWith("duration=11", lastLoad.Split('\n')[0].Trim());
    }

    [Fact]
    public void TheCameraFollowsTheTiltWhileEnabled()
    {
        StartGame();
        PlayLevel(1);
        Transform camera = Camera.main.transform;
        Quaternion origin = camera.rotation;
        // tilt 3 2 tilts the device and turns the camera; once tilt is off, the camera is back at
        // its first rotation within 0.2 s.
        Run("tilt 3 2", "wait 0.2");
        Assert.NotEqual(origin, camera.rotation);
        Component<CameraTiltController>().SetCameraTilt(false);
        Run("wait 0.2");
        Assert.Equal(origin, camera.rotation);
    }
}

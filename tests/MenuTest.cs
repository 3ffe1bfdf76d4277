/*
 * Drives the Main scene through the example host with scripted input (clicks, key presses, slider
 * moves, waits) and checks start-up sign-in, level pages, remembered settings, sign-in retries,
 * tutorial paging, Escape handling, level setup, pause and the generated board. A test usually
 * writes a save with WriteSave (highest played level, then coins), restarts with StartGame, runs
 * commands, then reads widget state, PlayerPrefs, Time.timeScale and the captured Output, where
 * services print tagged lines such as [analytics] or [gpg]. The tests treat an ArgumentException
 * from Program.Find as proof that no such object is shown.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Main scene and the level's menus, run from the example host.</summary>
public class MenuTest : SceneTestBase
{
    [Fact]
    public void StartUpSignsInShowsLoadingAndPlaysTheDemo()
    {
        // Saves and settings are read from dataFolder, so it is set before the host starts.
        Application.persistentDataPath = dataFolder;
        Program.Start();
        // The loading canvas is taken before any frame runs; it is still up after half a second
        // and gone a second later, with sign-in done and the demo playing.
        Canvas loading = GameController.controller.GetComponentInChildren<Canvas>();
        Run("wait 0.5");
        Assert.True(loading.enabled);
        Assert.StartsWith("loading", loading.GetComponentInChildren<Text>().text);
        Run("wait 1");
        Assert.False(loading.enabled);
        Assert.True(GameController.controller.authenticated);
        Assert.True(GameController.controller.demoMode);
        Assert.Throws<System.ArgumentException>(() => Program.Find("SignIn", 1));
        Assert.Contains("[ads] banner", Output);
        Assert.Contains("[analytics] game.login auth=True", Output);
        Assert.NotEmpty(BoardBalls());
        AssertNoException();
    }

    [Fact]
    public void StartPlaysTheLevelAfterTheHighestPlayed()
    {
        // With level 3 as the highest played, Start must open level 4.
        WriteSave(3, 0);
        StartGame();
        Run("click Start", "wait 0.1");
        Assert.False(GameController.controller.demoMode);
        Assert.Equal("4", TextOf("LevelNumber"));
        Assert.Contains("[analytics] level.start level=4", Output);
        AssertNoException();
    }

    [Fact]
    public void LevelMenuPagesThirtyAndLocksBeyondTheNextLevel()
    {
        // With 35 played, the menu opens on the page holding the next level: items run 31 to 60
        // there, thirty to a page.
        WriteSave(35, 0);
        StartGame();
        Run("click Levels");
        MainMenuController menu = Component<MainMenuController>();
        Assert.Equal(31, Program.Find("LevelItem", 1).GetComponent<LevelMenuItem>().level.LevelNumber);
        // On the second page only Back is usable; on the first page only Next is.
        Assert.True(menu.levelMenuBackButton.interactable);
        Assert.False(menu.levelMenuNextButton.interactable);
        Run("click LevelsBack");
        Assert.Equal("1", Program.Find("LevelItem", 1).GetComponentInChildren<GenericTagG>().GetComponent<Text>().text);
        Assert.False(menu.levelMenuBackButton.interactable);
        Assert.True(menu.levelMenuNextButton.interactable);
        Run("click LevelsNext");
        // On page two, item 6 is level 36, the next to play, and is open; item 8, level 38, is
        // locked and its image tinted yellow.
        Assert.True(Program.Find("LevelItem", 6).GetComponent<Button>().interactable);
        Button locked = Program.Find("LevelItem", 8).GetComponent<Button>();
        Assert.False(locked.interactable);
        Assert.Equal(Color.yellow, locked.GetComponentInChildren<GenericTagF>().GetComponent<Image>().color);
        // Clicking a locked item changes nothing, so the demo keeps running; item 2 on this page
        // starts level 32.
        Run("click LevelItem 8");
        Assert.True(GameController.controller.demoMode);
        Run("click LevelItem 2", "wait 0.1");
        Assert.Equal("32", TextOf("LevelNumber"));
        AssertNoException();
    }

    [Fact]
    public void SettingsAreRememberedAcrossRestarts()
    {
        StartGame();
        // SFX volume goes to -20, low quality is switched on and battery saver switched off from
        // its default on; with battery saver off the frame rate is -1, Unity's platform default.
        Run("click Settings", "slide SFXVolume -20", "click LowQuality", "click BatterySaver", "click SettingsClose");
        Assert.False(Shown("SettingsMenu"));
        Assert.Equal(-1, Application.targetFrameRate);
        StartGame();
        Run("click Settings");
        Assert.Equal(-20f, Program.Find("SFXVolume", 1).GetComponent<Slider>().value);
        Assert.True(Program.Find("LowQuality", 1).GetComponent<Toggle>().isOn);
        Assert.False(Program.Find("BatterySaver", 1).GetComponent<Toggle>().isOn);
        Assert.False(Program.Find("CameraTilt", 1).GetComponent<Toggle>().isOn);
        Assert.False(Component<ScoreManager>().displayIndividualBallScore);
        Assert.Equal(-1, Application.targetFrameRate);
        AssertNoException();
    }

    [Fact]
    public void WithoutAChoiceQualityComesFromTheMeasuredFrameRate()
    {
        StartGame();
        // With no stored quality choice, starting a level measures the frame rate, stores 0 under
        // the low-quality key and sends a game.fps event.
        Assert.False(PlayerPrefs.HasKey(PlayerPrefKeys.PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY));
        Run("click Start");
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefKeys.PLAYER_PREFS_SYS_LOW_QUALITY_SETTING_KEY));
        Assert.Contains("[analytics] game.fps", Output);
    }

    [Fact]
    public void SignOutSignInAchievementsAndLeaderboards()
    {
        StartGame();
        // Each platform screen prints a [gpg] line; signing out clears authenticated, and signing
        // in again is checked after 1.5 seconds.
        Run("click GPG", "click Achievements", "click Leaderboards", "click SignOut");
        Assert.Contains("[gpg] achievements", Output);
        Assert.Contains("[gpg] leaderboards", Output);
        Assert.False(GameController.controller.authenticated);
        Run("click SignIn", "wait 1.5");
        Assert.True(GameController.controller.authenticated);
        Assert.Throws<System.ArgumentException>(() => Program.Find("SignIn", 1));
        AssertNoException();
    }

    [Fact]
    public void AFailedSignInIsCountedAndRetriedOnceOnly()
    {
        // LOGINFAIL counts failures across starts: 1, then 2, and then it stays 2 because the
        // third start makes no attempt, as the two refusal lines in Output show. A later
        // successful sign-in deletes the key.
        PlayGamesPlatform.refuseSignIn = true;
        StartGame();
        Assert.Equal("Login failed", GameController.controller.GetComponentInChildren<Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("LOGINFAIL"));
        Assert.NotNull(Program.Find("SignIn", 1));
        StartGame();
        Assert.Equal(2, PlayerPrefs.GetInt("LOGINFAIL"));
        StartGame();
        Assert.Equal(2, PlayerPrefs.GetInt("LOGINFAIL"));
        Assert.Equal(2, Output.Split("sign-in refused").Length - 1);
        PlayGamesPlatform.refuseSignIn = false;
        Run("click SignIn", "wait 1.5");
        Assert.False(PlayerPrefs.HasKey("LOGINFAIL"));
        AssertNoException();
    }

    [Fact]
    public void TutorialShowsThePagesMetSoFar()
    {
        WriteSave(5, 0);
        StartGame();
        Run("click Tutorial");
        // With level 5 played, the tutorial holds these six pages in order, and Next on the last
        // one closes it.
        string[] titles = { "Shoot", "Score", "Swap", "Timer", "One Colour", "Bubble" };
        Assert.False(Program.Find("TutorialBack", 1).GetComponent<Button>().interactable);
        foreach (string title in titles)
        {
            Assert.Equal(title, TextOf("TutorialTitle"));
            Run("click TutorialNext");
        }
        Assert.False(Shown("TutorialCanvas"));
        // Reopening starts again at the first page, and Back from page two returns to it.
        Run("click Tutorial", "click TutorialNext", "click TutorialBack");
        Assert.Equal("Shoot", TextOf("TutorialTitle"));
        Run("click TutorialClose");
        Assert.False(Shown("TutorialCanvas"));
        AssertNoException();
    }

    [Fact]
    public void EscapeClosesTheOpenMenuFirstThenQuits()
    {
        StartGame();
        // With both menus open, the first Escape closes the level menu and leaves settings shown,
        // the next closes settings, and only when no menu is left does Escape request quitting.
        Run("click Levels", "click Settings", "key Escape");
        Assert.False(Shown("LevelMenu"));
        Assert.True(Shown("SettingsMenu"));
        Run("key Escape");
        Assert.False(Shown("SettingsMenu"));
        Assert.False(Engine.quitRequested);
        Run("key Escape");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void ALevelFollowsItsSettingsAndGivesANewPowerupFreeOnce()
    {
        WriteSave(7, 0);
        StartGame();
        // Level 8 introduces Twin: its tutorial page holds play until closed, 3 Twins are given,
        // and the skybox and music follow the level's settings.
        GameController.controller.loadLevel(8);
        Run("wait 0.1");
        Assert.Equal("Twin", TextOf("TutorialTitle"));
        Assert.False(GameController.controller.isPlaying());
        Assert.Equal(3, GameController.controller.getPowerupCount(BallColour.PowerupTwin).getValue());
        Assert.Equal("Skybox2", RenderSettings.skybox.name);
        Assert.Contains("[audio] play bgm-1", Output);
        Run("click TutorialClose", "wait 0.1");
        Assert.True(GameController.controller.isPlaying());
        GameController.controller.usePowerup(BallColour.PowerupTwin);
        // After one Twin is used, a reload leaves 2, so the free Twins are given only once.
        GameController.controller.reloadLevel();
        Run("wait 0.1");
        Assert.Equal(2, GameController.controller.getPowerupCount(BallColour.PowerupTwin).getValue());
        AssertNoException();
    }

    [Fact]
    public void TheBoardHasNoGroupOverTheClusterLimitAndHidesExtraRows()
    {
        WriteSave(6, 0);
        StartGame();
        PlayLevel(7);
        Level level = GameController.controller.getLevel();
        var balls = BoardBalls();
        // Eight rows alternating 10 and 9 balls: 4 * 10 + 4 * 9 = 76.
        Assert.Equal(8 / 2 * 10 + 8 / 2 * 9, balls.Count);
        foreach (BallManager start in balls)
        {
            // Flood fill from each ball over balls of the same colour closer than 0.65 units; no
            // group found may exceed the level's MaxBallsInCluster.
            var group = new System.Collections.Generic.HashSet<BallManager> { start };
            var open = new System.Collections.Generic.Queue<BallManager>(group);
            while (open.Count > 0)
            {
                BallManager ball = open.Dequeue();
                foreach (BallManager other in balls.Where(o => o.getBallColour() == ball.getBallColour()
                    && Vector3.Distance(o.transform.position, ball.transform.position) < 0.65f && group.Add(o))) open.Enqueue(other);
            }
            Assert.True(group.Count <= level.MaxBallsInCluster);
        }
        // five rows behind the three shown: the wall moves back with them, behind the last row
        float wallZ = Component<SmartWallManager>().smartWall.transform.position.z;
        // Expected z is 3.48 + 5 * 0.501 + 0.505 = 6.49, compared to three decimals.
        Assert.Equal(3.48f + 5 * 0.501f + 0.505f, wallZ, 3);
        Assert.True(balls.Max(b => b.transform.position.z) < wallZ);
    }

    [Fact]
    public void PauseShowsTheLevelAndStopsTime()
    {
        StartGame();
        PlayLevel(1);
        Run("click Pause");
        Assert.Equal("Level 1", TextOf("PauseLevel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(GameController.controller.isPlaying());
        Run("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameController.controller.isPlaying());
        AssertNoException();
    }

    [Fact]
    public void EscapeInALevelClosesTheTutorialThenPausesThenResumes()
    {
        StartGame();
        GameController.controller.loadLevel(1);
        // In a level, the first Escape closes level 1's tutorial page and play goes on; the next
        // opens the pause menu, and the one after closes it.
        Run("wait 0.1", "key Escape");
        Assert.False(Shown("TutorialCanvas"));
        Assert.True(GameController.controller.isPlaying());
        Run("key Escape");
        Assert.True(Shown("PauseMenu"));
        Run("key Escape");
        Assert.False(Shown("PauseMenu"));
        Assert.True(GameController.controller.isPlaying());
        AssertNoException();
    }
}

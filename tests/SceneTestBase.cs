/*
 * Redirects console output into a buffer, points the player's data path at a fresh temp folder,
 * starts the program and drives it with text commands. Helpers write a binary save before start,
 * load levels, and search the engine roots for canvases, texts and ball components. Dispose
 * restores the console and resets refuseSignIn, as the constructor does, so each test begins with
 * sign-in allowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Starts the example host on a fresh data folder and reads what it prints.</summary>
public abstract class SceneTestBase : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// A random name per instance keeps tests from sharing saves; the folder is only created by
    /// WriteSave or by the player.
    /// </summary>
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "scene-test-" + Path.GetRandomFileName());

    protected SceneTestBase()
    {
        // Everything Program prints lands here and is read back through Output.
        Console.SetOut(output);
        PlayGamesPlatform.refuseSignIn = false;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        PlayGamesPlatform.refuseSignIn = false;
    }

    protected string Output { get { return output.ToString(); } }

    /// <summary>Starts the player and waits for the sign-in to answer.</summary>
    protected void StartGame()
    {
        // Set before Program.Start so the started player uses this folder for its data.
        Application.persistentDataPath = dataFolder;
        Program.Start();
        Run("wait 1.5");
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    /// <summary>A local save with levels 1..maxLevel completed, as the game writes it.</summary>
    protected void WriteSave(int maxLevel, int coins, int playedMinutes = 10)
    {
        Directory.CreateDirectory(dataFolder);
        Dictionary<int, SecureInt> scores = new Dictionary<int, SecureInt>(), stars = new Dictionary<int, SecureInt>();
        // With maxLevel 3, levels 1, 2 and 3 each get score 1000 and 2 stars.
        for (int level = 1; level <= maxLevel; level++) { scores[level] = new SecureInt(1000); stars[level] = new SecureInt(2); }
        GameDataV1x0 data = new GameDataV1x0(new SecureInt(maxLevel), new SecureInt(coins), scores, stars, new Dictionary<string, SecureInt>(), 1.5f, playedMinutes);
        BinaryFormatter formatter = new BinaryFormatter();
        using (FileStream file = File.Create(Path.Combine(dataFolder, "gameData.dat"))) formatter.Serialize(file, data);
        // The version goes in its own file beside the data; call WriteSave before StartGame so the
        // start finds both.
        using (FileStream file = File.Create(Path.Combine(dataFolder, "version.dat"))) formatter.Serialize(file, GameDataV1x0.GAME_DATA_VERSION);
    }

    /// <summary>Loads a level of the Game scene as the level menu does, and closes its tutorial.</summary>
    protected void PlayLevel(int level)
    {
        GameController.controller.loadLevel(level);
        Run("wait 0.1");
        // Closes the tutorial only when its canvas is enabled.
        if (Shown("TutorialCanvas")) Run("click TutorialClose");
    }

    protected static bool Shown(string canvasName)
    {
        return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Canvas>()).Any(c => c.gameObject.name == canvasName && c.enabled);
    }

    protected static string TextOf(string name) { return Program.Find(name, 1).GetComponent<Text>().text; }

    /// <summary>
    /// First throws when no root holds a T.
    /// </summary>
    protected static T Component<T>() { return Engine.Roots.Select(r => r.GetComponentInChildren<T>()).First(c => c != null); }

    protected static List<BallManager> BoardBalls()
    {
        // Upcoming balls are left out, so only balls on the board count.
        return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<BallManager>()).Where(b => !b.isUpcomingBall).ToList();
    }

    /// <summary>
    /// Any printed text containing "Exception" fails the test.
    /// </summary>
    protected void AssertNoException() { Assert.DoesNotContain("Exception", Output); }
}

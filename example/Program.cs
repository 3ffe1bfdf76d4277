/*
 * Runs the game headless from typed commands, one per line on standard input. Main points the data
 * folder, then Start resets the engine, registers the scenes and builds Main; Start has to run
 * before any command. Each command in Run writes into the static Input state, then advances the
 * engine through Frames. Frames calls Input.Clear after every frame. Find and Click resolve
 * widgets by object name, and Show prints what is on screen. Anything the game does itself, such
 * as requesting quit, ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The example host: loads the Main scene and runs frames on the virtual clock, taking typed
/// commands in place of touch, mouse and keys, and printing what the screen would show.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // With no argument this is the "data" folder under the current directory, made absolute,
        // so relative paths in the game resolve the same way from any caller.
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Start();
        string line;
        // The loop ends on a quit request from the game, at the end of input, or on a "quit" line.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            // Every non-blank line is echoed before it is filtered, so "#" comment lines also show
            // in the transcript.
            Console.WriteLine("> " + line.Trim());
            if (line.TrimStart().StartsWith("#")) continue;
            if (line.Trim() == "quit") break;
            // Only parse, index and argument errors are reported with "?" and the loop goes on. A
            // missing word such as a bare "click" gives an index error, and an unknown key name or
            // object gives an argument error. Any other exception ends the program.
            try { Run(line); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("? " + e.Message); }
        }
        return 0;
    }

    /// <summary>A fresh player: the first scene, Main, loaded and awake.</summary>
    public static void Start()
    {
        // GameController.controller is cleared after the engine reset so that no controller from a
        // previous player survives into the new one.
        Engine.Reset();
        GameController.controller = null;
        // Scenes have to be registered before BuildScene can look up "Main" by name.
        Scenes.Register();
        Engine.BuildScene("Main");
    }

    /// <summary>Runs one typed command; each runs at least one frame.</summary>
    public static void Run(string line)
    {
        // Empty entries are removed, so repeated spaces do not shift the words; w[0] exists
        // because Main skips blank lines.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            // The optional third word picks among objects with the same name; "click Replay 2"
            // clicks the second shown Replay.
            case "click": Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); Frames(1); break;
            case "slide": Find(w[1], 1).GetComponent<Slider>().value = Number(w[2]); Frames(1); break;
            case "key":
                // A key press spans two frames: held during the first, then released and reported
                // as up in the second.
                KeyCode key = Key(w[1]);
                Input.keysHeld.Add(key); Frames(1);
                Input.keysHeld.Remove(key); Input.keysUp.Add(key); Frames(1);
                break;
            case "hold":
                // Like key, but the key stays held for as many frames as Wait works out from the
                // seconds, followed by one release frame.
                KeyCode held = Key(w[1]);
                Input.keysHeld.Add(held); Wait(Number(w[2]));
                Input.keysHeld.Remove(held); Input.keysUp.Add(held); Frames(1);
                break;
            case "tap":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                // The mouse button defaults to 0 when no third number is given.
                Input.mouseButtonsUp.Add(w.Length > 3 ? int.Parse(w[3]) : 0);
                Frames(1);
                break;
            case "touch":
                // This replaces the whole touch array with one touch that has already ended at
                // that point.
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(Number(w[1]), Number(w[2])) } };
                Frames(1);
                break;
            case "tilt": Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), 0); Frames(1); break;
            case "wait": Wait(Number(w[1])); break;
            // One frame runs before printing, so the output reflects the last command's effects.
            case "show": Frames(1); Show(); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    /// <summary>
    /// Key names are matched without regard to case, so "escape" and "Escape" both work.
    /// </summary>
    static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

    /// <summary>
    /// The frame count is rounded and never below 1: with a frame time of 0.1, "wait 0.5" runs 5
    /// frames, while "wait 0.01" rounds to 0 and runs 1.
    /// </summary>
    public static void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds / Engine.frameTime))); }

    public static void Frames(int count)
    {
        // The loop stops early once the game requests quit, so no frame runs after that.
        for (int i = 0; i < count && !Engine.quitRequested; i++)
        {
            Engine.RunFrame();
            Input.Clear();
        }
    }

    /// <summary>The Nth active object of that name (a clone answers to its prefab's name too).</summary>
    public static GameObject Find(string name, int n)
    {
        // Tree lists only active objects, and Shown drops those under a disabled canvas. Skip(n -
        // 1) makes n = 1 the first match; LINQ's Skip treats a negative count as zero, so n of 0
        // or less also gives the first.
        GameObject found = Engine.Roots.SelectMany(r => Tree(r)).Where(g => (g.name == name || g.name == name + "(Clone)") && Shown(g)).Skip(n - 1).FirstOrDefault();
        if (found == null) throw new ArgumentException("no active object " + name + " " + n);
        return found;
    }

    public static void Click(string name, int n)
    {
        // Handlers are called directly rather than through an event system. An exception in one is
        // logged, so the others still run and the command goes on to its frame.
        GameObject target = Find(name, n);
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
        {
            try { handler.OnPointerClick(new PointerEventData()); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // not on a hidden canvas
    static bool Shown(GameObject go)
    {
        // The walk includes the object itself, so a disabled canvas on the object or on any
        // ancestor hides it.
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t.gameObject.GetComponent<Canvas>() != null && !t.gameObject.GetComponent<Canvas>().enabled) return false;
        return true;
    }

    // the active objects of a tree, depth-first
    static IEnumerable<GameObject> Tree(GameObject go) { return go.GetComponentsInChildren<Transform>().Select(t => t.gameObject); }

    /// <summary>
    /// Prints each shown canvas with its texts, buttons, toggles and sliders, then the back wall's
    /// screen point, the warning area while it is lit, and the balls.
    /// </summary>
    public static void Show()
    {
        // Each enabled canvas gets its own block. ShowWidgets skips nested canvases, so their
        // contents are not printed twice.
        foreach (Canvas canvas in Engine.Roots.SelectMany(r => Tree(r)).Select(g => g.GetComponent<Canvas>()).Where(c => c != null && c.enabled))
        {
            Console.WriteLine("[" + canvas.gameObject.name + "]");
            ShowWidgets(canvas.gameObject, "  ");
        }
        Camera camera = Camera.main;
        // Without a main camera no screen points can be computed, so only the canvases are
        // printed.
        if (camera == null) return;
        SmartWallManager wall = Engine.Roots.Select(r => r.GetComponentInChildren<SmartWallManager>()).FirstOrDefault(w => w != null);
        if (wall != null)
        {
            Vector3 w = camera.WorldToScreenPoint(wall.smartWall.transform.position);
            // Screen coordinates are truncated to whole pixels.
            Console.WriteLine("[wall] " + ((int)w.x) + " " + ((int)w.y));
        }
        GameOverDetectionManager gameOver = Engine.Roots.Select(r => r.GetComponentInChildren<GameOverDetectionManager>()).FirstOrDefault(g => g != null);
        if (gameOver != null && gameOver.warningArea.activeSelf) Console.WriteLine("[warning area]");
        // The Prefabs holder is inactive, so Tree leaves out the template balls and only live
        // balls are counted.
        List<BallManager> balls = Engine.Roots.SelectMany(r => Tree(r)).Select(g => g.GetComponent<BallManager>()).Where(b => b != null).ToList();
        if (balls.Count == 0) return;
        Console.WriteLine("[balls] " + balls.Count);
        foreach (BallManager ball in balls)
        {
            Vector3 p = camera.WorldToScreenPoint(ball.transform.position);
            Console.WriteLine("  " + ball.getBallColour().name + " " + ((int)p.x) + " " + ((int)p.y) + (ball.isUpcomingBall ? " upcoming" : ""));
        }
    }

    /// <summary>
    /// Each child is shown at most once, under the first matching kind: button, toggle, slider,
    /// image, then text. Its children are then walked too, indented one step deeper under a button,
    /// so a button's label appears beneath it.
    /// </summary>
    static void ShowWidgets(GameObject go, string indent)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            // An inactive child is skipped together with its whole subtree. A nested canvas is
            // skipped here because Show prints it as its own block.
            if (!child.activeInHierarchy || child.GetComponent<Canvas>() != null) continue;
            Button button = child.GetComponent<Button>();
            Toggle toggle = child.GetComponent<Toggle>();
            Slider slider = child.GetComponent<Slider>();
            Text text = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            if (button != null) Console.WriteLine(indent + "button " + child.name + (button.interactable && button.enabled ? "" : " (disabled)"));
            else if (toggle != null) Console.WriteLine(indent + "toggle " + child.name + (toggle.isOn ? " on" : " off"));
            else if (slider != null) Console.WriteLine(indent + "slider " + child.name + " " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            else if (image != null && image.enabled && child.transform.childCount == 0) Console.WriteLine(indent + "image " + child.name + (image.color.Equals(Color.yellow) ? " yellow" : ""));
            else if (text != null && text.enabled && text.color.a > 0 && text.text.Length > 0) Console.WriteLine(indent + "text " + child.name + ": " + text.text.Replace(Environment.NewLine, " / "));
            ShowWidgets(child, button != null ? indent + "  " : indent);
        }
    }
}

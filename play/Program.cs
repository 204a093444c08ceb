using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GarnoNo;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: loads GameScene and plays the engine's part, turning commands read from standard
/// input (one a line) into frames, touches, clicks and key presses.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int? seed = null;
        var prefs = "playerprefs.txt";
        // Stops one short of the end, so a flag given last without its value is ignored, as are
        // unknown words.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--seed") seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--prefs") prefs = args[++i];
        }

        GameScene.Register();
        if (File.Exists(prefs)) Driver.LoadPrefs(prefs);
        // A fixed seed replays the same random sequence; without one, each run differs.
        UnityEngine.Random.InitState(seed ?? Environment.TickCount);
        Driver.LoadScene(GameScene.Name);
        Driver.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            // Echoed first so the output pairs every command with what it printed.
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try
            {
                // Split once only, so the argument keeps its spaces.
                Run(line.Split(new[] { ' ' }, 2));
            }
            catch (Exception e)
            {
                // A failing command is reported and reading goes on.
                Console.WriteLine("error: " + e.Message);
            }
        }

        // Reached both on quit and at the end of input, so prefs are saved either way.
        Driver.Quit();
        Driver.SavePrefs(prefs);
        return 0;
    }

    static void Run(string[] command)
    {
        var argument = command.Length > 1 ? command[1].Trim() : "";
        switch (command[0])
        {
            case "tap": Driver.Tap(); break;
            case "hold": Driver.Press(); break;
            case "release": Driver.Release(); break;
            case "wait": Driver.Seconds(float.Parse(argument, CultureInfo.InvariantCulture)); break;
            case "key": Driver.Key((KeyCode)Enum.Parse(typeof(KeyCode), argument, true)); break;
            case "show": Show(); break;
            case "click":
                if (!Driver.Click(Find<Button>(argument))) Console.WriteLine("error: " + argument + " is not clickable");
                break;
            case "scroll":
                var parts = argument.Split(' ');
                // The last word is dx and the rest is the path: "scroll Shop/List -2" gives path
                // Shop/List and dx -2.
                var dx = float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
                Driver.Scroll(Find<ScrollRect>(string.Join(" ", parts.Take(parts.Length - 1))), dx);
                break;
            default: Console.WriteLine("error: unknown command " + command[0]); break;
        }
    }

    /// <summary>
    /// The first active object, in scene order, whose path ends with the given names and that has
    /// the component.
    /// </summary>
    public static T Find<T>(string path) where T : Component
    {
        foreach (var go in Driver.Objects())
        {
            if (!go.activeInHierarchy) continue;
            var full = Driver.PathOf(go);
            // Matches whole names only: Shop/List matches Canvas/Shop/List, not
            // Canvas/MyShop/List.
            if (full != path && !full.EndsWith("/" + path)) continue;
            var component = go.GetComponent<T>();
            if (component != null) return component;
        }
        throw new ArgumentException("no active " + typeof(T).Name + " at " + path);
    }

    static void Show()
    {
        foreach (var go in Driver.Objects().Where(o => o.activeInHierarchy))
        {
            foreach (var text in go.GetComponents<TMP_Text>())
            {
                if (text.enabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine(Driver.PathOf(go) + ": " + text.text);
            }
        }
        // With no GameManager yet, the score shows 0.
        var game = MonoSingleton<GameManager>.Instance;
        Console.WriteLine("score {0} rubies {1} best {2} car {3}", game != null ? game.Score : 0,
            RGUserDataManager.Instance.Currency, RGUserDataManager.Instance.HighScore, CarUserDataManager.Instance.SelectedCarIndex);
    }
}

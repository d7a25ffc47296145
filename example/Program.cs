/*
 * Runs the program as a script read from standard input, one command per line. Each line that is
 * not blank and does not start with # is echoed after "> " and split into a command and an
 * argument. Tap, hold and release each advance one frame afterwards, wait advances by the given
 * seconds, and show only prints what the loaded scenes hold at that moment.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the host's part. Registers the build's scenes, loads scene 0 and runs frames
/// at 30 a second of game time while reading commands from standard input until it ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.LoadFirstScene();
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting at most once keeps spaces inside the argument: "tap Level Select" gives
            // the command "tap" and the argument "Level Select".
            var parts = line.Trim().Split(' ', 2);
            // Blank lines and lines starting with # are skipped before the echo, so they never
            // appear in the output.
            if (parts[0] == "" || parts[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            var argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "tap":
                    var button = Tap(argument);
                    if (button == null) Console.WriteLine("No active button: " + argument);
                    Host.Frame();
                    break;
                case "hold":
                    Host.Hold(argument);
                    Host.Frame();
                    break;
                case "release":
                    Host.Release(argument);
                    Host.Frame();
                    break;
                case "wait":
                    // The invariant culture makes "wait 0.5" mean half a second on any machine
                    // locale; text that is not a number throws FormatException here.
                    Host.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("Commands: tap NAME, hold ACTION, release ACTION, wait SECONDS, show");
                    break;
            }
        }
    }

    /// <summary>Clicks the active, interactable Button whose object's name, or the text shown on it, is the name.</summary>
    public static Button Tap(string name)
    {
        // When several interactable buttons share a name, the first one FindObjectsOfType returns
        // is clicked.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
            b.interactable && (b.name == name || b.GetComponentInChildren<TMP_Text>()?.text == name));
        // A miss invokes nothing and returns null, which Main reports.
        button?.onClick.Invoke();
        return button;
    }

    static void Show()
    {
        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name);
        Console.WriteLine("Scenes: " + string.Join(", ", scenes));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != ""))
        {
            Console.WriteLine($"  {text.name}: {text.text}");
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            Console.WriteLine($"  {text.name}: {text.text}");
        }
    }
}

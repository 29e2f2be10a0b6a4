using System;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's start, doing the host's part: it registers the build's scenes, loads the first (or the
/// one named as the argument), and plays the player's input from standard input, one step a line:
///   E Space LeftArrow   keys to tap, one frame each
///   hold RightArrow 2   a key held for 2 seconds
///   wait 1.5            seconds with no input
///   click Yes           a click on the UI button of that name
///   call HugTutorial StartHugTutorial   a public method a scene event would call
///   call SceneFade LoadSceneWithFade DarkCorridor   the same, with its arguments
/// After each step it prints what the screen shows.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        EngineHost.LoadScene(args.Length > 0 ? args[0] : Scenes.BuildOrder[0]);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;

            Console.WriteLine("> " + line.Trim());
            Step(line);
            Console.Write(Screen());
        }
    }

    public static void Step(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0].ToLowerInvariant())
        {
            case "wait":
                Run(Seconds(words[1]));
                break;
            case "hold":
                KeyCode key = Key(words[1]);
                EngineHost.Press(key);
                Run(Seconds(words[2]));
                EngineHost.Release(key);
                break;
            case "click":
                Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                if (button != null)
                    button.onClick.Invoke();
                else
                    Console.WriteLine("no button " + words[1] + " on screen");
                Run(FrameTime);
                break;
            case "call":
                GameObject target = GameObject.Find(words[1]);
                if (target != null)
                    Call(target, words[2], words[3..]);
                else
                    Console.WriteLine("no object " + words[1]);
                Run(FrameTime);
                break;
            default:
                foreach (string word in words)
                {
                    KeyCode tapped = Key(word);
                    EngineHost.Press(tapped);
                    Run(FrameTime);
                    EngineHost.Release(tapped);
                }
                break;
        }
    }

    public static void Run(float seconds)
    {
        int frames = (int)Math.Round(seconds / FrameTime);
        for (int i = 0; i < frames; i++)
            EngineHost.Frame(FrameTime);
    }

    /// <summary>The scene, the player's and a shown monster's positions, each visible text, the buttons shown and the fade.</summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        screen.Append("[" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "]");
        if (player != null)
            screen.Append(" player " + (Vector2)player.transform.position);
        MonsterAI monster = UnityEngine.Object.FindFirstObjectByType<MonsterAI>();
        if (monster != null)
            screen.Append(" monster " + (Vector2)monster.transform.position);

        float fade = 0f;
        foreach (CanvasGroup group in All<CanvasGroup>())
            fade = Math.Max(fade, group.alpha);
        foreach (Image image in All<Image>())
        {
            if (image.name.Contains("Fade") && image.GetComponent<CanvasGroup>() == null)
                fade = Math.Max(fade, image.color.a);
        }
        screen.AppendLine(" fade " + fade.ToString("F2"));

        foreach (TextMeshProUGUI text in All<TextMeshProUGUI>())
        {
            string shown = Shown(text);
            if (shown.Length > 0)
                screen.AppendLine("  " + text.name + ": " + shown.Replace("\n", " / "));
        }

        foreach (Button button in All<Button>())
            screen.AppendLine("  button: " + button.name);

        return screen.ToString();
    }

    /// <summary>The part of the text typed out so far, without its rich-text tags.</summary>
    public static string Shown(TextMeshProUGUI text)
    {
        string parsed = text.GetParsedText();
        return parsed.Substring(0, Math.Min(parsed.Length, Math.Max(text.maxVisibleCharacters, 0)));
    }

    static T[] All<T>()
    {
        List<T> found = new List<T>();
        foreach (GameObject go in EngineHost.Objects())
        {
            if (go.transform.parent == null)
                found.AddRange(go.GetComponentsInChildren<T>());
        }
        return found.ToArray();
    }

    /// <summary>Calls the method that takes as many parameters as there are words, each word read as its type.</summary>
    static void Call(GameObject target, string method, string[] words)
    {
        bool called = false;
        foreach (MonoBehaviour script in target.GetComponentsInChildren<MonoBehaviour>())
        {
            if (script.gameObject != target)
                continue;

            foreach (MethodInfo info in script.GetType().GetMethods())
            {
                ParameterInfo[] parameters = info.GetParameters();
                if (info.Name != method || parameters.Length != words.Length)
                    continue;

                info.Invoke(script, Array.ConvertAll(parameters, p => Convert.ChangeType(words[p.Position], p.ParameterType, CultureInfo.InvariantCulture)));
                called = true;
            }
        }

        if (!called)
            Console.WriteLine("no method " + method + " with " + words.Length + " argument(s) on " + target.name);
    }

    static float Seconds(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static KeyCode Key(string word) => Enum.Parse<KeyCode>(word, true);
}

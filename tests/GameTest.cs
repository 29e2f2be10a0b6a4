using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scenes (or a small "Test" scene built by the test) and plays them with the
/// host's own input steps. PlayerPrefs live in a temporary folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static Action testScene;
    protected readonly List<string> logs = new List<string>();
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

    protected GameTest()
    {
        Scenes.Register();
        if (!Application.CanStreamedLevelBeLoaded("Test"))
            EngineHost.AddScene("Test", () => testScene());

        Application.persistentDataPath = dataPath;
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
    }

    private void OnLog(string condition, string stackTrace, LogType type) => logs.Add(condition);

    protected static void Load(string scene) => EngineHost.LoadScene(scene);

    /// <summary>Builds a scene from only the objects a script needs; values are set before Awake.</summary>
    protected static void Build(Action build)
    {
        testScene = build;
        EngineHost.LoadScene("Test");
    }

    protected static void Play(params string[] steps)
    {
        foreach (string step in steps)
            Program.Step(step);
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    protected static void Until(Func<bool> condition, float seconds = 20f)
    {
        for (float t = 0f; !condition(); t += Program.FrameTime)
        {
            Assert.True(t < seconds, "timed out");
            EngineHost.Frame(Program.FrameTime);
        }
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();
    protected static GameObject Obj(string name) => GameObject.Find(name);
    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    protected static StreetDialogueManager Dialogue => StreetDialogueManager.Instance;
    protected static string Text => Shown(Dialogue.textDisplay);

    /// <summary>Moves the player to x (and y, else on its own floor line) and lets the triggers see it.</summary>
    protected static void PutPlayerAt(float x, float y = float.NaN)
    {
        Player.position = new Vector3(x, float.IsNaN(y) ? Player.position.y : y, 0f);
        Play("wait 0.1");
    }

    /// <summary>The part of the text the player can read now.</summary>
    protected static string Shown(TextMeshProUGUI text)
    {
        return text.gameObject.activeInHierarchy ? Program.Shown(text) : "";
    }
}

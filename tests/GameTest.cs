using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from nothing, with the example's scenes registered in build order.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        Scenes.Register();
    }

    public void Dispose() => Host.Reset();

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
    }

    /// <summary>Builds and loads a scene of the test's own.</summary>
    protected static void Scene(Action build)
    {
        Host.RegisterScene("Test", build);
        Load("Test");
    }

    /// <summary>Queues a level as the game does and lets the menu load it.</summary>
    protected static LevelController Play(string level)
    {
        PlayerPrefs.SetString("LoadLevel", "Chapter00," + level);
        Load("Menu");
        Host.Run(0.2f);
        return One<LevelController>();
    }

    protected static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().First();

    /// <summary>What the game prints while the action runs.</summary>
    protected static string Output(Action action)
    {
        var previous = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(previous);
        }
        return writer.ToString();
    }

    protected static string[] LoadedScenes() =>
        Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
}

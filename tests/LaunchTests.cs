/*
 * Covers the launch path: saved post-processing, the Begin buttons that clear launch keys,
 * landscape orientation tracking, and the Avcon demo loop. Tests drive the game by tapping named
 * buttons with Program.Tap and then assert on loaded scenes, PlayerPrefs values and active
 * screens. StartTheShow holds the shared two-step Avcon start so both loop passes use the same
 * waits.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void PostProcessingFollowsTheSavedSetting()
    {
        // With no saved PP value, the first menu load leaves the post-process layer off.
        Load("Menu");
        var manager = One<PostProcessingManager>();
        Assert.False(manager.GetComponent<PostProcessLayer>().enabled);

        // TogglePP(true) both enables the layer and saves PP as 1. Reloading the menu then shows
        // the saved setting applied.
        manager.TogglePP(true);
        Assert.True(manager.GetComponent<PostProcessLayer>().enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("PP"));

        Load("Menu");
        Assert.True(One<PostProcessingManager>().GetComponent<PostProcessLayer>().enabled);
    }

    [Fact]
    public void BeginClearsTheLaunchKeysAndKeepsTheManagerThroughTheMenu()
    {
        Host.LoadFirstScene();
        Host.Frame();
        // These keys are set after the first scene loads so that the test can see Begin clear
        // them.
        PlayerPrefs.SetInt("SplashDisplayed", 1);
        PlayerPrefs.SetString("LoadLevel", "Chapter00,CH00LVL01");

        Assert.NotNull(Program.Tap("Begin"));
        Host.Frame();

        // After Begin only Menu is loaded, yet the PlayerPrefsManager from the first scene is
        // still present.
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
        Assert.True(One<PlayerPrefsManager>());
        Assert.False(PlayerPrefs.HasKey("LoadLevel"));
        // Begin from the first scene leaves SplashDisplayed at 0 rather than deleting it.
        Assert.Equal(0, PlayerPrefs.GetInt("SplashDisplayed"));
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void TheScreenFollowsOnlyLandscapeFlips()
    {
        Load("Start");
        Host.DeviceOrientation = DeviceOrientation.LandscapeRight;
        Host.Frame();
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);

        // A portrait reading is ignored and the screen stays LandscapeRight; only the two
        // landscape orientations are followed.
        Host.DeviceOrientation = DeviceOrientation.Portrait;
        Host.Frame();
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);

        Host.DeviceOrientation = DeviceOrientation.LandscapeLeft;
        Host.Frame();
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void GameStartBeginClearsTheLaunchKeysAndLoadsTheMenu()
    {
        Load("Start");
        PlayerPrefs.SetInt("SplashDisplayed", 2);
        PlayerPrefs.SetString("LoadLevel", "Chapter00,CH00LVL02");
        // GameStart.Begin deletes both keys at once, before any frame runs. The menu itself
        // appears only after the next frame.
        new GameObject("Shortcuts").AddComponent<GameStart>().Begin();
        Assert.False(PlayerPrefs.HasKey("SplashDisplayed"));
        Assert.False(PlayerPrefs.HasKey("LoadLevel"));
        Host.Frame();
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
    }

    /// <summary>
    /// The 2.1 s wait lets the Avcon fade finish before AvconStart is tapped, and 0.2 s lets the
    /// level scenes load.
    /// </summary>
    static void StartTheShow()
    {
        Program.Tap("AvconContinue");
        Host.Run(2.1f);
        Program.Tap("AvconStart");
        Host.Run(0.2f);
    }

    [Fact]
    public void TheAvconLoopGoesFromTheStartMachineThroughTheShowTutorialAndBack()
    {
        Load("Menu");
        // A queued LoadLevel is set here, yet the show still loads the Tutorial scene.
        PlayerPrefs.SetString("LoadLevel", "Chapter00,CH00LVL02");
        Program.Tap("AvconSplash");
        Host.Frame();
        StartTheShow();
        Assert.Equal(new[] { "Player", "Chapter00", "Tutorial" }, LoadedScenes());
        // Thrusting forward for 2 s ends the tutorial on the Avcon end screen.
        Host.Hold("ThrustForward");
        Host.Run(2);
        Host.Release("ThrustForward");
        Assert.True(One<EndScreen>().AvconScreen.activeSelf);

        Program.Tap("AvconRestart");
        Host.Frame();
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
        Assert.True(One<MenuController>().SplashButtonAvcon.activeSelf);
        StartTheShow();
        // This time thrusting backward leads into CH00LVL01 instead of the end screen.
        Host.Hold("ThrustBackward");
        Host.Run(2);
        Assert.Equal(new[] { "Player", "Chapter00", "CH00LVL01" }, LoadedScenes());
    }

    [Fact]
    public void TheWebsiteButtonOpensItsAddress()
    {
        PlayerPrefs.SetInt("SplashDisplayed", 1);
        Load("Menu");
        // Output captures console text, so the opened address is read from the OpenURL line the
        // game prints.
        Assert.Contains("OpenURL: https://example.com/tug", Output(() => Program.Tap("Website")));
    }
}

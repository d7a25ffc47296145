/*
 * Covers the main menu: level unlocking from saved values, the splash states, level details and
 * launching, loading screens, and the reset and unlock buttons. In the saved level keys, 3 marks
 * an unlocked level and 1 a completed one. Each test sets PlayerPrefs before loading Menu because
 * the menu reads them on load. Buttons returns the level buttons in the order the assertions index
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static LevelButton[] Buttons() => Object.FindObjectsOfType<LevelButton>();

    /// <summary>
    /// NotFirstRun skips first-run setup, and SplashDisplayed of 1 opens straight to the level
    /// screen.
    /// </summary>
    static void ShowLevels()
    {
        PlayerPrefs.SetInt("NotFirstRun", 1);
        PlayerPrefs.SetInt("SplashDisplayed", 1);
    }

    [Fact]
    public void TheFirstRunUnlocksTheFirstLevelAndLocksTheRest()
    {
        // Without NotFirstRun, the menu load unlocks CH00LVL01 by saving 3. The second level shows
        // "???" in gray and cannot be pressed.
        PlayerPrefs.SetInt("SplashDisplayed", 1);
        Load("Menu");

        Assert.Equal(3, PlayerPrefs.GetInt("CH00LVL01"));
        Assert.Equal("Chapter 0: Salvage", One<LevelHolder>().Title.text);
        var buttons = Buttons();
        Assert.Equal("Salvage Run", buttons[0].Text.text);
        Assert.True(buttons[0].Button.interactable);
        Assert.Equal("???", buttons[1].Text.text);
        Assert.Equal(Color.gray, buttons[1].Text.color);
        Assert.False(buttons[1].Button.interactable);
    }

    [Fact]
    public void CompletingALevelUnlocksTheNextInTheLastChapter()
    {
        ShowLevels();
        // Completing CH00LVL01 unlocks CH00LVL02 on the next menu load.
        PlayerPrefs.SetInt("CH00LVL01", 1);
        Load("Menu");

        Assert.Equal(3, PlayerPrefs.GetInt("CH00LVL02"));
        Assert.Equal("Double Haul", Buttons()[1].Text.text);
        Assert.True(Buttons()[1].Button.interactable);
    }

    [Fact]
    public void AChaptersLastLevelUnlocksTheNextChaptersFirstAndCompletedLevelsStayCompleted()
    {
        var next = ScriptableObject.CreateInstance<LevelSO>();
        next.LevelSceneName = "CH01LVL01";
        // A second chapter is appended so that the last level of chapter 0 has a following chapter
        // to unlock.
        Scenes.Chapters = Scenes.Chapters.Append(new LevelManager.Chapter { Name = "Chapter 1", Levels = new[] { next } }).ToArray();
        ShowLevels();
        PlayerPrefs.SetInt("CH00LVL01", 1);
        PlayerPrefs.SetInt("CH00LVL02", 1);
        Load("Menu");

        // A completed level keeps its 1 rather than being reset to unlocked, and the new chapter
        // gets its own level holder.
        Assert.Equal(1, PlayerPrefs.GetInt("CH00LVL02"));
        Assert.Equal(3, PlayerPrefs.GetInt("CH01LVL01"));
        Assert.Equal(2, Object.FindObjectsOfType<LevelHolder>().Length);
    }

    [Theory]
    [InlineData(0, true, false, "Continue")]
    [InlineData(1, false, true, null)]
    [InlineData(2, true, false, "AvconContinue")]
    public void TheSplashStateChoosesTheFirstScreen(int splash, bool splashShown, bool levelsShown, string button)
    {
        PlayerPrefs.SetInt("SplashDisplayed", splash);
        Load("Menu");
        var menu = One<MenuController>();

        Assert.Equal(splashShown, menu.SplashScreen.activeSelf);
        Assert.Equal(levelsShown, menu.LevelScreen.activeSelf);
        Assert.Equal(button == "Continue", menu.SplashButtonNormal.activeSelf);
        Assert.Equal(button == "AvconContinue", menu.SplashButtonAvcon.activeSelf);
        if (splash == 1) Assert.Equal(330, menu.MenuCamera.transform.eulerAngles.x, 2);
    }

    [Fact]
    public void SplashContinueWithAvconFadesToTheAvconScreen()
    {
        PlayerPrefs.SetInt("SplashDisplayed", 2);
        Load("Menu");
        var menu = One<MenuController>();
        // After the 2.1 s fade the Avcon screen is fully visible and SplashDisplayed is saved as
        // 1.
        menu.SplashContinue();
        Host.Run(2.1f);

        Assert.False(menu.SplashScreen.activeSelf);
        Assert.True(menu.AvconScreen.activeSelf);
        Assert.Equal(1, menu.AvconScreen.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, PlayerPrefs.GetInt("SplashDisplayed"));
    }

    [Fact]
    public void SplashContinueAfterTheTutorialTurnsTheCameraToTheLevels()
    {
        // Finishing the tutorial first makes Continue turn the camera to 330 degrees and fade in
        // the level screen instead of starting the tutorial.
        Play("TutorialMain").FinishLevel(true);
        Load("Menu");
        var menu = One<MenuController>();
        Program.Tap("Continue");
        Host.Run(2.1f);

        Assert.True(menu.LevelScreen.activeSelf);
        Assert.Equal(1, menu.LevelScreen.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(330, menu.MenuCamera.transform.eulerAngles.x, 2);
        Assert.Equal(1, PlayerPrefs.GetInt("SplashDisplayed"));
    }

    [Fact]
    public void SplashContinueBeforeTheTutorialStartsIt()
    {
        Load("Menu");
        // Before the tutorial is done, Continue saves SplashDisplayed as 1 at once, loads
        // TutorialMain and removes the LoadLevel key.
        Program.Tap("Continue");
        Assert.Equal(1, PlayerPrefs.GetInt("SplashDisplayed"));
        Host.Run(0.2f);

        Assert.Equal(new[] { "Player", "Chapter00", "TutorialMain" }, LoadedScenes());
        Assert.False(PlayerPrefs.HasKey("LoadLevel"));
    }

    [Fact]
    public void ALevelButtonShowsThatLevelsDetailsAndLaunchLoadsIt()
    {
        ShowLevels();
        PlayerPrefs.SetInt("CH00LVL01", 1);
        // Only the second level gets a screenshot, so its details show that sprite while Salvage
        // Run shows DefaultSprite.
        Scenes.Level2.Screenshot = new Sprite();
        Load("Menu");
        var details = One<LevelDetails>();

        // Salvage Run is tapped straight after Double Haul, yet after 0.6 s the details still show
        // Double Haul. A tap made during the change does not replace the shown level.
        Program.Tap("Double Haul");
        Program.Tap("Salvage Run");
        Host.Run(0.6f);
        Assert.Equal("Double Haul", details.LevelName.text);
        Assert.Equal("Two crates this time.", details.LevelDescription.text);
        Assert.Equal("Chapter 0: Salvage", details.ChapterTitle.text);
        Assert.Equal("Clearing the old yard.", details.ChapterSubtitle.text);
        Assert.False(details.CompletedText.activeSelf);
        Assert.Same(Scenes.Level2.Screenshot, details.LevelImage.sprite);
        Assert.Equal(1, details.GetComponent<CanvasGroup>().alpha);

        // Salvage Run was saved as completed, so its details show the completed text.
        Program.Tap("Salvage Run");
        Host.Run(0.6f);
        Assert.True(details.CompletedText.activeSelf);
        Assert.Same(details.DefaultSprite, details.LevelImage.sprite);

        // Launch loads the level whose details are shown, here Salvage Run.
        Program.Tap("Launch");
        Host.Run(0.2f);
        Assert.Equal(new[] { "Player", "Chapter00", "CH00LVL01" }, LoadedScenes());
    }

    [Fact]
    public void LoadLevelShowsEachLoadingTextAndMakesTheChapterActive()
    {
        ShowLevels();
        Load("Menu");
        var levels = One<LevelManager>();
        var texts = new List<string>();
        levels.LoadLevel("Chapter00", "CH00LVL01");
        // The loading canvas replaces the menu canvas at once, before any frame runs.
        Assert.True(levels.LoadingCanvas.activeSelf);
        Assert.False(levels.MenuCanvas.activeSelf);
        // Over five frames the loading text cycles through three distinct messages. Distinct keeps
        // the order in which they first appeared.
        for (var i = 0; i < 5; i++)
        {
            texts.Add(levels.LoadingText.text);
            Host.Frame();
        }

        Assert.Equal(new[] { "Energizing Multicapacitors...", "Accessing Magnetic Interoperators...", "Reticulating Splines..." },
            texts.Distinct());
        Assert.Equal(new[] { "Player", "Chapter00", "CH00LVL01" }, LoadedScenes());
        // Once loading ends, the chapter scene, not the level, is the active scene.
        Assert.Equal("Chapter00", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AnEmptyLevelNameLoadsTheChapterAlone()
    {
        ShowLevels();
        Load("Menu");
        // With an empty level name only the Player and chapter scenes are loaded.
        One<LevelManager>().LoadLevel("Chapter00", "");
        Host.Run(0.2f);

        Assert.Equal(new[] { "Player", "Chapter00" }, LoadedScenes());
    }

    [Fact]
    public void UnlockAllLevelsRebuildsTheMenuWithEveryLevelOpen()
    {
        ShowLevels();
        PlayerPrefs.SetInt("CH00LVL01", 3);
        Load("Menu");
        // Unlocking all levels saves 3 for CH00LVL02 and rebuilds the menu after a frame, leaving
        // one holder rather than a duplicate.
        Program.Tap("UnlockAllLevels");
        Host.Frame();

        Assert.Equal(3, PlayerPrefs.GetInt("CH00LVL02"));
        Assert.Equal(new[] { "Salvage Run", "Double Haul" }, Buttons().Select(b => b.Text.text));
        Assert.Single(Object.FindObjectsOfType<LevelHolder>());
    }

    [Fact]
    public void ResetDataWipesTheSavesOnlyOnTheThirdTap()
    {
        PlayerPrefs.SetInt("SplashDisplayed", 1);
        Load("Menu");
        var menu = One<MenuController>();
        // Two taps leave the save in place.
        Program.Tap("ResetData");
        Program.Tap("ResetData");
        Host.Frame();
        Assert.Equal(3, PlayerPrefs.GetInt("CH00LVL01"));

        // The third tap deletes the saves at once. The following frame reloads Menu, destroying
        // the old MenuController.
        Program.Tap("ResetData");
        Assert.False(PlayerPrefs.HasKey("CH00LVL01"));
        Host.Frame();
        Assert.False(menu);
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
    }

    [Fact]
    public void ClearingPlayerPrefsWipesTheSaves()
    {
        ShowLevels();
        Load("Menu");
        // The button deletes keys at once, NotFirstRun included.
        Program.Tap("ClearPlayerPrefs");
        Assert.False(PlayerPrefs.HasKey("NotFirstRun"));

        Load("Start");
        PlayerPrefs.SetInt("CH00LVL01", 1);
        // Just adding the ClearPlayerPrefs component wipes the saves immediately. The menu loads
        // on the next frame.
        new GameObject("Wipe").AddComponent<ClearPlayerPrefs>();
        Assert.False(PlayerPrefs.HasKey("CH00LVL01"));
        Host.Frame();
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
    }
}

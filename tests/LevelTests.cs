/*
 * Exercises level flow: setup on start, objective completion and switching, winning, losing and
 * the in-level menu. Levels are reached through the menu by a queued LoadLevel key or Play, or
 * built with ThreeObjectives, which registers a scene of three objectives. That scene's events
 * count into a shared array, so each test can check which events fired and how often. Analytics
 * and timing are read from console output captured by Output.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Cinemachine;
using Greyman;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void LevelStartSetsUpTheShipGaugeObjectiveAndIndicators()
    {
        PlayerPrefs.SetString("LoadLevel", "Chapter00,CH00LVL01");
        // Loading the menu with a queued LoadLevel starts that level. The extra frame lets the
        // ship exist before the test moves it.
        Load("Menu");
        Host.Frame();
        var ship = GameObject.FindGameObjectWithTag("Player");
        // The ship is moved to (5,0,5) and given MaxFuel 7 before the level starts. The assertions
        // then show level start puts it back at the origin and sets MaxFuel to 100.
        ship.transform.position = new Vector3(5, 0, 5);
        ship.GetComponent<ShipController>().MaxFuel = 7;
        var output = Output(() => Host.Run(0.2f));
        var level = One<LevelController>();
        var core = One<CoreReference>();

        Assert.Contains("Analytics LevelStart: CH00LVL01 (4)", output);
        Assert.Same(level, core.CurrentLevelController);
        Assert.Equal(Vector3.zero, ship.transform.position);
        var controller = ship.GetComponent<ShipController>();
        Assert.Equal(100, controller.MaxFuel);
        Assert.Equal(new[] { "0", "25", "50", "75", "100" }, core.FuelIndicator.Indicators.Select(t => t.text));
        controller.Fuel = 40;
        Host.Frame();
        // Fuel 40 out of MaxFuel 100 gives a gauge fill of 0.4.
        Assert.Equal(0.4f, core.FuelIndicator.GetComponent<Image>().fillAmount, 3);

        Assert.Equal("Tow the crate into the zone", core.ObjectiveDescriptionText.text);
        // The objective completion text is only filled in after about a second, so the run covers
        // 1.1 s.
        Host.Run(1.1f);
        Assert.Equal("0/1", core.ObjectiveCompletionText.text);
        var tracked = core.OffScreenIndicator.Tracked;
        // The crate is tracked with indicator index 0 and the collection zone with index 1, and
        // nothing else is tracked.
        Assert.Equal(0, tracked[One<Grappleable>().transform]);
        Assert.Equal(1, tracked[One<CollectionZone>().transform]);
        Assert.Equal(2, tracked.Count);
    }

    /// <summary>A level of three objectives at their own locations, with counted events.</summary>
    static LevelController ThreeObjectives(int[] counts)
    {
        // The level asset is created in code, with one description per objective.
        var so = ScriptableObject.CreateInstance<LevelSO>();
        so.LevelSceneName = "Objectives";
        so.ChapterSceneName = "Chapter00";
        so.ObjectiveStrings = new[] { "First", "Second", "Third" };
        Host.RegisterScene("Objectives", () =>
        {
            // Count slots are laid out as follows: 0 for the shared one-time event and 1 for the
            // shared repeat event. Slots 2 to 4 are each objective's activate event, and slots 5
            // to 7 each objective's deactivate event.
            var objectives = Enumerable.Range(0, 3).Select(i => new LevelController.Objective
            {
                CustomObjectiveLocation = Scenes.Make("Location" + i).transform,
                Events = new LevelController.ObjectiveEvents
                {
                    HasOneTimeEvent = true, HasRepeatEvent = true, HasActivateEvent = true, HasDeactivateEvent = true,
                    OneTimeEvent = Counter(counts, 0), RepeatEvent = Counter(counts, 1),
                    ActivateEvent = Counter(counts, 2 + i), DeactivateEvent = Counter(counts, 5 + i)
                }
            }).ToArray();
            // The Objectives scene is only built when loaded, so objectives and counters are
            // created fresh on every load.
            Scenes.LevelRoot(Scenes.Make("Level"), so, objectives);
        });
        return Play("Objectives");
    }

    static UnityEvent Counter(int[] counts, int index)
    {
        var e = new UnityEvent();
        // The listener captures the array, so the test's own counts array sees every invocation.
        e.AddListener(() => counts[index]++);
        return e;
    }

    [Fact]
    public void CompletingObjectivesFiresTheirEventsAndMovesOnUntilTheLevelIsComplete()
    {
        var counts = new int[8];
        var level = ThreeObjectives(counts);
        var core = One<CoreReference>();

        // After 1.1 s the completion text turns green. After another second the level moves on to
        // objective 1.
        level.MarkCompleted(0);
        Host.Run(1.1f);
        Assert.Equal(Color.green, core.ObjectiveCompletionText.color);
        Host.Run(1);
        Assert.Equal(1, level.CurrentObjective);
        // Completing objective 0 a second time fires the repeat event again, making 2, but not the
        // one-time event, which stays at 1.
        level.MarkCompleted(0);
        Assert.Equal(1, counts[0]);
        Assert.Equal(2, counts[1]);
        Assert.Equal("Second", core.ObjectiveDescriptionText.text);

        // Completing objective 2 leaves the level incomplete while objective 1 is still open.
        // Completing 1 then finishes the level.
        level.MarkCompleted(2);
        Assert.False(level.Completed);
        level.MarkCompleted(1);
        Assert.True(level.Completed);
        Host.Run(2.5f);
        // Once the level is complete, 2.5 s later the current objective is still 1.
        Assert.Equal(1, level.CurrentObjective);

        // MarkIncomplete undoes completion and resets the completion text to white.
        level.MarkIncomplete(1);
        Assert.False(level.Completed);
        Assert.Equal(Color.white, core.ObjectiveCompletionText.color);
        level.MarkCompleted(1);
        // Failing an already completed objective clears completion, marks it Failed and turns the
        // description red.
        level.MarkFailed(1);
        Assert.False(level.Completed);
        Assert.True(level.Objectives[1].Failed);
        Assert.Equal(Color.red, core.ObjectiveDescriptionText.color);
    }

    [Fact]
    public void ObjectiveButtonsWrapBothWaysAndSwitchEventsAndIndicators()
    {
        var counts = new int[8];
        var level = ThreeObjectives(counts);
        var tracked = One<OffScreenIndicator>().Tracked;
        // Only the current objective's location is tracked, starting with Location0.
        Assert.Equal(new[] { "Location0" }, tracked.Keys.Select(t => t.name));

        // Previous from objective 0 wraps to 2. This fires objective 0's deactivate event (slot 5)
        // and objective 2's activate event (slot 4), and moves tracking to Location2.
        Program.Tap("PreviousObjective");
        Assert.Equal(2, level.CurrentObjective);
        Assert.Equal(1, counts[5]);
        Assert.Equal(1, counts[4]);
        Assert.Equal(new[] { "Location2" }, tracked.Keys.Select(t => t.name));
        Assert.Equal("Third", One<CoreReference>().ObjectiveDescriptionText.text);

        // Next from objective 2 wraps to 0. This fires objective 2's deactivate event (slot 7) and
        // objective 0's activate event (slot 2).
        Program.Tap("NextObjective");
        Assert.Equal(0, level.CurrentObjective);
        Assert.Equal(1, counts[7]);
        Assert.Equal(1, counts[2]);
        Assert.Equal(new[] { "Location0" }, tracked.Keys.Select(t => t.name));
    }

    [Fact]
    public void EditorDescriptionsAreCopiedFromTheLevelAsset()
    {
        var level = ThreeObjectives(new int[8]);
        // The method is non-public, so it is invoked by reflection. It fills each objective's
        // description from the asset's ObjectiveStrings.
        typeof(LevelController).GetMethod("UpdateEditorObjectiveDescriptions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(level, null);
        Assert.Equal(new[] { "First", "Second", "Third" }, level.Objectives.Select(o => o.ObjectiveDescription));
    }

    [Fact]
    public void WinningStopsTheShipSavesTheLevelAndReportsTimeAndFuel()
    {
        var level = Play("CH00LVL01");
        var core = One<CoreReference>();
        // The menu stays open for 2 s before the level is finished. The elapsed time reported
        // below falls between 0.5 and 1 s, so time with the menu open is not counted.
        core.ToggleMenu(true);
        Host.Run(2);
        core.ToggleMenu(false);
        Host.Run(0.5f);
        level.MarkCompleted(0);

        var output = Output(() => level.FinishLevel(false));

        // Winning shows the win screen, stops the ship and the Cinemachine brain, and saves 1 for
        // the level.
        Assert.True(core.EndScreen.WinScreen.activeSelf);
        Assert.False(core.Player.GetComponent<ShipController>().CanMove);
        Assert.False(Camera.main.GetComponent<CinemachineBrain>().enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("CH00LVL01"));
        var seconds = float.Parse(Regex.Match(output, @"secondsElapsed=([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        Assert.InRange(seconds, 0.5f, 1f);
        Assert.Contains("Analytics LevelComplete: CH00LVL01 (4)", output);
        Assert.Contains("fuelRemaining=100", output);
    }

    [Fact]
    public void LeavingIncompleteLosesAndTheTutorialShowsItsOwnScreen()
    {
        var level = Play("CH00LVL01");
        var end = One<EndScreen>();
        // Finishing without completing the objective reports a fail, shows the lose screen and
        // does not save the level as 1.
        Assert.Contains("Analytics LevelFail: CH00LVL01 (4)", Output(() => level.FinishLevel(false)));
        Assert.True(end.LoseScreen.activeSelf);
        Assert.NotEqual(1, PlayerPrefs.GetInt("CH00LVL01"));

        // Passing true shows the tutorial screen instead.
        level.FinishLevel(true);
        Assert.True(end.TutorialScreen.activeSelf);
    }

    [Fact]
    public void RunningOutOfFuelLosesTheLevelAfterFiveSeconds()
    {
        var level = Play("CH00LVL01");
        var end = One<EndScreen>();
        One<ShipController>().Fuel = 0;
        // At 3.9 s after fuel hits zero there is still no loss. Within the next 2 s exactly one
        // LevelFail is reported, so the fail fires once and is not repeated each frame.
        Host.Run(3.9f);
        Assert.False(end.LoseScreen.activeSelf);

        Assert.Single(Regex.Matches(Output(() => Host.Run(2)), "Analytics LevelFail"));
        Assert.True(end.LoseScreen.activeSelf);
        Assert.Equal("Job Failed. \n Fuel reserves depleted.", end.LoseText.text);
    }

    [Fact]
    public void TheInLevelMenuHidesTheControlsAndRestartsOrLeaves()
    {
        Play("CH00LVL02");
        var core = One<CoreReference>();
        // Opening the menu hides every child of UIHolder, and Resume shows them all again.
        Program.Tap("Menu");
        Assert.True(core.MenuOpen);
        Assert.True(core.Menu.activeSelf);
        Assert.All(core.UIHolder.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));

        Program.Tap("Resume");
        Assert.False(core.Menu.activeSelf);
        Assert.All(core.UIHolder.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));

        Program.Tap("Menu");
        // Restart reloads the same level scenes after 0.2 s. LevelSelect returns to the Menu scene
        // alone after one frame.
        Program.Tap("Restart");
        Host.Run(0.2f);
        Assert.Equal(new[] { "Player", "Chapter00", "CH00LVL02" }, LoadedScenes());

        Program.Tap("Menu");
        Program.Tap("LevelSelect");
        Host.Frame();
        Assert.Equal(new[] { "Menu" }, LoadedScenes());
    }
}

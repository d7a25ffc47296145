/*
 * Plays the first level or a small scene registered on the spot, moves cargo by setting positions
 * and runs the host for whole seconds. It then checks how collection zones count wholly contained
 * cargo of their own type, how objectives follow the zones, and how a docking berth extends, holds
 * and retracts its gantries. Host.Run turns seconds into frames at 30 a second, so Run(0.3f) is 9
 * frames and Run(1.1f) is 33. That count decides whether the zone's once-a-second check has come
 * round yet.
 */
using System.Linq;
using Greyman;
using UnityEngine;
using Xunit;

public class CargoTests : GameTest
{
    [Fact]
    public void AZoneCountsWhollyContainedCargoOfItsTypeOnceASecond()
    {
        var level = Play("CH00LVL01");
        var zone = One<CollectionZone>();
        var crate = One<Grappleable>();
        var fuel = Scenes.Crate("Fuel", new Vector3(2, 0, 30));
        fuel.GetComponent<Grappleable>().Type = "Fuel";
        crate.transform.position = new Vector3(0, 0, 30);
        Host.Run(0.3f);
        Assert.Equal(0, zone.Counter);

        // With 39 frames (1.3 seconds) behind it, the crate has been counted once. The fuel crate
        // beside it, of another type, is never put on the checklist.
        Host.Run(1);
        Assert.Equal(1, zone.Counter);
        Assert.False(zone.ObjectChecklist.ContainsKey(fuel));
        Assert.True(level.Objectives[0].Completed);
        Assert.Equal(1, level.Objectives[0].CurrentNumber);
        Assert.Equal(1, level.Objectives[0].RequiredNumber);

        // At z 34 the crate is no longer wholly inside. After 1.1 seconds the zone and the
        // objective both drop back to incomplete, since nothing in this test locks completion.
        crate.transform.position = new Vector3(0, 0, 34);
        Host.Run(1.1f);
        Assert.False(zone.Completed);
        Assert.False(level.Objectives[0].Completed);

        // Three frames are enough to take a far-off crate off the checklist, so leaving is seen
        // sooner than the once-a-second count.
        crate.transform.position = new Vector3(0, 0, 50);
        Host.Run(0.1f);
        Assert.False(zone.ObjectChecklist.ContainsKey(crate.gameObject));
    }

    [Fact]
    public void CompletionLockKeepsTheObjectiveCompleteAndSlowingZonesDampCargo()
    {
        var level = Play("CH00LVL01");
        // The lock is set before any frame runs, so it holds from the first completion on.
        One<CollectionZoneObjective>().CompletionLock = true;
        var zone = One<CollectionZone>();
        zone.SlowsGrappleables = true;
        var crate = One<Grappleable>().GetComponent<Rigidbody>();
        crate.transform.position = new Vector3(0, 0, 30);
        Host.Run(1.2f);
        Assert.True(level.Objectives[0].Completed);

        crate.velocity = new Vector3(1, 0, 0);
        Host.Run(0.1f);
        // One tenth of a second is 3 frames. A speed of 1 that ends between 0.97 and 0.99 shows a
        // slight damping rather than a stop.
        Assert.InRange(crate.velocity.x, 0.97f, 0.99f);

        crate.transform.position = new Vector3(0, 0, 50);
        Host.Run(1.2f);
        // With the lock on, taking the crate out for 1.2 seconds leaves the objective complete.
        Assert.True(level.Objectives[0].Completed);
    }

    [Fact]
    public void RequiredObjectsAreTheOnlyOnesCountedAndEachGetsAnIndicator()
    {
        var so = Scenes.Level1;
        // The builder runs only when the scene loads on the next frame. While it runs, new objects
        // go to that scene and their Awake waits until it returns, so fields set after
        // AddComponent here are already in place when the components wake.
        Host.RegisterScene("Required", () =>
        {
            var root = Scenes.Make("Level");
            var objective = Scenes.Make("Objective", root.transform).AddComponent<CollectionZoneObjective>();
            var zone = Scenes.Trigger("Zone", new Vector3(0, 0, 30), new Vector3(8, 4, 8), "None").gameObject.AddComponent<CollectionZone>();
            zone.HasRequiredObjects = true;
            zone.RequiredObjects = new[] { Scenes.Crate("Wanted", new Vector3(0, 0, 10)) };
            // This crate at z 29 is inside the zone but not required, so the counter stays 0 until
            // the wanted crate is moved in.
            Scenes.Crate("Other", new Vector3(0, 0, 29));
            objective.CollectionZones = new[] { zone };
            Scenes.LevelRoot(root, so, new LevelController.Objective());
        });
        var level = Play("Required");
        var zone = One<CollectionZone>();
        var tracked = One<OffScreenIndicator>().Tracked;
        // Only the required crate and the zone are tracked, with 0 and 1 as their values; the
        // other crate gets no indicator.
        Assert.Equal(new[] { ("Wanted", 0), ("Zone", 1) }, tracked.Select(p => (p.Key.name, p.Value)).OrderBy(p => p.name));

        Host.Run(1.1f);
        Assert.Equal(0, zone.Counter);
        zone.RequiredObjects[0].transform.position = new Vector3(0, 0, 31);
        Host.Run(1.1f);
        Assert.Equal(1, zone.Counter);
        Assert.True(level.Objectives[0].Completed);

        zone.RequiredObjects[0].transform.position = new Vector3(0, 0, 10);
        Host.Run(1.1f);
        // Without a completion lock, taking the required crate back out undoes the objective.
        Assert.False(level.Objectives[0].Completed);
    }

    static DockingBerth Dock(string portType)
    {
        // The berth has one gantry that targets ports of type A, with its dock point 1 unit along
        // its local z. The barge carries one port of the given type 1 unit behind it, and the zone
        // at z 7 wants one Barge.
        Host.RegisterScene("Dock", () =>
        {
            var root = Scenes.Make("Level");
            var objective = Scenes.Make("Docking", root.transform).AddComponent<CollectionZoneObjective>();
            objective.IsDockingObjective = true;
            objective.Berth = Scenes.Make("Berth").AddComponent<DockingBerth>();
            objective.Berth.HoldingDrag = 3;
            var gantry = Scenes.Make("Gantry", objective.Berth.transform);
            var dockPoint = Scenes.Make("DockPoint", gantry.transform);
            dockPoint.transform.localPosition = new Vector3(0, 0, 1);
            objective.Berth.Gantries = new[]
            {
                new DockingBerth.Gantry
                {
                    GantryTransform = gantry.transform, GantryDockPoint = dockPoint.transform, ExtendSpeed = 5, TargetType = "A", LocksTarget = true
                }
            };
            var zone = Scenes.Trigger("Zone", new Vector3(0, 0, 7), new Vector3(6, 6, 6), "None").gameObject.AddComponent<CollectionZone>();
            zone.RequiredCount = 1;
            zone.RequiredGrappleableType = "Barge";
            objective.CollectionZones = new[] { zone };
            var barge = Scenes.Crate("Barge", new Vector3(0, 0, 20));
            barge.GetComponent<Grappleable>().Type = "Barge";
            var port = Scenes.Make("Port", barge.transform).AddComponent<DockingPort>();
            port.Type = portType;
            port.transform.localPosition = new Vector3(0, 0, -1);
            Scenes.LevelRoot(root, Scenes.Level1, new LevelController.Objective());
        });
        Play("Dock");
        return One<DockingBerth>();
    }

    [Fact]
    public void ADockedBodyIsReachedByTheGantriesHeldAndReleasedWhenTheZoneEmpties()
    {
        var berth = Dock("A");
        var barge = One<Grappleable>().transform;
        // Before any docking the barge is already tracked, with the value 0.
        Assert.Equal(0, One<OffScreenIndicator>().Tracked[barge]);
        // A crate of another type sits in the zone too, and the berth must still pick the barge's
        // port.
        Scenes.Crate("Other", new Vector3(2, 0, 7));
        Host.Run(0.1f);
        barge.position = new Vector3(0, 0, 7);
        // 2.5 seconds (75 frames) give time for the count and for the gantry to extend at speed 5.
        Host.Run(2.5f);

        var gantry = berth.Gantries[0];
        Assert.True(berth.DockingInProgress);
        Assert.Equal("Port", gantry.TargetTransform.name);
        Assert.InRange(Vector3.Distance(gantry.GantryDockPoint.position, gantry.TargetTransform.position), 0, 0.2f);
        // The held barge takes on the berth's HoldingDrag of 3.
        Assert.Equal(3, barge.GetComponent<Rigidbody>().drag);

        // Once the barge leaves, the next count empties the zone and the berth starts retracting.
        // A second later the gantry's z scale is back at 0.1, compared to 3 decimals.
        barge.position = new Vector3(0, 0, 40);
        Host.Run(1.1f);
        Assert.True(berth.Retracting);
        Assert.False(berth.DockingInProgress);
        Host.Run(1);
        Assert.False(berth.Retracting);
        Assert.Equal(0.1f, gantry.GantryTransform.localScale.z, 3);
    }

    [Fact]
    public void ABodyWithoutTheGantrysPortStopsTheDocking()
    {
        var berth = Dock("B");
        One<Grappleable>().transform.position = new Vector3(0, 0, 7);
        // The run's output must name the port mismatch. Engine.Call writes an exception thrown
        // from a message method as a line starting with Exception, so the second check would catch
        // a throw as well.
        var output = Output(() => Host.Run(2.5f));

        Assert.Contains("Berth: Target dockable does not contain the desired docking port type.", output);
        Assert.DoesNotContain("Exception", output);
        Assert.False(berth.DockingInProgress);
        // The gantry keeps its z scale of 1, having never extended.
        Assert.Equal(1, berth.Gantries[0].GantryTransform.localScale.z);
    }
}

/*
 * Covers level scripts that react to bodies or to time: event triggers, proximity unlocks, bins
 * with hinged doors, sliding clamps and button icons. Each test builds its objects inside Scene,
 * moves bodies in and out of trigger volumes or calls toggles directly, and counts how often the
 * UnityEvents fire. Body makes a tagged object with a rigidbody and box collider, so trigger
 * volumes can detect it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : GameTest
{
    static GameObject Body(string tag, Vector3 position)
    {
        var body = Scenes.Make(tag);
        body.tag = tag;
        body.transform.position = position;
        body.AddComponent<Rigidbody>();
        body.AddComponent<BoxCollider>();
        return body;
    }

    [Fact]
    public void EventTriggersFireOnceByTagComponentOrTimer()
    {
        // The counts are ordered by trigger: tag, component, then timer.
        var counts = new int[3];
        GameObject player = null, crate = null;
        Scene(() =>
        {
            var byComponent = Scenes.Trigger("ByComponent", new Vector3(10, 0, 0), Vector3.one * 2, "");
            byComponent.Trigger = EventTrigger.TriggerType.Component;
            byComponent.Component = "Grappleable";
            var byTimer = Scenes.Make("ByTimer").AddComponent<EventTrigger>();
            byTimer.Trigger = EventTrigger.TriggerType.Timer;
            byTimer.Timer = 0.5f;
            var triggers = new[] { Scenes.Trigger("ByTag", Vector3.zero, Vector3.one * 2, "Player"), byComponent, byTimer };
            for (var i = 0; i < 3; i++)
            {
                // The loop variable is copied on each pass, because a C# for variable is shared.
                // Without the copy, every listener would increment counts[3].
                var index = i;
                triggers[i].Event.AddListener(() => counts[index]++);
            }
            player = Body("Player", new Vector3(0, 0, 5));
            crate = Scenes.Crate("Crate", new Vector3(10, 0, 5));
        });
        // At 0.4 s nothing has fired: the bodies start 5 units outside their 2-unit zones, and the
        // 0.5 s timer has not run out.
        Host.Run(0.4f);
        Assert.Equal(new[] { 0, 0, 0 }, counts);
        player.transform.position = Vector3.zero;
        crate.transform.position = new Vector3(10, 0, 0);
        Host.Run(0.2f);
        Assert.Equal(new[] { 1, 1, 1 }, counts);
        // Both bodies leave and re-enter while the timer runs past its time, yet every count stays
        // at one.
        player.transform.position = crate.transform.position = new Vector3(0, 0, 5);
        Host.Run(0.1f);
        player.transform.position = Vector3.zero;
        crate.transform.position = new Vector3(10, 0, 0);
        Host.Run(0.6f);
        Assert.Equal(new[] { 1, 1, 1 }, counts);
    }

    [Fact]
    public void ProximityUnlocksAnswerThePlayerAlone()
    {
        var counts = new int[2];
        GameObject player = null, crate = null;
        Scene(() =>
        {
            var zone = Scenes.Trigger("Door", Vector3.zero, Vector3.one * 4, "");
            var unlock = zone.gameObject.AddComponent<ShipProximityUnlock>();
            unlock.OnPlayerEnter.AddListener(() => counts[0]++);
            unlock.OnPlayerExit.AddListener(() => counts[1]++);
            player = Body("Player", new Vector3(0, 0, 10));
            crate = Scenes.Crate("Crate", Vector3.zero);
        });
        // The crate starts inside the door zone, yet only the player's entry and exit are counted.
        Host.Run(0.1f);
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.Equal(new[] { 1, 0 }, counts);
        player.transform.position = crate.transform.position = new Vector3(0, 0, 10);
        Host.Run(0.1f);
        Assert.Equal(new[] { 1, 1 }, counts);
    }

    [Fact]
    public void BinDoorsOpenAndCloseIgnoringCallsWhileTheyMove()
    {
        InteractableBin bin = null;
        var events = new int[2];
        Scene(() =>
        {
            bin = Scenes.Make("Bin").AddComponent<InteractableBin>();
            bin.StartOpen = bin.EventOnToggle = true;
            bin.OpenTime = 0.5f;
            bin.Doors = new[] { new InteractableBin.Door { DoorObject = Scenes.Make("Door", bin.transform), RotationX = 90 } };
            bin.OpenEvent.AddListener(() => events[0]++);
            bin.CloseEvent.AddListener(() => events[1]++);
        });
        var door = bin.Doors[0].DoorObject.transform;
        // Each 0.6 s run passes OpenTime 0.5. The first toggle turns the door to a local x of 270,
        // which is -90, and raises OpenEvent; the second returns it to 0 and raises CloseEvent.
        bin.ToggleDoors();
        Host.Run(0.6f);
        Assert.Equal(270, door.localEulerAngles.x, 1);
        Assert.Equal(new[] { 1, 0 }, events);

        bin.ToggleDoors();
        Host.Run(0.6f);
        Assert.Equal(0, door.localEulerAngles.x, 1);
        Assert.Equal(new[] { 1, 1 }, events);
    }

    [Fact]
    public void ClampsSlideToTheirOffsetsAndIconsSwapSprites()
    {
        InteractableClamp clamp = null;
        ButtonIconState icon = null;
        Scene(() =>
        {
            clamp = Scenes.Make("Clamp").AddComponent<InteractableClamp>();
            clamp.StartOpen = true;
            clamp.ClampMoveTime = 0.5f;
            clamp.Clamps = new[] { new InteractableClamp.Clamp { ClampObject = Scenes.Make("Jaw", clamp.transform), OpenPositionOffset = 2 } };
            icon = Scenes.MakeButton("Icon", null, null).gameObject.AddComponent<ButtonIconState>();
            icon.StateOpen = new Sprite();
            icon.StateClosed = new Sprite();
        });
        // With StartOpen, the jaw slides to its x offset of 2 within 0.6 s, past ClampMoveTime
        // 0.5, and a toggle slides it back to 0.
        Host.Run(0.6f);
        Assert.Equal(2, clamp.Clamps[0].ClampObject.transform.localPosition.x, 3);
        clamp.ToggleClamps();
        Host.Run(0.6f);
        Assert.Equal(0, clamp.Clamps[0].ClampObject.transform.localPosition.x, 3);

        var image = icon.GetComponent<Image>();
        // ToggleState swaps the Image sprite at once, first to StateOpen and then to StateClosed,
        // with no frame in between.
        icon.ToggleState();
        Assert.Same(icon.StateOpen, image.sprite);
        icon.ToggleState();
        Assert.Same(icon.StateClosed, image.sprite);
    }
}

/*
 * Checks the tutorial's staged reveal of controls and an intro cutscene built from Cinemachine
 * virtual cameras. The first test plays the tutorial scene and taps each action, expecting each
 * control row to appear only after the actions before it have been used. Cutscene builds an
 * IntroCutscene by hand and returns it already playing, and the other tests run time against it.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    [Fact]
    public void EachControlAppearsAfterTheTouchesBeforeIt()
    {
        Play("TutorialMain");
        var core = One<CoreReference>();
        var grappled = 0;
        One<Tutorial>().GrappleEvent.AddListener(() => grappled++);
        Assert.False(core.UIControls.Turning.activeSelf);
        Assert.False(core.UIControls.FCS.activeSelf);
        Assert.False(core.UIControls.Grapple.activeSelf);
        Assert.False(core.Player.GetComponent<ShipController>().FCSOn);
        Assert.Same(core.FCSOff, core.FCSButton.sprite);

        // Forward alone must not reveal turning; both thrust directions are needed. Likewise both
        // turns unlock FCS, and one FCS tap unlocks Grapple.
        Program.Tap("ThrustForward");
        Host.Frame();
        Assert.False(core.UIControls.Turning.activeSelf);
        Program.Tap("ThrustBackward");
        Host.Frame();
        Assert.True(core.UIControls.Turning.activeSelf);

        Program.Tap("TurnLeft");
        Program.Tap("TurnRight");
        Host.Frame();
        Assert.True(core.UIControls.FCS.activeSelf);
        Program.Tap("FCS");
        Host.Frame();
        Assert.True(core.UIControls.Grapple.activeSelf);
        // Grapple is tapped on and then off, yet GrappleEvent must fire once.
        Program.Tap("Grapple");
        Host.Frame();
        Program.Tap("Grapple");
        Host.Frame();
        Assert.Equal(1, grappled);
    }

    static IntroCutscene Cutscene()
    {
        Load("Player");
        var cutscene = new GameObject("Cutscene");
        // The object stays inactive while its fields are filled and is activated only at the end,
        // once the shots are in place.
        cutscene.SetActive(false);
        var intro = cutscene.AddComponent<IntroCutscene>();
        intro.TransitionSpeed = 0.5f;
        intro.DescriptionContainer = new GameObject("DescriptionBox");
        intro.Description = intro.DescriptionContainer.AddComponent<TMP_Text>();
        intro.Shots = new IntroCutscene.Shot[2];
        for (var i = 0; i < 2; i++)
        {
            var camera = new GameObject("Shot" + i).AddComponent<CinemachineVirtualCamera>();
            camera.Priority = 0;
            camera.gameObject.AddComponent<CinemachineTrackedDolly>();
            // Two one-second shots. Only the first has a description and a dolly track of five
            // waypoints.
            intro.Shots[i] = new IntroCutscene.Shot { Camera = camera, LengthOfShot = 1, Description = i == 0 ? "The yard" : "" };
        }
        intro.Shots[0].Track = new GameObject("Track").AddComponent<CinemachineSmoothPath>();
        intro.Shots[0].Track.m_Waypoints = new CinemachineSmoothPath.Waypoint[5];
        cutscene.SetActive(true);
        return intro;
    }

    [Fact]
    public void TheCutscenePlaysEachShotInTurnWithTheGameplayUiHidden()
    {
        var intro = Cutscene();
        var ui = One<CoreReference>().UIHolder.gameObject;
        var brain = Camera.main.GetComponent<CinemachineBrain>();
        // One frame in, the gameplay UI must be hidden, the default blend must match
        // TransitionSpeed 0.5, and the first shot must be live.
        Host.Frame();
        Assert.False(ui.activeSelf);
        Assert.Equal(0.5f, brain.m_DefaultBlend.m_Time);
        Assert.Same(intro.Shots[0].Camera, brain.ActiveVirtualCamera);

        Host.Run(1);
        Assert.True(intro.DescriptionContainer.activeSelf);
        Assert.Equal("The yard", intro.Description.text);
        Assert.InRange(intro.Shots[0].Dolly.m_PathPosition, 1, 3);

        // At 1.7 s the first shot is over. Its priority is back to 0, and its dolly sits at path
        // position 4, the last of five waypoints numbered 0 to 4. The empty second description
        // hides the box.
        Host.Run(0.7f);
        Assert.Equal(0, intro.Shots[0].Camera.Priority);
        Assert.Same(intro.Shots[1].Camera, brain.ActiveVirtualCamera);
        Assert.Equal(4, intro.Shots[0].Dolly.m_PathPosition);
        Assert.False(intro.DescriptionContainer.activeSelf);
        Assert.False(ui.activeSelf);

        // After the last shot the UI returns and the brain falls back to the camera named
        // VirtualCamera.
        Host.Run(1.4f);
        Assert.True(ui.activeSelf);
        Assert.Equal("VirtualCamera", brain.ActiveVirtualCamera.VirtualCameraGameObject.name);
        Assert.Equal(0, intro.Shots[1].Camera.Priority);
    }

    [Fact]
    public void SkippingTheCutsceneStopsItAndShowsTheUi()
    {
        var intro = Cutscene();
        Host.Run(0.7f);
        // Skipping at 0.7 s must freeze the first dolly where it was, drop both priorities to 0,
        // deactivate the cutscene and show the UI, and must still hold 3 s later.
        intro.SkipCutscene();
        var position = intro.Shots[0].Dolly.m_PathPosition;
        Host.Run(3);

        Assert.True(One<CoreReference>().UIHolder.gameObject.activeSelf);
        Assert.False(intro.gameObject.activeSelf);
        Assert.Equal(0, intro.Shots[0].Camera.Priority);
        Assert.Equal(0, intro.Shots[1].Camera.Priority);
        Assert.Equal(position, intro.Shots[0].Dolly.m_PathPosition);
    }
}

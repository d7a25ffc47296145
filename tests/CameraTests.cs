/*
 * Exercises the camera, pinch-zoom and NPC movement components through the simulated host. Each
 * test builds its own scene with Scene, then feeds fake touches through Host.Touches or holds
 * named buttons with Host.Hold. It advances time with Host.Frame or Host.Run and then asserts on
 * transforms, camera settings or rigidbody state. Finger builds single horizontal drags, and Npc
 * builds a configured ship and returns its rigidbody after a set run time.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CameraTests : GameTest
{
    /// <summary>
    /// The touch sits at height 100 and moves only along x. Its phase defaults to Moved, so a bare
    /// call stands for a drag already under way. Height 100 lies inside the orbit test's rect,
    /// which the inside-rect case depends on.
    /// </summary>
    static Touch Finger(float x, float dx, TouchPhase phase = TouchPhase.Moved) =>
        new Touch { phase = phase, position = new Vector2(x, 100), deltaPosition = new Vector2(dx, 0) };

    [Fact]
    public void TheFollowCameraAddsTheDragOffsetOnlyWhilePanning()
    {
        // Assigned inside the build delegate because the component only exists once Scene has
        // loaded the scene.
        CameraFollow follow = null;
        Scene(() =>
        {
            follow = Scenes.Make("Camera").AddComponent<CameraFollow>();
            follow.FollowObject = Scenes.Make("Target").transform;
            follow.FollowObject.position = new Vector3(1, 0, 1);
            follow.Follow = true;
            follow.XSpeed = follow.YSpeed = 1;
        });
        // The drag alone, without PanCamera held, must leave the camera on the target at (1,0,1).
        Host.Touches.Add(Finger(0, 50));
        Host.Frame();
        Assert.Equal(new Vector3(1, 0, 1), follow.transform.position);
        // With PanCamera held, the same 50-pixel drag shifts the camera one unit in x, from the
        // target's 1 to 2.
        Host.Hold("PanCamera");
        Host.Frame();
        Assert.Equal(new Vector3(2, 0, 1), follow.transform.position);
        // With no touches the offset already added stays at (2,0,1), so releasing the finger does
        // not snap the camera back.
        Host.Touches.Clear();
        Host.Frame();
        Assert.Equal(new Vector3(2, 0, 1), follow.transform.position);
    }

    [Fact]
    public void TheOrbitCameraTurnsOnDragsBegunInItsRectAndZoomsWithinItsLimits()
    {
        DetectTouchMovement orbit = null;
        Scene(() =>
        {
            var camera = Scenes.Make("Camera");
            // The 30-degree pitch lets the test check that a horizontal drag changes only yaw,
            // with x still at 30 afterwards.
            camera.transform.rotation = Quaternion.Euler(30, 0, 0);
            camera.AddComponent<Camera>();
            orbit = camera.AddComponent<DetectTouchMovement>();
            orbit.target = Scenes.Make("Target").transform;
            orbit.pinchSpeed = 1;
            // The rect is 200 by 200, placed at (100,100); a drag's start point is tested against
            // it.
            orbit.MoveCameraRect = Scenes.Make("MoveRect").AddComponent<RectTransform>();
            orbit.MoveCameraRect.sizeDelta = new Vector2(200, 200);
            orbit.MoveCameraRect.position = new Vector3(100, 100, 0);
        });
        // Each case is a starting x and the yaw expected after a 10-pixel drag. A drag started at
        // x 300, outside the rect, leaves yaw at 0, while one started at x 100 turns it to 35
        // degrees. Every pass begins, moves, ends and clears the touch, so the next case starts
        // with no finger down.
        foreach (var (x, expected) in new[] { (300f, 0f), (100f, 35f) })
        {
            // The Began frame comes first because the test checks whether the drag began inside
            // the rect, not where it moves later.
            Host.Touches.Add(Finger(x, 0, TouchPhase.Began));
            Host.Frame();
            Host.Touches[0] = Finger(x, 10);
            Host.Frame();
            Assert.Equal(expected, orbit.transform.eulerAngles.y, 2);
            Assert.Equal(30, orbit.transform.eulerAngles.x, 2);
            Host.Touches[0] = Finger(x, 0, TouchPhase.Ended);
            Host.Frame();
            Host.Touches.Clear();
        }
        // A vertical drag of 100 pixels started inside the rect lowers the pitch from 30 to 10
        // degrees.
        Host.Touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame();
        Host.Touches[0] = new Touch { phase = TouchPhase.Moved, position = new Vector2(100, 100), deltaPosition = new Vector2(0, 100) };
        Host.Frame();
        Assert.Equal(10, orbit.transform.eulerAngles.x, 2);

        // Two fingers at 50 and 150 move apart by 10 pixels each, and distance drops to 0.5. The
        // next frame moves them toward each other and distance rises to 1.5.
        Host.Touches[0] = Finger(50, -10);
        Host.Touches.Add(Finger(150, 10));
        Host.Frame();
        Assert.Equal(0.5f, orbit.distance);
        Host.Touches[0] = Finger(60, 10);
        Host.Touches[1] = Finger(140, -10);
        Host.Frame();
        Assert.Equal(1.5f, orbit.distance);
        // The camera really stands 1.5 units from the target, not just the stored distance,
        // checked to three decimals.
        Assert.Equal(1.5f, Vector3.Distance(orbit.transform.position, orbit.target.position), 3);

        // Touches are cleared so the button zoom below is not mixed with a pinch.
        Host.Touches.Clear();
        orbit.Zoom(true);
        Host.Frame();
        Assert.Equal(0.5f, orbit.distance);
        // A second Zoom(true) still gives 0.5, so 0.5 is the lower limit the button cannot pass.
        orbit.Zoom(true);
        Host.Frame();
        Assert.Equal(0.5f, orbit.distance);
    }

    [Fact]
    public void APinchChangesTheCameraHeightOrSizeUnlessAButtonIsHeld()
    {
        Camera camera = null;
        Scene(() =>
        {
            camera = Scenes.Make("Camera").AddComponent<Camera>();
            // The camera starts at height 20, between MinY 5 and MaxY 25.
            camera.transform.position = new Vector3(0, 20, 0);
            var zoom = camera.gameObject.AddComponent<PinchZoom>();
            zoom.MinY = 5;
            zoom.MaxY = 25;
        });
        // Fingers at 0 and 100 move toward each other by 10 each, and the camera rises to 25, the
        // MaxY value.
        Host.Touches.Add(Finger(0, 10));
        Host.Touches.Add(Finger(100, -10));
        Host.Frame();
        Assert.Equal(25, camera.transform.position.y);

        // The same pinch on an orthographic camera changes orthographicSize instead of height.
        camera.orthographic = true;
        Host.Frame();
        Assert.Equal(15, camera.orthographicSize);
        // While Grapple is held the pinch is ignored and the size stays 15.
        Host.Hold("Grapple");
        Host.Frame();
        Assert.Equal(15, camera.orthographicSize);
    }

    [Fact]
    public void ZoomButtonsMoveTheFollowHeightWithinTheirLimits()
    {
        Load("Player");
        var transposer = One<CinemachineTransposer>();
        // One ZoomIn gives 15 and one ZoomOut from 10 gives 15, so each tap steps by 5. Two more
        // ZoomIn taps therefore reach 10 on the first and are held at 10 on the second, making 10
        // the lower limit.
        Program.Tap("ZoomIn");
        Assert.Equal(15, transposer.m_FollowOffset.y);
        Program.Tap("ZoomIn");
        Program.Tap("ZoomIn");
        Assert.Equal(10, transposer.m_FollowOffset.y);
        Program.Tap("ZoomOut");
        Assert.Equal(15, transposer.m_FollowOffset.y);
    }

    /// <summary>
    /// The target is placed in the scene with fixed thresholds and thrusts. The host then runs for
    /// the given seconds, and the ship's rigidbody is returned so callers can read its velocity,
    /// angular velocity and drag.
    /// </summary>
    static Rigidbody Npc(Vector3 target, float seconds)
    {
        Rigidbody body = null;
        Scene(() =>
        {
            var ship = Scenes.Make("NPC");
            body = ship.AddComponent<Rigidbody>();
            ship.AddComponent<NavMeshAgent>();
            var npc = ship.AddComponent<NPCMovement>();
            npc.Target = Scenes.Make("Goal").transform;
            npc.Target.position = target;
            npc.TurnThreshold = new Vector2(1, 5);
            npc.DistanceThreshold = 10;
            npc.EngineThrust = 100;
            npc.TurnThrust = 1;
            npc.SpeedThreshold = 10;
            npc.DecisionInterval = 0.1f;
        });
        // The callers' run times of 0.15 s and 0.3 s are longer than the 0.1 s DecisionInterval.
        Host.Run(seconds);
        return body;
    }

    [Fact]
    public void NpcsThrustOnlyWhilePointingAtTheirTarget()
    {
        // With the target 50 units straight ahead along z, the ship gains forward velocity.
        Assert.True(Npc(new Vector3(0, 0, 50), 0.15f).velocity.z > 0);

        // With the target 50 units to the side along x, the ship stays still but yaws toward it,
        // giving positive angular velocity around y.
        var sideways = Npc(new Vector3(50, 0, 0), 0.15f);
        Assert.Equal(Vector3.zero, sideways.velocity);
        Assert.True(sideways.angularVelocity.y > 0);
    }

    [Fact]
    public void NpcsBrakeInsideTheirDistanceThreshold()
    {
        // A target 5 units away is inside the 10-unit DistanceThreshold. The ship sets drag to 2.5
        // and has no velocity.
        var body = Npc(new Vector3(0, 0, 5), 0.3f);
        Assert.Equal(2.5f, body.drag, 3);
        Assert.Equal(Vector3.zero, body.velocity);
    }

    [Fact]
    public void WanderersStartAtAWaypointAndHeadForOneOnArrival()
    {
        NavMeshAgent agent = null;
        var points = new[] { new Vector3(10, 0, 50), new Vector3(110, 0, 50) };
        var waypoints = new Transform[2];
        Scene(() =>
        {
            for (var i = 0; i < 2; i++)
            {
                waypoints[i] = Scenes.Make("Waypoint").transform;
                waypoints[i].tag = "NPCWaypoint";
                waypoints[i].position = points[i];
                // The waypoints drift between Start and the first Update, so a picked destination differs from the start.
                waypoints[i].gameObject.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 30);
            }
            agent = Scenes.Make("Wanderer").AddComponent<Wander>().GetComponent<NavMeshAgent>();
        });
        // The wanderer spawns within one unit of one of the waypoints' starting points.
        Assert.Contains(points, w => Vector3.Distance(w, agent.transform.position) < 1);
        Assert.NotEqual(agent.transform.position, agent.destination);
        // The destination matches a waypoint's drifted position, so it was chosen from the
        // waypoints after they moved.
        Assert.Contains(agent.destination, waypoints.Select(w => w.position));
    }
}

/*
 * Drives the player ship with held and tapped input actions on a loaded level, then checks fuel
 * use, rigidbody motion, engine particle speeds, the FCS button sprite and the magnet's grapple
 * and maglock states. Tests either hold an action across Host.Run for a span of time or tap it
 * with Press. Between phases they overwrite velocity, rotation, position, fuel or CanMove, so each
 * phase starts from known values rather than from what the previous phase left.
 */
using UnityEngine;
using Xunit;

public class ShipTests : GameTest
{
    /// <summary>
    /// Holds the action for one Host.Frame only, so toggles such as FCS and Grapple see a single
    /// press.
    /// </summary>
    static void Press(string action)
    {
        Host.Hold(action);
        Host.Frame();
        Host.Release(action);
    }

    /// <summary>
    /// Looks the ship up through the Player tag on every call, so it fails unless a level with a
    /// Player-tagged object with a ShipController is loaded.
    /// </summary>
    static ShipController Ship() => GameObject.FindGameObjectWithTag("Player").GetComponent<ShipController>();

    [Fact]
    public void HeldActionsTurnAndThrustTheShipUsingFuel()
    {
        Play("CH00LVL01");
        var ship = Ship();
        var body = ship.GetComponent<Rigidbody>();
        Host.Hold("TurnLeft");
        Host.Run(0.5f);
        Host.Release("TurnLeft");
        Assert.True(body.angularVelocity.y < 0);
        Assert.Equal(99, ship.Fuel, 1);

        // Zeroing spin and heading makes thrust act along world z. Backward thrust then runs a
        // full second because it must first cancel the forward speed above 4 before passing -4.
        body.angularVelocity = Vector3.zero;
        ship.transform.rotation = Quaternion.identity;
        Host.Hold("ThrustForward");
        Host.Run(0.5f);
        Assert.True(body.velocity.z > 4);
        Host.Release("ThrustForward");
        Host.Hold("ThrustBackward");
        Host.Run(1);
        Assert.True(body.velocity.z < -4);
    }

    [Fact]
    public void WithoutFuelTheShipIgnoresInputAndStopsItsEngines()
    {
        Play("CH00LVL01");
        var ship = Ship();
        var fx = ship.GetComponent<EngineFX>();
        Host.Hold("ThrustForward");
        Host.Run(0.2f);
        Assert.Equal(5, fx.RearThrusters[0].main.startSpeed);

        // Fuel is zeroed while ThrustForward is still held. The z speed must then stay the same to
        // three decimals, and the rear thrusters must drop to 0.
        ship.Fuel = 0;
        var speed = ship.GetComponent<Rigidbody>().velocity.z;
        Host.Run(0.5f);
        Assert.Equal(speed, ship.GetComponent<Rigidbody>().velocity.z, 3);
        Assert.False(fx.CanFire);
        Assert.Equal(0, fx.RearThrusters[0].main.startSpeed);
    }

    [Fact]
    public void FcsTogglesItsButtonAndDampsMotionThePlayerIsNotDriving()
    {
        Play("CH00LVL01");
        var ship = Ship();
        var core = One<CoreReference>();
        var body = ship.GetComponent<Rigidbody>();
        // The level's ship starts with FCS on, so the first press turns it off. Each toggle must
        // also swap the button sprite.
        Press("FCS");
        Assert.False(ship.FCSOn);
        Assert.Same(core.FCSOff, core.FCSButton.sprite);
        Press("FCS");
        Assert.True(ship.FCSOn);
        Assert.Same(core.FCSOn, core.FCSButton.sprite);

        // The cargo is assigned by hand and, like the ship, given 4 on z. With FCS on and no
        // input, 0.1 s must damp both into 2.5 to 3.9, cut the spin and spend fuel.
        var cargo = One<Grappleable>().GetComponent<Rigidbody>();
        ship.GrappledRB = cargo;
        cargo.velocity = new Vector3(0, 0, 4);
        body.velocity = new Vector3(0, 0, 4);
        body.angularVelocity = new Vector3(0, 1, 0);
        var fuel = ship.Fuel;
        Host.Run(0.1f);
        Assert.InRange(body.velocity.z, 2.5f, 3.9f);
        Assert.InRange(cargo.velocity.z, 2.5f, 3.9f);
        Assert.True(body.angularVelocity.y < 0.95f);
        Assert.True(ship.Fuel < fuel);

        // A slow 0.4 drift must be brought under 0.05 with no fuel spent.
        body.velocity = new Vector3(0, 0, 0.4f);
        body.angularVelocity = Vector3.zero;
        fuel = ship.Fuel;
        Host.Run(0.1f);
        Assert.True(body.velocity.z < 0.05f);
        Assert.Equal(fuel, ship.Fuel, 3);

        // With CanMove off, held thrust must neither move the ship nor cost fuel.
        ship.CanMove = false;
        Host.Hold("ThrustForward");
        Host.Run(0.5f);
        Assert.True(body.velocity.z < 0.05f);
        Assert.Equal(fuel, ship.Fuel, 3);
    }

    [Fact]
    public void EngineEffectsFollowTheControlsAndTheDirectionOfTravel()
    {
        Play("CH00LVL01");
        var ship = Ship();
        // With CanMove off, holding TurnRight changes only the effects: the starboard turn
        // thrusters read 3 and the port ones 0.
        ship.CanMove = false;
        var fx = ship.GetComponent<EngineFX>();
        var body = ship.GetComponent<Rigidbody>();
        Host.Hold("TurnRight");
        Host.Frame();
        Assert.Equal(3, fx.TurnStarboardThrusters[0].main.startSpeed);
        Assert.Equal(0, fx.TurnPortThrusters[0].main.startSpeed);
        Host.Release("TurnRight");

        // A velocity of (5,0,5) points between +x and +z, which EngineFX reports as UpRight. It
        // then fires the front thrusters at 5 and the port strafe thrusters at 3.
        fx.FCSOn = true;
        body.velocity = new Vector3(5, 0, 5);
        Host.Frame();
        Assert.Equal(EngineFX.compassDir.UpRight, fx.Direction);
        Assert.Equal(5, fx.FrontThrusters[0].main.startSpeed);
        Assert.Equal(3, fx.StrafePortThrusters[0].main.startSpeed);

        // ResetThrusters zeroes speeds without waiting for a frame. Once CanFire is false, the
        // same velocity no longer lights the front thrusters.
        fx.ResetThrusters();
        Assert.Equal(0, fx.StrafePortThrusters[0].main.startSpeed);
        fx.CanFire = false;
        Host.Frame();
        Assert.Equal(0, fx.FrontThrusters[0].main.startSpeed);
    }

    [Fact]
    public void GrapplePressesStepTheMagnetAndItsIndicator()
    {
        Play("CH00LVL01");
        var magnet = One<ForceMagnet>();
        var core = One<CoreReference>();
        var light = magnet.GetComponent<Light>();
        Assert.False(magnet.MagnetCollider.enabled);
        Assert.Equal(Color.red, light.color);

        // Each press toggles the trigger collider, the button sprite and the light together.
        // Arming must also leave an active Maglock on the magnet or under it.
        Press("Grapple");
        Assert.True(magnet.MagnetCollider.enabled);
        Assert.Same(core.GrappleOn, core.GrappleButton.sprite);
        Assert.Equal(Color.green, light.color);
        Assert.True(magnet.GetComponentInChildren<Maglock>());

        Press("Grapple");
        Assert.False(magnet.MagnetCollider.enabled);
        Assert.Same(core.GrappleOff, core.GrappleButton.sprite);
        Assert.Equal(Color.red, light.color);
    }

    [Fact]
    public void AGrappleableInsideBothMaglocksLocksAndUnlocksBackOntoThePlane()
    {
        Play("CH00LVL01");
        var ship = Ship();
        var magnet = One<ForceMagnet>();
        var crate = One<Grappleable>();
        // From (0,0,6) the armed magnet must lock the crate within 0.2 s. The crate is joined to
        // the ship by a FixedJoint, stored as GrappledRB and marked not grappleable; the magnet's
        // first child is hidden and the light turns white.
        ship.transform.position = new Vector3(0, 0, 6);
        Press("Grapple");
        Host.Run(0.2f);

        Assert.True(magnet.Maglocked);
        Assert.False(crate.CanGrapple);
        Assert.Same(ship.GetComponent<Rigidbody>(), crate.GetComponent<FixedJoint>().connectedBody);
        Assert.Same(crate.GetComponent<Rigidbody>(), ship.GrappledRB);
        Assert.False(magnet.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(Color.white, magnet.GetComponent<Light>().color);

        // The crate is lifted to y=2 so the release can be seen dropping it back to y=0. Release
        // must also restore the plane constraints and remove the joint.
        crate.transform.position = new Vector3(0, 2, 10);
        Press("Grapple");
        Host.Frame();
        Assert.False(magnet.Maglocked);
        Assert.True(crate.CanGrapple);
        Assert.False(crate.GetComponent<FixedJoint>());
        Assert.Null(ship.GrappledRB);
        Assert.Equal(0, crate.transform.position.y);
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY,
            crate.GetComponent<Rigidbody>().constraints);
        Assert.Equal(Color.red, magnet.GetComponent<Light>().color);
    }

    [Fact]
    public void TheArmedMagnetPullsLightCargoHoldsHeavyCargoAndSkipsOtherTypes()
    {
        Play("CH00LVL01");
        var ship = Ship();
        ship.CanMove = false;
        var magnet = One<ForceMagnet>();
        var crate = One<Grappleable>().GetComponent<Rigidbody>();
        // At z=5.5 the armed magnet pulls the crate and the ship toward each other.
        ship.transform.position = new Vector3(0, 0, 5.5f);
        magnet.ButtonToggle();
        Host.Run(0.1f);
        Assert.True(crate.velocity.z < 0);
        Assert.True(ship.GetComponent<Rigidbody>().velocity.z > 0);

        // A mass of 5, above FreezeOtherThreshold 1, makes the magnet hold the crate and cancel
        // its sideways speed within one frame.
        crate.mass = 5;
        magnet.FreezeOtherThreshold = 1;
        crate.velocity = new Vector3(1, 0, 0);
        Host.Frame();
        Assert.Equal(Vector3.zero, crate.velocity);

        crate.mass = 1;
        // Requiring type Fuel excludes this crate, so no pull or maglock follows and its velocity
        // stays zero.
        magnet.RequireType = true;
        magnet.GrappleableType = "Fuel";
        Host.Frame();
        Assert.Equal(Vector3.zero, crate.velocity);
        Assert.False(magnet.Maglocked);
    }

    [Theory]
    [InlineData(ForceMagnet.StartState.Activated, true, true)]
    [InlineData(ForceMagnet.StartState.Deactivated, false, false)]
    [InlineData(ForceMagnet.StartState.Locked, false, true)]
    public void TheMagnetsStartStateSetsItsTriggerAndMaglocks(ForceMagnet.StartState state, bool trigger, bool maglocks)
    {
        // Builds a magnet by hand on a kinematic holder, with a disabled trigger and one Maglock
        // child, and sets StartingState before the first frame. Activated enables both the trigger
        // and the maglocks, Deactivated neither, and Locked only the maglocks.
        Load("Start");
        var holder = new GameObject("Holder");
        holder.AddComponent<Rigidbody>().isKinematic = true;
        var maglock = new GameObject("Maglock");
        maglock.transform.SetParent(holder.transform, false);
        maglock.AddComponent<BoxCollider>();
        maglock.AddComponent<Maglock>();
        var collider = holder.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        collider.enabled = false;
        var magnet = holder.AddComponent<ForceMagnet>();
        magnet.StartingState = state;
        Host.Frame();

        Assert.Equal(trigger, magnet.MagnetCollider.enabled);
        Assert.Equal(maglocks, maglock.activeSelf);
    }
}

/*
 * Checks many small visual and motion effect components in two shared scenes, each effect on its
 * own named object made by Add. Each test asserts on state right after loading, then after running
 * simulated time past the effects' durations. Expected values are either exact targets the effects
 * must reach or ranges that allow for frame-step timing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : GameTest
{
    /// <summary>
    /// Each call makes a fresh named object, so the effects in one scene don't share transforms.
    /// </summary>
    static T Add<T>(string name) where T : Component => Scenes.Make(name).AddComponent<T>();

    [Fact]
    public void MotionEffectsSpinTweenFollowConstrainPlaceAndExpire()
    {
        Spin spin = null;
        LoadSpin loadSpin = null;
        IntroShipSpin introSpin = null;
        MoveTween mover = null;
        ScaleTween scaler = null;
        AttachToObject attached = null;
        ConstrainTheFuckingRotation constrained = null;
        MoveToStart starter = null;
        DestroyInTime expiring = null;
        Scene(() =>
        {
            spin = Add<Spin>("Spin");
            spin.Velocity = new Vector3(0, 90, 0);
            loadSpin = Add<LoadSpin>("LoadSpin");
            loadSpin.Velocity = new Vector3(0, 0, 30);
            introSpin = Add<IntroShipSpin>("IntroSpin");
            introSpin.SpinAmount = 90;
            introSpin.Time = 1;
            mover = Add<MoveTween>("Mover");
            mover.Position = Scenes.Make("Goal").transform;
            mover.Position.position = new Vector3(5, 0, 0);
            mover.Time = 1;
            scaler = Add<ScaleTween>("Scaler");
            scaler.Scale = new Vector3(2, 2, 2);
            scaler.Time = 1;
            attached = Add<AttachToObject>("Attached");
            attached.AttachedObject = spin.transform;
            attached.Rotation = true;
            spin.transform.position = new Vector3(1, 2, 3);
            constrained = Add<ConstrainTheFuckingRotation>("Constrained");
            constrained.transform.localEulerAngles = new Vector3(10, 20, 30);
            constrained.transform.localPosition = new Vector3(1, 2, 3);
            starter = Add<MoveToStart>("Starter");
            var start = Scenes.Make("Start");
            start.tag = "StartPosition";
            start.transform.position = new Vector3(7, 0, 7);
            expiring = Add<DestroyInTime>("Expiring");
            expiring.TimeUntilDestroy = 0.5f;
        });
        // A single direct Spin call turns the object 1 degree around z.
        loadSpin.Spin();
        Assert.Equal(1, loadSpin.transform.eulerAngles.z, 2);
        // Running 1.1 s passes every 1-second tween and the 0.5 s DestroyInTime lifetime.
        Host.Run(1.1f);

        // At 90 degrees per second over 1.1 s, Spin reaches about 99 degrees. The 90 to 110 range
        // allows for frame timing.
        Assert.InRange(spin.transform.eulerAngles.y, 90, 110);
        // IntroShipSpin ends exactly at its SpinAmount of 90 degrees once its 1-second time has
        // passed.
        Assert.Equal(90, introSpin.transform.eulerAngles.z, 2);
        Assert.Equal(new Vector3(5, 0, 0), mover.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), scaler.transform.localScale);
        // AttachToObject copies both the Spin object's position (1,2,3) and, with Rotation set,
        // its rotation.
        Assert.Equal(new Vector3(1, 2, 3), attached.transform.position);
        Assert.Equal(spin.transform.eulerAngles, attached.transform.eulerAngles);
        // The constraint keeps only the y rotation and zeroes local y position: (10,20,30) becomes
        // (0,20,0) and (1,2,3) becomes (1,0,3).
        Assert.Equal(new Vector3(0, 20, 0), constrained.transform.localEulerAngles);
        Assert.Equal(new Vector3(1, 0, 3), constrained.transform.localPosition);
        // MoveToStart moves the object to the object tagged StartPosition, at (7,0,7).
        Assert.Equal(new Vector3(7, 0, 7), starter.transform.position);
        // A destroyed Unity object converts to false, so this checks that DestroyInTime removed
        // the object.
        Assert.False(expiring);
    }

    [Fact]
    public void VisualEffectsTypeBlinkColourPickScrollAndFaceAway()
    {
        Text typed = null;
        AudioSource audio = null;
        CanvasGroup blinking = null;
        Renderer light = null, random = null, scrolling = null;
        Transform billboard = null;
        Scene(() =>
        {
            typed = Add<Text>("Typed");
            typed.text = "Hello";
            audio = typed.gameObject.AddComponent<AudioSource>();
            var type = typed.gameObject.AddComponent<AutoType>();
            type.sound = new AudioClip();
            type.letterPause = 0.1f;
            blinking = Add<CanvasGroup>("Blinking");
            blinking.alpha = 0;
            var blink = blinking.gameObject.AddComponent<BlinkingText>();
            blink.Pulsing = true;
            blink.PulseTime = 0.5f;
            light = Add<Renderer>("Light");
            light.gameObject.AddComponent<CollisionLight>().LightColour = Color.red;
            random = Add<Renderer>("Random");
            random.gameObject.AddComponent<RandomMaterial>().Materials = new[] { new Material(), new Material() };
            scrolling = Add<Renderer>("Scrolling");
            scrolling.gameObject.AddComponent<ScrollTexture>();
            var camera = Add<Camera>("Camera");
            camera.tag = "MainCamera";
            billboard = Scenes.Make("Billboard").transform;
            billboard.tag = "Billboard";
            billboard.position = new Vector3(10, 0, 0);
            camera.gameObject.AddComponent<BillboardManager>();
        });
        // Right after loading, AutoType has typed only the first letter of "Hello".
        Assert.Equal("H", typed.text);
        Assert.Equal(Color.red, light.material.color);
        Assert.Equal(Color.red, light.material.GetColor("_EmissionColor"));
        Assert.Contains(random.material, random.GetComponent<RandomMaterial>().Materials);
        // The billboard sits at +x from the camera and ends up facing along +x, away from the
        // camera.
        Assert.Equal(new Vector3(1, 0, 0), billboard.forward);
        // Starting from alpha 0 with a 0.5 s pulse, the blinking group is near full alpha after
        // 0.45 s.
        Host.Run(0.45f);
        Assert.InRange(blinking.alpha, 0.95f, 1);
        // The texture offset scrolls at 0.5 per second, so offset x equals Time.time times 0.5.
        Assert.Equal(Time.time * 0.5f, scrolling.material.GetTextureOffset("_MainTex").x, 3);
        // Another 0.5 s brings alpha back near 0. By then all five letters are typed, with the
        // sound played once per letter.
        Host.Run(0.5f);
        Assert.InRange(blinking.alpha, 0, 0.05f);
        Assert.Equal("Hello", typed.text);
        Assert.Equal(5, audio.Played.Count);
    }
}

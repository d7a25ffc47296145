/*
 * Register first fills the shared LevelSO fields and Chapters, then gives Host one builder per
 * scene name, to run when that scene is built. Each builder creates its objects through the
 * helpers Make, MakeButton, Label and Panel, and wires the game's components together, directly
 * and through UnityEvent listeners. The scene name stored in each LevelSO is the same name
 * registered here, which is how a chosen level reaches its builder.
 */
using Cinemachine;
using Greyman;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The build's scenes, in build order, each built in code as its scene file would hold it: the
/// objects that its scripts look up, their fields, and their wired UnityEvents. Blank placeholders
/// stand in for art.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These stay null until Register runs; the menu's chapter list and the level builders share
    /// these same instances, so a change made through one is seen by the other.
    /// </summary>
    public static LevelSO Level1, Level2, TutorialLevel, AvconTutorialLevel;
    public static LevelManager.Chapter[] Chapters;

    public static void Register()
    {
        // The scene name serves as the asset name and as LevelSceneName, matching a name
        // registered below: Level1 gives "CH00LVL01", whose builder is BuildDeliveryLevel(Level1,
        // 1).
        Level1 = Level("Salvage Run", "CH00LVL01", "Grapple the crate and tow it into the collection zone.", "Tow the crate into the zone");
        Level2 = Level("Double Haul", "CH00LVL02", "Two crates this time.", "Tow both crates into the zone");
        TutorialLevel = Level("Tutorial", "TutorialMain", "Learn to fly the tug.", "Fly to the marker");
        // This has the same display name as TutorialLevel but a different scene, "Tutorial", whose
        // builder is BuildAvconTutorial instead of BuildTutorial.
        AvconTutorialLevel = Level("Tutorial", "Tutorial", "Learn to fly the tug.", "Fly to the marker");
        // Chapters is built from Level1 and Level2 after both exist; BuildMenu copies this array
        // into the LevelManager, so it must be filled before the Menu scene is built.
        Chapters = new[]
        {
            new LevelManager.Chapter
            {
                Name = "Chapter 0: Salvage", SceneName = "Chapter00", Description = "Clearing the old yard.",
                Levels = new[] { Level1, Level2 }
            }
        };
        Host.RegisterScene("Start", BuildStart);
        Host.RegisterScene("Menu", BuildMenu);
        Host.RegisterScene("Player", BuildPlayer);
        // This scene holds just a light; its name matches the chapter's SceneName and the
        // ChapterSceneName that Level gives every LevelSO.
        Host.RegisterScene("Chapter00", () => new GameObject("Sun").AddComponent<Light>());
        // The lambda reads Level1 when the scene is built, not when it is registered.
        Host.RegisterScene("CH00LVL01", () => BuildDeliveryLevel(Level1, 1));
        Host.RegisterScene("CH00LVL02", () => BuildDeliveryLevel(Level2, 2));
        Host.RegisterScene("TutorialMain", BuildTutorial);
        Host.RegisterScene("Tutorial", BuildAvconTutorial);
    }

    static LevelSO Level(string name, string scene, string description, string objective)
    {
        // Every level starts with a full tank of 100 out of 100 and exactly one objective string,
        // which the level builders read as ObjectiveStrings[0].
        var so = ScriptableObject.CreateInstance<LevelSO>();
        so.name = scene;
        so.Name = name;
        so.LevelSceneName = scene;
        so.ChapterSceneName = "Chapter00";
        so.Description = description;
        so.LevelConfig.MaxFuel = 100;
        so.LevelConfig.Fuel = 100;
        so.ObjectiveStrings = new[] { objective };
        return so;
    }

    /// <summary>
    /// Passing false to SetParent keeps the new object's local position, rotation and scale instead
    /// of recomputing them from world space; a null parent leaves the object at the scene root. An
    /// object made with active false stays off, and any child made under it is hidden with it even
    /// though the child's own active flag is true.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The Image is added before the Button so the button has a graphic; with a null click, onClick
    /// is left empty for the caller to wire, as Website does.
    /// </summary>
    public static Button MakeButton(string name, Transform parent, UnityAction click, bool active = true)
    {
        var go = Make(name, parent, active);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// The text defaults to empty, and Program's show command skips empty labels.
    /// </summary>
    public static TMP_Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A CanvasGroup gives the panel one alpha and one interactivity setting for everything under
    /// it.
    /// </summary>
    static CanvasGroup Panel(string name, Transform parent, bool active) => Make(name, parent, active).AddComponent<CanvasGroup>();

    static void BuildStart()
    {
        var manager = Make("PlayerPrefsManager").AddComponent<PlayerPrefsManager>();
        // This is the only button in the Start scene; tapping "Begin" calls
        // PlayerPrefsManager.Begin.
        MakeButton("Begin", Make("Canvas").transform, manager.Begin);
    }

    static void BuildMenu()
    {
        var controllerObject = Make("MenuController");
        var menu = controllerObject.AddComponent<MenuController>();
        var gameStart = controllerObject.AddComponent<GameStart>();

        var levels = Make("LevelManager").AddComponent<LevelManager>();
        levels.Chapters = Chapters;
        levels.MenuCanvas = Make("MenuCanvas");
        // The loading canvas starts inactive, so its LoadingText stays hidden until something
        // turns the canvas on.
        levels.LoadingCanvas = Make("LoadingCanvas", null, false);
        levels.LoadingText = Label("LoadingText", levels.LoadingCanvas.transform);
        var canvas = levels.MenuCanvas.transform;

        var camera = Make("MenuCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessLayer>();
        var postProcessing = camera.AddComponent<PostProcessingManager>();
        var cameraPos2 = Make("CameraPos2");
        cameraPos2.transform.rotation = Quaternion.Euler(330, 0, 0);

        var splash = Panel("SplashScreen", canvas, true);
        var levelScreen = Panel("LevelScreen", canvas, false);
        var avcon = Panel("AvconScreen", canvas, false);
        // The Avcon panel starts both inactive and fully transparent.
        avcon.alpha = 0;

        var details = Make("LevelDetails", levelScreen.transform).AddComponent<LevelDetails>();
        // The details object gets its own CanvasGroup, in addition to the one on its Container
        // child.
        details.gameObject.AddComponent<CanvasGroup>();
        details.LevelManager = levels;
        details.FadeSpeed = 0.25f;
        details.ContainerGroup = Panel("Container", details.transform, true);
        var container = details.ContainerGroup.transform;
        details.ChapterTitle = Label("ChapterTitle", container);
        details.ChapterSubtitle = Label("ChapterSubtitle", container);
        details.LevelName = Label("LevelName", container);
        details.LevelDescription = Label("LevelDescription", container);
        details.CompletedText = Label("CompletedText", container, "Completed").gameObject;
        details.CompletedText.SetActive(false);
        details.LevelImage = Make("LevelImage", container).AddComponent<Image>();
        details.DefaultSprite = new Sprite { name = "DefaultScreenshot" };
        details.Launch = MakeButton("Launch", container, null);

        // These prefab objects are templates handed to MenuController; the LevelButton's Image,
        // Button and Text all point at parts of the template itself.
        var levelButton = Host.Prefab("LevelButton");
        var button = levelButton.AddComponent<LevelButton>();
        button.Image = levelButton.AddComponent<Image>();
        button.Button = levelButton.AddComponent<Button>();
        button.Text = Label("Text", levelButton.transform);
        var chapterHolder = Host.Prefab("ChapterHolder").AddComponent<LevelHolder>();
        chapterHolder.Title = Label("Title", chapterHolder.transform);
        chapterHolder.Description = Label("Description", chapterHolder.transform);

        menu.SplashScreen = splash.gameObject;
        menu.LevelScreen = levelScreen.gameObject;
        menu.AvconScreen = avcon.gameObject;
        menu.MenuCamera = camera;
        menu.CameraPos2 = cameraPos2;
        menu.LevelButtonPrefab = levelButton;
        menu.ChapterHolderPrefab = chapterHolder.gameObject;
        menu.ChaptersHolder = Make("ChaptersHolder", levelScreen.transform).transform;
        menu.LevelManager = levels;
        menu.LevelDetails = details;
        // Both splash buttons start hidden and call the same SplashContinue.
        menu.SplashButtonNormal = MakeButton("Continue", splash.transform, menu.SplashContinue, false).gameObject;
        menu.SplashButtonAvcon = MakeButton("AvconContinue", splash.transform, menu.SplashContinue, false).gameObject;

        var settings = levelScreen.transform;
        MakeButton("UnlockAllLevels", settings, menu.UnlockAllLevels);
        MakeButton("ResetData", settings, menu.ResetData);
        MakeButton("ClearPlayerPrefs", settings, menu.ClearPlayerPrefs);
        // The lambda reads layer.enabled at click time, so each tap asks for the opposite of the
        // current state: with the layer on, it calls TogglePP(false).
        var layer = camera.GetComponent<PostProcessLayer>();
        MakeButton("PostProcessing", settings, () => postProcessing.TogglePP(!layer.enabled));
        // The button is made with no click handler so the URLButton can be added first, and the
        // listener added afterwards can then call it.
        var website = MakeButton("Website", settings, null);
        var url = website.gameObject.AddComponent<URLButton>();
        website.onClick.AddListener(() => url.OpenURL("https://example.com/tug"));
        MakeButton("AvconStart", avcon.transform, gameStart.AvconStart);
        // The show stand's start machine: its button opens the menu on the Avcon splash.
        MakeButton("AvconSplash", Make("StartMachine").transform, gameStart.AvconSplash);
    }

    /// <summary>
    /// Each thruster group is a one-element array holding a single particle system on its own child
    /// of the ship.
    /// </summary>
    static ParticleSystem[] Thruster(string name, Transform ship) => new[] { Make(name, ship).AddComponent<ParticleSystem>() };

    static void BuildPlayer()
    {
        var ship = Make("Ship");
        ship.tag = "Player";
        ship.layer = 9;
        var body = ship.AddComponent<Rigidbody>();
        // Freezing the Y position and the X and Z rotation keeps the ship on a flat plane, turning
        // only about the vertical axis; crates use the same constraints.
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        ship.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        var controller = ship.AddComponent<ShipController>();
        controller.RotationalForce = 2;
        controller.ThrustForce = 10;
        controller.FuelUseOnThrust = 2;
        controller.FuelUseFCS = 0.5f;
        controller.MaxAngularVelocity = 2;
        // The chained assignment sets Fuel to 100 and gives MaxFuel the same value.
        controller.MaxFuel = controller.Fuel = 100;
        controller.FCSOn = true;
        controller.FCSVelocityThreshold = 0.5f;
        controller.FCSAngularThreshold = 0.2f;
        controller.FCSVelocityKill = 2;
        controller.FCSAngularKill = 2;
        var fx = ship.AddComponent<EngineFX>();
        fx.IsPlayer = true;
        fx.RearThrusterSpeed = fx.FrontThrusterSpeed = 5;
        fx.TurnThrusterSpeed = 3;
        fx.FrontThrusters = Thruster("FrontThruster", ship.transform);
        fx.RearThrusters = Thruster("RearThruster", ship.transform);
        fx.TurnPortThrusters = Thruster("TurnPortThruster", ship.transform);
        fx.TurnStarboardThrusters = Thruster("TurnStarboardThruster", ship.transform);
        fx.StrafePortThrusters = Thruster("StrafePortThruster", ship.transform);
        fx.StrafeStarboardThrusters = Thruster("StrafeStarboardThruster", ship.transform);

        var magnetObject = Make("Magnet", ship.transform);
        // The magnet sits 3 units ahead of the ship's centre along its forward axis, with a 3 by 2
        // by 3 trigger box.
        magnetObject.transform.localPosition = new Vector3(0, 0, 3);
        var trigger = magnetObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(3, 2, 3);
        var magnet = magnetObject.AddComponent<ForceMagnet>();
        magnet.MagnetForce = 5;
        magnet.MagnetRigidbody = body;
        // The magnet starts deactivated; its four events below drive the indicator, with both
        // Deactivated and Unlocked going to MagnetOff.
        magnet.StartingState = ForceMagnet.StartState.Deactivated;
        var indicator = magnetObject.AddComponent<MaglockIndicator>();
        indicator.MagnetIndicatorLight = magnetObject.AddComponent<Light>();
        indicator.MagnetOnColour = Color.green;
        indicator.MagnetLockedColour = Color.white;
        indicator.MagnetOffColour = Color.red;
        magnet.ActivatedEvent.AddListener(indicator.MagnetOn);
        magnet.DeactivatedEvent.AddListener(indicator.MagnetOff);
        magnet.LockedEvent.AddListener(indicator.MagnetLocked);
        magnet.UnlockedEvent.AddListener(indicator.MagnetOff);
        magnetObject.AddComponent<Grapple>();
        // Two locks sit side by side: i = 0 gives Maglock1 at x = -0.5, wired to magnet.Maglock1,
        // and i = 1 gives Maglock2 at x = 0.5, wired to magnet.Maglock2.
        for (var i = 0; i < 2; i++)
        {
            var maglockObject = Make("Maglock" + (i + 1), magnetObject.transform);
            maglockObject.transform.localPosition = new Vector3(i == 0 ? -0.5f : 0.5f, 0, 0.5f);
            var maglockTrigger = maglockObject.AddComponent<BoxCollider>();
            maglockTrigger.isTrigger = true;
            maglockTrigger.size = new Vector3(0.5f, 1, 0.5f);
            maglockObject.AddComponent<Maglock>().TriggerEnter.AddListener(i == 0 ? magnet.Maglock1 : magnet.Maglock2);
        }

        var ui = Make("UI");
        ui.tag = "UI";
        var core = ui.AddComponent<CoreReference>();
        var end = ui.AddComponent<EndScreen>();
        var touches = ui.AddComponent<TutorialTouches>();
        // This is a second GameStart, separate from the one on the menu's controller object.
        ui.AddComponent<GameStart>();
        core.OffScreenIndicator = ui.AddComponent<OffScreenIndicator>();
        var zoom = ui.AddComponent<Zoom>();
        zoom.MinDistance = 10;
        zoom.MaxDistance = 40;
        core.Player = ship;
        core.ObjectiveColourNormal = Color.white;
        core.ObjectiveColourComplete = Color.green;
        core.ObjectiveColourFailed = Color.red;
        core.EndScreen = end;
        core.FCSOn = new Sprite { name = "FCSOn" };
        core.FCSOff = new Sprite { name = "FCSOff" };
        core.GrappleOn = new Sprite { name = "GrappleOn" };
        core.GrappleOff = new Sprite { name = "GrappleOff" };

        core.UIHolder = Make("UIHolder", ui.transform).transform;
        core.UIHolder.gameObject.AddComponent<AimConstraint>();
        var holder = core.UIHolder;
        // Both thrust buttons call the same ThrusterTouch, and both turn buttons call the same
        // TurningTouch; no direction is passed.
        core.UIControls.Thrusters = Make("Thrusters", holder);
        MakeButton("ThrustForward", core.UIControls.Thrusters.transform, touches.ThrusterTouch);
        MakeButton("ThrustBackward", core.UIControls.Thrusters.transform, touches.ThrusterTouch);
        core.UIControls.Turning = Make("Turning", holder);
        MakeButton("TurnLeft", core.UIControls.Turning.transform, touches.TurningTouch);
        MakeButton("TurnRight", core.UIControls.Turning.transform, touches.TurningTouch);
        core.UIControls.FCS = Make("FCSControl", holder);
        // GetComponent<Image> keeps the graphic that MakeButton added, not the Button itself.
        core.FCSButton = MakeButton("FCS", core.UIControls.FCS.transform, touches.FCSTouch).GetComponent<Image>();
        core.UIControls.Grapple = Make("GrappleControl", holder);
        core.GrappleButton = MakeButton("Grapple", core.UIControls.Grapple.transform, touches.GrappleTouch).GetComponent<Image>();

        var objective = Make("Objective", holder).transform;
        core.ObjectiveDescriptionText = Label("ObjectiveDescription", objective);
        core.ObjectiveCompletionText = Label("ObjectiveCompletion", objective);
        var objectiveButton = objective.gameObject.AddComponent<ObjectiveButton>();
        objectiveButton.CoreReference = core;
        // The lambdas fix the direction: true for the next objective, false for the previous one.
        MakeButton("NextObjective", objective, () => objectiveButton.ChangeObjective(true));
        MakeButton("PreviousObjective", objective, () => objectiveButton.ChangeObjective(false));

        var fuel = Make("FuelGauge", holder);
        fuel.AddComponent<Image>();
        core.FuelIndicator = fuel.AddComponent<FuelIndicator>();
        core.FuelIndicator.ShipController = controller;
        core.FuelIndicator.Indicators = new TMP_Text[5];
        // Of the five fuel labels, only Fuel0 starts with text ("0"), so show lists just that one
        // until the others are filled.
        for (var i = 0; i < 5; i++) core.FuelIndicator.Indicators[i] = Label("Fuel" + i, fuel.transform, i == 0 ? "0" : "");

        var zoomButtons = Make("Zoom", holder).transform;
        MakeButton("ZoomIn", zoomButtons, () => zoom.ZoomButton(true));
        MakeButton("ZoomOut", zoomButtons, () => zoom.ZoomButton(false));
        // The menu toggle opens the in-level menu by passing true; Resume below closes it by
        // passing false.
        MakeButton("Menu", Make("MenuToggle", holder).transform, () => core.ToggleMenu(true));

        // The in-level menu and all four end screens start inactive.
        core.Menu = Make("InLevelMenu", ui.transform, false);
        MakeButton("Resume", core.Menu.transform, () => core.ToggleMenu(false));
        MakeButton("Restart", core.Menu.transform, core.RestartLevel);
        MakeButton("LevelSelect", core.Menu.transform, core.ReturnToLevelSelect);

        end.WinScreen = Make("WinScreen", ui.transform, false);
        Label("WinText", end.WinScreen.transform, "Job Complete.");
        // "Continue" names a button on both the win and the tutorial screens, so tapping Continue
        // depends on which screen is showing.
        MakeButton("Continue", end.WinScreen.transform, core.ReturnToLevelSelect);
        end.LoseScreen = Make("LoseScreen", ui.transform, false);
        end.LoseText = Label("LoseText", end.LoseScreen.transform, "Job Failed.");
        MakeButton("Retry", end.LoseScreen.transform, core.RestartLevel);
        MakeButton("Quit", end.LoseScreen.transform, core.ReturnToLevelSelect);
        end.TutorialScreen = Make("TutorialScreen", ui.transform, false);
        Label("TutorialText", end.TutorialScreen.transform, "Training complete.");
        MakeButton("Continue", end.TutorialScreen.transform, core.ReturnToLevelSelect);
        end.AvconScreen = Make("AvconScreen", ui.transform, false);
        Label("AvconText", end.AvconScreen.transform, "Thanks for playing.");
        MakeButton("AvconRestart", end.AvconScreen.transform, end.ResetAvcon);

        var mainCamera = Make("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CinemachineBrain>();
        var virtualCamera = Make("VirtualCamera");
        virtualCamera.AddComponent<CinemachineVirtualCamera>();
        // The transposer offset places the view 20 units above and 10 behind whatever it follows.
        virtualCamera.AddComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, 20, -10);
    }

    /// <summary>The level's root with its objectives; the objective parts are added first, so they start first.</summary>
    public static LevelController LevelRoot(GameObject root, LevelSO so, params LevelController.Objective[] objectives)
    {
        // Objectives is the caller's params array itself, so a builder can edit an objective after
        // this returns, as Tutorial does with CustomObjectiveLocation. StartPosition is made at
        // the scene root, not under root.
        var controller = root.AddComponent<LevelController>();
        controller.LevelSo = so;
        controller.Objectives = objectives;
        var start = Make("StartPosition");
        start.tag = "StartPosition";
        return controller;
    }

    public static GameObject Crate(string name, Vector3 position)
    {
        var crate = Make(name);
        // The "Grappleable" tag and the Type "Crate" match the zone's RequiredGrappleableType in
        // the delivery levels.
        crate.tag = "Grappleable";
        crate.transform.position = position;
        crate.AddComponent<Rigidbody>().constraints =
            RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Grappleable>().Type = "Crate";
        return crate;
    }

    public static EventTrigger Trigger(string name, Vector3 position, Vector3 size, string tag)
    {
        // The named object carries a trigger box of the given size and an EventTrigger set to
        // react to the given tag, such as "Player"; callers add listeners to its Event.
        var edge = Make(name);
        edge.transform.position = position;
        var box = edge.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        var trigger = edge.AddComponent<EventTrigger>();
        trigger.Trigger = EventTrigger.TriggerType.Tag;
        trigger.Tag = tag;
        return trigger;
    }

    static void BuildDeliveryLevel(LevelSO so, int crates)
    {
        var root = Make("Level");
        // DeliveryObjective is made under root before LevelRoot runs.
        var objectiveObject = Make("DeliveryObjective", root.transform);
        var objective = objectiveObject.AddComponent<CollectionZoneObjective>();
        var zoneObject = Make("Zone");
        zoneObject.transform.position = new Vector3(0, 0, 30);
        var box = zoneObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(8, 4, 8);
        var zone = zoneObject.AddComponent<CollectionZone>();
        // RequiredCount equals the crate count, so every crate in the level must reach the zone:
        // Double Haul needs 2.
        zone.RequiredCount = crates;
        zone.RequiredGrappleableType = "Crate";
        objective.CollectionZones = new[] { zone };
        // Crates line up along x every 4 units at z = 10: with 2 crates, Crate1 is at (0, 0, 10)
        // and Crate2 at (4, 0, 10), between the origin and the zone at z = 30.
        for (var i = 0; i < crates; i++) Crate("Crate" + (i + 1), new Vector3(i * 4, 0, 10));

        var controller = LevelRoot(root, so, new LevelController.Objective { ObjectiveDescription = so.ObjectiveStrings[0] });
        // The edge lies behind the origin at z = -15 and is 100 wide; the player entering it ends
        // the level with FinishLevel(false).
        Trigger("LevelEdge", new Vector3(0, 0, -15), new Vector3(100, 10, 2), "Player").Event.AddListener(() => controller.FinishLevel(false));
    }

    /// <summary>The tutorial's level, its controls shown stage by stage, and the trigger at its marker.</summary>
    static (LevelController, EventTrigger) Tutorial(LevelSO so)
    {
        // Objective 0 is the level's only objective; its location is set to the marker 20 units
        // ahead.
        var controller = LevelRoot(Make("Level"), so, new LevelController.Objective { ObjectiveDescription = so.ObjectiveStrings[0] });
        var marker = Make("Marker");
        marker.transform.position = new Vector3(0, 0, 20);
        controller.Objectives[0].CustomObjectiveLocation = marker.transform;
        var tutorial = Make("Tutorial").AddComponent<Tutorial>();
        // Each stage's event enables the next control: thrusters lead to turning, turning to FCS,
        // and FCS to grapple.
        tutorial.ThrusterEvent.AddListener(tutorial.EnableTurning);
        tutorial.TurningEvent.AddListener(tutorial.EnableFCS);
        tutorial.FCSEvent.AddListener(tutorial.EnableGrapple);
        // The end trigger sits on the marker; each caller decides what reaching it does.
        return (controller, Trigger("TutorialEnd", marker.transform.position, new Vector3(10, 10, 2), "Player"));
    }

    static void BuildTutorial()
    {
        var (controller, end) = Tutorial(TutorialLevel);
        // Here reaching the marker calls FinishLevel(true), whereas the delivery levels' edge
        // passes false.
        end.Event.AddListener(() => controller.FinishLevel(true));
    }

    /// <summary>The show's tutorial: the warpgate behind the start goes on to the first level, the marker ends the show.</summary>
    static void BuildAvconTutorial()
    {
        var (controller, end) = Tutorial(AvconTutorialLevel);
        end.Event.AddListener(controller.AvconFinish);
        // The warpgate sits where the delivery levels put their edge, z = -15, but it is 10 wide
        // and calls LoadAvcon.
        Trigger("Warpgate", new Vector3(0, 0, -15), new Vector3(10, 10, 2), "Player").Event.AddListener(controller.LoadAvcon);
    }
}

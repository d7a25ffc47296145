using Greyman;
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the level's objectives, fuel setup, indicators and win or lose handling; registers itself
/// with the shared UI core on start.
/// </summary>
public class LevelController : MonoBehaviour {
    public float AutomaticObjectiveSwitchTimer = 2f;
    public LevelSO   LevelSo;

    public Objective[] Objectives;

    [HideInInspector]
    public int CurrentObjective;

    public  Dictionary<int, Indicator[]> Indicators = new Dictionary<int, Indicator[]>();
    [HideInInspector]
    public  bool                         Completed;
    private CoreReference                _coreReference;
    private float                        _fuelCheckThreshold = 1f;

    [HideInInspector]
    public OffScreenIndicator IndicatorManager;

    private int          _zoneCounter;
    [HideInInspector]
    public  Grappleable[] Grappleables;

    private ShipController _ship;
    private float          _fuelCheckTimer;
    private float          _timer;

    private void Awake() {
        Grappleables = FindObjectsOfType<Grappleable>();
    }
 
    private void Start() {
        _coreReference = GameObject.FindGameObjectWithTag("UI").GetComponent<CoreReference>();
        _coreReference.CurrentLevelController = this;
        IndicatorManager = _coreReference.OffScreenIndicator;

        _ship = _coreReference.Player.GetComponent<ShipController>();
        // MaxFuel is set before Fuel and before the gauge update so the gauge reads the level's
        // values.
        _ship.MaxFuel = LevelSo.LevelConfig.MaxFuel;
        _ship.Fuel = LevelSo.LevelConfig.Fuel;
        _coreReference.FuelIndicator.UpdateGauge();

        // Refreshes the objective text once a second, starting immediately.
        InvokeRepeating(nameof(UpdateObjectiveDisplay), 0, 1);

        CreateIndicators();
        SwitchIndicators();

        MovePlayer();
        
        // The level scene is looked up by load index, so it depends on the additive scene order
        // used when loading.
        var currentScene = SceneManager.GetSceneAt(3);
        AnalyticsEvent.LevelStart(currentScene.name, currentScene.buildIndex);
    }

    private void Update() {
        CheckFuel();

        if (!_coreReference.MenuOpen) {
            // Time with a menu open is left out of the elapsed seconds sent to analytics.
            _timer += Time.deltaTime;
        }
    }

    private void MovePlayer() {
        GameObject startPos = GameObject.FindGameObjectWithTag("StartPosition");
        if (startPos) {
            _coreReference.Player.transform.position = startPos.transform.position;
        }
    }
    
    [Button]
    private void UpdateEditorObjectiveDescriptions() {
        for (var i = 0; i < Objectives.Length; i++) {
            Objectives[i].ObjectiveDescription = LevelSo.ObjectiveStrings[i];
        }
    }

    /// <summary>
    /// Create the indicator objects for each objective, for later switching.
    /// If there is no custom location for an indicator, just use the level controller's transform.
    /// Runs once at beginning of level.
    /// </summary>
    public void CreateIndicators() {
        // Every objective gets exactly one indicator with ID 1; keys already present are kept, so
        // repeat calls add nothing.
        for (var i = 0; i < Objectives.Length; i++) {
            if (Indicators.ContainsKey(i)) continue;
            if (Objectives[i].CustomObjectiveLocation) {
                var indicators = new List<Indicator>();
                indicators.Add(new Indicator(Objectives[i].CustomObjectiveLocation, 1));
                Indicators.Add(i, indicators.ToArray());
            }
            else {
                var indicators = new List<Indicator>();
                indicators.Add(new Indicator(transform, 1));
                Indicators.Add(i, indicators.ToArray());
            }
        }
    }

    /// <summary>
    /// SwitchIndicators swaps the location tracking for each objective indicator, remove the old ones, and add the new ones.
    /// </summary>
    public void SwitchIndicators() {
        // Keys run 0 to Count-1 here, which relies on CreateIndicators filling every index in
        // order.
        for (int i = 0; i < Indicators.Count; i++) {
            foreach (Indicator indicator in Indicators[i]) {
                IndicatorManager.RemoveIndicator(indicator.TrackedTransform);
            }
        }

        foreach (Indicator indicator in Indicators[CurrentObjective]) {
            // Objectives without a custom location track this transform and are given no on-screen
            // marker.
            if (indicator.TrackedTransform == transform) continue;
            IndicatorManager.AddIndicator(indicator.TrackedTransform, indicator.IndicatorID);
        }
    }

    public void ChangeCurrentObjective() {
        ChangeCurrentObjective(true);
    }

    public void ChangeCurrentObjective(bool next) {
        if (Objectives[CurrentObjective].Events.HasDeactivateEvent) {
            Objectives[CurrentObjective].Events.DeactivateEvent.Invoke();
        }

        if (next) {
            CurrentObjective++;
        }
        else {
            CurrentObjective--;
        }

        // Wraps both ways, so stepping back from 0 lands on the last objective.
        CurrentObjective = WrapIntToArrayLength(CurrentObjective, Objectives.Length);

        if (Objectives[CurrentObjective].Events.HasActivateEvent) {
            Objectives[CurrentObjective].Events.ActivateEvent.Invoke();
        }

        UpdateObjectiveDisplay();
        SwitchIndicators();
    }

    public void MarkCompleted(int index) {
        Objectives[index].Completed = true;
        CheckComplete();

        ObjectiveEvents events = Objectives[index].Events;
        // OneTimeFired is set after the invoke, so the event fires only on the first completion.
        if (events.HasOneTimeEvent && !events.OneTimeFired) {
            events.OneTimeEvent.Invoke();
            events.OneTimeFired = true;
        }

        if (events.HasRepeatEvent) {
            events.RepeatEvent.Invoke();
        }

        // Auto-advances only while the level is still incomplete; the last completion leaves the
        // current objective in place.
        if (index == CurrentObjective && !Completed) {
            Invoke(nameof(ChangeCurrentObjective), AutomaticObjectiveSwitchTimer);
        }
    }

    public void MarkIncomplete(int index) {
        Objectives[index].Completed = false;
        CheckComplete();
        UpdateObjectiveDisplay();
    }

    public void MarkFailed(int index) {
        Objectives[index].Completed = false;
        Objectives[index].Failed = true;
        CheckComplete();
        UpdateObjectiveDisplay();
    }

    private void CheckComplete() {
        var completeCount = Objectives.Count(t => t.Completed);
        Completed = completeCount == Objectives.Length;
    }

    /// <summary>
    /// FinishLevel is called when the ship leaves the level edge, or if there is no more fuel, determining a win or a loss.
    /// </summary>
    /// <param name="isTutorialFinish">If true, the tutorial end screen is displayed instead of a win or loss.</param>
    public void FinishLevel(bool isTutorialFinish) {
        // Stops ship input and freezes the camera brain so the end screen shows a still view.
        _ship.CanMove = false;
        // The level has ended, so the fuel check in Update stops.
        enabled = false;

        Camera.main.GetComponent<CinemachineBrain>().enabled = false;

        if (isTutorialFinish) {
            _coreReference.EndScreen.DisplayTutorialScreen();
            PlayerPrefs.SetInt(LevelSo.LevelSceneName, 1);
        }
        else {
            var analyticsData = new Dictionary<string, object>();
            analyticsData.Add("secondsElapsed", _timer);
            analyticsData.Add("fuelRemaining", _ship.Fuel);

            if (Completed) {
                _coreReference.EndScreen.DisplayWinScreen();
                // Saving 1 under the level's scene name marks it completed for the level menu.
                PlayerPrefs.SetInt(LevelSo.LevelSceneName, 1);

                var currentScene = SceneManager.GetSceneAt(2);
                AnalyticsEvent.LevelComplete(currentScene.name, currentScene.buildIndex, analyticsData);
            }
            else {
                _coreReference.EndScreen.DisplayLoseScreen();

                var currentScene = SceneManager.GetSceneAt(2);
                AnalyticsEvent.LevelFail(currentScene.name, currentScene.buildIndex, analyticsData);
            }
        }
    }

    public void AvconFinish() {
        _ship.CanMove = false;

        Camera.main.GetComponent<CinemachineBrain>().enabled = false;

        _coreReference.EndScreen.DisplayAvconScreen();
    }

    /// <summary>
    /// CheckFuel expects to be called repeatedly in Update().
    /// </summary>
    private void CheckFuel() {
        _fuelCheckTimer += Time.deltaTime;
        // Fuel is checked at most about once a second; while fuel is above zero the timer keeps
        // resetting.
        if (_fuelCheckTimer > _fuelCheckThreshold) {
            if (_ship.Fuel <= 0) {
                // The level is lost only after fuel has stayed at zero for over 5 seconds, giving
                // drifting cargo time to finish.
                if (_fuelCheckTimer > 5) {
                    FinishLevel(false);
                    // Set after FinishLevel so it replaces whatever the lose screen shows.
                    _coreReference.EndScreen.LoseText.SetText("Job Failed. \n Fuel reserves depleted.");
                }
            }
            else {
                _fuelCheckTimer = 0;
            }
        }
    }

    private int WrapIntToArrayLength(int input, int arrayLength) {
        // Adding the length after the first modulo makes negative input positive: -1 with length 3
        // gives 2.
        int x = input % arrayLength + arrayLength;
        return x % arrayLength;
    }

    /// <summary>
    /// UpdateObjectiveDisplay updates the UI to display the current objective. The objective from the list of objectives
    /// shown at the start of the level, with the counter updated for objectives with a number or counter in them.
    /// </summary>
    public void UpdateObjectiveDisplay() {
        // ObjectiveStrings must have at least as many entries as Objectives.
        _coreReference.ObjectiveDescriptionText.SetText(LevelSo.ObjectiveStrings[CurrentObjective]);
        _coreReference.ObjectiveCompletionText.SetText(
            $"{Objectives[CurrentObjective].CurrentNumber}/{Objectives[CurrentObjective].RequiredNumber}");

        if (Objectives[CurrentObjective].Completed) {
            _coreReference.ObjectiveCompletionText.color = _coreReference.ObjectiveColourComplete;
            _coreReference.ObjectiveDescriptionText.color = _coreReference.ObjectiveColourComplete;
        }
        else {
            _coreReference.ObjectiveCompletionText.color =
                _coreReference.ObjectiveColourNormal;
            _coreReference.ObjectiveDescriptionText.color = _coreReference.ObjectiveColourNormal;
        }

        // Failed is checked last so its colour wins over completed or normal.
        if (Objectives[CurrentObjective].Failed) {
            _coreReference.ObjectiveCompletionText.color = _coreReference.ObjectiveColourFailed;
            _coreReference.ObjectiveDescriptionText.color = _coreReference.ObjectiveColourFailed;
        }
    }

    /// <summary>
    /// LoadAvcon is called by the warpgate object.
    /// </summary>
    public void LoadAvcon() {
        _coreReference.LoadAvcon();
    }

    [Serializable]
    public class Objective {
        [ReadOnly]
        [Multiline]
        public string           ObjectiveDescription; //This is filled in by the level controller based on the level SO.

        [HideInInspector]
        public int RequiredNumber; //The particular number of things to complete for this objective.

        [HideInInspector]
        public int CurrentNumber; //How many things have been completed in this objective so far.

        //bools here, not in the config, because the progress for these will reset per level.
        public         bool Completed; //If the objective was marked completed.
        public         bool Failed;    //If the objective was explicitly failed.

        /// <summary>
        /// If left blank, all indicators will track their transform to the level controller.
        /// </summary>
        public Transform CustomObjectiveLocation;

        /// <summary>
        /// Events fired at various objective stages, to change world state or display world UI.
        /// </summary>
        public ObjectiveEvents Events;
    }

    [Serializable]
    public class Indicator {
        public                Transform TrackedTransform;
        public                int       IndicatorID;

        public Indicator(Transform trackedTransform, int id) {
            TrackedTransform = trackedTransform;
            IndicatorID = id;
        }
    }

    [Serializable]
    public class ObjectiveEvents {
        public bool           HasOneTimeEvent;
        [ShowIf("HasOneTimeEvent")]
        public UnityEngine.Events.UnityEvent OneTimeEvent; //First time this objective is shown only.
        [HideInInspector]
        public bool           OneTimeFired;
        public bool           HasRepeatEvent;
        [ShowIf("HasRepeatEvent")]
        public UnityEngine.Events.UnityEvent RepeatEvent; //Whenever the objective is shown.

        public bool           HasActivateEvent;
        [ShowIf("HasActivateEvent")]
        public UnityEngine.Events.UnityEvent ActivateEvent; 

        public bool           HasDeactivateEvent;
        [ShowIf("HasDeactivateEvent")]
        public UnityEngine.Events.UnityEvent DeactivateEvent; 

    }
}

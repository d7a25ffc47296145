/*
 * Plays a sequence of Cinemachine shots with the gameplay UI hidden, then shows the UI again.
 * Start finds the UI object, sets the blend time to TransitionSpeed and stores each tracked shot's
 * dolly before the Cutscene coroutine raises each shot's camera in turn. SkipCutscene can end the
 * sequence at any point.
 */
using System.Collections;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;

public class IntroCutscene : MonoBehaviour {
    public TMP_Text      Description;
    public GameObject    DescriptionContainer;
    public Shot[]        Shots;
    public float         TransitionSpeed = 2;
    private CinemachineBrain _brain;
    private GameObject       _ui;

    private void Start() {
        _ui = GameObject.FindGameObjectWithTag("UI").GetComponent<CoreReference>().GetComponentInChildren<AimConstraint>().gameObject;
        _brain = Camera.main.GetComponent<CinemachineBrain>();
        _brain.m_DefaultBlend.m_Time = TransitionSpeed;

        foreach (Shot shot in Shots) {
            if (shot.Track) shot.Dolly = shot.Camera.GetCinemachineComponent<CinemachineTrackedDolly>();
        }

        StartCoroutine(Cutscene());
    }

    public void SkipCutscene() {
        // Stops the coroutine and all running tweens, so no later shot takes over after the skip.
        StopAllCoroutines();
        LeanTween.cancelAll();
        foreach (Shot shot in Shots) {
            shot.Camera.Priority = 0;
        }

        gameObject.SetActive(false);
        _ui.SetActive(true);
    }

    private IEnumerator Cutscene() {
        _ui.SetActive(false);
        for (var i = 0; i < Shots.Length; i++) {
            var shot = Shots[i];
            // Priority i + 10 rises with each shot, so the new camera wins over the others. The
            // blend takes TransitionSpeed, so the wait below uses the same value.
            shot.Camera.Priority = i + 10;

            yield return new WaitForSeconds(TransitionSpeed);

            if (shot.Description == string.Empty) {
                DescriptionContainer.SetActive(false);
            }
            else {
                Description.SetText(shot.Description);
                DescriptionContainer.SetActive(true);
            }

            if (shot.Track) {
                StartTween(shot.Track, shot.Dolly, shot.LengthOfShot);
            }

            yield return new WaitForSeconds(shot.LengthOfShot);
            DescriptionContainer.SetActive(false);
            shot.Camera.Priority = 0;
        }

        _ui.SetActive(true);
    }

    private void StartTween(CinemachineSmoothPath track, CinemachineTrackedDolly dolly, float length) {
        // Dolly position runs from 0 to the last waypoint index. For example, a track with 4
        // waypoints tweens from 0 to 3 over the shot's length.
        LeanTween.value(gameObject, 0, track.m_Waypoints.Length - 1, length)
            .setOnUpdate(val => { dolly.m_PathPosition = val; })
            .setEase(LeanTweenType.easeInOutQuad);
    }

    [System.Serializable]
    public class Shot {
        public CinemachineVirtualCamera Camera;
        public CinemachineSmoothPath    Track;
        [HideInInspector]
        public CinemachineTrackedDolly      Dolly;
        public float                        LengthOfShot;
        [Multiline]
        public string                       Description;
    }
}

/*
 * Drives a staged tutorial from the press counters held in TutorialTouches on the "UI" object. At
 * start it hides the turning, FCS and grapple controls and switches FCS off on the player's ship.
 * Each frame, when a counter reaches its threshold (two thrusts, two turns, one FCS press, one
 * grapple press), the matching UnityEvent fires once. The public Enable methods forward to
 * TutorialTouches so those events can reveal each control in turn.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutorial : MonoBehaviour
{
    public UnityEvent ThrusterEvent;
    public UnityEvent TurningEvent;
    public UnityEvent FCSEvent;
    public UnityEvent GrappleEvent;

    TutorialTouches _tutorialTouches;

    void Start()
    {
        _tutorialTouches = GameObject.FindGameObjectWithTag("UI").GetComponent<TutorialTouches>();
        _tutorialTouches.DisableUI();
        CoreReference coreReference = _tutorialTouches.GetComponent<CoreReference>();
        coreReference.Player.GetComponent<ShipController>().FCSOn = false;
        // The sprite is set by hand because ShipController changes it only when FCS is toggled.
        coreReference.FCSButton.sprite = coreReference.FCSOff;
    }

    // Update is called once per frame
    void Update()
    {
        if (_tutorialTouches.ThrusterTouches == 2)
        {
            // Raising the counter past the threshold makes the equality check fail from now on, so
            // the event fires only once even if more presses follow.
            _tutorialTouches.ThrusterTouches++;
            ThrusterEvent.Invoke();
        }

        if (_tutorialTouches.TurningTouches == 2)
        {
            _tutorialTouches.TurningTouches++;
            TurningEvent.Invoke();
        }

        if (_tutorialTouches.FCSTouches == 1)
        {
            _tutorialTouches.FCSTouches++;
            FCSEvent.Invoke();
        }

        if (_tutorialTouches.GrappleTouches == 1)
        {
            _tutorialTouches.GrappleTouches++;
            GrappleEvent.Invoke();
        }
    }

    public void EnableTurning()
    {
        _tutorialTouches.EnableTurning();
    }

    public void EnableFCS()
    {
        _tutorialTouches.EnableFCS();
    }

    public void EnableGrapple()
    {
        _tutorialTouches.EnableGrapple();
    }
}

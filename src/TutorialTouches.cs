/*
 * Counts presses of each tutorial control and shows or hides the on-screen turning, FCS and
 * grapple controls through the CoreReference on the same object. The Touch methods only increment
 * their counters; Tutorial reads the counters and moves them past their thresholds.
 */
using UnityEngine;

public class TutorialTouches : MonoBehaviour
{
    public int ThrusterTouches;
    public int TurningTouches;
    public int FCSTouches;
    public int GrappleTouches;

    public void ThrusterTouch()
    {
        ThrusterTouches++;
    }

    public void TurningTouch()
    {
        TurningTouches++;
    }

    public void FCSTouch()
    {
        FCSTouches++;
    }

    public void GrappleTouch()
    {
        GrappleTouches++;
    }

    /// <summary>
    /// The thruster controls are left visible; only the other three groups are hidden.
    /// </summary>
    public void DisableUI()
    {
        CoreReference coreReference = GetComponent<CoreReference>();
        coreReference.UIControls.FCS.SetActive(false);
        coreReference.UIControls.Grapple.SetActive(false);
        coreReference.UIControls.Turning.SetActive(false);
    }

    public void EnableTurning()
    {
        // Each Enable method fetches CoreReference again, so this object must carry one whenever
        // these are called.
        GetComponent<CoreReference>().UIControls.Turning.SetActive(true);
    }

    public void EnableFCS()
    {
        GetComponent<CoreReference>().UIControls.FCS.SetActive(true);
    }

    public void EnableGrapple()
    {
        GetComponent<CoreReference>().UIControls.Grapple.SetActive(true);
    }
}

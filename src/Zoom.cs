/*
 * Raises or lowers the follow height of the active Cinemachine virtual camera by 5 per press,
 * keeping it between MinDistance and MaxDistance.
 */
using UnityEngine;
using Cinemachine;

public class Zoom : MonoBehaviour
{
    public float MinDistance;
    public float MaxDistance;

    CinemachineBrain _brain;

    // Start is called before the first frame update
    void Start()
    {
        _brain = Camera.main.GetComponent<CinemachineBrain>();
    }

    public void ZoomButton(bool zoomIn)
    {
        float sensitivity;
        if (zoomIn)
        {
            // Zooming in lowers the offset height. For example, from 20 with limits 10–30, zooming
            // in gives 15 and zooming out gives 25.
            sensitivity = -5;
        }
        else
        {
            sensitivity = 5;
        }

        // The camera is looked up on every press, so this follows whichever virtual camera is
        // live. That camera must have a CinemachineVirtualCamera with a Transposer body.
        CinemachineTransposer transposer = _brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineTransposer>();
        sensitivity += transposer.m_FollowOffset.y;
        sensitivity = Mathf.Clamp(sensitivity, MinDistance, MaxDistance);
        transposer.m_FollowOffset = new Vector3(transposer.m_FollowOffset.x, sensitivity, transposer.m_FollowOffset.z);
    }
}

/*
 * Runs after the frame's other updates and zeroes local X and Z rotation and local Y position.
 * Only yaw and horizontal placement are kept.
 */
using UnityEngine;

public class ConstrainTheFuckingRotation : MonoBehaviour
{
    void LateUpdate()
    {
        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
    }
}

/*
 * Each Spin call turns the object by Velocity scaled by the frame time.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LoadSpin : MonoBehaviour
{
    public Vector3 Velocity;

    public void Spin()
    {
        transform.Rotate(Velocity * Time.deltaTime);
    }
}

/*
 * Rotates this object every frame by Velocity degrees per second about each axis.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
    public Vector3 Velocity;
    void Update()
    {
        transform.Rotate(Velocity * Time.deltaTime);
    }
}

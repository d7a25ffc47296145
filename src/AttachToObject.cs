/*
 * Copies another transform's world position onto this object every frame. When Rotation is set, it
 * copies its rotation too.
 */
using UnityEngine;

public class AttachToObject : MonoBehaviour
{
    public Transform AttachedObject;
    public bool Rotation;

    // Update is called once per frame
    void Update()
    {
        transform.position = AttachedObject.position;
        if (Rotation)
        {
            transform.rotation = AttachedObject.rotation;
        }
    }
}

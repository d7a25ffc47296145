/*
 * Marks an object that can be grappled; Type is matched against the types required by collection
 * zones and objectives.
 */
using UnityEngine;

public class Grappleable : MonoBehaviour
{
    [HideInInspector] public bool CanGrapple = true;
    public GameObject ParentObject;
    public string Type;
}

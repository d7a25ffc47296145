/*
 * Marks a docking point on a dockable; DockingBerth matches Type against each gantry's TargetType.
 */
using UnityEngine;

public class DockingPort : MonoBehaviour
{
    public string Type;
}

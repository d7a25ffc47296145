using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Tells its magnet the grappleable is in place via TriggerEnter, every physics step it stays
/// inside.
/// </summary>
public class Maglock : MonoBehaviour {
    public bool RequireType;
    [ShowIf("RequireType")]
    public string GrappleableType;
    public UnityEngine.Events.UnityEvent TriggerEnter;
    /// <summary>
    /// Collison detection to flip a switch in the magnet that locks it onto a grappleable parent object. Expect this to be called every frame while the object
    /// is within the trigger.  
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerStay(Collider other) {
        var grappleable = other.GetComponent<Grappleable>();
        if (grappleable) {
            // Type filter must match the magnet's own so a partial match never locks.
            if (RequireType && grappleable.Type != GrappleableType) {
                return;
            }

            TriggerEnter.Invoke();
        }
    }
}

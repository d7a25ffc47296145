/*
 * Fires the events assigned in the inspector when a collider tagged Player enters or leaves this
 * trigger.
 */
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class ShipProximityUnlock : MonoBehaviour
{
    public UnityEvent OnPlayerEnter;
    public UnityEvent OnPlayerExit;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            OnPlayerEnter.Invoke();
        }
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            OnPlayerExit.Invoke();
        }
    }
}

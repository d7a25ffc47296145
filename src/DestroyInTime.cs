/*
 * Destroys its GameObject TimeUntilDestroy seconds after Start runs.
 */
using UnityEngine;

public class DestroyInTime : MonoBehaviour
{
    public float TimeUntilDestroy;

    void Start()
    {
        Destroy(gameObject, TimeUntilDestroy);
    }
}

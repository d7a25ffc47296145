/*
 * UI hook that moves the current level's objective forward or back, depending on next.
 */
using UnityEngine;

public class ObjectiveButton : MonoBehaviour
{
    public CoreReference CoreReference;

    public void ChangeObjective(bool next)
    {
        CoreReference.CurrentLevelController.ChangeCurrentObjective(next);
    }
}

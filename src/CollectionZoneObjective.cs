/*
 * Groups several CollectionZones into one level objective that is registered with the parent
 * LevelController. At Start it registers indicator targets under ObjectiveID and points each zone
 * back at this component, so a zone can call CheckZones after each re-check. CheckZones writes
 * progress totals into the controller's objective entry and drives the docking berth for docking
 * objectives. It marks the objective complete when every zone is complete, and otherwise marks it
 * incomplete unless CompletionLock is set.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

public class CollectionZoneObjective : MonoBehaviour
{
    public int ObjectiveID;
    public bool IsDockingObjective;
    [ShowIf("IsDockingObjective")]
    public DockingBerth Berth;

    public bool CompletionLock;
    
    public CollectionZone[] CollectionZones;

    private LevelController _levelController;
    
    private void Start()
    {
        // Must be found before CreateIndicators, which reads the controller's grappleables and
        // indicator table.
        _levelController = GetComponentInParent<LevelController>();
        
        CreateIndicators();
        SetupCZs();
    }

    private void SetupCZs()
    {
        foreach (CollectionZone cz in CollectionZones)
        {
            cz.Objective = this;
        }
    }

    /// <summary>
    /// For each zone, adds indicators for the items to bring (second argument 0), followed by the
    /// zone itself (1). Docking objectives in count mode add only the first matching grappleable's
    /// body; other count-mode objectives add every matching grappleable.
    /// </summary>
    private void CreateIndicators()
    {
        List<LevelController.Indicator> list = new List<LevelController.Indicator>();
        
        for (int j = 0; j < CollectionZones.Length; j++)
        {
            var zone = CollectionZones[j];

            if (zone.HasRequiredObjects)
            {
                foreach (GameObject obj in zone.RequiredObjects)
                {
                    list.Add(new LevelController.Indicator(obj.transform,0));
                }
            }
            else
            {
                if (IsDockingObjective)
                {
                    foreach (Grappleable grappleable in _levelController.Grappleables)
                    {
                        if (zone.RequiredGrappleableType == grappleable.Type)
                        {
                            list.Add(new LevelController.Indicator(grappleable.GetComponentInParent<Rigidbody>().transform,0));
                            break;
                        }
                    }
                }
                else
                {
                    foreach (Grappleable grappleable in _levelController.Grappleables)
                    {
                        if (zone.RequiredGrappleableType == grappleable.Type)
                        {
                            list.Add(new LevelController.Indicator(grappleable.transform,0));
                        }
                    }
                }
            }
            
            list.Add(new LevelController.Indicator(zone.transform, 1));
        }

        _levelController.Indicators.Add(ObjectiveID, list.ToArray());
    }
    
    public void CheckZones()
    {
        int totalToFill = 0;
        int totalFull = 0;
        
        for (int j = 0; j < CollectionZones.Length; j++)
        {
            var czone = CollectionZones[j];

            if (czone.HasRequiredObjects)
            {
                totalToFill += czone.RequiredObjects.Length;
            }
            else
            {
                if (IsDockingObjective)
                {
                    // For docking objectives in count mode, the required total is the number of
                    // zones; it is assigned, not added.
                    totalToFill = CollectionZones.Length;
                }
                else
                {
                    totalToFill += czone.RequiredCount;
                }
            }
            
            // In docking mode, progress counts completed zones rather than contained objects; e.g.
            // two zones with one complete reports 1 of 2.
            if (IsDockingObjective)
            {
                if (Berth)
                {
                    if (czone.Completed)
                    {
                        totalFull += 1;

                        // Targets are set once per docking, from the first contained object of the
                        // zone's checklist in the order they entered.
                        var docked = czone._objectsInZone.Find(obj => czone.ObjectChecklist.ContainsKey(obj) && czone.ObjectChecklist[obj]);
                        // DockingInProgress stops re-targeting on later checks until a zone
                        // becomes incomplete.
                        if (!Berth.DockingInProgress && docked)
                        {
                            Berth.DockingInProgress = true;
                            Berth.UpdateTargets(docked.GetComponentInParent<Rigidbody>().gameObject);
                        }
                    }
                    else
                    {
                        // Any incomplete zone retracts the berth and clears the flag, so the next
                        // completion picks targets again.
                        Berth.Retract();
                        Berth.DockingInProgress = false;
                    }
                }
            }
            else
            {
                totalFull += czone.Counter;
            }
        }
        
        _levelController.Objectives[ObjectiveID].CurrentNumber = totalFull;
        _levelController.Objectives[ObjectiveID].RequiredNumber = totalToFill;
        
        int completedCount = 0;
        
        foreach (CollectionZone zone in CollectionZones)
        {
            if (zone.Completed)
            {
                completedCount++;
            }
        }

        bool completed = completedCount == CollectionZones.Length;

        if (completed)
        {
            // Skips marking an objective that is already complete.
            if (!_levelController.Objectives[ObjectiveID].Completed)
            {
                _levelController.MarkCompleted(ObjectiveID);
            }
        }
        else
        {
            // With CompletionLock set, an objective that has completed stays complete even after
            // its zones empty.
            if (CompletionLock)
            {
                return;
            }
            
            _levelController.MarkIncomplete(ObjectiveID);
        }
    }
}

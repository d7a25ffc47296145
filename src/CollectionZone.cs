/*
 * Tracks grappleable objects inside a trigger volume and decides whether the zone is complete. In
 * required-objects mode the checklist is filled with the listed objects at Start. In count mode,
 * entering grappleables of the matching Type are added to it and leaving ones are removed. Once a
 * second, CheckZone marks each checklisted object in the zone as fully contained or not, then
 * CheckCompletion counts the true entries and reports to the owning objective's CheckZones. When
 * enabled, FixedUpdate damps the motion of every object in the zone.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class CollectionZone : MonoBehaviour
{
    [HideInInspector] public CollectionZoneObjective Objective;
    
    [Tooltip("When true, this collection zone requires specific objects to complete. When false, it simply requires a certain number of a type of object.")]
    public bool HasRequiredObjects;
    [ShowIf("HasRequiredObjects")]
    public GameObject[] RequiredObjects;
    [HideIf("HasRequiredObjects")]
    public int RequiredCount;
    [HideIf("HasRequiredObjects")]
    public string RequiredGrappleableType;
    
    [ReadOnly] public bool Completed;
    [ReadOnly] public int Counter;

    public bool SlowsGrappleables;
    
    private bool _showLines;
    private float _checkInterval = 1;
    private float _checkTimer;

    [ShowIf("SlowsGrappleables")]
    [Range(0,1)]
    public float GrappleableSpeedMultiplier = 0.996f;

    /// <summary>
    /// Maps each tracked object to whether it was fully inside the zone at the last check.
    /// </summary>
    public Dictionary<GameObject, bool> ObjectChecklist = new Dictionary<GameObject, bool>();
    [HideInInspector] public List<GameObject> _objectsInZone = new List<GameObject>();

    
    private void Start()
    {
        foreach (GameObject obj in RequiredObjects)
        {
            ObjectChecklist.Add(obj, false);
        }
    }

    private void Update()
    {
        _checkTimer += Time.deltaTime;
        
        // Completion is re-evaluated only on this timer, not on trigger events, so it can lag by
        // up to the interval.
        if (_checkTimer > _checkInterval)
        {
            CheckZone();
            _checkTimer = 0;
        }
    }

    private void FixedUpdate()
    {
        if (!SlowsGrappleables)
        {
            return;
        }
        
        foreach (GameObject obj in _objectsInZone)
        {
            // The parent Rigidbody is used because the trigger collider may sit on a child of the
            // body.
            var rb = obj.GetComponentInParent<Rigidbody>();
            rb.velocity *= GrappleableSpeedMultiplier;
            rb.angularVelocity *= GrappleableSpeedMultiplier;
        }
    }

    private void CheckCompletion()
    {
        Counter = 0;
        int required = 0;

        if (HasRequiredObjects)
        {
            required = ObjectChecklist.Count;
        }
        else
        {
            required = RequiredCount;
        }

        foreach (var kvp in ObjectChecklist)
        {
            if (kvp.Value)
            {
                Counter += 1;
            }
        }

        // An exact match is needed; e.g. RequiredCount 3 with three contained matching objects
        // gives Counter 3 and completes.
        if (required == Counter)
        {
            Completed = true;
            // The objective is notified in both branches so it can recount its totals or undo
            // completion.
            Objective.CheckZones();
        }
        else
        {
            Completed = false;
            Objective.CheckZones();
        }
    }

    public void CheckZone()
    {
        foreach (GameObject obj in _objectsInZone)
        {
            // Objects without a checklist entry, such as other types in count mode, are tracked
            // for slowing only.
            if (!ObjectChecklist.ContainsKey(obj))
            {
                continue;
            }

            var check = FullyContains(obj);

            if (check)
            {
                ObjectChecklist[obj] = true;
            }
            else
            {
                ObjectChecklist[obj] = false;
            }
        }

        CheckCompletion();
    }

    bool FullyContains(GameObject gameObject)
    {
        var collider = GetComponent<Collider>();
        var otherCollider = gameObject.GetComponent<Collider>();

        if (collider == null)
        {
            return false;
        }

        // Compares world-space axis-aligned bounds: the zone counts as containing the object when
        // both corners of the object's bounds lie inside its own.
        return collider.bounds.Contains(otherCollider.bounds.max) && collider.bounds.Contains(otherCollider.bounds.min);
    }
    
    void OnTriggerEnter(Collider other)
    {
        var grappleable = other.GetComponent<Grappleable>();

        if (grappleable)
        {
            // Every grappleable is tracked for slowing, whatever its type.
            _objectsInZone.Add(other.gameObject);

            if (!HasRequiredObjects)
            {
                if (RequiredGrappleableType == grappleable.Type)
                {
                    ObjectChecklist.Add(other.gameObject, false);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (_objectsInZone.Contains(other.gameObject))
        {
            _objectsInZone.Remove(other.gameObject);

            if (!HasRequiredObjects)
            {
                // Required objects keep their checklist entry after leaving, marked not contained;
                // only count-mode entries are dropped.
                ObjectChecklist.Remove(other.gameObject);
            }
            else if (ObjectChecklist.ContainsKey(other.gameObject))
            {
                ObjectChecklist[other.gameObject] = false;
            }
        }
    }
}

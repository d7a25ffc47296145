/*
 * Docks a target by extending gantry arms toward its docking ports. UpdateTargets picks, for each
 * gantry, the nearest port of that gantry's TargetType. While DockingInProgress is set,
 * FixedUpdate aims each unlocked gantry at its target and stretches it until its dock point is
 * within 0.2 units; gantries that lock the target then set the body's drag to HoldingDrag. Retract
 * tweens the arms back and pauses extension for one second.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class DockingBerth : MonoBehaviour
{
    public float HoldingDrag;
    public Gantry[] Gantries;

    [HideInInspector] public bool DockingInProgress;
    [HideInInspector] public bool Retracting;
    
    [Serializable]
    public class Gantry
    {
        public Transform GantryTransform;
        public Transform GantryDockPoint;
        public float ExtendSpeed;
        [HideInInspector] public Transform TargetTransform;
        public string TargetType;
        public bool LocksTarget;
        public bool Locked;
    }

    private void FixedUpdate()
    {
        if (DockingInProgress == false)
        {
            return;
        }
        
        if (Retracting)
        {
            return;
        }

        foreach (Gantry gantry in Gantries)
        {
            if (gantry.Locked)
            {
                continue;
            }

            gantry.GantryTransform.LookAt(gantry.TargetTransform);

            var distance = Vector3.Distance(gantry.GantryDockPoint.position, gantry.TargetTransform.position);

            if (distance > 0.2f)
            {
                // Extension grows the local z scale by ExtendSpeed per second, so the arm's model
                // must stretch along its forward axis, which LookAt has just aimed at the port.
                gantry.GantryTransform.localScale = new Vector3(gantry.GantryTransform.localScale.x, gantry.GantryTransform.localScale.y, gantry.GantryTransform.localScale.z + Time.deltaTime * gantry.ExtendSpeed);
            }
            else if (gantry.LocksTarget)
            {
                var rb = gantry.TargetTransform.GetComponentInParent<Rigidbody>();
                rb.drag = HoldingDrag;
                rb.angularDrag = HoldingDrag;
            }
        }
    }

    public void UpdateTargets(GameObject target)
    {
        var ports = target.GetComponentsInChildren<DockingPort>();

        foreach (Gantry gantry in Gantries)
        {
            Transform port = null;
            // Ports 1000 units or more from the dock point are never picked.
            var dist = 1000f;
            
            foreach (DockingPort p in ports)
            {
                if (p.Type == gantry.TargetType)
                {
                    var newDist = Vector3.Distance(gantry.GantryDockPoint.position, p.transform.position);

                    if (newDist < dist)
                    {
                        dist = newDist;
                        port = p.transform;
                    }
                }
            }

            // When a gantry has no matching port, docking stops: earlier gantries keep their new
            // targets and later ones keep their old targets.
            if (port == null)
            {
                Debug.LogError(gameObject.name + ": Target dockable does not contain the desired docking port type.");
                DockingInProgress = false;
                return;
            }
            
            gantry.TargetTransform = port;
        }
    }

    public void Retract()
    {
        if (Retracting)
        {
            return;
        }
        
        StartCoroutine(RetractCoroutine());
    }

    private IEnumerator RetractCoroutine()
    {
        Retracting = true;

        foreach (Gantry gantry in Gantries)
        {
            // Shrinks each arm to 0.1 z scale over one second; the one-second wait below keeps
            // FixedUpdate from extending the arms during the tween.
            LeanTween.scaleZ(gantry.GantryTransform.gameObject, 0.1f, 1);
        }
        
        yield return new WaitForSeconds(1);
        
        Retracting = false;
    }
}

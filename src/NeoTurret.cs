/*
 * Aims a turret at the nearest object with TargetTag within Range and fires hitscan beams from
 * every barrel. The target is re-picked every half second, and ActiveTransform turns toward it at
 * TurretTurnSpeed degrees per second. After BurstInterval seconds it fires every frame for
 * BurstLength seconds, raycasting each barrel, placing a line with start and end flares, and
 * damaging any ObjectHealth it hits. Barrels, Lines and both flare arrays are matched by index.
 * ObjectHealth sets Dead when this object dies, which stops Update.
 */
using UnityEngine;

public class NeoTurret : MonoBehaviour
{
    public Transform Target;

    public string TargetTag;

    public float Range;

    public float Damage;

    public float BurstLength, BurstInterval;

    public float TurretTurnSpeed;

    public Transform ActiveTransform;

    public Transform[] Barrels;

    public TurretFX FX;

    [HideInInspector]
    public bool Dead;
    private float _burstLengthTimer;
    private float _burstIntervalTimer;
    private float _targetCheckIntervalTimer;
    private float _targetCheckInterval = 0.5f;
    /// <summary>
    /// −513 equals ~512, so the mask clears only layer 9.
    /// </summary>
    private int _layerMask = -513; // -513 is everything but player

    [System.Serializable]
    public class TurretFX
    {
        public LineRenderer[] Lines;
        public Transform[] StartFlare;
        public Transform[] EndFlare;
    }
    
    private void Start()
    {
        foreach (var line in FX.Lines)
        {
            // World-space, unparented lines keep the endpoints set in Fire fixed in the world
            // instead of moving with the turret.
            line.useWorldSpace = true;
            line.transform.parent = null;
        }
    }

    private void Update()
    {
        if (Dead)
        {
            return;
        }

        // Check for a new target every now and again
        _targetCheckIntervalTimer += Time.deltaTime;
        // The check runs even while a target is held, so the turret switches to whichever
        // candidate is closest now.
        if (_targetCheckIntervalTimer > _targetCheckInterval)
        {
            _targetCheckIntervalTimer = 0;
            GetNewTarget();
        }
        
        // If no target, return
        if (!Target)
        {
            ToggleFX(false);
            return;
        }

        // Advance interval since last burst
        _burstIntervalTimer += Time.deltaTime;

        // If BurstInterval seconds has passed since last burst, allow firing
        bool withinInterval = _burstIntervalTimer > BurstInterval;
        
        // Use ActiveTransform, otherwise the turret will be unable to target things above/below itself

        Vector3 targetOffset = Target.position - ActiveTransform.position;
        // The turn is limited to TurretTurnSpeed × deltaTime degrees per frame. Beams follow the
        // barrels' current facing, so they can miss while the turret is still turning.
        ActiveTransform.rotation = Quaternion.RotateTowards(ActiveTransform.rotation, Quaternion.LookRotation(targetOffset), Time.deltaTime * TurretTurnSpeed);

        if (withinInterval)
        {
            // Advance burst timer
            _burstLengthTimer += Time.deltaTime;
            
            ToggleFX(true);
            Fire();
            
            // Stop firing and reset after BurstLength seconds has passed
            bool pastLength = _burstLengthTimer > BurstLength;
            if (pastLength)
            {
                _burstIntervalTimer = 0;
                _burstLengthTimer = 0;
                ToggleFX(false);
            }
        }
    }

    private void Fire()
    {
        for (var i = 0; i < Barrels.Length; i++)
        {
            // Raycast from all barrels
            if (Physics.Raycast(Barrels[i].position, Barrels[i].forward, out var hit, Range, _layerMask))
            {
                FX.Lines[i].SetPosition(0, Barrels[i].position);
                FX.Lines[i].SetPosition(1, hit.point);

                var objectHealth = hit.collider.gameObject.GetComponentInParent<ObjectHealth>();

                // Find object health component, if it exists, do damage
                if (objectHealth)
                {
                    // Damage is per second of contact per barrel, because the callee scales it by
                    // deltaTime. Two barrels on one object deal double.
                    objectHealth.DamageOverTime(Damage, this);
                }
            }
            else
            {
                FX.Lines[i].SetPosition(0, Barrels[i].position);
                // A miss draws the beam out to full Range.
                FX.Lines[i].SetPosition(1, Barrels[i].position + Barrels[i].forward * Range);
            }

            FX.StartFlare[i].position = FX.Lines[i].GetPosition(0);
            FX.EndFlare[i].position = FX.Lines[i].GetPosition(1);
        }
    }

    // Slow function, use sparingly
    public void GetNewTarget()
    {
        // Distance is measured from ActiveTransform with no line-of-sight test. A candidate must
        // be strictly closer than Range, and when none is, Target becomes null.
        GameObject[] targets = GameObject.FindGameObjectsWithTag(TargetTag);

        Transform closestTarget = null;
        float closestDistance = Range;
        foreach (var target in targets)
        {
            float distance = Vector3.Distance(ActiveTransform.position, target.transform.position);
            if (distance < closestDistance)
            {
                closestTarget = target.transform;
                closestDistance = distance;
            }
        }

        Target = closestTarget;
    }

    public void ToggleFX(bool enable)
    {
        // Loops over Barrels.Length, so the FX arrays need at least that many entries.
        for (var i = 0; i < Barrels.Length; i++)
        {
            FX.Lines[i].gameObject.SetActive(enable);
            FX.StartFlare[i].gameObject.SetActive(enable);
            FX.EndFlare[i].gameObject.SetActive(enable);
        }
    }
}

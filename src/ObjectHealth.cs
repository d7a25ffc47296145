/*
 * Holds health for an object damaged by NeoTurret beams. When health reaches zero it runs a
 * one-time death: it untags the object, disables its child Grappleables, frees the rigidbody with
 * a random impulse, and stops any turret on it. It then invokes OnDeathEvent and plays a random
 * chain of explosions that ends by destroying the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class ObjectHealth : MonoBehaviour
{
    [System.Serializable]
    public class Explosions
    {
        public GameObject SmallPrefab;
        public GameObject BigPrefab;
        public float MinInterval;
        public float MaxInterval;
        public float MaxScatterRange;
        public float DriftStrength;
        public int MinExplosions;
        public int MaxExplosions;
    }
    
    public float MaxHealth;
    public float Health;
    public Explosions ExplosionsData;
    public UnityEvent OnDeathEvent;

    [HideInInspector]
    public bool Dying;
    
    private Grappleable[] _grappleables;
    private Rigidbody _rb;

    private void Start()
    {
        _grappleables = GetComponentsInChildren<Grappleable>();
        _rb = GetComponent<Rigidbody>();
    }

    public void DamageOverTime(float damage, NeoTurret turret)
    {
        // Damage is scaled by frame time; for example, 10 damage at 0.02 s per frame removes 0.2
        // per call.
        Health -= damage * Time.deltaTime;

        if (Health > 0)
        {
            return;
        }
        
        // Every lethal call makes the firing turret retarget, even while Dying. On the first
        // lethal call the object still has its tag, so it can still be picked until Death untags
        // it.
        turret.GetNewTarget();
        
        if (Dying)
        {
            return;
        }

        // Dying is set inside Death, so Death runs only once.
        Death();
    }

    private void Death()
    {
        // Untagging takes the object out of later FindGameObjectsWithTag scans made by turrets.
        tag = "Untagged";
        
        StartCoroutine(Explode());

        foreach (var grappleable in _grappleables)
        {
            // Make cable fizzle
            grappleable.enabled = false;
        }

        // Make structure drift
        _rb.constraints = RigidbodyConstraints.None;
        // The direction is normalized, so the impulse has magnitude DriftStrength. Applying it up
        // to one unit off centre also sets the object spinning.
        _rb.AddForceAtPosition((Random.insideUnitCircle.normalized * ExplosionsData.DriftStrength), transform.position + Random.insideUnitSphere, ForceMode.Impulse);
        
        Dying = true;

        var turret = GetComponent<NeoTurret>();
        if (turret)
        {
            turret.ToggleFX(false);
            turret.Dead = true;
        }
        
        OnDeathEvent.Invoke();
    }

    IEnumerator Explode()
    {
        // Int Random.Range excludes its max, hence the +1: MinExplosions 2 and MaxExplosions 4
        // give 2, 3 or 4. A count of 0 runs no explosions and never destroys the object.
        int explosionCount = Random.Range(ExplosionsData.MinExplosions, ExplosionsData.MaxExplosions + 1);
        
        for (int i = 0; i < explosionCount; i++)
        {
            float interval = Random.Range(ExplosionsData.MinInterval, ExplosionsData.MaxInterval);

            // Final explosion is always the big one
            if (i == explosionCount - 1)
            {
                Instantiate(ExplosionsData.BigPrefab, transform.position, Quaternion.identity);
                // The object is destroyed 0.1 s after the big explosion, and the coroutine ends
                // with it, so the last interval is never waited out.
                Destroy(gameObject, 0.1f);
            }
            else
            {
                // Otherwise just be small
                Instantiate(ExplosionsData.SmallPrefab, transform.position + Random.insideUnitSphere * ExplosionsData.MaxScatterRange, Quaternion.identity);
            }
            
            yield return new WaitForSeconds(interval);
        }
    }
}

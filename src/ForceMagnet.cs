using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pulls grappleables inside its trigger toward its centre, pushes its own rigidbody back, and
/// locks the cargo with a fixed joint once both maglocks report it.
/// </summary>
public class ForceMagnet : MonoBehaviour {
    public bool RequireType;
    [ShowIf("RequireType")]
    public string GrappleableType;
    public enum StartState {
        Activated,
        Deactivated,
        Locked
    }

    public float MagnetForce;
    /// <summary>
    /// Zero turns freezing off, so every mass is pulled.
    /// </summary>
    public int FreezeOtherThreshold;
    public Rigidbody MagnetRigidbody;
    public bool      Maglocked; //Whether the mass is secured by the magnet.
    public StartState StartingState;

    //Events that get fired off when the grappleable is locked or unlocked. Used for door & button opening.
    public UnityEvent LockedEvent;
    public UnityEvent UnlockedEvent;
    public UnityEvent ActivatedEvent;
    public UnityEvent DeactivatedEvent;
    private bool       _maglock1;
    private bool       _maglock2;
    private ShipController _shipController;

    private GameObject       _lockedObject;      //The grappleable object that this is locking onto.
    private Grappleable      _lockedGrappleable; //The grappleable component of the locked object.
    private FixedJoint       _lockedJoint;       //Physics joint that locks the two objects together.
    public Collider         MagnetCollider;  //The actual attraction area part of the magnet.

    private MaglockIndicator _maglockIndicator;

    private Vector3   _savedVelocity;                                //Velocity before locking the grappleable.
    private Vector3   _savedAngularVelocity;                        //Angular velocity before locking.
    private Rigidbody _savedRigidbody;                              //Reference to grappleable rigidbody.
    private float                _maglockResetTimer;          //Timer that resets the current maglocks.
    /// <summary>
    /// Maglock flags are cleared every 0.2 s, so both must keep reporting for a lock to happen.
    /// </summary>
    private float                _maglockResetThreshold = .2f; //Maglock reset countdown start time, in seconds.
    private List<Collider> _maglockColliders = new List<Collider>();

    private void Start() {
        var maglocks = GetComponentsInChildren<Maglock>();
        foreach (var maglock in maglocks) {
            _maglockColliders.Add(maglock.GetComponent<Collider>());
        }

        _shipController = GetComponentInParent<ShipController>();
        MagnetCollider = GetComponent<Collider>();


        _maglockIndicator = GetComponent<MaglockIndicator>();

        switch (StartingState) {
            case StartState.Activated:
                Unlock();
                Activate();
                break;
            case StartState.Deactivated:
                Unlock();
                Deactivate();
                break;
            // A magnet starting Locked keeps its collider and maglock settings as placed in the
            // scene.
            case StartState.Locked:
                break;
        }
    }
    
    /// <summary>
    /// Magnet's attraction behaviour to ForceGrappleable objects. If it's not a ForceGrappleable, nothing happens. 
    /// If it has a Grappleable, however, it's locked to the magnet when it is in range.
    /// </summary>
    /// <param name="other">Any collider.</param>
    private void OnTriggerStay(Collider other) {
        var grappleable = other.GetComponent<Grappleable>();

        if (grappleable) {
            if (RequireType && grappleable.Type != GrappleableType) {
                return;
            }

            if (grappleable.CanGrapple && !Maglocked) {
                // Both flags are set by the child Maglock triggers via Maglock1 and Maglock2.
                if (_maglock1 && _maglock2) { //Only lock when both maglocks detect the grappleable.

                    Maglocked = true;
                    if(grappleable.ParentObject) {
                        // The parent object, when given, is what gets the joint and rigidbody
                        // changes.
                        Lock(grappleable.ParentObject, grappleable);
                    } else  Lock(grappleable.gameObject, grappleable);
                    
                    return;
                }

                Rigidbody rb;
                if (grappleable.ParentObject) {
                    rb = grappleable.ParentObject.GetComponent<Rigidbody>();
                } else
                    rb = grappleable.gameObject.GetComponent<Rigidbody>();
                /* ClosestPoint gives the point on the other collider that is nearest to the magnet's center,
                so that point is the one attracted.*/

                var closestPoint = other.ClosestPoint(transform.position);
                // Force grows linearly with the gap: a 2-unit gap and MagnetForce 5 give a force
                // of 10.
                var distance = (transform.position - closestPoint) * MagnetForce; //Mini-vector from the grappleable object to the magnet's center.

                if (rb.mass <= FreezeOtherThreshold || FreezeOtherThreshold == 0) { //Freezes the grappleable if it is too heavy to be pulled.
                    rb.AddForce(distance);
                }
                else {
                    if (_savedAngularVelocity != Vector3.zero) {
                        _savedAngularVelocity = rb.angularVelocity;
                        _savedVelocity = rb.velocity;
                    }

                    rb.angularVelocity = _savedAngularVelocity;
                    rb.velocity = _savedVelocity;
                }

                if (MagnetRigidbody.isKinematic == false) {
                    // Equal and opposite force, so a dynamic carrier such as the ship is pulled
                    // toward the cargo.
                    var shipRepel = -distance;
                    MagnetRigidbody.AddForceAtPosition(shipRepel, transform.position);
                }
            }
        }

        // Runs for any collider in the trigger, so flags clear even while no grappleable is
        // present.
        if (_maglock1 || _maglock2) {
            _maglockResetTimer += Time.deltaTime;
            if (_maglockResetTimer > _maglockResetThreshold) {
                _maglockResetTimer = 0;
                ResetMaglocks();
            }
        }
    }

    /// <summary>
    /// Lock takes the object's parent object (so it can be moved properly), and the grappleable flags of the parent
    /// to be locked onto the magnet, with a fixed joint.
    /// </summary>
    public void Lock(GameObject parentObject, Grappleable grappleable) {
        // The trigger is disabled first so OnTriggerStay stops pulling the object while it is
        // joined.
        MagnetCollider.enabled = false;

        _lockedObject = parentObject;

        _lockedGrappleable = grappleable; //Cache so it can be un-grappled-locked later.
        // Stops other magnets from grabbing the object while it is locked here.
        _lockedGrappleable.CanGrapple = false;

        var locked = parentObject.GetComponent<Rigidbody>();
        locked.angularVelocity = _savedAngularVelocity;
        locked.velocity = _savedVelocity;
        _savedAngularVelocity = Vector3.zero;
        _savedVelocity = Vector3.zero;

        // Constraints are cleared so the jointed cargo can rotate freely with the magnet's body.
        locked.constraints = RigidbodyConstraints.None;

        _lockedJoint = _lockedObject.AddComponent<FixedJoint>();
        if (_shipController) {
            _shipController.GrappledRB = locked;
        }

        _lockedJoint.connectedBody = MagnetRigidbody;

        foreach (Collider maglock in _maglockColliders) {
            maglock.gameObject.SetActive(false);
        }

        LockedEvent.Invoke();
    }

    /// <summary>
    /// Unlock removes the locked object from the magnet, and destroys the lock joint.
    /// </summary>
    public void Unlock() {
        // Destroying a null joint reference is allowed, so Unlock also serves as the start-up
        // reset.
        Destroy(_lockedJoint);
        if (_shipController) {
            _shipController.GrappledRB = null;
        }

        _lockedJoint = null;

        if (_lockedObject) {
            _lockedObject.tag = "Grappleable";
            // Puts the cargo back onto the Y = 0 plane before the Y position and X/Z rotation are
            // frozen again.
            _lockedObject.transform.position = new Vector3(_lockedObject.transform.position.x, 0f,
                _lockedObject.transform.position.z);
            var rb = _lockedObject.GetComponent<Rigidbody>();
            _lockedGrappleable.CanGrapple = true;
            _lockedGrappleable = null;
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ |
                             RigidbodyConstraints.FreezePositionY;
        }

        _lockedObject = null;

        _maglock1 = false;
        _maglock2 = false;
        
        // Unlock leaves the magnet collider as it was; Activate turns it back on.
        Maglocked = false;

        foreach (Collider maglock in _maglockColliders) {
            maglock.gameObject.SetActive(false);
        }

        UnlockedEvent.Invoke();
    }

    public void Activate() {
        MagnetCollider.enabled = true;

        foreach (Collider maglock in _maglockColliders) {
            maglock.gameObject.SetActive(true);
        }

        ActivatedEvent.Invoke();
    }

    public void Deactivate() {
        MagnetCollider.enabled = false;
        DeactivatedEvent.Invoke();
    }

    public void Maglock1() {
        _maglock1 = true;
    }

    public void Maglock2() {
        _maglock2 = true;
    }

    /// <summary>
    /// ResetMaglocks makes the maglocks default to being off repeatedly when no maglock is detected, so it doesn't lock by accident. Uses a timer.
    /// </summary>
    private void ResetMaglocks() {
        _maglock1 = false;
        _maglock2 = false;
    }
    
    /// <summary>
    /// ButtonToggle provides an API for a button object, to toggle a magnet between its locking, and non-locking mode.
    /// </summary>
    public void ButtonToggle() {
        // Lets a button either release the cargo or re-arm the magnet.
        if (Maglocked) {
            Unlock();
        }
        else {
            Activate();
        }
    }
}

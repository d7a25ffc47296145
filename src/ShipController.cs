/*
 * Flies a physics ship from the input of Rewired's system player. In FixedUpdate, turn buttons add
 * yaw torque and thrust buttons add forward or backward force, each burning fuel while any
 * remains. With FCS on, whichever of linear or angular motion wasn't driven this step is damped.
 * Above its threshold the damping is a counter-force that costs fuel; below it the velocity is
 * simply halved. Update toggles FCS from its button and keeps the CoreReference sprite in sync,
 * and CanMove gates all physics.
 */
using UnityEngine;

public class ShipController : MonoBehaviour
{
    public float RotationalForce;
    public float ThrustForce;
    public float FuelUseOnThrust;
    public float FuelUseFCS;
    public float MaxAngularVelocity;
    public float MaxFuel;
    public float Fuel;

    public bool FCSOn;
    public float FCSVelocityThreshold;
    public float FCSAngularThreshold;
    public float FCSAngularKill;
    public float FCSVelocityKill;

    public Color FCSOffColour;
    public Color FCSOnColour;
    public Rigidbody GrappledRB;

    Rigidbody _rb;
    float _lastAngularVelocity;
    float _lastVelocity;
    bool _mainThrustersActive;
    bool _rcsThrustersActive;

    Rewired.Player _player;
    Rewired.Controller.Button _fcsButton;

    float _velocityChange;
    float _angularVelocityChange;

    float _noFuelLossTimer = 0.1f;
    float _noFuelLossTime;
    CoreReference _coreReference;

    EngineFX _engineFX;

    [HideInInspector]
    public bool CanMove = true;
    
    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        // The rigidbody's spin cap is set only here, so changing MaxAngularVelocity after Start
        // has no effect.
        _rb.maxAngularVelocity = MaxAngularVelocity;
        _player = Rewired.ReInput.players.SystemPlayer;
        _coreReference = GameObject.FindGameObjectWithTag("UI").GetComponent<CoreReference>();
        if (FCSOn)
        {
            // Only the "on" sprite is set here; when FCS starts off, the button keeps whatever
            // sprite it already shows.
            _coreReference.FCSButton.sprite = _coreReference.FCSOn;
        }
        _engineFX = GetComponent<EngineFX>();
    }

    void Update()
    {
        if (_player.GetButtonDown("FCS"))
        {
            if (FCSOn)
            {
                FCSOn = false;
                _coreReference.FCSButton.sprite = _coreReference.FCSOff;
            }
            else
            {
                FCSOn = true;
                _coreReference.FCSButton.sprite = _coreReference.FCSOn;
            }
        }
    }

    void FixedUpdate()
    {
        if (!CanMove)
        {
            return;
        }
        _noFuelLossTime += Time.deltaTime;
        float mass = 0;
        if (GrappledRB)
        {
            mass = GrappledRB.mass * _rb.mass;
        }
        else
        {
            mass = _rb.mass;
        }

        // Both flags are reset every step, so the FCS checks below react only to this step's
        // input.
        _mainThrustersActive = false;
        _rcsThrustersActive = false;
        _velocityChange = Mathf.Abs(_rb.velocity.magnitude - _lastVelocity);
        _angularVelocityChange = Mathf.Abs(_rb.angularVelocity.magnitude - _lastAngularVelocity);
        _lastVelocity = _rb.velocity.magnitude;
        _lastAngularVelocity = _rb.angularVelocity.magnitude;


        // Fuel is checked once, before any input is read. Each held button then subtracts its own
        // share, so fuel can drop below zero within a step; for example, thrust plus turn with
        // FuelUseOnThrust 2 over a 0.02 s step uses 0.08.
        if (Fuel > 0)
        {
            if (_player.GetButton("TurnLeft"))
            {
                // Torque is applied about world up, with left as negative yaw.
                _rb.AddTorque(-Vector3.up * RotationalForce, ForceMode.Force);
                _rcsThrustersActive = true;
                Fuel -= Time.deltaTime * FuelUseOnThrust;
            }
            if (_player.GetButton("TurnRight"))
            {
                _rb.AddTorque(Vector3.up * RotationalForce, ForceMode.Force);
                _rcsThrustersActive = true;
                Fuel -= Time.deltaTime * FuelUseOnThrust;
            }
            if (_player.GetButton("ThrustForward"))
            {
                // Relative force pushes along the ship's own forward axis, whereas the turn torque
                // uses world up.
                _rb.AddRelativeForce(Vector3.forward * ThrustForce, ForceMode.Force);
                _mainThrustersActive = true;
                Fuel -= Time.deltaTime * FuelUseOnThrust;

            }
            if (_player.GetButton("ThrustBackward"))
            {
                _rb.AddRelativeForce(-Vector3.forward * ThrustForce, ForceMode.Force);
                _mainThrustersActive = true;
                Fuel -= Time.deltaTime * FuelUseOnThrust;
            }
        }
        else
        {
            // With no fuel, engine effects are stopped and thruster visuals reset, and no thrust
            // or turning is applied.
            _engineFX.CanFire = false;
            _engineFX.ResetThrusters();
            
        }

        if (FCSOn)
        {
            if (Fuel > 0)
            {
                // Linear damping runs only when no main thruster fired this step, so it never
                // fights the player's thrust.
                if (!_mainThrustersActive)
                {
                    if (_rb.velocity.magnitude > FCSVelocityThreshold)
                    {
                        if (GrappledRB)
                        {
                            // A grappled body is damped against its own velocity with the same
                            // coefficient, at no extra fuel cost.
                            GrappledRB.AddForce(-GrappledRB.velocity * FCSVelocityKill);
                        }
                        Fuel -= Time.deltaTime * FuelUseFCS;
                        // The counter-force is proportional to velocity; for example,
                        // FCSVelocityKill 2 and velocity (3,0,0) give a force of (-6,0,0).
                        _rb.AddForce(-_rb.velocity * FCSVelocityKill);
                    }
                    else
                    {
                        // Below the threshold, speed halves every physics step at no fuel cost, so
                        // the ship quickly settles to almost zero.
                        _rb.velocity *= 0.5f;
                    }
                }

                if (!_rcsThrustersActive)
                {
                    if (_rb.angularVelocity.magnitude > FCSAngularThreshold)
                    {
                        if (GrappledRB)
                        {
                            GrappledRB.AddTorque(-GrappledRB.angularVelocity * FCSAngularKill);
                        }
                        Fuel -= Time.deltaTime * FuelUseFCS;
                        _rb.AddTorque(-_rb.angularVelocity * FCSAngularKill);
                    }
                    else
                    {
                        // Below the threshold, spin is halved each step in the same way.
                        _rb.angularVelocity *= 0.5f;
                    }
                }
            }
            else
            {
                // When FCS is on but fuel is gone, only the effects are disabled and no damping is
                // applied.
                _engineFX.CanFire = false;
            }
        }
    }
}

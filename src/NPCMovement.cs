/*
 * Steers a rigidbody ship toward Target along a NavMesh path using physics, with the NavMeshAgent
 * only planning the route. Every DecisionInterval seconds it aims at the agent's next steering
 * corner and applies torque to turn. It then either adds forward force or adjusts drag based on
 * distance. The destination is set once in Start, and the agent's position is synced to the body
 * at each decision.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCMovement : MonoBehaviour
{
    [Tooltip("How often to make a decision (turn, thrust).")]
    public float DecisionInterval = 0.5f;
    [Tooltip("The object to move towards.")]
    public Transform Target;
    [Tooltip("In degrees away from pointing at target. X: Won't attempt to turn below this. Y: Will thrust below this.")]
    public Vector2 TurnThreshold;
    [Tooltip("The point at which the ship begins to reverse.")]
    public float DistanceThreshold;
    [Tooltip("Below this rigidbody magnitude, the ship will stop thrusting at all.")]
    public float StopThreshold;
    [Tooltip("Multiplier for turn speed (Impulse).")]
    public float TurnThrust;
    [Tooltip("Multiplier for engine thrust (Force).")]
    public float EngineThrust;
    [Tooltip("Over this speed, the ship will not accelerate.")]
    public float SpeedThreshold;
    [Tooltip("How far away the ship looks for obstacles to avoid.")]
    public float AvoidanceRange;

    private float _decisionIntervalTimer;
    private Rigidbody _rb;
    private float _turnAmount;
    private Vector3 _direction;
    private bool _inDistanceThreshold;
    private Vector3[] _avoidanceRays;
    private NavMeshAgent _agent;

    private void Start()
    {
        _rb = GetComponent<Rigidbody>();
        _agent = GetComponent<NavMeshAgent>();
        // With its position, rotation and up-axis updates off, the agent plans paths but never
        // moves the transform; the rigidbody does that.
        _agent.updatePosition = false;
        _agent.updateRotation = false;
        _agent.updateUpAxis = false;
        // This is the only place a destination is set, so a Target assigned or moved later is not
        // re-pathed.
        if (Target)
        {
            _agent.SetDestination(Target.position);
        }
        _avoidanceRays = new Vector3[3];
    }

    private void Update()
    {
        _decisionIntervalTimer += Time.deltaTime;

        // Forces are added only on a decision frame. For example, with DecisionInterval 0.5 the
        // ship gets a single push about twice a second.
        if (_decisionIntervalTimer > DecisionInterval)
        {
            if (Target)
                Decision();
            _decisionIntervalTimer = 0;
        }
    }

    private void Decision()
    {
        // _direction points at the agent's next path corner, not at Target itself. Syncing
        // nextPosition to the body keeps the agent's progress along the path matched to the ship.
        _direction = _agent.steeringTarget - transform.position;
        _agent.nextPosition = transform.position;

        Turn();
        Thrust();
    }

    private void Thrust()
    {
        // Set distance from target
        float distance = Vector3.Distance(transform.position, Target.position);

        Vector3 engineForce = transform.forward * EngineThrust;

        // Once inside DistanceThreshold, the ship stays in this no-thrust state until it moves
        // back beyond the threshold. Drag rises as it closes: with threshold 20, SpeedThreshold 10
        // and distance 5, InverseLerp gives 0.75, so drag is 3.75.
        if (_inDistanceThreshold)
        {
            // Come to a graceful stop at a point near the target
            _rb.drag = Mathf.InverseLerp(DistanceThreshold, 0, distance) * (SpeedThreshold / 2);
            if (distance > DistanceThreshold)
            {
                _inDistanceThreshold = false;
            }

            return;
        }

        // Disable all thrust if close
        if (distance < DistanceThreshold)
        {
            _inDistanceThreshold = true;
            return;
        }

        // Increase drag the closer the steering target
        _rb.drag = Mathf.InverseLerp(DistanceThreshold, 0, Vector3.Distance(transform.position, _agent.steeringTarget)) *
                   (SpeedThreshold / 5);

        // _turnAmount is the value Turn left, which was already multiplied by TurnThrust when it
        // exceeded TurnThreshold.x.
        if (_turnAmount < TurnThreshold.y && _turnAmount > -TurnThreshold.y)
        {
            _rb.AddForce(engineForce);
        }
    }

    private void Turn()
    {
        _turnAmount = CalculateTurnAmount();

        // If not pointed towards target, act uninterruptible and just turn to point towards target
        if (_turnAmount > TurnThreshold.x || _turnAmount < -TurnThreshold.x)
        {
            _turnAmount *= TurnThrust;
            _rb.AddTorque(Vector3.up * _turnAmount, ForceMode.Impulse);
        }
        else
        {
            // Turn around if about face
            if (Vector3.Dot(transform.forward, _direction) < 0)
                _rb.AddTorque(Vector3.up * 30, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// The result is the Y component of forward × direction, which equals |direction| times the
    /// sine of the angle, not degrees. For forward (0,0,1) and direction (10,0,0) it is 10, and a
    /// positive value turns the ship right about up.
    /// </summary>
    private float CalculateTurnAmount()
    {
        Vector3 cross = Vector3.Cross(transform.forward, _direction);
        return Vector3.Dot(cross, Vector3.up);
    }
}

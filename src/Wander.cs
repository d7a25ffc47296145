/*
 * Makes a NavMeshAgent wander between objects tagged NPCWaypoint. It starts at a random waypoint
 * with a randomised height offset and speed. Whenever it comes within 10 units plus the offset's
 * size of its destination, it picks a new random waypoint.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class Wander : MonoBehaviour
{
    private Transform target;
    private NavMeshAgent agent;
    private GameObject[] _waypoints;

    private void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        _waypoints = GameObject.FindGameObjectsWithTag("NPCWaypoint");
        // At least one waypoint is needed; the int Random.Range max is exclusive, so every index
        // can be chosen.
        transform.position = _waypoints[Random.Range(0, _waypoints.Length)].transform.position;

        agent.baseOffset += Random.Range(-10f, 5f);
        agent.speed += Random.Range(-5f, 5f);
        // For example, a base speed of 3 with −5 added gives −2, which the clamp raises to 0.5.
        agent.speed = Mathf.Clamp(agent.speed, 0.5f, 100f);
        agent.nextPosition = transform.position;
    }

    private void Update()
    {
        if (Vector3.Distance(agent.nextPosition, agent.destination) <= 10f + Mathf.Abs(agent.baseOffset))
        {
            agent.SetDestination(_waypoints[Random.Range(0, _waypoints.Length)].transform.position);
        }
    }
}

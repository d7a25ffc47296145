// Stand-in for Cinemachine: virtual cameras with priorities, the brain's active camera, and the
// body components the scripts read and write (tracked dolly, transposer) on the camera's object.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public float m_Time;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend;

        /// <summary>The enabled, active virtual camera with the highest Priority.</summary>
        public ICinemachineCamera ActiveVirtualCamera =>
            FindObjectsOfType<CinemachineVirtualCamera>().Where(c => c.enabled).OrderByDescending(c => c.Priority).FirstOrDefault();
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        public int Priority = 10;

        public GameObject VirtualCameraGameObject => gameObject;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }

    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public float m_PathPosition;
    }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset;
    }

    public class CinemachineSmoothPath : MonoBehaviour
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
        }

        public Waypoint[] m_Waypoints;
    }
}

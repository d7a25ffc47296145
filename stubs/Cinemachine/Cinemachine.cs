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

        /// <summary>
        /// The enabled, active virtual camera with the highest Priority; among equals, the one whose
        /// priority was set, or that was enabled, most recently.
        /// </summary>
        public ICinemachineCamera ActiveVirtualCamera =>
            FindObjectsOfType<CinemachineVirtualCamera>().Where(c => c.enabled).OrderByDescending(c => c.Priority)
                .ThenByDescending(c => c.activatedAt).FirstOrDefault();
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        static int _activations;
        internal int activatedAt;
        int _priority = 10;

        public int Priority
        {
            get => _priority;
            set
            {
                _priority = value;
                activatedAt = ++_activations;
            }
        }

        void OnEnable() => activatedAt = ++_activations;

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
        public struct Waypoint { }

        public Waypoint[] m_Waypoints;
    }
}

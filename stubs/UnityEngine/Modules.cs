// Stand-ins for the UnityEngine namespaces the scripts use beside the core: UI, Events, AI,
// Animations, Analytics, Rendering.PostProcessing, Serialization, Assertions and EventSystems.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>An inspector event: the scene's wired calls and the listeners added at run time.</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (var call in _calls.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable = true;
        /// <summary>
        /// Null until assigned here, whereas Unity's Button creates its own onClick event.
        /// </summary>
        public ButtonClickedEvent onClick;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.AI
{
    /// <summary>No navmesh: the steering target is the destination, and nextPosition moves toward it.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float baseOffset;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool updateUpAxis = true;
        Vector3? _destination;
        Vector3? _nextPosition;

        /// <summary>Until one is set, the agent's own position, as for an agent with no path.</summary>
        public Vector3 destination => _destination ?? nextPosition;

        public Vector3 steeringTarget => destination;

        public Vector3 nextPosition
        {
            get => _nextPosition ?? transform.position;
            set => _nextPosition = value;
        }

        /// <summary>
        /// Always returns true and keeps the target as given, whereas Unity's returns false when no
        /// path can be set.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        /// <summary>
        /// Moves straight at constant speed with no acceleration, stopping distance or turning;
        /// baseOffset and updateRotation have no effect here.
        /// </summary>
        void Update()
        {
            var offset = destination - nextPosition;
            var step = speed * Time.deltaTime;
            nextPosition = offset.magnitude <= step ? destination : nextPosition + offset.normalized * step;
            if (updatePosition) transform.position = nextPosition;
        }
    }
}

namespace UnityEngine.Animations
{
    public class AimConstraint : Behaviour { }
}

namespace UnityEngine.Analytics
{
    /// <summary>Prints each event with its data.</summary>
    public static class AnalyticsEvent
    {
        public static void LevelStart(string levelName, int levelIndex) => Send("LevelStart", levelName, levelIndex, null);

        public static void LevelComplete(string levelName, int levelIndex, IDictionary<string, object> eventData) =>
            Send("LevelComplete", levelName, levelIndex, eventData);

        public static void LevelFail(string levelName, int levelIndex, IDictionary<string, object> eventData) =>
            Send("LevelFail", levelName, levelIndex, eventData);

        static void Send(string name, string levelName, int levelIndex, IDictionary<string, object> data) =>
            Console.WriteLine($"Analytics {name}: {levelName} ({levelIndex})" +
                              (data == null ? "" : " " + string.Join(", ", data.Select(p => $"{p.Key}={p.Value}"))));
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : Behaviour { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

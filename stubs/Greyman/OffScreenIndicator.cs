// Stand-in for Greyman's OffScreenIndicator: nothing is drawn; it keeps the tracked transforms
// with their indicator ids.
using System.Collections.Generic;
using UnityEngine;

namespace Greyman
{
    public class OffScreenIndicator : MonoBehaviour
    {
        /// <summary>The stand-in's own record: each tracked transform with its indicator id.</summary>
        public readonly Dictionary<Transform, int> Tracked = new Dictionary<Transform, int>();

        public void AddIndicator(Transform target, int indicatorID) => Tracked[target] = indicatorID;

        public void RemoveIndicator(Transform target) => Tracked.Remove(target);
    }
}

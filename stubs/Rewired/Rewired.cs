// Stand-in for Rewired: the system player's actions, held and released by the host.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            public Player SystemPlayer { get; } = new Player();
        }
    }

    public class Player
    {
        /// <summary>Each held action with the frame it went down in.</summary>
        internal static readonly Dictionary<string, int> Held = new Dictionary<string, int>();

        public bool GetButton(string actionName) => Held.ContainsKey(actionName);
        public bool GetButtonDown(string actionName) => Held.TryGetValue(actionName, out var frame) && frame == Time.frameCount;
        public bool GetAnyButton() => Held.Count > 0;
    }

    public class Controller
    {
        public class Button { }
    }
}

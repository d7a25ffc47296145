// Stand-ins for UnityEngine's plain components and device classes: Renderer, Material, Light,
// ParticleSystem, LineRenderer, AudioSource, Camera, CanvasGroup, Input, Touch and Screen. Nothing
// is drawn or heard: each keeps what is set on it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, Vector2> Offsets = new Dictionary<string, Vector2>();

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string name) => Colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => Colors[name] = value;
        public Vector2 GetTextureOffset(string name) => Offsets.TryGetValue(name, out var v) ? v : new Vector2(0, 0);
        public void SetTextureOffset(string name, Vector2 value) => Offsets[name] = value;
    }

    public class Renderer : Component
    {
        Material _material;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material
        {
            get => _material ? _material : _material = new Material();
            set => _material = value;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        float _startSpeed = 5;

        public MainModule main => new MainModule { System = this };

        public struct MainModule
        {
            internal ParticleSystem System;

            public float startSpeed
            {
                get => System._startSpeed;
                set => System._startSpeed = value;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        readonly Vector3[] _positions = new Vector3[2];

        /// <summary>
        /// Holds exactly two positions and has no positionCount as Unity's LineRenderer does, so an
        /// index other than 0 or 1 throws IndexOutOfRangeException here.
        /// </summary>
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The stand-in's own record of the clips played.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum DeviceOrientation { Unknown, Portrait, LandscapeLeft, LandscapeRight }

    public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

    /// <summary>The device's touches and orientation, as the host sets them.</summary>
    public static class Input
    {
        public static int touchCount => Host.Touches.Count;
        public static Touch GetTouch(int index) => Host.Touches[index];
        public static DeviceOrientation deviceOrientation => Host.DeviceOrientation;
    }

    public static class Screen
    {
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Treats position as the rectangle's centre and sizeDelta as its size in screen units,
        /// ignoring pivot, rotation, scale and any canvas camera, all of which Unity's version
        /// takes into account.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var centre = rect.position;
            return Mathf.Abs(screenPoint.x - centre.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(screenPoint.y - centre.y) <= rect.sizeDelta.y / 2;
        }
    }
}

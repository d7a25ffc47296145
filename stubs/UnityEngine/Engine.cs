// Stand-in for the Unity player loop: scenes in build order, the frame (Start, fixed steps with
// physics, Update, timers, coroutines, tweens, LateUpdate, destroys), Time, PlayerPrefs,
// Application and Debug. Host is the stand-in's own entry, not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own entry (not part of Unity): the host registers the build's scenes, loads the
    /// first, runs frames and plays the device (held Rewired actions, touches, orientation).
    /// </summary>
    public static class Host
    {
        const float FrameTime = 1f / 30;

        /// <summary>Adds a scene to the build, or gives a registered name a new builder.</summary>
        public static void RegisterScene(string name, Action build)
        {
            var index = Engine.IndexOf(name);
            if (index < 0) Engine.Build.Add((name, build));
            else Engine.Build[index] = (name, build);
        }

        public static void LoadFirstScene() => SceneManager.LoadScene(0);

        public static void Frame() => Engine.Frame(FrameTime);

        /// <summary>Runs frames at 30 a second for the given seconds.</summary>
        public static void Run(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        /// <summary>A GameObject kept out of every scene, to be copied with Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.ownScene = null;
            return go;
        }

        public static void Hold(string action) => Rewired.Player.Held[action] = Time.frameCount + 1;

        public static void Release(string action) => Rewired.Player.Held.Remove(action);

        public static readonly List<Touch> Touches = new List<Touch>();

        public static DeviceOrientation DeviceOrientation;

        /// <summary>Forgets every scene, object, save, timer and input, for a fresh start.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Touches.Clear();
            DeviceOrientation = DeviceOrientation.Unknown;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Rewired.Player.Held.Clear();
            PlayerPrefs.DeleteAll();
            LeanTween.cancelAll();
            Application.targetFrameRate = -1;
        }
    }

    internal class SceneData
    {
        public string Name;
        public int BuildIndex;
    }

    internal static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due, Repeat;
        }

        internal static readonly List<(string Name, Action Build)> Build = new List<(string, Action)>();
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1 };
        internal static SceneData Active, Building;
        static readonly List<(int Index, LoadSceneMode Mode, AsyncOperation Op)> PendingLoads = new List<(int, LoadSceneMode, AsyncOperation)>();

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<(Object Target, float At)> Destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        static float _fixedTime;

        internal static SceneData SceneForNew => Building ?? Active;

        internal static void Reset()
        {
            foreach (var o in Objects) o.destroyed = true;
            foreach (var c in Components) c.destroyed = true;
            Build.Clear();
            Loaded.Clear();
            PendingLoads.Clear();
            Objects.Clear();
            Components.Clear();
            Destroys.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Physics.Overlaps.Clear();
            Active = Building = null;
            Time.time = 0;
            Time.frameCount = 0;
            _fixedTime = 0;
        }

        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.time += dt;
            Time.deltaTime = dt;

            LoadPending();
            foreach (var c in Live()) StartOnce(c);

            while (_fixedTime + Physics.Step <= Time.time + 1e-5f)
            {
                _fixedTime += Physics.Step;
                // Unlike Unity, where Time.time inside FixedUpdate reads the fixed-step time,
                // Time.time here keeps the frame's value through every fixed step; only deltaTime
                // switches to the step.
                Time.deltaTime = Physics.Step;
                Broadcast("FixedUpdate");
                Physics.Simulate();
                Time.deltaTime = dt;
            }

            Broadcast("Update");
            RunInvokes();
            RunCoroutines(false);
            LeanTween.Update();

            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }

        static IEnumerable<Component> Live() => Components.ToList().Where(c =>
            !c.destroyed && c.awoken && c.gameObject.Scene != null && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled));

        static void StartOnce(Component c)
        {
            if (c.started || c.destroyed) return;
            c.started = true;
            Call(c, "Start");
        }

        static void Broadcast(string message)
        {
            foreach (var c in Live())
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy || c is Behaviour { enabled: false }) continue;
                StartOnce(c);
                Call(c, message);
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Calls a message method found by name, private ones included, as Unity does.</summary>
        internal static void Call(Object target, string name, params object[] args)
        {
            var type = target.GetType();
            if (!Methods.TryGetValue((type, name, args.Length), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                Methods[(type, name, args.Length)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake, then OnEnable, once the object is in a scene that is not still being built and active.</summary>
        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed || c is Transform) return;
            var scene = c.gameObject.Scene;
            if (scene == null || scene == Building || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Fill(c, 0);
            Call(c, "Awake");
            if (c is Behaviour { enabled: true } && !c.destroyed) Call(c, "OnEnable");
        }

        internal static void Activated(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour { enabled: true }) Call(c, "OnEnable");
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            }
        }

        // ---- Serialization: the fields Unity's serializer would fill and Instantiate would copy ----

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Only public fields are taken. Unity also serializes private fields marked
            // SerializeField, while a copy made here leaves those at the values its constructor
            // gave.
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) &&
            t.Namespace?.StartsWith("System") != true && t.GetConstructor(Type.EmptyTypes) != null;

        /// <summary>Null arrays and lists become empty, null serializable classes new instances, null strings "".</summary>
        internal static void Fill(object target, int depth)
        {
            if (depth > 8) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (IsSerializableClass(type)) value = Activator.CreateInstance(type);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsSerializableClass(type)) Fill(value, depth + 1);
                else if (value is Array array && IsSerializableClass(type.GetElementType()))
                {
                    for (var i = 0; i < array.Length; i++)
                    {
                        if (array.GetValue(i) == null) array.SetValue(Activator.CreateInstance(type.GetElementType()), i);
                        Fill(array.GetValue(i), depth + 1);
                    }
                }
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, parent, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source && source is not Transform)
                {
                    foreach (var f in SerializedFields(source.GetType())) f.SetValue(pair.Value, CloneValue(f.GetValue(source), map));
                }
            }
            foreach (var c in map.Values.OfType<Component>().ToList()) Wake(c);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            if (original.transform is RectTransform) go.AddRaw(typeof(RectTransform));
            go.SetActive(original.activeSelf);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.components.Where(c => c is not Transform && !c.destroyed))
            {
                var cc = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
            }
            foreach (Transform child in original.transform) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            // A field of a type that is neither a serializable class, a list nor an array, such as
            // a Dictionary, is handed over by reference, so copy and original share it. Unity does
            // not serialize such a field, so its copy keeps what its own constructor made.
            if (!IsSerializableClass(value.GetType())) return value;
            var clone = Activator.CreateInstance(value.GetType());
            foreach (var f in SerializedFields(value.GetType())) f.SetValue(clone, CloneValue(f.GetValue(value), map));
            return clone;
        }

        // ---- Scenes ----

        internal static int IndexOf(string name) =>
            Build.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= Build.Count)
            {
                Debug.LogError($"Scene {index} couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            PendingLoads.Add((index, mode, op));
            return op;
        }

        static void LoadPending()
        {
            var loads = PendingLoads.ToList();
            PendingLoads.Clear();
            foreach (var (index, mode, op) in loads)
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var scene in Loaded.ToList()) Unload(scene);
                    Physics.Overlaps.Clear();
                }
                var data = new SceneData { Name = Build[index].Name, BuildIndex = index };
                Loaded.Add(data);
                if (mode == LoadSceneMode.Single || Active == null) Active = data;
                Building = data;
                try
                {
                    Build[index].Build();
                }
                finally
                {
                    Building = null;
                }
                foreach (var c in Components.ToList().Where(c => c.gameObject.Scene == data)) Wake(c);
                op.isDone = true;
            }
        }

        internal static void Unload(SceneData scene)
        {
            foreach (var go in Objects.ToList().Where(o => !o.destroyed && o.transform.parent is null && o.ownScene == scene)) DestroyNow(go);
            Loaded.Remove(scene);
            if (Active == scene) Active = Loaded.FirstOrDefault();
        }

        // ---- Destroy ----

        static void RunDestroys()
        {
            foreach (var d in Destroys.ToList().Where(d => d.At <= Time.time + 1e-4f))
            {
                Destroys.Remove(d);
                DestroyNow(d.Target);
            }
            Components.RemoveAll(c => c.destroyed);
            Objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>
        /// Destroying here calls neither OnDisable nor OnDestroy, which Unity sends to the
        /// behaviours of a destroyed object.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        // ---- Invoke and coroutines ----

        static void RunInvokes()
        {
            foreach (var i in Invokes.ToList())
            {
                if (i.Owner.destroyed)
                {
                    Invokes.Remove(i);
                    continue;
                }
                if (i.Due > Time.time + 1e-5f) continue;
                if (i.Repeat > 0) i.Due += i.Repeat;
                else Invokes.Remove(i);
                Call(i.Owner, i.Method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Routine = routine };
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.LastStep = Time.frameCount;
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Coroutines.Remove(co);
                return;
            }
            co.Wait = co.Routine.Current;
            if (co.Wait is WaitForSeconds w) co.ResumeAt = Time.time + w.Seconds;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (!Coroutines.Contains(co)) continue;
                if (co.Owner.destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    Coroutines.Remove(co);
                    continue;
                }
                // Any other yielded value, such as a Coroutine or a nested IEnumerator, resumes on
                // the next frame, while Unity waits for that coroutine to finish.
                var ready = co.Wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    _ when endOfFrame || co.LastStep == Time.frameCount => false,
                    WaitForSeconds => Time.time + 1e-4f >= co.ResumeAt,
                    AsyncOperation op => op.isDone,
                    _ => true
                };
                if (ready) Step(co);
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Wait;
        internal float ResumeAt;
        internal int LastStep;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        internal static int frameCount { get; set; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are gone when the process ends, while Unity writes
        /// PlayerPrefs to disk.
        /// </summary>
        static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
    }

    public static class Application
    {
        /// <summary>
        /// Host steps every frame at 1/30 second whatever this holds, while Unity's player paces
        /// frames by it.
        /// </summary>
        public static int targetFrameRate = -1;

        /// <summary>
        /// Only prints the address to the console, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        internal static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData Data;

        public string name => Data?.Name;
        public int buildIndex => Data?.BuildIndex ?? -1;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.Loaded.Count;

        public static void LoadScene(string sceneName) => LoadScene(Engine.IndexOf(sceneName));
        public static void LoadScene(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) =>
            Engine.QueueLoad(Engine.IndexOf(sceneName), mode);

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Objects are destroyed at once and a finished operation comes back, where Unity
            // unloads over later frames.
            Engine.Unload(scene.Data);
            return new AsyncOperation { isDone = true };
        }

        public static Scene GetActiveScene() => new Scene { Data = Engine.Active };

        public static bool SetActiveScene(Scene scene)
        {
            if (!Engine.Loaded.Contains(scene.Data)) return false;
            Engine.Active = scene.Data;
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene { Data = Engine.Loaded[index] };

        public static Scene GetSceneByName(string name) =>
            new Scene { Data = Engine.Loaded.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) };
    }
}

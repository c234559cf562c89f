// Plain stand-in for the Unity engine (the host, not rebuilt): the host-side calls that Unity itself has not,
// the frame loop, messages, scene loads, prefabs and destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Scene name to the builder that lays out its objects.</summary>
        public static readonly Dictionary<string, Action> Scenes = new();

        /// <summary>Resources path to asset, for Resources.Load.</summary>
        public static readonly Dictionary<string, Object> Resources = new();

        private static readonly List<GameObject> _objects = new();
        private static readonly List<Object> _doomed = new();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new();
        private static readonly MainThreadContext _context = new();
        private static string _sceneToLoad;
        private static bool _building;

        public static bool QuitRequested { get; internal set; }
        internal static string SceneName { get; private set; } = "";

        /// <summary>A GameObject in no scene: it gets no messages and is not found.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Unregister(prefab);
            return prefab;
        }

        /// <summary>Sets a serialized field, as a scene file would.</summary>
        public static void Set(object target, string fieldName, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(fieldName, Members);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        /// <summary>
        /// One frame of 0.02 s: Awake and Start, FixedUpdate, physics, Update, UniTask continuations,
        /// LateUpdate, tweens, destruction, then a scene load that was asked for.
        /// </summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            Time.frameCount++;
            AwakeAll();
            foreach (var component in Live<Behaviour>().Where(c => !c._started && c.enabled))
            {
                component._started = true;
                Send(component, "Start");
            }
            // FixedUpdate and the physics step run exactly once per Frame, unlike Unity, where
            // they run zero or more times per frame as fixed time builds up.
            Broadcast("FixedUpdate");
            Physics2D.Step();
            Broadcast("Update");
            PlayerLoop.Tick();
            Broadcast("LateUpdate");
            DOTween.Tick();
            foreach (var obj in _doomed.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    Kill(gameObject);
                }
                else if (obj is Component component && !component.Dead)
                {
                    // OnDestroy reaches the component even if it never woke, unlike Unity, which
                    // sends OnDestroy only to objects that were once active.
                    Send(component, "OnDestroy");
                    component._destroyed = true;
                    component.gameObject._components.Remove(component);
                }
            }
            _doomed.Clear();
            if (_sceneToLoad != null)
            {
                LoadNow();
            }
        }

        public static void Run(float seconds)
        {
            for (var i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>A fresh engine: no objects, time 0, no tweens, tasks, held keys or quit; scenes and resources stay.</summary>
        public static void Reset()
        {
            foreach (var gameObject in _objects)
            {
                gameObject._destroyed = true;
            }
            _objects.Clear();
            _doomed.Clear();
            _sceneToLoad = null;
            SceneName = "";
            QuitRequested = false;
            Time.frameCount = 0;
            Random.Seed();
            PlayerLoop.Clear();
            DOTween.Clear();
            InputSystem.InputSystem.Reset();
            Physics2D.Reset();
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        internal static void Register(GameObject gameObject)
        {
            gameObject._inScene = true;
            _objects.Add(gameObject);
        }

        internal static void Unregister(GameObject gameObject)
        {
            foreach (var part in Tree(gameObject))
            {
                part._inScene = false;
                _objects.Remove(part);
            }
        }

        /// <summary>Components of active objects in the scene, in creation order.</summary>
        internal static List<T> Live<T>() =>
            _objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).Where(c => !c.Dead).OfType<T>().ToList();

        /// <summary>Outside a scene build, a component added to an active scene object wakes at once.</summary>
        internal static void Added(Component component)
        {
            if (!_building && component.gameObject._inScene && component.gameObject.activeInHierarchy)
            {
                Wake(component);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj)
            {
                _doomed.Add(obj);
            }
        }

        internal static void LoadScene(string sceneName)
        {
            if (Scenes.ContainsKey(sceneName))
            {
                _sceneToLoad = sceneName;
            }
            else
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            }
        }

        /// <summary>
        /// Copies the original with its children; fields that referred inside the original point at the copy's parts.
        /// </summary>
        internal static GameObject Instantiate(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var building = _building;
            _building = true;
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(original, null, copies);
            _building = building;
            foreach (var component in copies.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Members))
                    {
                        // Only a field that holds an Object itself is pointed at the copy; a
                        // reference inside an array or list keeps the original, whereas Unity
                        // remaps serialized arrays and lists too.
                        if (field.GetValue(component) is Object target && copies.TryGetValue(target, out var replacement))
                        {
                            field.SetValue(component, replacement);
                        }
                    }
                }
            }
            copy.transform.position = position ?? copy.transform.position;
            copy.transform.rotation = rotation ?? copy.transform.rotation;
            if (!building)
            {
                foreach (var component in Tree(copy).Where(g => g.activeInHierarchy).SelectMany(g => g._components).ToList())
                {
                    Wake(component);
                }
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, _active = original._active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original._components.Where(c => c is not Transform))
            {
                var clone = (Component)component.Clone();
                clone._awoken = clone._started = false;
                copy._components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform._children.ToList())
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void LoadNow()
        {
            var sceneName = _sceneToLoad;
            _sceneToLoad = null;
            foreach (var root in _objects.Where(o => o.transform.parent == null && !o._kept).ToList())
            {
                Kill(root);
            }
            SceneName = sceneName;
            Debug.Log($"[scene] {sceneName}");
            _building = true;
            try
            {
                Scenes[sceneName]();
            }
            finally
            {
                _building = false;
            }
            AwakeAll();
        }

        private static IEnumerable<GameObject> Tree(GameObject gameObject) =>
            new[] { gameObject }.Concat(gameObject.transform._children.ToList().SelectMany(child => Tree(child.gameObject)));

        private static void Kill(GameObject gameObject)
        {
            foreach (var part in Tree(gameObject).Where(g => !g._destroyed).ToList())
            {
                foreach (var component in part._components.Where(c => c._awoken))
                {
                    Send(component, "OnDestroy");
                }
                part._destroyed = true;
                _objects.Remove(part);
            }
        }

        private static void AwakeAll()
        {
            foreach (var component in Live<Component>().Where(c => !c._awoken))
            {
                Wake(component);
            }
        }

        private static void Wake(Component component)
        {
            if (component._awoken) return;
            component._awoken = true;
            Send(component, "Awake");
        }

        private static void Broadcast(string message)
        {
            foreach (var component in Live<MonoBehaviour>().Where(c => c._started))
            {
                if (component.enabled && component.gameObject.activeInHierarchy && !component.Dead)
                {
                    Send(component, message);
                }
            }
        }

        /// <summary>Sends a message to every enabled script of the object.</summary>
        internal static void SendAll(GameObject gameObject, string message, object argument)
        {
            foreach (var component in gameObject._components.OfType<MonoBehaviour>().Where(c => c.enabled && c._started).ToList())
            {
                Send(component, message, argument);
            }
        }

        /// <summary>Calls the script's own method of that name, private or not; an exception is logged, as Unity does.</summary>
        private static void Send(Component component, string message, object argument = null)
        {
            if (component is not MonoBehaviour) return;
            var key = (component.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, Members);
                }
                _messages[key] = method;
            }
            try
            {
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Runs posted work in place, as Unity's main thread does; an async void method's exception is logged.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                try
                {
                    // The callback runs at once, inside Post, whereas Unity's main-thread context
                    // queues posted work and runs it later in the player loop.
                    callback(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

// Plain stand-in for the Unity engine (the host, not rebuilt): objects, components and the transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public string name
        {
            get => this is Component component ? component.gameObject.name : _name;
            // On a component this stub sets a name that is never read, unlike Unity, where setting
            // it renames the GameObject.
            set => _name = value;
        }

        internal virtual bool Dead => _destroyed;

        public static implicit operator bool(Object obj) => obj is not null && !obj.Dead;

        public static T FindFirstObjectByType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();

        public static T FindAnyObjectByType<T>() where T : Object => FindFirstObjectByType<T>();

        /// <summary>
        /// sortMode is ignored in this stub; Unity sorts the result by instance id when InstanceID
        /// is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Engine.Live<T>().ToArray();

        public static GameObject Instantiate(GameObject original) => Engine.Instantiate(original, null, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Instantiate(original, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            // This stub keeps the root of a child object; Unity keeps only root objects and warns
            // for any other.
            gameObject.transform.root.gameObject._kept = true;
        }

        internal Object Clone() => (Object)MemberwiseClone();

        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _active = true;
        internal bool _kept;
        internal bool _inScene;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform?.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            transform = (Transform)AddComponent(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            foreach (var type in components.Where(type => !typeof(Transform).IsAssignableFrom(type)))
            {
                AddComponent(type);
            }
        }

        public static GameObject FindWithTag(string tag) =>
            Engine.Live<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.tag == tag);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() => _components.Where(c => !c.Dead).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value) => _active = value;
    }

    public class Component : Object
    {
        internal bool _awoken;
        internal bool _started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool Dead => _destroyed || gameObject._destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public enum Space
    {
        World,
        Self
    }

    /// <summary>
    /// Plain hierarchy: a child's position is its parent's position plus its local position.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> _children = new();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform root => parent ? parent.root : this;

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public void SetParent(Transform newParent)
        {
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            if (newParent && !newParent.gameObject._inScene)
            {
                Engine.Unregister(gameObject);
            }
        }

        /// <summary>
        /// relativeTo is ignored in this stub, so the move is always along world axes; Unity moves
        /// along the object's own axes for Space.Self.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) => position += translation;
    }

    public class RectTransform : Transform
    {
    }
}

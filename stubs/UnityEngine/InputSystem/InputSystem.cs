// Plain stand-in for Unity's Input System (part of the engine stand-in): reads an .inputactions JSON asset, enables
// and disables its maps, and plays the keyboard and mouse from the host's Press, Release and Point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset
    {
        public InputActionMap[] actionMaps { get; private set; }

        public static InputActionAsset FromJson(string json)
        {
            var maps = JsonDocument.Parse(json).RootElement.GetProperty("maps");
            return new InputActionAsset { actionMaps = maps.EnumerateArray().Select(map => new InputActionMap(map)).ToArray() };
        }
    }

    public class InputActionMap
    {
        public string name { get; }
        public InputAction[] actions { get; }
        public bool enabled { get; private set; }

        internal InputActionMap(JsonElement map)
        {
            name = map.GetProperty("name").GetString();
            actions = map.GetProperty("actions").EnumerateArray()
                .Select(action => new InputAction(action.GetProperty("name").GetString(), action.GetProperty("type").GetString()))
                .ToArray();
            foreach (var binding in map.GetProperty("bindings").EnumerateArray())
            {
                // Composite entries are skipped and each part is bound as a plain -1 or +1 in this
                // stub; in Unity the composite itself combines its parts into one value, such as a
                // Vector2 for a 2DVector composite.
                if (Flag(binding, "isComposite")) continue;
                // A part of a 1DAxis composite gives -1 for its negative side and +1 for its positive side.
                var value = Flag(binding, "isPartOfComposite") && binding.GetProperty("name").GetString() == "negative" ? -1f : 1f;
                FindAction(binding.GetProperty("action").GetString(), true)._bindings.Add((binding.GetProperty("path").GetString(), value));
            }
        }

        private static bool Flag(JsonElement element, string property) =>
            element.TryGetProperty(property, out var flag) && flag.GetBoolean();

        /// <summary>
        /// Only an exact action name matches in this stub; Unity's FindAction also accepts an
        /// action's id and ignores case.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            actions.FirstOrDefault(a => a.name == actionNameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"No action named '{actionNameOrId}' in map '{name}'") : null);

        /// <summary>Like Unity's initial state check, a Value action whose control is away from its default performs at once.</summary>
        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem._enabledMaps.Add(this);
            foreach (var action in actions.Where(a => a._type == "Value"))
            {
                foreach (var (path, value) in action._bindings)
                {
                    if (InputSystem.Read(path, value) is { } current) action.Perform(current);
                }
            }
        }

        /// <summary>Cancels the actions that are in progress.</summary>
        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem._enabledMaps.Remove(this);
            foreach (var action in actions)
            {
                action.Cancel();
            }
        }
    }

    public class InputAction
    {
        internal readonly List<(string path, float value)> _bindings = new();
        internal readonly string _type;
        private bool _inProgress;

        public string name { get; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        internal InputAction(string name, string type)
        {
            this.name = name;
            _type = type;
        }

        internal void Perform(object value)
        {
            _inProgress = true;
            performed?.Invoke(new CallbackContext(value));
        }

        internal void Cancel()
        {
            if (!_inProgress) return;
            _inProgress = false;
            canceled?.Invoke(new CallbackContext(null));
        }

        public readonly struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(object value) => _value = value;

            /// <summary>
            /// A type that does not match the stored value gives default in this stub, unlike
            /// Unity, which throws an InvalidOperationException.
            /// </summary>
            public T ReadValue<T>() where T : struct => _value is T value ? value : default;
        }
    }

    /// <summary>The devices, played by the host: keys and buttons by control path, and the mouse position.</summary>
    public static class InputSystem
    {
        private const string Pointer = "<Mouse>/position";
        internal static readonly List<InputActionMap> _enabledMaps = new();
        private static readonly HashSet<string> _held = new();
        private static Vector2 _pointer = new(Screen.width / 2f, Screen.height / 2f);

        public static void Press(string path)
        {
            _held.Add(path);
            foreach (var (action, value) in Bound(path)) action.Perform(value);
        }

        public static void Release(string path)
        {
            _held.Remove(path);
            foreach (var (action, _) in Bound(path)) action.Cancel();
        }

        public static void Point(float x, float y)
        {
            _pointer = new Vector2(x, y);
            foreach (var (action, _) in Bound(Pointer)) action.Perform(_pointer);
        }

        /// <summary>The control's value for a binding, or null while it is at its default.</summary>
        internal static object Read(string path, float value) =>
            path == Pointer ? (_pointer.x != 0f || _pointer.y != 0f ? _pointer : null) : _held.Contains(path) ? value : null;

        internal static void Reset()
        {
            foreach (var map in _enabledMaps.ToList()) map.Disable();
            _held.Clear();
            _pointer = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        private static List<(InputAction, float)> Bound(string path) =>
            _enabledMaps.SelectMany(map => map.actions)
                .SelectMany(action => action._bindings.Where(b => b.path == path).Select(b => (action, b.value)))
                .ToList();
    }
}

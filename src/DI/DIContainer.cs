/*
 * Keeps one service instance per type key on an object that survives scene loads. Register keeps
 * the first instance given for a type and only warns on later ones. Resolve casts the stored
 * instance back, or throws when nothing is registered for that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Code.DI
{
    public class DIContainer : MonoBehaviour
    {
        private readonly Dictionary<Type, object> _services = new();

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void Register<T>(T service)
        {
            // The key is the generic argument, not the runtime type, so a service registered as
            // IInputService is found only by Resolve<IInputService>().
            var type = typeof(T);
            if (!_services.TryAdd(type, service))
            {
                Debug.LogWarning($"Service {type} is already registered.");
            }
        }

        public T Resolve<T>()
        {
            var type = typeof(T);
            if (_services.TryGetValue(type, out object service))
            {
                return (T)service;
            }
            throw new Exception($"Service {type} not found.");
        }
    }
}

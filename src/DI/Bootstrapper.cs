/*
 * Creates a persistent DI container object at startup and registers an input service built from
 * the assigned input asset, plus a new health container.
 */
using Code.Gameplay;
using Code.Input;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.InputSystem;

namespace Code.DI
{
    public class Bootstrapper : MonoBehaviour
    {
        [SerializeField] InputActionAsset inputActionAsset;
        
        private void Awake()
        {
            // AddComponent runs the container's Awake at once, so the container is marked to
            // outlive scene loads before any service is registered.
            var diContainer = new GameObject("DIContainer").AddComponent<DIContainer>();
            diContainer.Register<IInputService>(new InputService(inputActionAsset));
            diContainer.Register<IHealthContainer>(new HealthContainer());
        }
    }
}

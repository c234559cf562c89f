/*
 * Exposes current input values for menu parallax, movement, jump, sprint and attack. It turns
 * action maps on and off by name, and offers debug hooks that bind or unbind callbacks by numeric
 * map and action index.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Input
{
    public interface IInputService
    {
        Vector2 MainMenuParalax { get; }
        float MoveInput { get; }
        bool JumpPressed { get; }
        bool SprintHeld { get; }
        bool AttackPressed { get; }
        
        void EnableMap(ActionMapping actionMap);
        void DisableMap(ActionMapping actionMap);
        
        void DebugBindAction(int mapId, int actionId, Action<InputAction.CallbackContext> action);
        
        void DebugUnbindAction(int mapId, int actionId, Action<InputAction.CallbackContext> action);
    }
}

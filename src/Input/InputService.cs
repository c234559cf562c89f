/*
 * Wraps an InputActionAsset and exposes its actions as polled properties. Map 0 is the main menu,
 * and map 1 is gameplay. The constructor binds performed and canceled callbacks that write the
 * properties, but it enables no map. Callers must use EnableMap and DisableMap. Buttons read true
 * from performed until canceled, while axes and vectors hold their last value and return to zero
 * on cancel.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Input
{
    public class InputService : IInputService
    {
        private readonly InputActionAsset _inputActionAsset;
        private InputAction _lmbInteractAction;

        /// <summary>
        /// The pointer position from the menu "Parallax" action, which MainMenuController compares
        /// with the screen center.
        /// </summary>
        public Vector2 MainMenuParalax { get; private set; }
        public float MoveInput { get; private set; }
        public bool JumpPressed { get; private set; }
        public bool SprintHeld { get; private set; }
        public bool AttackPressed { get; private set; }

        public InputService(InputActionAsset inputActionAsset)
        {
            _inputActionAsset = inputActionAsset;
            SetupInputCallbacks();
        }

        private void SetupInputCallbacks()
        {
            SetupMainMenuInputCallbacks();
            SetupGameplayInputCallbacks();
        }

        private void SetupGameplayInputCallbacks()
        {
            // Map order in the asset matters. Index 1 must be the gameplay map for these names to
            // resolve.
            var gameplayMap = _inputActionAsset.actionMaps[1];

            BindAxis(gameplayMap, "Move", v => MoveInput = v);
            BindButton(gameplayMap, "Jump", v => JumpPressed = v);
            BindButton(gameplayMap, "Sprint", v => SprintHeld = v);
            BindButton(gameplayMap, "Attack", v => AttackPressed = v);
        }

        private void SetupMainMenuInputCallbacks()
        {
            var mainMenuMap = _inputActionAsset.actionMaps[0];

            BindVector2(mainMenuMap, "Parallax", v => MainMenuParalax = v);
        }

        private void BindButton(InputActionMap map, string actionName, Action<bool> setter)
        {
            // With throwIfNotFound set to false, a missing action returns null and is skipped,
            // leaving its property at its default value.
            var action = map.FindAction(actionName, false);
            if (action == null) return;

            // The value stays true between performed and canceled, so JumpPressed and SprintHeld
            // report a held button, not a single press.
            action.performed += _ => setter(true);
            action.canceled += _ => setter(false);
        }

        private void BindVector2(InputActionMap map, string actionName, Action<Vector2> setter)
        {
            var action = map.FindAction(actionName, false);
            if (action == null) return;

            action.performed += ctx => setter(ctx.ReadValue<Vector2>());
            action.canceled += _ => setter(Vector2.zero);
        }

        private void BindAxis(InputActionMap map, string actionName, Action<float> setter)
        {
            var action = map.FindAction(actionName, false);
            if (action == null) return;

            action.performed += ctx => setter(ctx.ReadValue<float>());
            // Resetting to 0 on cancel stops the player when the move input is released.
            action.canceled += _ => setter(0f);
        }

        public void EnableMap(ActionMapping actionMap)
        {
            // The enum value is used directly as the map index, so ActionMapping's order must
            // match the asset's map order.
            _inputActionAsset.actionMaps[(int)actionMap].Enable();
        }

        public void DisableMap(ActionMapping actionMap)
        {
            _inputActionAsset.actionMaps[(int)actionMap].Disable();
        }

        public void DebugBindAction(int mapId, int actionId, Action<InputAction.CallbackContext> action)
        {
            // Attaches a handler by map and action index. It must be removed with the same
            // delegate through DebugUnbindAction.
            _inputActionAsset.actionMaps[mapId].actions[actionId].performed += action;
        }

        public void DebugUnbindAction(int mapId, int actionId, Action<InputAction.CallbackContext> action)
        {
            _inputActionAsset.actionMaps[mapId].actions[actionId].performed -= action;
        }
    }
}

/*
 * Maps each player action to one fixed key and answers pressed, held and released queries through
 * Unity's Input class, alongside raw mouse-button reads, the cursor position and cursor warping
 * through the Input System's Mouse. Reset marks an action consumed, and every action query first
 * asks IsConsumed, so a reset action reports nothing while its key stays down. Some actions share
 * a key (LeftShift, LeftAlt), so they fire together, but each one is consumed on its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace BigAmbitions.InputSystem
{
    /// <summary>
    /// The player's actions read from the mouse and the keys bound to them.
    /// </summary>
    public static class InputActionHelper
    {
        private static readonly Dictionary<PlayerAction, KeyCode> Bindings = new Dictionary<PlayerAction, KeyCode>
        {
            { PlayerAction.PrimaryAction, KeyCode.Return },
            { PlayerAction.RotateFurniture, KeyCode.R },
            { PlayerAction.InvertRotation, KeyCode.LeftShift },
            { PlayerAction.FreePlacement, KeyCode.LeftAlt },
            { PlayerAction.RotateCamera, KeyCode.Mouse1 },
            { PlayerAction.Cancel, KeyCode.Escape },
            { PlayerAction.Undo, KeyCode.Z },
            { PlayerAction.Redo, KeyCode.Y },
            { PlayerAction.Delete, KeyCode.Delete },
            { PlayerAction.SpecialBehavior, KeyCode.LeftShift },
            { PlayerAction.AltBehavior, KeyCode.LeftAlt },
            { PlayerAction.Interact, KeyCode.E }
        };

        /// <summary>
        /// Actions that were reset stay off until their key is released.
        /// </summary>
        private static readonly HashSet<PlayerAction> Consumed = new HashSet<PlayerAction>();

        /// <summary>
        /// The mark is cleared lazily: each query checks the key again, so a key that is up when
        /// asked frees the action, and a key still held keeps it blocked.
        /// </summary>
        private static bool IsConsumed(PlayerAction action)
        {
            // Every PlayerAction needs an entry in Bindings, or the indexer throws.
            if (Consumed.Contains(action) && !Input.GetKey(Bindings[action]))
            {
                Consumed.Remove(action);
            }
            return Consumed.Contains(action);
        }

        public static bool Pressed(PlayerAction action) => !IsConsumed(action) && Input.GetKeyDown(Bindings[action]);

        public static bool Pressing(PlayerAction action) => !IsConsumed(action) && Input.GetKey(Bindings[action]);

        /// <summary>
        /// A reset action's release still reports: in the frame the key comes up, IsConsumed clears
        /// the mark first, so GetKeyUp gets through.
        /// </summary>
        public static bool Released(PlayerAction action) => !IsConsumed(action) && Input.GetKeyUp(Bindings[action]);

        public static void Reset(PlayerAction action)
        {
            // Adding an action that is already marked changes nothing, since the set holds each
            // action once.
            Consumed.Add(action);
        }

        /// <summary>
        /// Mouse buttons 0 and 1 are read directly and never through Bindings, so Reset has no
        /// effect on them.
        /// </summary>
        public static bool WasLeftClickPressedThisFrame() => Input.GetMouseButtonDown(0);

        public static bool WasLeftClickReleasedThisFrame() => Input.GetMouseButtonUp(0);

        public static bool WasRightClickPressedThisFrame() => Input.GetMouseButtonDown(1);

        public static bool WasRightClickReleasedThisFrame() => Input.GetMouseButtonUp(1);

        public static bool IsRightClickBeingPressedThisFrame() => Input.GetMouseButton(1);

        public static Vector2 GetCursorPosition() => Input.mousePosition;

        public static void SetCursorPosition(Vector2 position)
        {
            Mouse.current.WarpCursorPosition(position);
        }
    }
}

// Stand-in for the engine's Input: mouse position, mouse buttons and keys, set by the host through Player.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Members count up from zero here, unlike Unity's KeyCode, where Space is 32, A is 97 and
    /// Mouse0 is 323, so casts between int and KeyCode give other keys.
    /// </summary>
    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        Delete,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        internal static KeyCode MouseKey(int button)
        {
            return KeyCode.Mouse0 + button;
        }

        internal static void Press(KeyCode key)
        {
            if (Held.Add(key))
            {
                Down.Add(key);
            }
        }

        internal static void Release(KeyCode key)
        {
            if (Held.Remove(key))
            {
                Up.Add(key);
            }
        }

        /// Down and up edges last for the one frame after they happen.
        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
        }

        internal static void Clear()
        {
            Held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(MouseKey(button));
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// Stand-in for the input package's mouse device: moving the pointer from code.
    public class Mouse
    {
        /// <summary>
        /// This is one fixed instance here, while the Input System's Mouse.current is null when no
        /// mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public void WarpCursorPosition(Vector2 position)
        {
            Input.mousePosition = position;
        }
    }
}

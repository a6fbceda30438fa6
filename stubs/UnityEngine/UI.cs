// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): images and buttons on screen-space rects, click events, pointer-over-UI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// A UI element drawn on an overlay canvas: its RectTransform's position is in screen pixels.
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get
            {
                gameObject.UseRectTransform();
                return (RectTransform)transform;
            }
        }
    }

    public class Image : Graphic
    {
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem currentSystem;

        public static EventSystem current
        {
            get => currentSystem ? currentSystem : null;
            set => currentSystem = value;
        }

        private void OnEnable()
        {
            current = this;
        }

        /// A left click released over an interactable button clicks it.
        private void Update()
        {
            if (!Input.GetMouseButtonUp(0))
            {
                return;
            }
            Vector2 mouse = Input.mousePosition;
            UI.Button button = Object.FindObjectsByType<UI.Button>(FindObjectsSortMode.None)
                .LastOrDefault(b => b.isActiveAndEnabled && b.interactable && ScreenRect(b).Contains(mouse));
            button?.onClick.Invoke();
        }

        private static Rect ScreenRect(Component component)
        {
            component.gameObject.UseRectTransform();
            return ((RectTransform)component.transform).ScreenRect;
        }

        /// Whether the mouse is over an active UI graphic that takes raycasts.
        public bool IsPointerOverGameObject()
        {
            Vector2 mouse = Input.mousePosition;
            return Object.FindObjectsByType<UI.Graphic>(FindObjectsSortMode.None)
                .Any(g => g.isActiveAndEnabled && g.raycastTarget && g.rectTransform.ScreenRect.Contains(mouse));
        }
    }
}

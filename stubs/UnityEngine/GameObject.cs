// Stand-in for the engine's GameObject: components, hierarchy activation, tags, layers and messages sent by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool active = true;

        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// This stub keeps any int as the layer, unlike Unity, which rejects values outside 0 to
        /// 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true, null)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool active, Transform parent)
        {
            this.name = name;
            this.active = active;
            Attach(new Transform());
            if (parent != null)
            {
                transform.SetParent(parent, false);
            }
            Player.SceneObjects.Add(this);
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string otherTag)
        {
            return tag == otherTag;
        }

        /// Swaps in a RectTransform, as the engine does for UI objects.
        internal void UseRectTransform()
        {
            if (transform is RectTransform)
            {
                return;
            }
            Transform old = transform;
            var rect = new RectTransform();
            rect.gameObject = this;
            Components[0] = rect;
            rect.SetLocal(old.localPosition, old.localRotation, old.localScale);
            Transform parent = old.parent;
            foreach (Transform child in old.Children.ToArray())
            {
                child.SetParent(rect, false);
            }
            if (parent != null)
            {
                int index = old.GetSiblingIndex();
                old.SetParent(null, false);
                rect.SetParent(parent, false);
                rect.SetSiblingIndex(index);
            }
            old.destroyed = true;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                UseRectTransform();
                return transform;
            }
            var component = (Component)Cloner.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy)
            {
                component.Awaken();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault(c => (c as Object));
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return Components.OfType<T>().Where(c => (c as Object)).ToArray();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T component = t.gameObject.GetComponent<T>();
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return default;
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            if (!value && wasActive)
            {
                DeactivateHierarchy();
            }
            active = value;
            if (value && activeInHierarchy)
            {
                ActivateHierarchy();
            }
        }

        /// Awake and OnEnable for what has just become active, parents first.
        internal void ActivateHierarchy()
        {
            foreach (Component component in Components.ToArray())
            {
                if (component && component.gameObject == this && activeInHierarchy)
                {
                    component.Awaken();
                }
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.ActivateHierarchy();
                }
            }
        }

        private void DeactivateHierarchy()
        {
            foreach (Transform child in transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.DeactivateHierarchy();
                }
            }
            foreach (Component component in Components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.enabled && behaviour.awoken)
                {
                    Messages.Call(behaviour, "OnDisable");
                }
            }
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                DeactivateHierarchy();
            }
            DestroyTree();
            transform.SetParent(null, false);
        }

        private void DestroyTree()
        {
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component component in Components.ToArray())
            {
                if (component.awoken)
                {
                    Messages.Call(component, "OnDestroy");
                }
                component.destroyed = true;
            }
            destroyed = true;
            Player.SceneObjects.Remove(this);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component component in Components.ToArray())
            {
                if (component is Behaviour behaviour && component)
                {
                    received |= Messages.Call(behaviour, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }
    }
}

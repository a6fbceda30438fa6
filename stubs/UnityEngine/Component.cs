// Stand-in for the engine's Component, Behaviour, MonoBehaviour and ScriptableObject, and for its calls of messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject != null ? gameObject.name : null;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string otherTag)
        {
            return gameObject.CompareTag(otherTag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return gameObject.TryGetComponent(out component);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        /// Awake once, then OnEnable when enabled.
        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake");
            }
            if (this is Behaviour behaviour && behaviour.enabled && gameObject.activeInHierarchy && !destroyed)
            {
                Messages.Call(this, "OnEnable");
            }
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            // Destroying a Transform here destroys its whole GameObject, while Unity logs an error
            // and destroys nothing.
            if (this is Transform)
            {
                gameObject.DestroyNow();
                return;
            }
            if (this is Behaviour behaviour && behaviour.enabled && awoken && gameObject.activeInHierarchy)
            {
                Messages.Call(this, "OnDisable");
            }
            if (awoken)
            {
                Messages.Call(this, "OnDestroy");
            }
            destroyed = true;
            gameObject.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject != null && gameObject.activeInHierarchy)
                {
                    Messages.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Cloner.CreateInstance(type);
            Messages.Call(instance, "Awake");
            Messages.Call(instance, "OnEnable");
            return instance;
        }
    }

    /// Calls an engine message (Awake, Start, Update, OnValidate, ...) on an object by its name, as the engine does.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out MethodInfo method))
            {
                return method;
            }
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        method = m;
                        break;
                    }
                }
            }
            Cache[(type, name)] = method;
            return method;
        }

        internal static bool Call(Object target, string name, object value = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}

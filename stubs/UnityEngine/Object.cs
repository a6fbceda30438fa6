// Stand-in for the engine's UnityEngine.Object: names, instance ids, Instantiate, Destroy, FindObjectsByType and the engine's null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public class Object
    {
        private static int NextInstanceId = 1;
        private readonly int instanceId;

        internal bool destroyed;

        public virtual string name { get; set; }

        public Object()
        {
            instanceId = NextInstanceId++;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            // GetType().Name gives the short type name, so a GameObject named Cube prints as "Cube
            // (GameObject)", while Unity prints the full name, "Cube (UnityEngine.GameObject)".
            return (name ?? "") + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!IsAlive(a) || !IsAlive(b))
            {
                return !IsAlive(a) && !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Cloner.Clone(original, parent, false);
            Transform t = clone is GameObject go ? go.transform : (clone as Component)?.transform;
            if (t != null)
            {
                t.SetPositionAndRotation(position, rotation);
            }
            return clone;
        }

        /// The engine destroys at the end of the frame; the stand-in does it when Player.Frame ends.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Player.PendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyNow();
            }
            else if (obj is Component c)
            {
                c.DestroyNow();
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            // Only the components of scene GameObjects are searched, so
            // FindObjectsByType<GameObject>() always gives an empty array here, while Unity
            // returns the GameObjects themselves.
            IEnumerable<T> found = Player.SceneObjects.ToArray()
                .Where(g => g && (findObjectsInactive == FindObjectsInactive.Include || g.activeInHierarchy))
                .SelectMany(g => g.Components)
                .OfType<T>();
            if (sortMode == FindObjectsSortMode.InstanceID)
            {
                found = found.OrderBy(o => o.GetInstanceID());
            }
            return found.ToArray();
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindObjectsByType<T>(FindObjectsSortMode.InstanceID).FirstOrDefault();
        }
    }

    /// Copies objects the way Instantiate does: a GameObject with its children and components,
    /// serialized fields copied and references inside the copied hierarchy pointed at the copies.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneGameObject(go, parent, worldSpace);
            }
            if (original is Component c)
            {
                GameObject copy = CloneGameObject(c.gameObject, parent, worldSpace);
                int index = c.gameObject.Components.IndexOf(c);
                return copy.Components[index];
            }
            Object clone = (Object)CreateInstance(original.GetType());
            CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, bool worldSpace)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyHierarchy(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
            {
                Vector3 position = original.transform.position;
                Quaternion rotation = original.transform.rotation;
                t.SetParent(parent, false);
                if (worldSpace)
                {
                    t.SetPositionAndRotation(position, rotation);
                }
            }
            else
            {
                t.localPosition = original.transform.position;
                t.localRotation = original.transform.rotation;
            }
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (copy.activeInHierarchy)
            {
                copy.ActivateHierarchy();
            }
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(original.name, original.activeSelf, parent);
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;
            Transform originalTransform = original.transform;
            Transform copyTransform = copy.transform;
            map[originalTransform] = copyTransform;
            copyTransform.SetLocal(originalTransform.localPosition, originalTransform.localRotation, originalTransform.localScale);
            if (originalTransform is RectTransform originalRect && copyTransform is RectTransform copyRect)
            {
                pairs.Add(new KeyValuePair<Component, Component>(originalRect, copyRect));
            }
            foreach (Component component in original.Components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = (Component)CreateInstance(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(component, clone));
            }
            foreach (Transform child in originalTransform.Children.ToArray())
            {
                CopyHierarchy(child.gameObject, copyTransform, map, pairs);
            }
            return copy;
        }

        internal static object CreateInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField));
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(Component) || type == typeof(GameObject))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field) && field.Name != "destroyed")
                    {
                        field.SetValue(target, CloneValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map));
                }
                return list;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            // Values of any other type are returned as they are, so a Dictionary or HashSet field
            // ends up as the same instance in both the original and the copy. Unity does not
            // serialize such fields, so its Instantiate leaves them as the new object's
            // constructor made them.
            return value;
        }
    }
}

// Stand-in for the engine's Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations): assets read from the JSON files under Addressables/<label>/<address>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// Loads complete at once; Completed is called when it is added.
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        internal AsyncOperationHandle(T result, bool succeeded)
        {
            this.result = result;
            Status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        }

        public T Result => result;
        public AsyncOperationStatus Status { get; }
        public bool IsDone => true;

        /// <summary>
        /// Returns the result at once, because every load here finishes before the handle is
        /// returned and there is nothing to wait for.
        /// </summary>
        public T WaitForCompletion()
        {
            return result;
        }

        public event Action<AsyncOperationHandle<T>> Completed
        {
            // The handler runs immediately, inside the += itself, so it finishes before the
            // statement that follows the subscription.
            add => value(this);
            // Removing a handler does nothing here, unlike a normal C# event, where -=
            // unsubscribes it; every handler has already run when it was added.
            remove { }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// One instance per address, as the engine keeps a loaded asset.
        private static readonly Dictionary<string, object> Loaded = new Dictionary<string, object>();

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Addressables");

        /// An address (file name) or a label (folder); a label gives its first asset.
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string file = Files(key.ToString()).FirstOrDefault();
            if (file == null)
            {
                Debug.LogError("Addressables: no asset for key " + key);
                return new AsyncOperationHandle<T>(default, false);
            }
            return new AsyncOperationHandle<T>((T)Load(file, typeof(T)), true);
        }

        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object key, Action<T> callback)
        {
            var assets = new List<T>();
            foreach (string file in Files(key.ToString()))
            {
                var asset = (T)Load(file, typeof(T));
                callback?.Invoke(asset);
                assets.Add(asset);
            }
            return new AsyncOperationHandle<IList<T>>(assets, assets.Count > 0);
        }

        /// The engine unloads an asset when its last handle is released; here assets stay loaded for the run.
        public static void Release<T>(AsyncOperationHandle<T> handle)
        {
        }

        private static IEnumerable<string> Files(string key)
        {
            if (!Directory.Exists(Root))
            {
                return Enumerable.Empty<string>();
            }
            string label = Path.Combine(Root, key);
            if (Directory.Exists(label))
            {
                return Directory.GetFiles(label, "*.json").OrderBy(f => f, StringComparer.Ordinal);
            }
            return Directory.GetFiles(Root, key + ".json", SearchOption.AllDirectories);
        }

        internal static object Load(string file, Type type)
        {
            string address = Path.GetFileNameWithoutExtension(file);
            if (Loaded.TryGetValue(address, out object asset))
            {
                return asset;
            }
            asset = Cloner.CreateInstance(type);
            if (asset is Object unityObject)
            {
                unityObject.name = address;
            }
            Loaded[address] = asset;
            JsonSerializer.Create(Settings).Populate(new StringReader(File.ReadAllText(file)), asset);
            return asset;
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            Converters = { new AssetReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// Reads the fields the engine serializes: public ones and those marked [SerializeField].
        private class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        /// In an asset-typed field a string is the address of another asset; an object is read in place.
        private class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Null:
                        return null;
                    case JsonToken.String:
                        string address = (string)reader.Value;
                        string file = Files(address).FirstOrDefault();
                        if (file == null)
                        {
                            Debug.LogError("Addressables: no asset for address " + address);
                            return null;
                        }
                        return Load(file, objectType);
                    default:
                        object asset = Cloner.CreateInstance(objectType);
                        serializer.Populate(reader, asset);
                        return asset;
                }
            }

            public override bool CanWrite => false;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}

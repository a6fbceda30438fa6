// Stand-in for the engine's rendering types as plain data (no drawing): Material, Shader, Mesh, MeshFilter, Renderers, Texture2D, Sprite, Gradient, Gizmos.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, Vector4> Globals = new Dictionary<int, Vector4>();

        public string[] propertyNames = new string[0];

        public int GetPropertyCount()
        {
            return propertyNames.Length;
        }

        public string GetPropertyName(int propertyIndex)
        {
            return propertyNames[propertyIndex];
        }

        public static int PropertyToID(string propertyName)
        {
            if (!Ids.TryGetValue(propertyName, out int id))
            {
                id = Ids.Count + 1;
                Ids.Add(propertyName, id);
            }
            return id;
        }

        public static void SetGlobalFloat(int id, float value)
        {
            Globals[id] = new Vector4(value, 0f, 0f, 0f);
        }

        public static void SetGlobalFloat(string name, float value)
        {
            SetGlobalFloat(PropertyToID(name), value);
        }

        public static float GetGlobalFloat(int id)
        {
            return Globals.TryGetValue(id, out Vector4 v) ? v.x : 0f;
        }

        public static float GetGlobalFloat(string name)
        {
            return GetGlobalFloat(PropertyToID(name));
        }

        public static void SetGlobalVector(int id, Vector4 value)
        {
            Globals[id] = value;
        }

        internal static void ClearGlobals()
        {
            Globals.Clear();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// A copy of the source's shader and property values.
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var pair in source.properties)
            {
                properties[pair.Key] = pair.Value;
            }
        }

        public Material() : this((Shader)null)
        {
        }

        private T Get<T>(int id)
        {
            return properties.TryGetValue(id, out object v) && v is T t ? t : default;
        }

        public void SetTexture(int id, Texture value) => properties[id] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => Get<Texture>(id);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => properties[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => Get<Color>(id);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetFloat(int id, float value) => properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetVector(int id, Vector4 value) => properties[id] = value;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public Vector4 GetVector(int id) => Get<Vector4>(id);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Gradient
    {
    }

    public class Mesh : Object
    {
        private readonly List<int[]> subMeshes = new List<int[]>();

        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public bool isReadable = true;

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        /// All sub-meshes' triangles, in sub-mesh order.
        public int[] triangles
        {
            get => subMeshes.SelectMany(s => s).ToArray();
            // Indices are not checked against the vertices here, while Unity rejects a triangle
            // list that refers to out-of-range vertices and logs an error.
            set
            {
                subMeshes.Clear();
                subMeshes.Add(value.ToArray());
            }
        }

        public void SetTriangles(int[] triangleIndices, int submesh)
        {
            if (submesh >= subMeshCount)
            {
                subMeshCount = submesh + 1;
            }
            subMeshes[submesh] = triangleIndices.ToArray();
        }

        public int[] GetTriangles(int submesh)
        {
            return subMeshes[submesh].ToArray();
        }

        public int[] GetIndices(int submesh)
        {
            return GetTriangles(submesh);
        }

        /// <summary>
        /// The bounds are computed from the vertices on every read here, while Unity stores them,
        /// recalculates them when vertices are assigned or RecalculateBounds is called, and lets
        /// them be set.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds();
                }
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// This returns the shared mesh itself, while in Unity the first read of mesh gives the
        /// object its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material[] materials = new Material[0];

        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public uint renderingLayerMask = 1;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public Material[] sharedMaterials
        {
            get => materials.ToArray();
            set => materials = value.ToArray();
        }

        /// The world bounds of the mesh this renderer draws.
        public Bounds bounds
        {
            get
            {
                Mesh m = this is SkinnedMeshRenderer skinned ? skinned.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                return m == null ? new Bounds(transform.position, Vector3.zero) : Physics.WorldBounds(transform, m.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform rootBone;
    }

    public static class Gizmos
    {
        /// <summary>
        /// This draws nothing, while Unity draws the wire mesh in the editor's Scene view.
        /// </summary>
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}

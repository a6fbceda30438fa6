/*
 * Applies interior material presets to the submeshes of a floor or wall mesh, pointing its
 * renderer at material instances shared through a static cache. Entries in materialData mark which
 * submesh indices can be changed. SetMaterialPreset records a preset and colour on those entries,
 * then SetRenderMaterial and SetMaterial reuse or build a material keyed by base material, preset,
 * colour and wall height settings. Raycast helpers map a hit triangle back to its submesh and
 * derive where that submesh faces. Serialize and Deserialize convert materialData to preset ids
 * and back, and tool events swap the wall colliders while painting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.InteriorDesigner.InteriorElements;
using BigAmbitions.InteriorDesigner.Tools;
using BigAmbitions.SoundSystem;
using Extensions;
using Helpers;
using NaughtyAttributes;
using UnityEngine;

public class InteriorElement : MonoBehaviour
{
    public enum FloorNeighborTest
    {
        UsingRendererBounds,
        UsingRestCollidersBounds,
        Ignore
    }
    
    /// <summary>
    /// Identifier copied into Serialize output; GenerateUID returns values that no element in the
    /// array it checks already holds.
    /// </summary>
    public string UUID;
    public InteriorMaterialPreset.MaterialType type;
    public MaterialIndexData[] materialData;
    public Renderer elementRenderer;
    public MeshFilter meshFilter;

    /// <summary>
    /// Part of every material variant key and written as the _IsExteriorWall shader float. When
    /// set, Awake gives every renderer slot its original material instead of only the slots missing
    /// from materialData.
    /// </summary>
    [SerializeField]
    [ShowIf(nameof(IsWall))]
    private bool isExteriorWall = false;

    [SerializeField]
    [ShowIf(nameof(IsWall))]
    private int heightLevel = 0;

    /// <summary>
    /// Together with heightCutOutMax it forms the _HeightCut_Min_Max vector written into new wall
    /// instances. It is part of the cache key, so walls with different cut ranges get separate
    /// materials.
    /// </summary>
    [SerializeField]
    [ShowIf(nameof(IsWall))]
    private float heightCutOutMin = -0.4f;

    [SerializeField]
    [ShowIf(nameof(IsWall))]
    private float heightCutOutMax = 8.1f;
    
    [ShowIf(nameof(IsWall))] public MeshCollider wallPaintingCollider;
    /// <summary>
    /// Enabled exactly when wallPaintingCollider is disabled and the other way round, so raycasts
    /// hit one set or the other.
    /// </summary>
    [ShowIf(nameof(IsWall))] public Collider[] restOfColliders;
    [ShowIf(nameof(IsWall))] public FloorNeighborTest floorNeighborTest;
    /// <summary>
    /// Links followed by GetFloorNeighboursInBounds; null entries are skipped.
    /// </summary>
    public List<InteriorElement> floorNeighbors = new List<InteriorElement>();

    public bool placementBlocked;
    /// <summary>
    /// Copy of the renderer's materials taken in Awake before any swap. SetMaterial uses it as the
    /// base whenever no preset applies, so a null preset restores a slot's authored material.
    /// </summary>
    private Material[] _originalMaterials;

    [ShowIf(nameof(IsFloor))]
    public StepSound stepSound;

    /// <summary>
    /// Shared by all elements: elements whose keys are equal render with the same instance, so
    /// properties set on it show on each of them.
    /// </summary>
    private static readonly Dictionary<MaterialVariantKey, Material> MaterialVariants = new Dictionary<MaterialVariantKey, Material>();
    private static readonly int IsExteriorWallId = Shader.PropertyToID("_IsExteriorWall");
    private static readonly int HeightLevelId = Shader.PropertyToID("_heightLevel");
    private static readonly int HeightCutMinMaxId = Shader.PropertyToID("_HeightCut_Min_Max");
    /// <summary>
    /// Static scratch buffer for the three vertex indices of the hit triangle, reused across calls
    /// and elements.
    /// </summary>
    private static readonly int[] HitTriangleArray = new int[3] {0, 0, 0};

    private static Material ShadowOnlyMaterial;

    /// <summary>
    /// Caches Shader.PropertyToID results by name for the properties listed in preset variants.
    /// </summary>
    public static readonly Dictionary<string, int> PropertyIndices = new Dictionary<string, int>();

    public bool IsFloor => type.HasFlag(InteriorMaterialPreset.MaterialType.Floor);
    public bool IsWall => type.HasFlag(InteriorMaterialPreset.MaterialType.Wall);

    /// <summary>
    /// Two requests share an instance only when base material, preset, colour index, exterior flag,
    /// height level and cut range all match. For example, two wall pieces with the same preset and
    /// colour but height levels 0 and 1 get two instances.
    /// </summary>
    private struct MaterialVariantKey : IEquatable<MaterialVariantKey>
    {
        public readonly Material baseMaterial;
        private readonly InteriorMaterialPreset preset;
        private readonly int colorIndex;
        private readonly bool isExteriorWall;
        private readonly int heightLevel;
        private readonly Vector2 heightCutMinMax;

        public MaterialVariantKey(Material baseMaterial, InteriorMaterialPreset preset, int colorIndex, bool isExteriorWall, int heightLevel, Vector2 heightCutMinMax)
        {
            this.baseMaterial = baseMaterial;
            this.preset = preset;
            this.colorIndex = colorIndex;
            this.isExteriorWall = isExteriorWall;
            this.heightLevel = heightLevel;
            this.heightCutMinMax = heightCutMinMax;
        }

        public override bool Equals(object obj) => obj is MaterialVariantKey other && baseMaterial == other.baseMaterial && preset == other.preset && colorIndex == other.colorIndex && isExteriorWall == other.isExteriorWall && heightLevel == other.heightLevel && heightCutMinMax == other.heightCutMinMax;

        public override int GetHashCode() => HashCode.Combine(baseMaterial, preset, colorIndex, isExteriorWall, heightLevel, heightCutMinMax);

        public bool Equals(MaterialVariantKey other) => Equals(baseMaterial, other.baseMaterial) && Equals(preset, other.preset) && colorIndex == other.colorIndex && isExteriorWall == other.isExteriorWall && heightLevel == other.heightLevel && heightCutMinMax == other.heightCutMinMax;
    }

    /// <summary>
    /// Runs at subsystem registration, before the first scene loads, so static caches start empty
    /// even when statics survive between play sessions.
    /// </summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStaticData()
    {
        PropertyIndices.Clear();
        MaterialVariants.Clear();
    }

    /// <summary>
    /// Snapshots the materials first, because SetRenderMaterial(null, i) reads _originalMaterials.
    /// Walls with a MeshRenderer get a shadow caster built with whatever SetShadowOnlyMaterial last
    /// stored. Exterior walls run every slot through SetMaterial with no preset. Other elements do
    /// this only for slots absent from materialData, leaving changeable slots for
    /// SetMaterialPreset.
    /// </summary>
    private void Awake()
    {
        _originalMaterials = elementRenderer.sharedMaterials.ToArray();
        if (IsWall && elementRenderer is MeshRenderer meshRenderer)
        {
            ShadowsHelper.ExtractShadowCaster(meshRenderer, ShadowOnlyMaterial, meshRenderer.renderingLayerMask);
        }

        if (isExteriorWall)
        {
            for (int i = 0; i < _originalMaterials.Length; i++)
            {
                SetRenderMaterial(null, i);
            }

            return;
        }
        else
        {
            for (int i = 0; i < _originalMaterials.Length; i++)
            {
                if (!IsMaterialIndexInMaterialData(i))
                {
                    SetRenderMaterial(null, i);
                }
            }
        }
    }

    /// <summary>
    /// Linear scan; true when any entry targets submesh i.
    /// </summary>
    bool IsMaterialIndexInMaterialData(int i)
    {
        foreach (MaterialIndexData materialIndexData in materialData)
        {
            if (materialIndexData.materialIndex == i)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Starts walls in normal collision mode: painting collider off, other colliders on.
    /// </summary>
    private void Start()
    {
        if (wallPaintingCollider != null)
        {
            DisableWallPaintingCollider();
        }
    }

    /// <summary>
    /// Only elements with a painting collider subscribe. The handlers flip collider sets while the
    /// interior or eyedropper tool runs, and OnDisable removes the same handlers.
    /// </summary>
    private void OnEnable()
    {
        if (wallPaintingCollider == null)
            return;

        InteriorElementTool.onToolStart += EnableWallPaintingCollider;
        InteriorElementTool.onToolStop += DisableWallPaintingCollider;
        EyedropperTool.onToolStart += EnableWallPaintingCollider;
        EyedropperTool.onToolStop += DisableWallPaintingCollider;
    }

    private void OnDisable()
    {
        if (wallPaintingCollider == null)
            return;

        InteriorElementTool.onToolStart -= EnableWallPaintingCollider;
        InteriorElementTool.onToolStop -= DisableWallPaintingCollider;
        EyedropperTool.onToolStart -= EnableWallPaintingCollider;
        EyedropperTool.onToolStop -= DisableWallPaintingCollider;
    }

    private void EnableWallPaintingCollider()
    {
        wallPaintingCollider.enabled = true;
        foreach (Collider c in restOfColliders)
        {
            c.enabled = false;
        }
    }

    private void DisableWallPaintingCollider()
    {
        wallPaintingCollider.enabled = false;
        foreach (Collider c in restOfColliders)
        {
            c.enabled = true;
        }
    }

    /// <summary>
    /// Depth-first flood fill. An element whose position lies outside bounds adds nothing and ends
    /// that branch. The Contains check on the shared output list stops cycles. Because Where is
    /// evaluated lazily, siblings already added by an earlier recursive call are skipped.
    /// </summary>
    public void GetFloorNeighboursInBounds(Bounds bounds, List<InteriorElement> elements)
    {
        if (!bounds.Contains(transform.position))
            return;

        elements.Add(this);

        foreach (InteriorElement e in floorNeighbors.Where(x => x != null && !elements.Contains(x)))
        {
            e.GetFloorNeighboursInBounds(bounds, elements);
        }
    }

    /// <summary>
    /// Returns -1 when there is no mesh, the mesh isn't CPU-readable or it has no submeshes; a
    /// single submesh returns 0 without looking at the hit. Otherwise the hit triangle's three
    /// vertex indices are matched, in the same order, against each submesh's triangle list.
    /// </summary>
    public int GetSubMeshIndexFromRaycastHit(RaycastHit hit, bool validDataOnly = false)
    {
        if (meshFilter == null || !meshFilter.sharedMesh)
            return -1;

        Mesh mesh = meshFilter.sharedMesh;

        int subMeshCount = mesh.subMeshCount;
        
        if (!mesh.isReadable || subMeshCount == 0)
        {
            return -1;
        }

        if (subMeshCount == 1)
            return 0;

        int[] triangles = mesh.triangles;

        // triangleIndex counts triangles, so its vertex indices sit at triangleIndex*3 to +2; for
        // example triangle 5 uses entries 15, 16 and 17, which needs a list of at least 18.
        if (hit.triangleIndex < 0 || hit.triangleIndex * 3 + 2 >= triangles.Length)
        {
            Debug.LogError($"Triangle index {hit.triangleIndex} from RaycastHit is out of range of the mesh triangles {triangles.Length / 3}", this);
            return -1;
        }

        HitTriangleArray[0] = triangles[hit.triangleIndex * 3];
        HitTriangleArray[1] = triangles[hit.triangleIndex * 3 + 1];
        HitTriangleArray[2] = triangles[hit.triangleIndex * 3 + 2];

        int[] subMeshTriangles;
        // Iterate all submeshes to find the submesh that contains the triangle.
        for (int subMeshIndex = 0; subMeshIndex < subMeshCount; subMeshIndex++)
        {
            // With validDataOnly, submeshes that no materialData entry targets are skipped, so a
            // hit on an unchangeable part finds no match.
            if (validDataOnly && materialData.All(x => x.materialIndex != subMeshIndex))
                continue;

            subMeshTriangles = mesh.GetTriangles(subMeshIndex);

            for (int i = 0; i < subMeshTriangles.Length; i += 3)
            {
                if (subMeshTriangles[i] == HitTriangleArray[0] && subMeshTriangles[i + 1] == HitTriangleArray[1] && subMeshTriangles[i + 2] == HitTriangleArray[2])
                {
                    return subMeshIndex;
                }
            }
        }

        // When filtering found nothing and exactly one submesh is changeable, that submesh is
        // returned, so a hit anywhere on the element selects it.
        if (validDataOnly && materialData.Length == 1)
        {
            return materialData[0].materialIndex;
        }

        return -1;
    }

    /// <summary>
    /// Index -1 applies the preset to the submesh of every materialData entry. Any other index goes
    /// to SetMaterial, which ignores indexes outside the renderer's slots.
    /// </summary>
    public void SetRenderMaterial(InteriorMaterialPreset preset, int index = -1, int colorIndex = 0)
    {
        if (index == -1)
        {
            foreach (MaterialIndexData data in materialData)
            {
                SetMaterial(preset, data.materialIndex, colorIndex);
            }

            return;
        }

        SetMaterial(preset, index, colorIndex);
    }

    /// <summary>
    /// Slots not in materialData always get their original material, even when a preset is passed.
    /// Property values are written only when the instance is newly created during play. A reused
    /// instance keeps what it was given first, and one created in edit mode stays a plain copy of
    /// its base.
    /// </summary>
    void SetMaterial(InteriorMaterialPreset preset, int index, int colorIndex)
    {
        var sharedMaterials = elementRenderer.sharedMaterials;

        if (index < 0 || index >= sharedMaterials.Length)
            return;
        
        bool isSubmeshIndexInMaterialData = IsMaterialIndexInMaterialData(index);
        if (!isSubmeshIndexInMaterialData)
        {
            preset = null;
        }
        
        bool usePreset = isSubmeshIndexInMaterialData && preset != null;

        // A colour index outside the variant list (negative or past it) falls back to variant 0.
        if (!usePreset || colorIndex < 0 || colorIndex >= preset.variants.Count)
        {
            colorIndex = 0;
        }

        // Without a preset, the key holds a null preset and colour 0, so unpainted slots with the
        // same base material and wall settings share one instance.
        MaterialVariantKey variantKey = new MaterialVariantKey(usePreset ? preset.material : _originalMaterials[index], preset, colorIndex, isExteriorWall, heightLevel, new Vector2(heightCutOutMin, heightCutOutMax));

        bool newInstance = false;

        if (!MaterialVariants.TryGetValue(variantKey, out Material instancedMaterial))
        {
            newInstance = true;
            instancedMaterial = new Material(variantKey.baseMaterial);
            MaterialVariants.Add(variantKey, instancedMaterial);
        }

        sharedMaterials[index] = instancedMaterial;
        // sharedMaterials hands back a copy, so the whole array must be assigned back for the swap
        // to take effect.
        elementRenderer.sharedMaterials = sharedMaterials;

        if (!newInstance || Application.isPlaying == false)
            return;

        if (usePreset)
        {
            // Each property of the chosen variant is set according to its declared type. An
            // Invalid type throws, leaving the cached instance with only the properties set before
            // it.
            foreach (InteriorMaterialPreset.Variant.MaterialData materialData in preset.variants[colorIndex].materialData)
            {
                if (!PropertyIndices.TryGetValue(materialData.propertyName, out int propertyId))
                {
                    propertyId = Shader.PropertyToID(materialData.propertyName);
                    PropertyIndices.Add(materialData.propertyName, propertyId);
                }

                switch (materialData.propertyType)
                {
                    case InteriorMaterialPreset.Variant.MaterialData.PropertyType.Texture:
                        instancedMaterial.SetTexture(propertyId, materialData.texture);
                        break;

                    case InteriorMaterialPreset.Variant.MaterialData.PropertyType.Color:
                        instancedMaterial.SetColor(propertyId, materialData.color);
                        break;

                    case InteriorMaterialPreset.Variant.MaterialData.PropertyType.Boolean:
                        instancedMaterial.SetFloat(propertyId, materialData.boolean ? 1 : 0);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        // Only walls get the cut range; the exterior flag and height level are written on every
        // new instance.
        if (IsWall)
        {
            instancedMaterial.SetVector(HeightCutMinMaxId, new Vector2(heightCutOutMin, heightCutOutMax));
        }

        instancedMaterial.SetFloat(IsExteriorWallId, isExteriorWall ? 1 : 0);
        instancedMaterial.SetFloat(HeightLevelId, heightLevel);
    }

    /// <summary>
    /// Ignored unless the preset's flags include all of this element's flags: a Floor|Wall preset
    /// fits a floor, but a Floor preset doesn't fit a wall. The choice is recorded on materialData
    /// first, since Serialize reads it from there, then rendered. An index absent from materialData
    /// records nothing, and SetMaterial gives that slot its original material.
    /// </summary>
    public void SetMaterialPreset(InteriorMaterialPreset preset, int index = -1, int colorIndex = -1)
    {
        if (!preset.type.HasFlag(type))
            return;

        if (index == -1)
        {
            foreach (MaterialIndexData data in materialData)
            {
                data.preset = preset;
                // Stores the colour index as given; SetMaterial renders -1 as variant 0.
                data.colorIndex = colorIndex;
            }
        }
        else
        {
            MaterialIndexData data = materialData.FirstOrDefault(x => x.materialIndex == index);
            if (data != null)
            {
                data.preset = preset;
                data.colorIndex = colorIndex;
            }
        }

        SetRenderMaterial(preset, index, colorIndex);

        // Floors with a step sound take the preset's footstep type, even when only one submesh
        // changed.
        if (stepSound)
        {
            stepSound.footStepSoundType = preset.footStepSoundType;
        }
    }

    /// <summary>
    /// Only forgets the cached instances; renderers keep the materials already assigned, and later
    /// calls build fresh ones.
    /// </summary>
    public static void ClearMaterialVariantsCache()
    {
        MaterialVariants.Clear();
    }

    /// <summary>
    /// True when the submesh faces exactly referenceDirection, after rounding, and its front point
    /// is within 0.1 of the reference along each horizontal axis the direction uses. Example: with
    /// direction (1,0,0), front x values of 3.05 against 3.0 pass and 3.2 fails; z isn't compared
    /// because direction.z is 0.
    /// </summary>
    public bool IsValidMaterialDataInDirection(MaterialIndexData materialIndexData, 
        Vector3 referenceFrontPosition, Vector3 referenceDirection)
    {
        if (materialIndexData == null)
            return false;

        var direction = GetForwardDirectionOfSubMesh(materialIndexData.materialIndex);

        if (direction != referenceDirection)
            return false;

        var frontPosition = GetFrontPosition(materialIndexData.materialIndex, direction);

        if (Mathf.Abs(referenceDirection.x) > 0.01f && Mathf.Abs(referenceFrontPosition.x - frontPosition.x) > 0.1f)
        {
            return false;
        }

        if (Mathf.Abs(referenceDirection.z) > 0.01f && Mathf.Abs(referenceFrontPosition.z - frontPosition.z) > 0.1f)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// A non-zero customForwardDirection wins. Otherwise the normal of the lowest vertex index in
    /// the submesh stands for the whole submesh. It is rotated to world space unless local space is
    /// asked for, and each component is rounded to one decimal, so (0.996, 0.04, -0.07) becomes (1,
    /// 0, -0.1).
    /// </summary>
    public Vector3 GetForwardDirectionOfSubMesh(int subMeshIndex, bool inLocalSpace = false)
    {
        // The entry that describes this submesh, wherever it sits in materialData.
        MaterialIndexData data = materialData.FirstOrDefault(x => x.materialIndex == subMeshIndex);
        if (data != null)
        {
            Vector3 preferredDirection = data.customForwardDirection;
            if (preferredDirection != Vector3.zero)
            {
                return inLocalSpace ? preferredDirection : transform.rotation * preferredDirection;
            }
        }

        Mesh mesh = meshFilter.sharedMesh;
        // An out-of-range submesh logs an error and returns zero, which never equals a valid
        // reference direction.
        if (subMeshIndex >= mesh.subMeshCount)
        {
            Debug.LogError("SubMesh index out of range");
            return Vector3.zero;
        }

        var indices = mesh.GetIndices(subMeshIndex);
        var normals = mesh.normals;
        if (indices.Length < 3 || normals.Length == 0)
        {
            Debug.LogError("SubMesh does not have enough data");
            return Vector3.zero;
        }

        var normalIndex = indices.OrderBy(x => x).First();
        var localNormal = normals[normalIndex];
        var normal = inLocalSpace ? localNormal : transform.rotation * localNormal;
        return new Vector3(Mathf.RoundToInt(normal.x * 10f) / 10f, Mathf.RoundToInt(normal.y * 10f) / 10f, Mathf.RoundToInt(normal.z * 10f) / 10f);
    }

    /// <summary>
    /// Every index of the submesh is moved to world space. The result takes the extreme coordinate
    /// on the facing side and the average on the other horizontal axis, then steps one unit out
    /// along forwardDirection. A direction with x equal to 0 is treated as facing along z. Height
    /// is the top vertex minus one for x-facing and the transform's height for z-facing.
    /// </summary>
    public Vector3 GetFrontPosition(int interiorElementMaterialIndex, Vector3 forwardDirection)
    {
        Mesh mesh = meshFilter.sharedMesh;
        Transform thisTransform = transform;

        var vertices = mesh.GetIndices(interiorElementMaterialIndex)
            .Select((v) => thisTransform.TransformPoint(mesh.vertices[v]))
            .ToList();
        var top = vertices.Max(p => p.y) - 1;

        if (forwardDirection.x != 0)
        {
            var z = vertices.Average(p => p.z);
            // Example: a wall facing +x spanning x 2 to 2.2 gives x 2.2, before the unit step out
            // to 3.2.
            var x = forwardDirection.x > 0 ? vertices.Max(p => p.x) : vertices.Min(p => p.x);
            return new Vector3(x, top, z) + forwardDirection;
        }
        else
        {
            var x = vertices.Average(p => p.x);
            var z = forwardDirection.z > 0 ? vertices.Max(p => p.z) : vertices.Min(p => p.z);
            return new Vector3(x, thisTransform.position.y, z) + forwardDirection;
        }
    }

    /// <summary>
    /// With an index, First throws when no entry targets it; with -1 the colour comes from an entry
    /// picked at random.
    /// </summary>
    public int GetMaterialColorIndex(int index = -1)
    {
        if (index != -1)
        {
            return materialData.First(x => x.materialIndex == index).colorIndex;
        }

        return materialData.GetRandom().colorIndex;
    }

    /// <summary>
    /// With -1, any changeable submesh makes the element changeable.
    /// </summary>
    public bool IsChangeableElement(int index = -1)
    {
        if (index != -1)
        {
            return materialData.Any(x => x.materialIndex == index);
        }
        
        return materialData.Length > 0;
    }

    /// <summary>
    /// Read by Awake, so only elements that wake after this call use the new material.
    /// </summary>
    public static void SetShadowOnlyMaterial(Material material)
    {
        ShadowOnlyMaterial = material;
    }

    // Serialization methods

    #region Serialization

    public void Deserialize(SerializedInteriorDesign serializedInteriorDesign)
    {
        // Each saved entry goes through SetMaterialPreset, so type checks and rendering match a
        // live change. Unknown ids are logged and leave that slot as it was.
        foreach (var serializedMaterial in serializedInteriorDesign.materials)
        {
            if (InteriorElementsHelper.PresetsDictionary.TryGetValue(serializedMaterial.MaterialID, out InteriorMaterialPreset preset))
            {
                SetMaterialPreset(preset, serializedMaterial.MaterialIndex, serializedMaterial.ColorIndex);
            }
            else
            {
                Debug.LogWarning($"Material id {serializedMaterial.MaterialID} not found");
            }
        }
    }

    /// <summary>
    /// One entry per materialData item; every entry needs a preset, since reading preset.uuid on a
    /// null preset throws.
    /// </summary>
    public SerializedInteriorDesign Serialize()
    {
        return new SerializedInteriorDesign
        {
            UUID = UUID,
            materials = materialData.Select(x => new SerializedInteriorDesign.SerializableInteriorMaterial
            {
                MaterialID = x.preset.uuid,
                MaterialIndex = x.materialIndex,
                ColorIndex = x.colorIndex
            }).ToArray()
        };
    }

    #endregion

    public void Validate()
    {
    }

    /// <summary>
    /// Draws ids until none of the given elements holds one, searching active loaded elements when
    /// no array is given. The result is returned but not stored in UUID.
    /// </summary>
    public string GenerateUID(InteriorElement[] elements = null)
    {
        if (elements == null)
            elements = FindObjectsByType<InteriorElement>(FindObjectsSortMode.None);
        string uuid; 
        do
        {
            uuid = UuidHelper.GenerateBase64Uuid();
        }
        while (elements.Any(x => x.UUID == uuid));

        Debug.Log($"New UID {uuid} generated for {transform.name}", this);

        return uuid;
    }
}

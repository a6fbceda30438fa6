using UnityEngine;
using UnityEngine.Rendering;

namespace Helpers
{
    public static class ShadowsHelper
    {
        /// <summary>
        /// Moves the renderer's shadow into a child that only casts it, drawn with the given material
        /// and rendering layers; the renderer itself stops casting.
        /// </summary>
        public static MeshRenderer ExtractShadowCaster(MeshRenderer renderer, Material material, uint renderingLayerMask)
        {
            var shadowCaster = new GameObject(renderer.name + " ShadowCaster");
            shadowCaster.layer = renderer.gameObject.layer;
            shadowCaster.transform.SetParent(renderer.transform, false);
            shadowCaster.AddComponent<MeshFilter>().sharedMesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
            var shadowRenderer = shadowCaster.AddComponent<MeshRenderer>();
            var materials = new Material[renderer.sharedMaterials.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = material;
            }
            shadowRenderer.sharedMaterials = materials;
            shadowRenderer.renderingLayerMask = renderingLayerMask;
            shadowRenderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            return shadowRenderer;
        }
    }
}

/*
 * Component describing one selectable appearance variant: id, icon, probability, tags, colour
 * options and thumbnail defaults. In the editor, OnValidate first logs setup problems through
 * Check. It then gives a fresh base64 UUID to the variant and to each colour whose id is empty.
 * SetNewId, shown as an inspector button, replaces the id outright.
 */
using NaughtyAttributes;
using UnityEngine;

namespace BigAmbitions.Characters.Appearance {
    public class AppearanceElementVariant : MonoBehaviour {
        public string id;
        public Sprite elementIcon;
        public AppearanceElementProbability probability;
        public AppearanceTag[] tags;
        public AppearanceElementColor[] colors;
        public int skinMaterialIndex = -1;
        public bool isDefaultInThumbnail;
        public int thumbnailDefaultColorIndex;
        [Tooltip("Blendshape name should be same as variant GameObject name")]
        public bool hasCustomBlendshapeModifier;
        [ShowIf(nameof(hasCustomBlendshapeModifier))]
        public AppearanceElementType elementTypeThatModifies;
        [ShowIf(nameof(hasCustomBlendshapeModifier))]
        public string customBlendshapeModifier;

        void OnValidate() {
            Check();
            // Only an empty id is replaced, so a variant keeps its id across repeated validations.
            if (string.IsNullOrEmpty(id)) id = Extensions.UuidHelper.GenerateBase64Uuid();
            // With no colors array assigned, no colour ids are generated.
            if (colors == null) return;
            foreach (AppearanceElementColor color in colors) {
                if (string.IsNullOrEmpty(color.id)) color.id = Extensions.UuidHelper.GenerateBase64Uuid();
            }
        }

        /// <summary>
        /// Expects the object to sit at least two levels deep. For example, "Cap" under "Hats"
        /// under "Head" gives "Cap (Hats/Head)".
        /// </summary>
        string GetFullName() {
            return name + " (" + transform.parent.name + "/" + transform.parent.parent.name + ")";
        }

        void Check() {
            if (elementIcon == null) Debug.LogError(GetFullName() + " needs an icon", transform);
            if (tags == null || tags.Length == 0) Debug.LogError(GetFullName() + " needs tag options", transform);
            // Objects named None and blendshape variants are exempt from the renderer checks
            // below.
            if (transform.name == "None" || this is AppearanceBlendshapeVariant) return;
            SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            // Without a renderer, the root bone and mesh cannot be checked, so only this error is
            // logged.
            if (skinnedMeshRenderer == null) {
                Debug.LogError(GetFullName() + " needs a SkinnedMeshRenderer", transform);
                return;
            }
            if (skinnedMeshRenderer.rootBone == null) {
                Debug.LogError(GetFullName() + " needs a root bone", transform);
            }
            if (skinnedMeshRenderer.sharedMesh == null) {
                Debug.LogError(GetFullName() + " needs a mesh", transform);
            }
        }

        [Button]
        void SetNewId() {
            id = Extensions.UuidHelper.GenerateBase64Uuid();
        }
    }
}

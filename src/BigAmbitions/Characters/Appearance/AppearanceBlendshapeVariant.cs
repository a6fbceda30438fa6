/*
 * Appearance variant defined by blendshape values rather than its own skinned mesh, so the base
 * class validation skips the renderer checks for it.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using RoboRyanTron.SearchableEnum;
using UnityEngine;

namespace BigAmbitions.Characters.Appearance {
    public class AppearanceBlendshapeVariant : AppearanceElementVariant {
        [SearchableEnum] public AppearanceElementType category;
        [Tooltip("Enable this if this is the variant without blendshapes")] public bool isDefault;
        [HideIf(nameof(isDefault))] public List<FacialBlendshapeData> blendshapes;
    }
}

/*
 * Named facial blendshape with a 0 to 100 value, its appearance category, and whether it acts as a
 * slider or a toggle.
 */
using System;
using BigAmbitions.Characters.Appearance;
using UnityEngine;

namespace BigAmbitions.Characters {
    [Serializable]
    public class FacialBlendshape {
        public enum BlendshapeType {
            Slider,
            Toggle
        }
        public string name;
        [Range(0f, 100f)] public float value;
        public AppearanceElementType category;
        public BlendshapeType type;
    }
}

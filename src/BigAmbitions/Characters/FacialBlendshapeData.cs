/*
 * Serializable blendshape name and value, limited to 0 to 100 in the inspector.
 */
using System;
using UnityEngine;

namespace BigAmbitions.Characters {
    [Serializable]
    public class FacialBlendshapeData {
        public string name;
        [Range(0f, 100f)] public float value;
    }
}

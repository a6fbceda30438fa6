/*
 * Serializable pairing of a SkinColor asset with a separate Color32 value.
 */
using System;
using UnityEngine;

namespace BigAmbitions.Characters {
    [Serializable]
    public class SkinColorInfo {
        public SkinColor skinColor;
        public Color32 color;
    }
}

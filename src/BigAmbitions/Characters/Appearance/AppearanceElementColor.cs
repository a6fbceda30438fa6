/*
 * Serializable colour option for an appearance variant, with its own id, icon and probability. It
 * is either texture-based, using a texture index and a specular colour, or colour-based, where
 * base, R, G, B and A can each be switched on with its own colour and specular colour. ShowIf and
 * HideIf only hide fields in the inspector, and hidden values are still serialized. An empty id is
 * filled with a UUID by the owning variant's OnValidate.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace BigAmbitions.Characters.Appearance {
    [Serializable]
    public class AppearanceElementColor {
        public string id;
        public Sprite colorIcon;
        public AppearanceElementProbability probability;
        public bool hasTexture;
        [ShowIf(nameof(hasTexture))] [AllowNesting] public int textureId;
        [ShowIf(nameof(hasTexture))] [AllowNesting] public Color specularColor;
        [HideIf(nameof(hasTexture))] [AllowNesting] public bool hasBaseColor;
        /// <summary>
        /// Shown by hasBaseColor alone, so it stays visible when hasTexture is turned on while
        /// hasBaseColor is still set.
        /// </summary>
        [ShowIf(nameof(hasBaseColor))] [AllowNesting] public Color baseColor;
        [HideIf(nameof(hasTexture))] [AllowNesting] public bool hasChannelR;
        [ShowIf(nameof(hasChannelR))] [AllowNesting] public Color r;
        [ShowIf(nameof(hasChannelR))] [AllowNesting] public Color specularR;
        [HideIf(nameof(hasTexture))] [AllowNesting] public bool hasChannelG;
        [ShowIf(nameof(hasChannelG))] [AllowNesting] public Color g;
        [ShowIf(nameof(hasChannelG))] [AllowNesting] public Color specularG;
        [HideIf(nameof(hasTexture))] [AllowNesting] public bool hasChannelB;
        [ShowIf(nameof(hasChannelB))] [AllowNesting] public Color b;
        [ShowIf(nameof(hasChannelB))] [AllowNesting] public Color specularB;
        [HideIf(nameof(hasTexture))] [AllowNesting] public bool hasChannelA;
        [ShowIf(nameof(hasChannelA))] [AllowNesting] public Color a;
        [ShowIf(nameof(hasChannelA))] [AllowNesting] public Color specularA;
    }
}

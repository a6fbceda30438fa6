/*
 * Asset describing one paintable material choice: the surfaces it fits, its base material, colour
 * variants, footstep sound, price and whether it can be bought. Each variant is a list of shader
 * property values that InteriorElement writes onto a fresh material instance. The uuid is what
 * saved designs store to find the preset again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.SoundSystem;
using Extensions;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "BigAmbitions/InteriorMaterialPresets", fileName = "new InteriorMaterialPresets")]
public class InteriorMaterialPreset : ScriptableObject
{
    /// <summary>
    /// Bit flags, so one preset can fit both floors and walls; an element accepts a preset only
    /// when the preset includes all of the element's flags.
    /// </summary>
    [Flags]
    public enum MaterialType
    {
        Floor = 1 << 0,
        Wall = 1 << 1,
    }

    private const string PresetFolder = "InteriorMaterialPresets";
    private static bool IsValidationPending;

    public MaterialType type;
    public Material material;
    public string localizeKey;

    [ReadOnly]
    [SerializeField]
    public string uuid;
    public Sprite preview;
    public FootStepSoundType footStepSoundType;

    [Obsolete("Use InteriorMaterialPreset.variants")]
    [HideInInspector]
    public List<Color> colors = new List<Color> { Color.white };

    /// <summary>
    /// One colour choice. InteriorElement picks it by colour index and uses the first variant for
    /// an out-of-range index.
    /// </summary>
    [Serializable]
    public class Variant
    {
        [Serializable]
        public class MaterialData
        {
            /// <summary>
            /// Invalid has no matching setter; InteriorElement throws when it meets it.
            /// </summary>
            [Serializable]
            public enum PropertyType
            {
                Texture,
                Color,
                Boolean,
                Invalid
            }


            [Dropdown(nameof(GetPropertyNames))]
            [AllowNesting]
            public string propertyName;
            public PropertyType propertyType;
            [ShowIf(nameof(IsTexture))]
            [AllowNesting]
            public Texture2D texture;
            [ShowIf(nameof(IsColor))]
            [AllowNesting]
            public Color color;
            [ShowIf(nameof(IsBoolean))]
            [AllowNesting]
            public bool boolean;
            /// <summary>
            /// Source of the shader that GetPropertyNames reads, so it must be set before the
            /// dropdown is built.
            /// </summary>
            [HideInInspector]
            public Material material;

            /// <summary>
            /// Lists the shader's properties by index and drops repeated names.
            /// </summary>
            List<string> GetPropertyNames()
            {
                List<string> propertyNamesList = new List<string>();
                for (int i = 0; i < material.shader.GetPropertyCount(); i++)
                {
                    propertyNamesList.Add(material.shader.GetPropertyName(i));
                }

                return propertyNamesList.Distinct().ToList();
            }


            private bool IsColor() => propertyType == PropertyType.Color;

            private bool IsTexture() => propertyType == PropertyType.Texture;


            private bool IsBoolean() => propertyType == PropertyType.Boolean;
        }

        public MaterialData[] materialData;
    }


    public List<Variant> variants;
    public float price;
    public bool canBePurchased;

    /// <summary>
    /// Defaults for a new asset: price 1 and purchasable.
    /// </summary>
    public InteriorMaterialPreset()
    {
        price = 1f;
        canBePurchased = true;
    }
}

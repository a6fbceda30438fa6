/*
 * Names the parts a character's appearance is built from, numbered by position with Gender at 0.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace BigAmbitions.Characters.Appearance
{
    /// <summary>
    /// Marked Serializable but has no explicit numbers, so reordering members changes which part
    /// each stored number maps to.
    /// </summary>
    [Serializable]
    public enum AppearanceElementType
    {
        Gender,
        Hair,
        HairAccessory,
        Head,
        HeadAccessory,
        Torso,
        TorsoAccessory,
        Legs,
        LegsAccessory,
        Feet,
        FeetAccessory,
        Eyes,
        Mouth,
        Nose,
        Beard,
        Eyebrows,
    }
}

/*
 * Saved form of one element's design: its UUID plus, per changeable submesh, the preset uuid,
 * submesh index and colour index that Deserialize reapplies.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class SerializedInteriorDesign
{
    [Serializable]
    public struct SerializableInteriorMaterial
    {
        public string MaterialID;
        public int MaterialIndex;
        public int ColorIndex;
        [Obsolete]
        public bool ignore;
    }
    public string UUID;
    public SerializableInteriorMaterial[] materials;
}

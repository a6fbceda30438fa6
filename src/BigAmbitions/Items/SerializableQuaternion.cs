/*
 * Holds a rotation's four components as plain serializable fields. It converts implicitly to and
 * from Quaternion, copying x, y, z and w unchanged without normalising.
 */
using System;
using UnityEngine;

namespace BigAmbitions.Items
{
    [Serializable]
    public struct SerializableQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static implicit operator Quaternion(SerializableQuaternion rotation)
        {
            return new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
        }

        public static implicit operator SerializableQuaternion(Quaternion rotation)
        {
            return new SerializableQuaternion { x = rotation.x, y = rotation.y, z = rotation.z, w = rotation.w };
        }
    }
}

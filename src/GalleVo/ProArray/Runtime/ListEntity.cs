/*
 * Serializable pairing of a GameObject with an inspector weight limited to 0..1.
 */
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    [System.Serializable]
    public class ListEntity
    {
        public GameObject Obj;
        [Range(0, 1)]
        public float Weight;

        public ListEntity(GameObject obj) { Obj = obj; }
    }
}

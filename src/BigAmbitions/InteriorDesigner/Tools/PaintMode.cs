/*
 * Selects between painting individually and painting by neighbors; Individual is the default zero
 * value.
 */
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public enum PaintMode
    {
        Individual,
        Neighbors
    }
}

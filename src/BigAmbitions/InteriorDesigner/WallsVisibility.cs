/*
 * Three wall display states: all shown, all hidden, or partly hidden.
 */
using System;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner
{
    [Serializable]
    public enum WallsVisibility
    {
        AllVisible,
        AllHidden,
        PartlyHidden,
    }
}

/*
 * Links one submesh index of an InteriorElement to its chosen preset and colour index, which
 * Serialize saves. A non-zero customForwardDirection overrides the facing read from mesh normals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MaterialIndexData
{
    [Serializable]
    public class NeighborInfo
    {
        public InteriorElement neighborElement;
        public int materialIndex;

        public NeighborInfo(InteriorElement neighborElement, int materialIndex)
        {
            this.neighborElement = neighborElement;
            this.materialIndex = materialIndex;
        }
    }
    public int materialIndex;
    public InteriorMaterialPreset preset;
    public int colorIndex;
    public Vector3 customForwardDirection;

    public List<NeighborInfo> wallNeighbors;
}

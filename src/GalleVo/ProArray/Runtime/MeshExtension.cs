/*
 * Tests whether a point in mesh-local space lies inside a mesh by checking it against the plane of
 * every triangle.
 */
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    public static class MeshExtension
    {
        public static bool IsPointInside(this Mesh aMesh, Vector3 aLocalPoint)
        {
            // get the mesh data
            Vector3[] vertices = aMesh.vertices;
            int[] triangles = aMesh.triangles;
            int triangleCount = triangles.Length / 3;

            // and check it
            for (int triangleID = 0; triangleID < triangleCount; ++triangleID)
            {
                Vector3 v1 = vertices[triangles[triangleID * 3]];
                Vector3 v2 = vertices[triangles[triangleID * 3 + 1]];
                Vector3 v3 = vertices[triangles[triangleID * 3 + 2]];
                Plane pl = new Plane(v1, v2, v3);
                // Plane.GetSide is true on the normal's side, so a point in front of any triangle
                // counts as outside. This holds only for convex meshes with outward normals, and a
                // mesh with no triangles returns true.
                if (pl.GetSide(aLocalPoint)) { return false; }
            }
            return true;
        }
    }
}

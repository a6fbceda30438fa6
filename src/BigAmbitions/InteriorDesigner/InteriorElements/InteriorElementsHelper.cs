/*
 * Keeps a static lookup of interior elements by UUID, loads interior material presets from
 * Addressables into a dictionary keyed by preset uuid, and links neighbouring floors and wall
 * sections whose slightly grown bounds overlap. Init blocks until every preset under the label has
 * loaded, and it must run before PresetsDictionary is read, which is null until then.
 * UpdateFloorWallNeighbors fills the element cache as a side effect and replaces all neighbour
 * lists of the elements under the given transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BigAmbitions.InteriorDesigner.InteriorElements
{
    public static class InteriorElementsHelper
    {
        /// <summary>
        /// Entries are added or overwritten by UUID and are never removed here, so elements from
        /// earlier calls stay cached.
        /// </summary>
        public static readonly Dictionary<string, InteriorElement> InteriorElementsCache = new Dictionary<string, InteriorElement>();
        private static readonly Dictionary<InteriorElement, List<Collider>> WallWithDoorColliders = new Dictionary<InteriorElement, List<Collider>>();
        
        private const string AddressableLabel = "InteriorMaterialPresets";

        public static Dictionary<string, InteriorMaterialPreset> PresetsDictionary { get; private set; }

        public static void Init()
        {
            PresetsDictionary = new Dictionary<string, InteriorMaterialPreset>();
            // WaitForCompletion makes the load synchronous. TryAdd keeps the first preset seen for
            // a duplicate uuid, and each call starts a fresh dictionary.
            var presets = Addressables.LoadAssetsAsync<InteriorMaterialPreset>(AddressableLabel, null);
            foreach (var preset in presets.WaitForCompletion())
            {
                PresetsDictionary.TryAdd(preset.uuid, preset);
            }
        }

        private const string WallDoorColliderName = "WallDoorCollider";

        /// <summary>
        /// Bounds are grown by this much before the touch test, so pieces that meet edge to edge
        /// still touch after rotation rounding.
        /// </summary>
        private const float BoundsTolerance = 0.01f;

        /// <summary>
        /// Caches every element under the transform by its UUID (giving one to an element without),
        /// then rebuilds the neighbour links: floors whose bounds touch, and wall sections whose
        /// elements touch and that face the same way.
        /// </summary>
        public static void UpdateFloorWallNeighbors(Transform fromTransform)
        {
            // Inactive children are included, so hidden elements also get UUIDs and neighbour
            // links.
            InteriorElement[] elements = fromTransform.GetComponentsInChildren<InteriorElement>(true);
            foreach (InteriorElement element in elements)
            {
                if (string.IsNullOrEmpty(element.UUID))
                {
                    element.UUID = element.GenerateUID();
                }

                InteriorElementsCache[element.UUID] = element;
            }

            InteriorElement[] floors = elements.Where(x => x.IsFloor).ToArray();
            foreach (InteriorElement floor in floors)
            {
                // Lists are cleared before the Ignore filter below, so an ignored floor ends with
                // no neighbours and is never added to another floor's list.
                floor.floorNeighbors.Clear();
            }

            floors = floors.Where(x => x.floorNeighborTest != InteriorElement.FloorNeighborTest.Ignore).ToArray();
            Bounds[] floorBounds = floors.Select(GetFloorBounds).ToArray();
            for (int i = 0; i < floors.Length; i++)
            {
                // Starting j at i + 1 tests each pair once, and a match adds the link both ways.
                for (int j = i + 1; j < floors.Length; j++)
                {
                    if (floorBounds[i].Intersects(floorBounds[j]))
                    {
                        floors[i].floorNeighbors.Add(floors[j]);
                        floors[j].floorNeighbors.Add(floors[i]);
                    }
                }
            }

            InteriorElement[] walls = elements.Where(x => x.IsWall).ToArray();
            Bounds[] wallBounds = walls.Select(x => WithTolerance(x.elementRenderer.bounds)).ToArray();
            // Bounds and per-section facing directions are computed once, indexed in parallel with
            // walls and their materialData, before the pair loops.
            Vector3[][] directions = walls.Select(x => x.materialData.Select(data => x.GetForwardDirectionOfSubMesh(data.materialIndex)).ToArray()).ToArray();
            foreach (InteriorElement wall in walls)
            {
                foreach (MaterialIndexData data in wall.materialData)
                {
                    data.wallNeighbors = new List<MaterialIndexData.NeighborInfo>();
                }
            }

            for (int i = 0; i < walls.Length; i++)
            {
                // All ordered pairs are visited, so each wall adds only its own side of a link.
                // Example: if walls A and B touch, A's section 0 faces +Z, and B has sections
                // facing +Z and -Z, then A section 0 lists B with the +Z section's material index,
                // and that B section lists A.
                for (int j = 0; j < walls.Length; j++)
                {
                    if (i == j || !wallBounds[i].Intersects(wallBounds[j]))
                        continue;

                    for (int section = 0; section < walls[i].materialData.Length; section++)
                    {
                        for (int otherSection = 0; otherSection < walls[j].materialData.Length; otherSection++)
                        {
                            // Vector3 == is Unity's approximate equality, so directions that
                            // differ only by tiny float error still match.
                            if (directions[i][section] == directions[j][otherSection])
                            {
                                walls[i].materialData[section].wallNeighbors.Add(new MaterialIndexData.NeighborInfo(walls[j], walls[j].materialData[otherSection].materialIndex));
                            }
                        }
                    }
                }
            }
        }

        private static Bounds GetFloorBounds(InteriorElement floor)
        {
            if (floor.floorNeighborTest == InteriorElement.FloorNeighborTest.UsingRendererBounds)
                return WithTolerance(floor.elementRenderer.bounds);

            // The bounds are the union of all the floor's other colliders, seeded from the first
            // one, so this path needs at least one entry in restOfColliders.
            Bounds bounds = floor.restOfColliders[0].bounds;
            foreach (Collider c in floor.restOfColliders)
            {
                bounds.Encapsulate(c.bounds);
            }

            return WithTolerance(bounds);
        }

        private static Bounds WithTolerance(Bounds bounds)
        {
            // Adding 0.01 to the size grows each side by 0.005. For example, faces at x = 1.000
            // and x = 1.008 become 1.005 and 1.003, so the two floors now overlap.
            bounds.size += Vector3.one * BoundsTolerance;
            return bounds;
        }
    }
}

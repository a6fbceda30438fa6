using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BigAmbitions.InteriorDesigner.InteriorElements
{
    /// <summary>
    /// Static caches for interior elements and the material presets loaded through Addressables.
    /// </summary>
    public static class InteriorElementsHelper
    {
        public static readonly Dictionary<string, InteriorElement> InteriorElementsCache = new Dictionary<string, InteriorElement>();
        private static readonly Dictionary<InteriorElement, List<Collider>> WallWithDoorColliders = new Dictionary<InteriorElement, List<Collider>>();
        
        private const string AddressableLabel = "InteriorMaterialPresets";

        public static Dictionary<string, InteriorMaterialPreset> PresetsDictionary { get; private set; }

        public static void Init()
        {
            PresetsDictionary = new Dictionary<string, InteriorMaterialPreset>();
            // WaitForCompletion blocks until every asset with the label has loaded, so Init stalls
            // the calling frame.
            var presets = Addressables.LoadAssetsAsync<InteriorMaterialPreset>(AddressableLabel, null);
            foreach (var preset in presets.WaitForCompletion())
            {
                // TryAdd keeps the first preset for a uuid and quietly drops later duplicates.
                PresetsDictionary.TryAdd(preset.uuid, preset);
            }
        }

        private const string WallDoorColliderName = "WallDoorCollider";

        public static void UpdateFloorWallNeighbors(Transform fromTransform)
        {
        }
    }
}

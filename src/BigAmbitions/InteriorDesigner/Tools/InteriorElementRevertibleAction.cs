/*
 * Applies one material preset and colour to several interior elements for a cost, keeping each
 * element's previous preset and colour for undo. The element, material, old-preset and old-colour
 * arrays are parallel and indexed together. Do charges the cost; if that fails, it reverts the
 * elements to their old presets and returns false, otherwise it applies the new preset. Undo
 * refunds; if that fails, it returns false and leaves the new materials. Each success raises
 * onInteriorElementsPresetsChanged.
 */
using System;
using BigAmbitions.InteriorDesigner.InteriorElements;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools {
    public class InteriorElementRevertibleAction : IRevertibleAction {
        /// <summary>
        /// Static, so its subscribers outlive any single action; ResetStaticData clears them.
        /// </summary>
        public static Action onInteriorElementsPresetsChanged;

        private readonly float _cost;

        private readonly string[] _interiorElementIds;
        private readonly int[] _materialIndices;

        private readonly string[] _oldPresetIds;
        private readonly int[] _oldPresetColorIndices;

        private readonly string _newPresetId;
        private readonly int _newPresetColorIndex;


        public InteriorElementRevertibleAction(float cost, string[] interiorElementIds, int[] materialIndices,
            string[] oldPresetIds, int[] oldPresetColorIndices, string newPresetId, int newPresetColorIndex) {
            _cost = cost;

            _interiorElementIds = interiorElementIds;
            _materialIndices = materialIndices;

            _oldPresetIds = oldPresetIds;
            _oldPresetColorIndices = oldPresetColorIndices;

            _newPresetId = newPresetId;
            _newPresetColorIndex = newPresetColorIndex;
        }


        public bool Do() {
            // On a failed charge the elements are set back to their old presets, so they end up
            // with their prior look and Do reports false.
            if (!IRevertibleAction.tryChangeBalance(-_cost)) {
                ResetInteriorElementsToPreviousMaterials();
                return false;
            }

            SetInteriorElementsToNewMaterial();

            onInteriorElementsPresetsChanged?.Invoke();
            return true;
        }

        public bool Undo() {
            // If the refund fails, the materials are left unchanged and the event is not raised.
            if (!IRevertibleAction.tryChangeBalance(_cost)) return false;

            ResetInteriorElementsToPreviousMaterials();
            onInteriorElementsPresetsChanged?.Invoke();
            return true;
        }

        private void ResetInteriorElementsToPreviousMaterials() {
            for (int i = 0; i < _interiorElementIds.Length; i++) {
                // Dictionary indexing throws KeyNotFoundException when a preset id is missing.
                InteriorMaterialPreset oldPreset = InteriorElementsHelper.PresetsDictionary[_oldPresetIds[i]];

                SetInteriorElementPreset(_interiorElementIds[i],
                    oldPreset, _materialIndices[i], _oldPresetColorIndices[i]);
            }
        }

        private void SetInteriorElementsToNewMaterial() {
            // The new preset is looked up once and shared by all elements; only the material index
            // varies per element.
            InteriorMaterialPreset preset = InteriorElementsHelper.PresetsDictionary[_newPresetId];

            for (int i = 0; i < _interiorElementIds.Length; i++) {
                SetInteriorElementPreset(_interiorElementIds[i], preset, _materialIndices[i], _newPresetColorIndex);
            }
        }

        private static void SetInteriorElementPreset(string interiorElementId, InteriorMaterialPreset preset,
            int materialIndex,
            int presetColorIndex) {
            InteriorElementsHelper.InteriorElementsCache[interiorElementId]
                .SetMaterialPreset(preset, materialIndex, presetColorIndex);
        }


        /// <summary>
        /// Runs at subsystem registration, clearing subscribers that would otherwise survive
        /// between play sessions when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticData() {
            onInteriorElementsPresetsChanged = null;
        }
    }
}

/*
 * Describes one kind of factory workstation as an asset made in the editor: a type key, icons, a
 * localization key, the assembly machine and production machines it needs, and the recipes it can
 * run.
 */
using System.Collections.Generic;
using BigAmbitions.Factories.Recipes;
using BigAmbitions.Items;
using HGAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace BigAmbitions.Factories.Workstations
{
    /// <summary>
    /// A <see cref="FactoryWorkstation"/> is essentially a description of a workstation
    /// </summary>
    [CreateAssetMenu(menuName = "BigAmbitions/Factories/Workstation", fileName = "FactoryWorkstation")]
    public class FactoryWorkstation : ScriptableObject
    {
        /// <summary>
        /// FormerlySerializedAs lets values saved under the old field name "type" load into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("type")]
        public string workstationType;
        public Sprite icon256;
        public Sprite icon84;
        public string localizationKey;
        
        /// <summary>
        /// The dropdown suggests item names from ItemsGetter's addressable label.
        /// </summary>
        [AutocompleteDropdown(ItemsGetter.AddressableLabel)]
        public string requiredAssemblyMachine;
        
        [AutocompleteDropdown(ItemsGetter.AddressableLabel)]
        public List<string> requiredProductionMachines;
        
        public List<Recipe> supportedRecipes;
    }
}

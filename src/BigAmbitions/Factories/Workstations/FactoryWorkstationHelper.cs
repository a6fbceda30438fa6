/*
 * Caches the loaded workstation assets and answers lookups over them: by type key, by an assembly
 * machine plus a set of production machines, by one machine item, and by a recipe's output item.
 * OnFactoryWorkstationsLoaded must run before the list-based lookups, because the list is null
 * until then. Each load rebuilds both caches. The list is sorted so that workstations needing more
 * production machines come first.
 */
using System.Collections.Generic;
using System.Linq;
using BigAmbitions.Factories.Recipes;
using BigAmbitions.Items;

namespace BigAmbitions.Factories.Workstations
{
    public static class FactoryWorkstationHelper
    {
        public const string AddressableLabel = "FactoryWorkstations";

        private static List<FactoryWorkstation> AllWorkstations;
        private static readonly Dictionary<string, FactoryWorkstation> AllWorkstationsByType = new();

        public static void OnFactoryWorkstationsLoaded(IList<FactoryWorkstation> factoryWorkstations)
        {
            AllWorkstations?.Clear();
            AllWorkstationsByType.Clear();
            
            AllWorkstations = factoryWorkstations.ToList();
            foreach (var workstation in AllWorkstations)
            {
                // If two workstations share a workstationType, the later one overwrites the
                // earlier, so the type lookup returns the last one loaded.
                AllWorkstationsByType[workstation.workstationType] = workstation;
            }
            
            // A descending count makes GetWorkstation return the most specific match. For example,
            // with machines {A, B}, a workstation needing A and B is checked before one needing
            // only A. A null list counts as zero machines.
            AllWorkstations.Sort((a, b) =>
            {
                var aMachinesCount = a.requiredProductionMachines?.Count ?? 0;
                var bMachinesCount = b.requiredProductionMachines?.Count ?? 0;
            
                return bMachinesCount.CompareTo(aMachinesCount);
            });
        }

        public static FactoryWorkstation GetWorkstation(string assemblyMachine, ICollection<string> productionMachines)
        {
            foreach (var workstation in AllWorkstations)
            {
                if (workstation.requiredAssemblyMachine != assemblyMachine)
                {
                    continue;
                }
                
                // Every required production machine must be in the collection, and extra machines
                // are allowed. A workstation with an empty requirement list matches any collection
                // that has the right assembly machine.
                if (workstation.requiredProductionMachines.All(productionMachines.Contains))
                {
                    return workstation;
                }
            }
            
            return null;
        }
        
        public static List<FactoryWorkstation> GetWorkstationsByAssemblyMachine(string assemblyMachine) =>
            AllWorkstations.Where(workstation => workstation.requiredAssemblyMachine == assemblyMachine).ToList();
        
        public static FactoryWorkstation GetWorkstation(string workstationType) =>
            string.IsNullOrEmpty(workstationType) ? null : AllWorkstationsByType.GetValueOrDefault(workstationType);

        public static List<FactoryWorkstation> GetPossibleWorkstations(string itemName)
        {
            var possibleWorkstations = new List<FactoryWorkstation>();

            var itemType = ItemsGetter.GetByName(itemName).type;
            // An item whose type lacks the Machine flag returns an empty list without scanning the
            // workstations.
            if ((itemType & ItemType.Machine) == 0)
            {
                return possibleWorkstations;
            }
            
            foreach (var workstation in AllWorkstations)
            {
                if (workstation.requiredAssemblyMachine == itemName ||
                    workstation.requiredProductionMachines.Contains(itemName))
                {
                    possibleWorkstations.Add(workstation);
                }
            }

            return possibleWorkstations;
        }
        
        /// <summary>
        /// Returns the first match in the sorted list order, or a pair of nulls when no supported
        /// recipe outputs the item.
        /// </summary>
        public static (FactoryWorkstation Workstation, Recipe Recipe) GetWorkstationAndRecipeByOutputItem(string outputItem)
        {
            foreach (var workstation in AllWorkstations)
            {
                foreach (var workstationRecipe in workstation.supportedRecipes)
                {
                    if (workstationRecipe.output.item == outputItem)
                    {
                        return (workstation, workstationRecipe);
                    }
                }
            }

            return (null, null);
        }
        
        public static List<string> GetWorkstationTypes()
        {
            // Keys come from the dictionary, so each type appears once even if several assets
            // share it.
            return AllWorkstationsByType.Keys.ToList();
        }
    }
}
